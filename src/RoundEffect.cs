/*
 * A spinning damage area. Init scales it by rangeMultiple. Update rotates it to nowTime ×
 * angleSpeed degrees, so an angleSpeed of 360 makes one turn per second. Monsters entering it are
 * sent to AttackHurt, and it is destroyed after lastTime seconds.
 */
using UnityEngine;

public class RoundEffect : MonoBehaviour
{
    FightControl fightControl;
    int hurt;
    float rangeMultiple;
    float lastTime;
    float angleSpeed;

    float nowTime = 0;

    public void Init(FightControl _fightControl, int _hurt, float _rangeMultiple, float _angleSpeed, float _lastTime) {
        fightControl = _fightControl;
        hurt = _hurt;
        rangeMultiple = _rangeMultiple;
        angleSpeed = _angleSpeed;
        lastTime = _lastTime;
        this.transform.localScale = new Vector3(rangeMultiple, rangeMultiple, 1);
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Monster") {
            fightControl.AttackHurt(collision.gameObject, hurt);
        }
    }

    void Update()
    {
        nowTime += Time.deltaTime;
        this.transform.localRotation = Quaternion.Euler(0, 0, nowTime * angleSpeed);

        if (nowTime >= lastTime) {
            Destroy(this.gameObject);
        }
    }
}
