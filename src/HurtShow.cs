/*
 * A floating damage number. Start writes hurt into the Text, so hurt must be set before the first
 * frame. Start also overwrites any preset xDir. The number rises 150 units per second, drifts
 * sideways up to 75, and disappears after 0.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class HurtShow : MonoBehaviour
{
    public int hurt = 0;
    public float xDir = 0;

    float nowTime = 0;
    float showTime = 0.5f;
    float speed = 150f;

    void Start()
    {
        this.GetComponent<Text>().text = hurt.ToString();
        xDir = Random.Range(-0.5f, 0.5f);
    }

    void Update()
    {
        this.transform.localPosition = new Vector2(this.transform.localPosition.x + speed * Time.deltaTime * xDir, this.transform.localPosition.y + speed * Time.deltaTime);
        nowTime += Time.deltaTime;
        if (nowTime >= showTime) {
            Destroy(this.gameObject);
        }
    }
}
