/*
 * One weapon slot in the weapon list. Init sets the weapon's id, level and lock state, and Start
 * fills in its icon, label, buttons and upgrade cost. Every frame, Update moves a locked weapon to
 * unlockable once FightControl's stage is high enough. For an open weapon, it switches between the
 * look and upgrade buttons depending on coins, and picks up level changes from FightControl.
 * weaponID indexes every per-weapon array, so it must be 0 to 5.
 */
using UnityEngine;
using UnityEngine.UI;

public class Weapon : MonoBehaviour
{
    public Sprite[] weaponIcon;
    /// <summary>
    /// Stage each weapon needs before its unlock button appears, indexed by weaponID.
    /// </summary>
    int[] weaponUnlockStage = new int[] { 1, 50, 100, 150, 200, 250 };
    public GameObject weaponIconObj;
    public GameObject weaponNameText;
    public GameObject buttonLookObj;
    public GameObject buttonCanUpgadeObj;
    public GameObject buttonUnlockObj;
    public GameObject buttonUnlockBlackObj;
    public GameObject weaponPropertyViewPrefab;

    public enum WeaponState { Open, CloseButCanOpen, Close};

    string[] weaponName = new string[] { "开天斧", "国王权杖", "干将剑", "莫邪剑", "死神镰刀", "暗影之刃" };
    string[] weaponUnlockCondition = new string[] { "关卡1解锁", "关卡50解锁", "关卡100解锁", "关卡150解锁", "关卡200解锁", "关卡250解锁" };

    FightControl fightControl;
    int weaponID;
    int weaponLv;
    WeaponState weaponState;
    int upgradeCostCoin;

    public void Init(FightControl _fightControl, int _weaponID, int _weaponLv, WeaponState _weaponState) {
        fightControl = _fightControl;
        weaponID = _weaponID;
        weaponLv = _weaponLv;
        weaponState = _weaponState;
    }

    void Start()
    {
        weaponIconObj.GetComponent<Image>().sprite = weaponIcon[weaponID];
        UpdateWeaponNameText();
        UpdateWeaponState(weaponState);
        UpdateUpgradeCostCoin();
    }
    
    /// <summary>
    /// Open weapons show their name plus "+level" when the level is above 0; other states show the
    /// unlock-condition text.
    /// </summary>
    void UpdateWeaponNameText() {
        string nameT = "";
        if (weaponState == WeaponState.Open) {
            nameT = weaponName[weaponID];
            if (weaponLv != 0) {
                nameT += "+" + weaponLv;
            }
        }
        else {
            nameT = weaponUnlockCondition[weaponID];
        }
        weaponNameText.GetComponent<Text>().text = nameT;
    }

    /// <summary>
    /// All four buttons are hidden first, so exactly one is visible afterwards.
    /// </summary>
    void UpdateWeaponState(WeaponState _weaponState) {
        weaponState = _weaponState;
        buttonLookObj.SetActive(false);
        buttonCanUpgadeObj.SetActive(false);
        buttonUnlockObj.SetActive(false);
        buttonUnlockBlackObj.SetActive(false);
        if (weaponState == WeaponState.Open) {
            buttonLookObj.SetActive(true);
        }
        else if (weaponState == WeaponState.CloseButCanOpen) {
            buttonUnlockObj.SetActive(true);
        }
        else if (weaponState == WeaponState.Close) {
            buttonUnlockBlackObj.SetActive(true);
        }
    }

    void UpdateUpgradeCostCoin() {
        // With n = weaponID × 50 + weaponLv + 1, the factors 5 and 0.2 cancel, so the cost is n
        // squared. Example: weapon 1 at level 3 gives n = 54 and a cost of 2916.
        upgradeCostCoin = Mathf.CeilToInt((float)((weaponID * 50 + weaponLv + 1) * 5 * (weaponID * 50 + weaponLv + 1) * 0.2));
    }

    public void ClickCanNotUnlockButton() {
        fightControl.ShowMsg(weaponUnlockCondition[weaponID]);
    }

    /// <summary>
    /// Unlocking leaves weaponLv unchanged and asks FightControl to refresh the weapon view and
    /// hero properties.
    /// </summary>
    public void ClickCanUnlockButton() {
        UpdateWeaponState(WeaponState.Open);
        UpdateWeaponNameText();
        fightControl.UpdateWeaponView(false, 1);
        fightControl.InitHeroProperty();
    }

    public void ClickLookWeaponButton() {
        GameObject weaponPropertyViewAreaObj = GameObject.Find("WeaponPropertyViewArea");
        GameObject weaponPropertyViewObj = Instantiate(weaponPropertyViewPrefab, new Vector2(0, 0), Quaternion.identity);
        // Passing false keeps the prefab's local layout under the area object.
        weaponPropertyViewObj.transform.SetParent(weaponPropertyViewAreaObj.transform, false);
        weaponPropertyViewObj.GetComponent<WeaponPropertyView>().Init(fightControl, weaponID);
    }

    void Update()
    {
        if (weaponState == WeaponState.Close) {
            if (fightControl.GetNowStage() >= weaponUnlockStage[weaponID]) {
                UpdateWeaponState(WeaponState.CloseButCanOpen);
            }
        }
        else if (weaponState == WeaponState.Open) {
            // At level 50, every weapon except id 5 shows only the look button. The early return
            // also skips the level sync below.
            if (weaponLv == 50 && weaponID != 5) {
                buttonLookObj.SetActive(true);
                buttonCanUpgadeObj.SetActive(false);
                return;
            }
            else {
                if (fightControl.GetCoinNum() >= upgradeCostCoin) {
                    buttonLookObj.SetActive(false);
                    buttonCanUpgadeObj.SetActive(true);
                }
                else {
                    buttonLookObj.SetActive(true);
                    buttonCanUpgadeObj.SetActive(false);
                }
            }
            // Once the level changes in FightControl, the label and the upgrade cost are
            // recomputed.
            if (weaponLv != fightControl.GetWeaponLv(weaponID)) {
                weaponLv = fightControl.GetWeaponLv(weaponID);
                UpdateWeaponNameText();
                UpdateUpgradeCostCoin();
            }
        }
    }
}
