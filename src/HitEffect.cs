/*
 * A hit flash whose scale grows linearly from 0 to about 4 (20 × 0.2) over 0.2 seconds, after
 * which it destroys itself.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    float nowTime = 0;
    float showTime = 0.2f;
    float scaleSpeed = 20f;

    void Update()
    {
        this.transform.localScale = new Vector3(scaleSpeed * nowTime, scaleSpeed * nowTime, 1);
        nowTime += Time.deltaTime;
        if (nowTime >= showTime) {
            Destroy(this.gameObject);
        }
    }
}
