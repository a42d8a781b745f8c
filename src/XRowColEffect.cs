/*
 * A damage wave that can move straight or diagonally. Init sets damage, scale, direction and
 * speed, and turns the object to match the direction. Monsters entering its trigger are sent to
 * AttackHurt. Update moves it and destroys it once any coordinate reaches ±300.
 */
using UnityEngine;

public class XRowColEffect : MonoBehaviour
{
    FightControl fightControl;
    int hurt;
    float rangeMultiple;
    float speed;

    float nowTime = 0;
    int dirX;
    int dirY;

    public void Init(FightControl _fightControl, int _hurt, float _rangeMultiple, int _dirX, int _dirY, float _speed) {
        fightControl = _fightControl;
        hurt = _hurt;
        rangeMultiple = _rangeMultiple;
        dirX = _dirX;
        dirY = _dirY;
        speed = _speed;
        // Handles the four axis directions; the later block handles diagonals. Only one of the two
        // blocks can match a given direction.
        if (_dirX == 1 && _dirY == 0) {

        }
        else if (_dirX == -1 && _dirY == 0) {
            this.transform.localRotation = Quaternion.Euler(0, 0, -180);
        }
        else if (_dirX == 0 && _dirY == 1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else if (_dirX == 0 && _dirY == -1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, -90);
        }

        // Diagonals face 45, 135, -135 or -45 degrees, matching the signs of dirX and dirY.
        if (_dirX == 1 && _dirY == 1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, 45);
        }
        else if (_dirX == -1 && _dirY == 1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, 135);
        }
        else if (_dirX == -1 && _dirY == -1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, -135);
        }
        else if (_dirX == 1 && _dirY == -1) {
            this.transform.localRotation = Quaternion.Euler(0, 0, -45);
        }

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
        // Both axes advance by speed, so a diagonal wave covers about 1.41 × speed units per
        // second.
        this.transform.localPosition = new Vector2(this.transform.localPosition.x + dirX * speed * Time.deltaTime, this.transform.localPosition.y + dirY * speed * Time.deltaTime);
        if (this.transform.localPosition.x >= 300 || this.transform.localPosition.x <= -300 || 
            this.transform.localPosition.y >= 300 || this.transform.localPosition.y <= -300) {
            Destroy(this.gameObject);
        }
    }
}
