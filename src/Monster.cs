/*
 * Holds a monster's health and death handling. Init sets full HP and the sprite. Damage arrives
 * through ChangeHp, which updates the HP bar. At zero HP the monster is destroyed, drops are
 * reported to FightControl, and the controller is told a monster died.
 */
using UnityEngine;
using UnityEngine.UI;

public class Monster : MonoBehaviour
{
    public GameObject monsterSpriteObj;
    public AnimationClip monsterHurtedAnim;
    public GameObject hpBar;

    FightControl fightControl;
    long hpMax;
    long hpNow;
    int coinAdd;
    bool isBoss;

    public void Init(FightControl _fightControl, Sprite _monsterSprite, bool _isBoss, long _hp, int _coinAdd) {
        fightControl = _fightControl;
        isBoss = _isBoss;
        hpMax = _hp;
        hpNow = _hp;
        coinAdd = _coinAdd;
        UpdateHpBar();

        monsterSpriteObj.GetComponent<Image>().sprite = _monsterSprite;
    }

    public void ShowHurtedAnim() {
        Animator monsterAnimator = monsterSpriteObj.GetComponent<Animator>();
        if (monsterAnimator != null) {
            monsterAnimator.Play(monsterHurtedAnim.name);
        }
    }

    /// <summary>
    /// Damage is passed as a negative value and added. The hpNow &gt; 0 guard ensures that hits
    /// after death cannot trigger MonsterDie a second time.
    /// </summary>
    public void ChangeHp(long hurt) {
        if (hpNow > 0) {
            hpNow += hurt;
            if (hpNow <= 0) {
                hpNow = 0;
                MonsterDie();
            }
            UpdateHpBar();
        }
    }

    void UpdateHpBar() {
        // Scrollbar size is the remaining fraction, e.g. 30 of 120 HP gives 0.25.
        hpBar.GetComponent<Scrollbar>().size = (float)hpNow / (float)hpMax;
    }

    void MonsterDie() {
        // Destroy only takes effect later, so the transform is still read below for the drop
        // position.
        Destroy(this.gameObject);
        if (isBoss == false) {
            fightControl.DropShow(false, coinAdd, 6, this.transform.localPosition, 100);
        }
        else {
            fightControl.DropShow(false, coinAdd, 300, this.transform.localPosition, 300);
            fightControl.DropShow(true, 2, 6, this.transform.localPosition, 50);
        }
        fightControl.MonsterDie(-1);
    }
}
