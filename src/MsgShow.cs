/*
 * A message popup. Init sets its text, then it rises 150 units per second and destroys itself
 * after 1.5 seconds, about 225 units higher.
 */
using UnityEngine;
using UnityEngine.UI;

public class MsgShow : MonoBehaviour
{
    public GameObject textObj;

    float showTime = 1.5f;
    float nowTime = 0;
    float speed = 150f;

    public void Init(string msgText) {
        textObj.GetComponent<Text>().text = msgText;
    }

    void Update()
    {
        this.transform.localPosition = new Vector2(this.transform.localPosition.x, this.transform.localPosition.y + speed * Time.deltaTime);
        nowTime += Time.deltaTime;
        if (nowTime >= showTime) {
            Destroy(this.gameObject);
        }
    }
}
