/*
 * Drives a weapon detail panel: Init copies the weapon's ID, level and trait string from
 * FightControl, Start fills every UI element once, and Update recolors the cost labels every frame
 * against the player's current coins and diamonds. Traits are stored as one string of
 * three-character codes, where two digits give the trait type and one digit gives the tier.
 * UpdateWeaponRandomProperty turns that string into colored rich text. Upgrading spends coins and
 * appends a code at every fifth level up to 50. Rerolling spends diamonds, builds a candidate
 * string into newWeaponProperty, and shows it in a separate text until the player saves or
 * discards it. Init must run before Start, because Start and Update read the fields it sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponPropertyView : MonoBehaviour
{
    /// <summary>
    /// Indexed by weaponID in Start, so it needs a sprite for every ID that can be passed to Init
    /// (0 to 5 in the other tables).
    /// </summary>
    public Sprite[] weaponIcon;

    /// <summary>
    /// The code only reads components from these objects: Image from the icon object and Text from
    /// the label objects. Each referenced object must carry that component, or GetComponent returns
    /// null and the assignment throws.
    /// </summary>
    public GameObject weaponIconObj;
    public GameObject weaponNameText;
    public GameObject weaponDesText;
    public GameObject weaponNormalPropertyText;
    public GameObject weaponRandomPropertyText;
    public GameObject upgradeButton;
    public GameObject upgradeMaxLvButton;
    public GameObject upgradeCostCoinText;
    public GameObject randomAllCostDiamondText;
    public GameObject randomOneCostDiamondText;

    /// <summary>
    /// These objects are toggled as a group to switch between the normal view and the reroll
    /// preview. The preview text replaces the current trait text, and the reroll area replaces the
    /// upgrade area and the close button.
    /// </summary>
    public GameObject newRandomPropertyText;
    public GameObject upgradeButtonArea;
    public GameObject randomButtonArea;
    public GameObject closeButton;

    /// <summary>
    /// weaponName, weaponDes and weaponNormalProperty are all indexed by weaponID and share one
    /// order. Adding a weapon means adding an entry at the same index in each array, in weaponIcon,
    /// and in the per-ID branches of CreateAProperty.
    /// </summary>
    private string[] weaponName = { "开天斧", "国王权杖", "干将剑", "莫邪剑", "死神镰刀", "暗影之刃" };
    private string[] weaponDes = {
        "盘古开天辟地所使用的武器，相传除盘古外无人可拿起。你能使用只是因为这是后人仿制的装饰品",
        "象征着最高王权的用具，唯有最贤良勇敢的国王才可使用。然而这把只是在某宝上淘来的低仿模型",
        "十大名剑之一，和莫邪剑相依，相传无人能将这两把剑分开。现在只要你止步150关前，你就成功让他们分开了",
        "十大名剑之一，和干将剑相依，相传无人能将这两把剑分开。果然你也无法阻止这种神秘力量",
        "死神收割灵魂所使用的巨大镰刀。这把镰刀虽不是死神使用的，但因为够巨大，依然被叫做死神镰刀",
        "任何武器都有着自身的极限，神器也不例外。但这把小匕首在作者的加持下，拥有了逆袭的无限可能"
    };

    /// <summary>
    /// Entry 5 describes the weapon that UpdateUpgradeButton exempts from the level-50 cap.
    /// </summary>
    private string[] weaponNormalProperty = {
        "6%概率触发300%伤害的旋风斩",
        "6%概率触发300%伤害的十字斩",
        "6%概率发出3条300%伤害的横向激光",
        "6%概率发出3条300%伤害的纵向激光",
        "6%概率触发300%伤害的八方斩",
        "可突破武器等级限制"
    };

    /// <summary>
    /// Source and sink for all persistent values: levels, trait strings, coins and diamonds are
    /// read from it and written back through its Update* methods.
    /// </summary>
    private FightControl fightControl;
    private int weaponID;
    private int weaponLv;
    /// <summary>
    /// Concatenated three-character trait codes, e.g. "011123" is two traits: type 01 tier 1, then
    /// type 12 tier 3. Its length divided by 3 is the number of stored traits.
    /// </summary>
    private string weaponProperty;
    /// <summary>
    /// Holds the last reroll result between ClickRandomPropertyButton and a save. It is committed
    /// only by ClickSaveNewPropertyButton, and discarding leaves it unused.
    /// </summary>
    private string newWeaponProperty;
    /// <summary>
    /// Recomputed by UpdateUpgradeCostCoin after every level change. It is read both by
    /// ClickUpgradeButton for the check and by Update for the label color.
    /// </summary>
    private int upgradeCostCoin;
    private int randomAllPropertyCostDiamond;
    private int randomOnePropertyCostDiamond;

    /// <summary>
    /// Caches the weapon's state and fixes the reroll prices. It does not touch the UI, so Start
    /// must still run afterwards to populate the panel.
    /// </summary>
    public void Init(FightControl _fightControl, int _weaponID)
    {
        fightControl = _fightControl;
        weaponID = _weaponID;
        weaponLv = fightControl.GetWeaponLv(_weaponID);
        weaponProperty = fightControl.GetWeaponProperty(_weaponID);
        // ID 0 is special-cased because the 20-per-ID formula would make its full reroll free.
        if (_weaponID == 0)
        {
            randomAllPropertyCostDiamond = 10;
        }
        else
        {
            // For example, ID 3 costs 20 * 3 = 60 diamonds to reroll all traits, and ID 5 costs
            // 100.
            randomAllPropertyCostDiamond = 20 * _weaponID;
        }
        // Rerolling a single trait has a flat price for every weapon. For IDs 0 to 4 it is higher
        // than the full reroll.
        randomOnePropertyCostDiamond = 100;
    }

    /// <summary>
    /// Level 0 shows the bare name. Any other level appends "+" and the number, e.g. level 7 gives
    /// name + "+7".
    /// </summary>
    void UpdateWeaponNameText()
    {
        string weaponNameString = weaponName[weaponID];
        if (weaponLv != 0)
        {
            weaponNameString = weaponNameString + "+" + weaponLv;
        }
        weaponNameText.GetComponent<Text>().text = weaponNameString;
    }

    /// <summary>
    /// Shows the attack value derived from ID and level, followed by the weapon's fixed skill line.
    /// </summary>
    void UpdateWeaponNormalProperty()
    {
        int weaponAtk = 0;
        if (weaponLv == 0)
        {
            // At level 0 the attack is 2^ID, e.g. ID 2 gives 4.
            weaponAtk = (int)Mathf.Pow(2, weaponID);
        }
        else
        {
            // From level 1 the base doubles and scales linearly with level. ID 2 at level 3 gives
            // 2^3 * 3 = 24, so going from level 0 to level 1 already doubles the value.
            weaponAtk = (int)Mathf.Pow(2, weaponID + 1) * weaponLv;
        }
        string weaponNormalPropertyString = "攻击 " + weaponAtk + "\n";
        weaponNormalPropertyString = weaponNormalPropertyString + weaponNormalProperty[weaponID];
        weaponNormalPropertyText.GetComponent<Text>().text = weaponNormalPropertyString;
    }

    /// <summary>
    /// Renders a trait string into the given Text object. It is used both for the saved traits and
    /// for the reroll preview, which is why the string and target are parameters rather than
    /// fields. The number of traits shown depends on the current weaponLv, not only on the string.
    /// </summary>
    void UpdateWeaponRandomProperty(GameObject _weaponPropertyTextObj,string _weaponProperty)
    {
        // One color per tier label: B for tier 1, A for tier 2, S for tier 3. Only the tier letter
        // is wrapped, not the trait text.
        string colorBStart = "<color=#adf426>";
        string colorBEnd = "</color>";
        string colorAStart = "<color=#7ce9ff>";
        string colorAEnd = "</color>";
        string colorSStart = "<color=#ff0000>";
        string colorSEnd = "</color>";
        string weaponRandomPropertyString = "";
        // Shows one trait per five levels, capped by how many codes the string holds. For example,
        // level 12 with a nine-character string gives min(2, 3) = 2, and the third code stays
        // hidden until level 15.
        int weaponPropertyNum = Mathf.Min(weaponLv/5, _weaponProperty.Length/3);
        // With no visible traits a placeholder text is shown instead. The loop below then does
        // nothing.
        if (weaponPropertyNum == 0)
        {
            weaponRandomPropertyString = "无";
        }
        for (int i = 0; i < weaponPropertyNum; i++)
        {
            // The newline is added before each trait except the first, so there is no trailing
            // newline.
            if (i != 0)
            {
                weaponRandomPropertyString = weaponRandomPropertyString + "\n";
            }
            int num;
            // The first two characters of each three-character slot are the trait type, e.g. "123"
            // at slot 0 gives type 12. A slot that is not numeric makes int.Parse throw.
            num = int.Parse(_weaponProperty.Substring(3 * i, 2));
            // Types 1 to 3 are weapon-wide or hero traits. For the two-digit types, the tens digit
            // picks one of the five skills (weapon IDs 0 to 4) and the units digit picks trigger
            // chance, damage, or area/count. An unknown type or tier appends nothing, but the
            // separating newline is still added.
            switch (num)
            {
                case 1:
                    // The third character of the slot is the tier, 1 to 3, and it picks both the
                    // bonus size and the colored grade letter.
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "该武器攻击+6%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "该武器攻击+12%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "该武器攻击+20%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 2:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "英雄移动速度+3%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "英雄移动速度+6%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "英雄移动速度+10%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                // Type 3 only has a tier-3 form. This matches CreateAProperty, which only produces
                // "033" from its tier-3 tables.
                case 3:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "英雄数量+1" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 11:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩触发概率+2%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩触发概率+4%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩触发概率+6%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 12:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩伤害系数+100%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩伤害系数+200%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩伤害系数+300%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 13:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩范围+10%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩范围+20%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "旋风斩范围+30%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 21:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩触发概率+2%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩触发概率+4%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩触发概率+6%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 22:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩伤害系数+100%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩伤害系数+200%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩伤害系数+300%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 23:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩范围+10%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩范围+20%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "十字斩范围+30%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 31:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光触发概率+2%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光触发概率+4%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光触发概率+6%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 32:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光伤害系数+100%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光伤害系数+200%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光伤害系数+300%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                // For the laser skills the third stat is a count bonus rather than an area bonus,
                // adding 1 to 3 lines by tier.
                case 33:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光条数+1" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光条数+2" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "横向激光条数+3" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 41:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光触发概率+2%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光触发概率+4%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光触发概率+6%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 42:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光伤害系数+100%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光伤害系数+200%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光伤害系数+300%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 43:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光条数+1" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光条数+2" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "纵向激光条数+3" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 51:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩触发概率+2%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩触发概率+4%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩触发概率+6%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 52:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩伤害系数+100%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩伤害系数+200%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩伤害系数+300%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
                case 53:
                    num = int.Parse(_weaponProperty.Substring(3 * i + 2, 1));
                    switch (num)
                    {
                        case 1:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩范围+10%" + colorBStart + "（B）" + colorBEnd;
                            break;
                        case 2:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩范围+20%" + colorAStart + "（A）" + colorAEnd;
                            break;
                        case 3:
                            weaponRandomPropertyString = weaponRandomPropertyString + "八方斩范围+30%" + colorSStart + "（S）" + colorSEnd;
                            break;
                    }
                    break;
            }
        }

        _weaponPropertyTextObj.GetComponent<Text>().text = weaponRandomPropertyString;
    }

    /// <summary>
    /// Swaps in the max-level button at exactly level 50. Weapon 5 is exempt and always keeps the
    /// normal upgrade button, so it can level past 50.
    /// </summary>
    void UpdateUpgradeButton()
    {
        if (weaponLv == 50 && weaponID != 5)
        {
            upgradeButton.SetActive(false);
            upgradeMaxLvButton.SetActive(true);
        }
        else
        {
            upgradeButton.SetActive(true);
            upgradeMaxLvButton.SetActive(false);
        }
    }

    void UpdateUpgradeCostCoin()
    {
        // Let n = weaponID * 50 + weaponLv + 1, the level being bought counted across weapons. The
        // cost is ceil(n * 5 * n * 0.2), which is n squared. For example, ID 1 at level 9 gives n
        // = 60 and a cost of 3600 coins. Each higher ID therefore starts where the previous one's
        // level 50 left off.
        upgradeCostCoin = Mathf.CeilToInt((float)((weaponID * 50 + weaponLv + 1) * 5 * (weaponID * 50 + weaponLv + 1) * 0.2));
        upgradeCostCoinText.GetComponent<Text>().text = upgradeCostCoin.ToString();
    }

    void UpdateRandomPropertyCostDiamond()
    {
        // Reroll prices are fixed in Init, so these labels are set once in Start and never
        // refreshed.
        randomAllCostDiamondText.GetComponent<Text>().text = randomAllPropertyCostDiamond.ToString();
        randomOneCostDiamondText.GetComponent<Text>().text = randomOnePropertyCostDiamond.ToString();
    }

    /// <summary>
    /// Builds a reroll candidate that always differs from the current weaponProperty. With isAll it
    /// generates newPropertyNum fresh codes. Otherwise it replaces one randomly chosen slot and
    /// keeps the others. The result has newPropertyNum codes.
    /// </summary>
    string CreateNewRandomProperty(int _weaponID,int newPropertyNum, bool isAll)
    {
        // Seeding with the current value forces at least one pass through the loop. Retrying until
        // the result differs guarantees the player never pays for an unchanged outcome.
        string tempWeaponNewProperty = weaponProperty;
        while (tempWeaponNewProperty == weaponProperty)
        {
            tempWeaponNewProperty = "";
            if (isAll == true)
            {
                for (int i = 0; i < newPropertyNum; i++)
                {
                    tempWeaponNewProperty = tempWeaponNewProperty + CreateAProperty(_weaponID);
                }
            }
            else
            {
                // Picks a slot from 0 to newPropertyNum - 1, because the int overload of
                // Random.Range excludes the upper bound.
                int index = Random.Range(0, newPropertyNum);
                // Copies the codes before the chosen slot. For index 0 this is an empty substring.
                tempWeaponNewProperty = tempWeaponNewProperty + weaponProperty.Substring(0, 3 * index);
                tempWeaponNewProperty = tempWeaponNewProperty + CreateAProperty(_weaponID);
                // The last slot has nothing after it, so the suffix copy is skipped. For example,
                // with "011123", newPropertyNum 2 and index 1, the result is "011" plus a new
                // code.
                if(index< newPropertyNum - 1)
                {
                    // Copies the codes after the chosen slot, up to newPropertyNum codes in total.
                    // Any codes stored beyond that count are dropped from the candidate.
                    tempWeaponNewProperty = tempWeaponNewProperty + weaponProperty.Substring(3 * (index+1), 3 * (newPropertyNum - index - 1));
                }
            }
        }
        return tempWeaponNewProperty;
    }

    /// <summary>
    /// Rolls one trait code for the given weapon. A random number picks the tier, then a uniform
    /// pick within that weapon's table for the tier picks the code.
    /// </summary>
    string CreateAProperty(int _weaponID)
    {
        // The tables come in threes per weapon, tier 3, then 2, then 1. Each contains the general
        // weapon codes (01, 02, and 03 at tier 3) plus that weapon's own skill codes with the
        // matching tens digit, e.g. 11 to 13 for ID 0 and 51 to 53 for ID 4.
        string[] spellB1Property = new string[] { "013", "023", "033", "113", "123", "133" };
        string[] spellB2Property = new string[] { "012", "022", "112", "122", "132" };
        string[] spellB3Property = new string[] { "011", "021", "111", "121", "131" };
        string[] spellB4Property = new string[] { "013", "023", "033", "213", "223", "233" };
        string[] spellB5Property = new string[] { "012", "022", "212", "222", "232" };
        string[] spellB6Property = new string[] { "011", "021", "211", "221", "231" };
        string[] spellB7Property = new string[] { "013", "023", "033", "313", "323", "333" };
        string[] spellB8Property = new string[] { "012", "022", "312", "322", "332" };
        string[] spellB9Property = new string[] { "011", "021", "311", "321", "331" };
        string[] spellB10Property = new string[] { "013", "023", "033", "413", "423", "433" };
        string[] spellB11Property = new string[] { "012", "022", "412", "422", "432" };
        string[] spellB12Property = new string[] { "011", "021", "411", "421", "431" };
        string[] spellB13Property = new string[] { "013", "023", "033", "513", "523", "533" };
        string[] spellB14Property = new string[] { "012", "022", "512", "522", "532" };
        string[] spellB15Property = new string[] { "011", "021", "511", "521", "531" };
        // Weapon 5 has no skill of its own, so its tables hold only the general codes.
        string[] playerProperty = new string[] { "013", "023", "033" };
        string[] playerB1Property = new string[] { "012", "022" };
        string[] playerB2Property = new string[] { "011", "021" };
        string weaponNewProperty = "";
        // The float overload of Random.Range includes both ends, giving roughly 20% tier 3, 30%
        // tier 2 and 50% tier 1 from the thresholds below.
        float f = Random.Range(0f, 1f);
        if (f <= 0.2f)
        {
            // Tier 3 branch: uses each weapon's first table.
            if (_weaponID == 0)
            {
                weaponNewProperty = weaponNewProperty + spellB1Property[Random.Range(0, spellB1Property.Length)];
            }
            else if (_weaponID == 1)
            {
                weaponNewProperty = weaponNewProperty + spellB4Property[Random.Range(0, spellB4Property.Length)];
            }
            else if (_weaponID == 2)
            {
                weaponNewProperty = weaponNewProperty + spellB7Property[Random.Range(0, spellB7Property.Length)];
            }
            else if (_weaponID == 3)
            {
                weaponNewProperty = weaponNewProperty + spellB10Property[Random.Range(0, spellB10Property.Length)];
            }
            else if (_weaponID == 4)
            {
                weaponNewProperty = weaponNewProperty + spellB13Property[Random.Range(0, spellB13Property.Length)];
            }
            else if (_weaponID == 5)
            {
                weaponNewProperty = weaponNewProperty + playerProperty[Random.Range(0, playerProperty.Length)];
            }
        }
        else if (f <= 0.5f)
        {
            // Tier 2 branch: uses each weapon's second table.
            if (_weaponID == 0)
            {
                weaponNewProperty = weaponNewProperty + spellB2Property[Random.Range(0, spellB2Property.Length)];
            }
            else if (_weaponID == 1)
            {
                weaponNewProperty = weaponNewProperty + spellB5Property[Random.Range(0, spellB5Property.Length)];
            }
            else if (_weaponID == 2)
            {
                weaponNewProperty = weaponNewProperty + spellB8Property[Random.Range(0, spellB8Property.Length)];
            }
            else if (_weaponID == 3)
            {
                weaponNewProperty = weaponNewProperty + spellB11Property[Random.Range(0, spellB11Property.Length)];
            }
            else if (_weaponID == 4)
            {
                weaponNewProperty = weaponNewProperty + spellB14Property[Random.Range(0, spellB14Property.Length)];
            }
            else if (_weaponID == 5)
            {
                weaponNewProperty = weaponNewProperty + playerB1Property[Random.Range(0, playerB1Property.Length)];
            }
        }
        else
        {
            // Tier 1 branch, the remaining probability: uses each weapon's third table.
            if (_weaponID == 0)
            {
                weaponNewProperty = weaponNewProperty + spellB3Property[Random.Range(0, spellB3Property.Length)];
            }
            else if (_weaponID == 1)
            {
                weaponNewProperty = weaponNewProperty + spellB6Property[Random.Range(0, spellB6Property.Length)];
            }
            else if (_weaponID == 2)
            {
                weaponNewProperty = weaponNewProperty + spellB9Property[Random.Range(0, spellB9Property.Length)];
            }
            else if (_weaponID == 3)
            {
                weaponNewProperty = weaponNewProperty + spellB12Property[Random.Range(0, spellB12Property.Length)];
            }
            else if (_weaponID == 4)
            {
                weaponNewProperty = weaponNewProperty + spellB15Property[Random.Range(0, spellB15Property.Length)];
            }
            else if (_weaponID == 5)
            {
                weaponNewProperty = weaponNewProperty + playerB2Property[Random.Range(0, playerB2Property.Length)];
            }
        }
        // An ID outside 0 to 5 matches no branch and returns an empty string, which adds nothing
        // to the trait string.
        return weaponNewProperty;
    }

    /// <summary>
    /// Charges coins and raises the level by one. The same changes are made both in FightControl
    /// and in the local copies, so the panel stays in sync without re-reading FightControl.
    /// </summary>
    public void ClickUpgradeButton()
    {
        // Only the balance is checked here. The max-level case is handled by hiding this button,
        // so the handler itself does not check the level.
        if (fightControl.GetCoinNum() < upgradeCostCoin)
        {
            fightControl.ShowMsg("金币数量不足");
        }
        else
        {
            fightControl.UpdateCoinNum(-upgradeCostCoin);
            fightControl.UpdateWeaponLv(weaponID, 1);
            // The local level must be incremented before the refreshes below, since they all read
            // weaponLv.
            weaponLv++;
            UpdateUpgradeButton();
            UpdateWeaponNameText();
            UpdateWeaponNormalProperty();
            // Recomputes the price for the next level, e.g. ID 0 going from level 4 to 5 moves the
            // price from n = 5 (25 coins) to n = 6 (36 coins).
            UpdateUpgradeCostCoin();
            // Adds a trait on reaching levels 5, 10, and so on up to 50, so at most ten are earned
            // this way. Weapon 5 gains no more traits past level 50.
            if (weaponLv % 5 == 0 && weaponLv <= 50)
            {
                weaponProperty = weaponProperty + CreateAProperty(weaponID);
                fightControl.UpdateWeaponProperty(weaponID, weaponProperty);
                // The trait text is only redrawn when a trait is added. Between multiples of five
                // the count shown, weaponLv / 5, cannot change.
                UpdateWeaponRandomProperty(weaponRandomPropertyText, weaponProperty);
            }
        }
    }

    public void ClickUpgradeMaxLvButton()
    {
        fightControl.ShowMsg("该武器已满级");
    }

    /// <summary>
    /// Reroll entry point. Depending on isAll it charges the full or single price, then switches
    /// the panel into preview mode showing the candidate traits.
    /// </summary>
    public void ClickRandomPropertyButton(bool isAll)
    {
        int costDiamond = 0;
        if (isAll == true)
        {
            costDiamond = randomAllPropertyCostDiamond;
        }
        else
        {
            costDiamond = randomOnePropertyCostDiamond;
        }
        // The level check comes before the balance check and the charge, so a weapon with no
        // traits is never charged.
        if (weaponLv < 5)
        {
            fightControl.ShowMsg("该武器强化到+5后才可以使用该功能");
        }
        else if(fightControl.GetDiamondNum() < costDiamond)
        {
            fightControl.ShowMsg("钻石数量不足");
        }
        else
        {
            // Diamonds are deducted before the candidate exists and are not returned by
            // ClickNotSaveNewPropertyButton.
            fightControl.UpdateDiamondNum(-costDiamond);
            
            // Rerolls as many traits as the level has earned, capped at the ten that upgrades can
            // grant. For example, level 23 gives 4, and level 60 on weapon 5 gives 10.
            int num = Mathf.Min(weaponLv / 5, 10);
            newWeaponProperty = CreateNewRandomProperty(weaponID, num, isAll);
            UpdateWeaponRandomProperty(newRandomPropertyText, newWeaponProperty);
            // Hides the close button during the preview, so the panel can only be left through
            // save or discard, each of which restores the normal layout.
            weaponRandomPropertyText.SetActive(false);
            newRandomPropertyText.SetActive(true);
            upgradeButtonArea.SetActive(false);
            randomButtonArea.SetActive(true);
            closeButton.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the whole panel object. Any unsaved preview is lost and FightControl is unaffected.
    /// </summary>
    public void ClickCloseButton()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Commits the preview: the candidate becomes the stored trait string, is written to
    /// FightControl, is redrawn into the normal text, and the normal layout is restored.
    /// </summary>
    public void ClickSaveNewPropertyButton()
    {
        weaponProperty = newWeaponProperty;
        fightControl.UpdateWeaponProperty(weaponID, weaponProperty);
        UpdateWeaponRandomProperty(weaponRandomPropertyText, weaponProperty);
        weaponRandomPropertyText.SetActive(true);
        newRandomPropertyText.SetActive(false);
        upgradeButtonArea.SetActive(true);
        randomButtonArea.SetActive(false);
        closeButton.SetActive(true);
    }

    /// <summary>
    /// Restores the normal layout without writing anything. weaponProperty and the current trait
    /// text remain as they were before the reroll.
    /// </summary>
    public void ClickNotSaveNewPropertyButton()
    {
        weaponRandomPropertyText.SetActive(true);
        newRandomPropertyText.SetActive(false);
        upgradeButtonArea.SetActive(true);
        randomButtonArea.SetActive(false);
        closeButton.SetActive(true);
    }

    /// <summary>
    /// While the touch is held, the saved traits are shown in place of the preview. Releasing
    /// switches back. Only the two texts are swapped, and the button areas stay in preview mode.
    /// </summary>
    public void TouchShowOldProperty(bool isTouchDown)
    {
        if (isTouchDown == true)
        {
            weaponRandomPropertyText.SetActive(true);
            newRandomPropertyText.SetActive(false);
        }
        else
        {
            weaponRandomPropertyText.SetActive(false);
            newRandomPropertyText.SetActive(true);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Icon and description depend only on the weapon ID, so they are set once here and never
        // refreshed.
        weaponIconObj.GetComponent<Image>().sprite = weaponIcon[weaponID];
        weaponDesText.GetComponent<Text>().text = weaponDes[weaponID];

        // First fill of every dynamic element. After this, each click handler refreshes only the
        // parts it changes.
        UpdateWeaponNameText();
        UpdateWeaponNormalProperty();
        UpdateWeaponRandomProperty(weaponRandomPropertyText, weaponProperty);
        UpdateUpgradeCostCoin();
        UpdateRandomPropertyCostDiamond();
        UpdateUpgradeButton();
    }

    // Update is called once per frame
    void Update()
    {
        // Colors each cost label by whether the current balance covers it: a warning color when
        // short, white otherwise. It is polled every frame so the labels follow balance changes
        // made outside this panel.
        if (fightControl.GetCoinNum() < upgradeCostCoin)
        {
            upgradeCostCoinText.GetComponent<Text>().color = new Color32(235, 106, 44, 255);
        }
        else
        {
            upgradeCostCoinText.GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }

        if (fightControl.GetDiamondNum() < randomAllPropertyCostDiamond)
        {
            randomAllCostDiamondText.GetComponent<Text>().color = new Color32(235, 106, 44, 255);
        }
        else
        {
            randomAllCostDiamondText.GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }

        if (fightControl.GetDiamondNum() < randomOnePropertyCostDiamond)
        {
            randomOneCostDiamondText.GetComponent<Text>().color = new Color32(235, 106, 44, 255);
        }
        else
        {
            randomOneCostDiamondText.GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }
    }
}
