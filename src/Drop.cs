/*
 * Animates a pickup icon that bursts from its spawn point to a random spot, pauses, then flies to
 * a fixed counter position and credits its amount to FightControl. Init must run before Start,
 * since Start reads isDiamond and r to choose the sprite, target and burst spot.
 */
using UnityEngine;
using UnityEngine.UI;

public class Drop : MonoBehaviour
{
    public Sprite coinSprite;
    public Sprite diamondSprite;
    FightControl fightControl;
    bool isDiamond;
    int realDropNum;
    float r;
    float boomTime= 0.2f, flyTime= 0.75f;
    Vector2 boomPos;//炸开后位置
    float existTime;//爆炸后存在时间
    float nowTime;
    Vector2 startPos, targetPos;

    bool isAlive = true;
    public void Init(FightControl _fightControl, bool _isDiamond, int _realDropNum, float _r)
    {
        fightControl = _fightControl;
        isDiamond = _isDiamond;
        realDropNum = _realDropNum;
        r = _r;
    }
    void Start()
    {
        if (isDiamond)
        {
            GetComponent<Image>().sprite = diamondSprite;
            targetPos = new Vector2(150, 485);
        }
        else
        {
            GetComponent<Image>().sprite = coinSprite;
            targetPos = new Vector2(-112, 485);

        }
        // Burst spot is offset on each axis by up to r.
        boomPos = new Vector2(transform.localPosition.x + Random.Range(-r, r), transform.localPosition.y + Random.Range(-r, r));
        // At least boomTime, so the fly phase begins only once the burst has finished.
        existTime = Random.Range(0.2f, 0.6f);
        startPos = new Vector2(transform.localPosition.x, transform.localPosition.y);
    }

    // Update is called once per frame
    void Update()
    {
        nowTime += Time.deltaTime;
        if(nowTime <= boomTime)
        {
            transform.localPosition = new Vector2(startPos.x + (boomPos.x - startPos.x)*Mathf.Min(nowTime/ boomTime, 1), startPos.y + (boomPos.y - startPos.y) * Mathf.Min(nowTime / boomTime, 1));
        }
        if(nowTime>= existTime)
        {
            // Linear flight; e.g. existTime 0.4 and nowTime 0.775 gives 0.375/0.75 = 0.5, halfway
            // to targetPos.
            transform.localPosition = new Vector2(boomPos.x + (targetPos.x - boomPos.x) * Mathf.Min((nowTime-existTime) / flyTime, 1), boomPos.y + (targetPos.y - boomPos.y) * Mathf.Min((nowTime - existTime) / flyTime, 1));
        }
        // isAlive stops a second credit, because Destroy only takes effect at the end of the
        // frame.
        if((targetPos - new Vector2(transform.localPosition.x, transform.localPosition.y)).magnitude <= 10 && isAlive)
        {
            Destroy(gameObject);
            isAlive = false;
            if (isDiamond)
            {
                fightControl.UpdateDiamondNum(realDropNum);
            }
            else
            {
                fightControl.UpdateCoinNum(realDropNum);
            }
        }
    }

}
