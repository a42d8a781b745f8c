/*
 * A timed damage area with no movement or rotation. Each monster entering its trigger is passed to
 * AttackHurt, and it self-destructs after lastTime seconds.
 */
using UnityEngine;

public class RowEffect : MonoBehaviour
{
    FightControl fightControl;
    int hurt;
    float lastTime;

    float nowTime = 0;

    public void Init(FightControl _fightControl, int _hurt, float _lastTime) {
        fightControl = _fightControl;
        hurt = _hurt;
        lastTime = _lastTime;
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Monster") {
            fightControl.AttackHurt(collision.gameObject, hurt);
        }
    }

    void Update()
    {
        nowTime += Time.deltaTime;
        if (nowTime >= lastTime) {
            Destroy(this.gameObject);
        }
    }
}
