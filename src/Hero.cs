/*
 * Drives a hero that travels in a straight line and bounces off monsters and walls. On each
 * monster contact it asks FightControl to resolve the attack. Every frame, pastPos keeps the
 * position from before that frame's move, and ChangeDir reads it to judge which face was struck.
 * Init must supply speed before movement means anything.
 */
using UnityEngine;

public class Hero : MonoBehaviour
{
    FightControl fightControl;
    Vector2 dir;
    float speed;

    Vector2 pastPos;

    public void Init(FightControl _fightControl, float _speed) {
        fightControl = _fightControl;
        speed = _speed;
        pastPos = new Vector2(this.transform.localPosition.x, this.transform.localPosition.y);
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "Monster") {
            fightControl.Attack(this.gameObject, collision.gameObject);
            dir = ChangeDir(collision.gameObject, dir);
        }
        else if (collision.gameObject.tag == "Wall") {
            dir = ChangeDir(collision.gameObject, dir);
        }
    }

    /// <summary>
    /// If the previous y lay outside the target's vertical extent (centre y ± half its
    /// RectTransform height), the hit counts as top or bottom and y flips; otherwise x flips. The
    /// smaller component then gets up to ±0.3 of jitter with its sign kept. Example: (0.6, 0.8)
    /// hitting from below gives (0.6, -0.8); jitter +0.2 gives (0.8, -0.8), normalized to about
    /// (0.71, -0.71).
    /// </summary>
    private Vector2 ChangeDir(GameObject target, Vector2 dir) {
        Vector2 r = dir;
        if (pastPos.y < (target.transform.localPosition.y - target.GetComponent<RectTransform>().sizeDelta.y / 2) ||
            pastPos.y > (target.transform.localPosition.y + target.GetComponent<RectTransform>().sizeDelta.y / 2)) {
            r = new Vector2(dir.x, -dir.y).normalized;
        }
        else {
            r = new Vector2(-dir.x, dir.y).normalized;
        }

        if (Mathf.Abs(r.x) < Mathf.Abs(r.y)) {
            r.x = Mathf.Abs(Mathf.Abs(r.x) + Random.Range(-0.3f, 0.3f)) * Mathf.Abs(r.x) / r.x;
        }
        else {
            r.y = Mathf.Abs(Mathf.Abs(r.y) + Random.Range(-0.3f, 0.3f)) * Mathf.Abs(r.y) / r.y;
        }

        r = r.normalized;
        return r;
    }

    void Start()
    {
        // The integer overload returns -100 to 99, and zeros are replaced by 1 so neither
        // component starts at zero.
        float dirX = Random.Range(-100, 100);
        float dirY = Random.Range(-100, 100);
        if (dirX == 0) {
            dirX = 1;
        }
        if (dirY == 0) {
            dirY = 1;
        }
        dir = new Vector2(dirX, dirY).normalized;
    }

    void Update()
    {
        pastPos = new Vector2(this.transform.localPosition.x, this.transform.localPosition.y);
        this.transform.localPosition = new Vector2(this.transform.localPosition.x + (dir.x * Time.deltaTime * speed), 
            this.transform.localPosition.y + (dir.y * Time.deltaTime * speed));

        // Past ±360 on either axis, the hero is aimed back at the local origin.
        if (Mathf.Abs(this.transform.localPosition.x) > 360 || Mathf.Abs(this.transform.localPosition.y) > 360) {
            dir = new Vector2(-this.transform.localPosition.x, -this.transform.localPosition.y).normalized;
        }
    }
}
