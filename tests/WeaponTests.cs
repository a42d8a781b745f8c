/*
 * Exercises the weapon tab: the card list and unlocking, the panel's texts and cost colours,
 * upgrading, and rerolling traits. OpenPanel opens a card's panel. B, A and S build the expected
 * trait line for tiers 1, 2 and 3, the last digit of each three-character code. Traits are saved
 * as one string under weaponProperty[i], and the panel lists one trait for every five weapon
 * levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

//工作 9 到 12：武器列表与解锁、武器面板、武器升级、特性重随，以及它们依赖的规则
public class WeaponTests
{
    /// <summary>
    /// Cost texts show orange when the balance can't pay and white when it can.
    /// </summary>
    static readonly Color Orange = new Color32(235, 106, 44, 255);
    static readonly Color White = new Color32(255, 255, 255, 255);

    //打开第 n 张卡片的面板
    static GameObject OpenPanel(int n = 1)
    {
        Play.Press("weaponTabButton");
        // A card shows either the look button or the upgrade button. Scene.Press returns false
        // when the first is absent, so the second is tried.
        if (!Scene.Press("buttonLookObj", n)) Play.Press("buttonCanUpgadeObj", n);
        return Play.All("weaponPropertyView(Clone)")[0];
    }

    static string B(string s) { return s + "<color=#adf426>（B）</color>"; }
    static string A(string s) { return s + "<color=#7ce9ff>（A）</color>"; }
    static string S(string s) { return s + "<color=#ff0000>（S）</color>"; }

    [Fact]
    public void UnlockingTheNextWeaponNamesItAddsALockedCardAndCountsItsAttack()
    {
        Play.Start();
        Play.Press("weaponTabButton");
        Assert.Equal(new[] { "开天斧", "关卡50解锁" }, Play.Texts("weaponNameText"));
        Assert.True(Play.Shows("buttonLookObj") && !Play.Shows("buttonCanUpgadeObj") && !Play.Shows("buttonUnlockObj"));
        Play.Press("buttonUnlockBlackObj");
        Assert.Contains("关卡50解锁", Play.Messages());

        // At stage 50 the second card becomes unlockable.
        Play.Start("nowStage", 50, "coinNum", 1);
        Play.Press("weaponTabButton");
        Assert.True(Play.Shows("buttonCanUpgadeObj") && !Play.Shows("buttonLookObj") && !Play.Shows("buttonUnlockBlackObj"));
        Play.Press("buttonUnlockObj");
        Assert.Equal(new[] { "开天斧", "国王权杖", "关卡100解锁" }, Play.Texts("weaponNameText"));
        Assert.Equal(2, PlayerPrefs.GetInt("weaponNum", 0));
        // Hits of 3 instead of the fresh-start 1 show that the new weapon's attack is in use.
        Assert.True(Play.RunUntil(30, () => Play.Texts("hurt(Clone)").Contains("3")));
    }

    [Fact]
    public void EachUnlockAddsTheNextLockedCardUpToSixCards()
    {
        Play.Start("nowStage", 250);
        Play.Press("weaponTabButton");
        for (int i = 0; i < 5; i++)
        {
            Play.Press("buttonUnlockObj");
            // Each unlock adds a weapon plus, until the sixth, a new locked card: 3, 4, 5, 6
            // cards, then still 6 once the sixth is unlocked.
            Assert.Equal(System.Math.Min(i + 3, 6), Play.All("weaponNameText").Count);
        }
        Assert.Equal(new[] { "开天斧", "国王权杖", "干将剑", "莫邪剑", "死神镰刀", "暗影之刃" }, Play.Texts("weaponNameText"));
        Assert.False(Play.Shows("buttonUnlockObj") || Play.Shows("buttonUnlockBlackObj"));
        Assert.Equal(6, PlayerPrefs.GetInt("weaponNum", 0));
    }

    [Fact]
    public void LookButtonOpensThePanelWithCostsColouredByBalance()
    {
        Play.Start();
        GameObject panel = OpenPanel();
        Assert.Equal("WeaponPropertyViewArea", panel.transform.parent.gameObject.name);
        Assert.Equal("weaponIcon1", Play.All("weaponIconObj", panel)[0].GetComponent<Image>().sprite.name);
        Assert.Equal("开天斧", Play.Text("weaponNameText", panel));
        Assert.StartsWith("盘古开天辟地", Play.Text("weaponDesText", panel));
        // A level-0 weapon shows attack 1 and its base skill. With no counted traits the trait
        // text is 无.
        Assert.Equal("攻击 1\n6%概率触发300%伤害的旋风斩", Play.Text("weaponNormalPropertyText", panel));
        Assert.Equal("无", Play.Text("weaponRandomPropertyText", panel));
        string[] costs = { "upgradeCostCoinText", "randomAllCostDiamondText", "randomOneCostDiamondText" };
        // Level-0 prices are 1 coin to upgrade, 10 diamonds for a full reroll and 100 for one
        // slot. All show orange on empty balances.
        Assert.Equal(new[] { "1", "10", "100" }, System.Array.ConvertAll(costs, c => Play.Text(c, panel)));
        Assert.All(costs, c => Assert.Equal(Orange, Play.All(c, panel)[0].GetComponent<Text>().color));
        Play.Press("closeButton");
        Assert.False(Play.Shows("weaponPropertyView(Clone)"));

        panel = OpenPanel();
        // 1 coin and 100 diamonds meet each cost exactly; the short wait lets the panel recolour.
        Scene.fightControl.UpdateCoinNum(1);
        Scene.fightControl.UpdateDiamondNum(100);
        Scene.Wait(0.1);
        Assert.All(costs, c => Assert.Equal(White, Play.All(c, panel)[0].GetComponent<Text>().color));
    }

    [Fact]
    public void PanelWritesEachTraitTypeAndTierOneLineForEveryFiveLevels()
    {
        // At level 50 all ten traits show in saved order: 011 is B-tier attack +6%, 022 A-tier
        // speed +6%, 033 S-tier hero count +1.
        Play.Start("weaponLv[0]", 50, "weaponProperty[0]", "011022033113121132213222231312");
        Assert.Equal(string.Join("\n", B("该武器攻击+6%"), A("英雄移动速度+6%"), S("英雄数量+1"), S("旋风斩触发概率+6%"),
            B("旋风斩伤害系数+100%"), A("旋风斩范围+20%"), S("十字斩触发概率+6%"), A("十字斩伤害系数+200%"),
            B("十字斩范围+10%"), A("横向激光触发概率+4%")), Play.Text("weaponRandomPropertyText", OpenPanel()));
        Play.Start("weaponLv[0]", 50, "weaponProperty[0]", "323333413421432523511532013021");
        Assert.Equal(string.Join("\n", S("横向激光伤害系数+300%"), S("横向激光条数+3"), S("纵向激光触发概率+6%"), B("纵向激光伤害系数+100%"),
            A("纵向激光条数+2"), S("八方斩伤害系数+300%"), B("八方斩触发概率+2%"), A("八方斩范围+20%"),
            S("该武器攻击+20%"), B("英雄移动速度+3%")), Play.Text("weaponRandomPropertyText", OpenPanel()));
        // Level 12 counts two of the three saved traits, so 033 is not listed.
        Play.Start("weaponLv[0]", 12, "weaponProperty[0]", "012023033");
        Assert.Equal(A("该武器攻击+12%") + "\n" + S("英雄移动速度+10%"), Play.Text("weaponRandomPropertyText", OpenPanel()));
        // Below level 5 no trait counts, even with one saved.
        Play.Start("weaponLv[0]", 4, "weaponProperty[0]", "011");
        Assert.Equal("无", Play.Text("weaponRandomPropertyText", OpenPanel()));
    }

    [Fact]
    public void UpgradeSpendsCoinsAndRaisesTheLevelOnPanelCardAndHeroes()
    {
        Play.Start();
        OpenPanel();
        // With no coins the first upgrade can't be paid.
        Play.Press("upgradeButton");
        Assert.Contains("金币数量不足", Play.Messages());

        Play.Start("coinNum", 100);
        GameObject panel = OpenPanel();
        Play.Press("upgradeButton");
        // The first upgrade costs 1 and the second 4, so 100 becomes 99 and then 95. The third
        // name is the open panel's.
        Assert.Equal("99", Play.Text("coinNumText"));
        Assert.Equal(new[] { "开天斧+1", "关卡50解锁", "开天斧+1" }, Play.Texts("weaponNameText"));
        Assert.Equal("4", Play.Text("upgradeCostCoinText", panel));
        Play.Press("upgradeButton");
        Assert.Equal("95", Play.Text("coinNumText"));
        Assert.StartsWith("攻击 4\n", Play.Text("weaponNormalPropertyText", panel));
        Assert.Equal(2, PlayerPrefs.GetInt("weaponLv[0]", 0));
        Assert.True(Play.RunUntil(30, () => Play.Texts("hurt(Clone)").Contains("4")));
    }

    [Fact]
    public void EveryFifthLevelAddsATraitAndFiftyIsTheMaxButForTheSixthWeapon()
    {
        Play.Start("coinNum", 25, "weaponLv[0]", 4);
        GameObject panel = OpenPanel();
        Play.Press("upgradeButton");
        // Reaching level 5 appends one random trait, so the save grows to three characters and a
        // coloured line appears.
        Assert.Contains("<color=", Play.Text("weaponRandomPropertyText", panel));
        Assert.Equal(3, PlayerPrefs.GetString("weaponProperty[0]", "").Length);

        // Nine traits at level 49; the step to 50 adds the tenth.
        Play.Start("coinNum", 2500, "weaponLv[0]", 49, "weaponProperty[0]", "011011011011011011011011011");
        panel = OpenPanel();
        Play.Press("upgradeButton");
        Assert.Equal(30, PlayerPrefs.GetString("weaponProperty[0]", "").Length);
        Assert.Equal(10, Play.Text("weaponRandomPropertyText", panel).Split('\n').Length);
        Assert.True(Play.Shows("upgradeMaxLvButton") && !Play.Shows("upgradeButton"));
        Play.Press("upgradeMaxLvButton");
        Assert.Contains("该武器已满级", Play.Messages());

        // The sixth weapon keeps its upgrade button at level 50, and its next level costs 90601.
        Play.Start("nowStage", 250, "weaponNum", 6, "weaponLv[5]", 50);
        panel = OpenPanel(6);
        Assert.True(Play.Shows("upgradeButton") && !Play.Shows("upgradeMaxLvButton"));
        Assert.Equal("90601", Play.Text("upgradeCostCoinText", panel));
    }

    [Fact]
    public void UpgradeAndRerollPricesFollowTheWeaponAndLevel()
    {
        // Prices follow weapon and level. Weapon 2 at level 9 costs 3600 coins and 20 for a full
        // reroll; weapon 4 at level 0 costs 22801 and 60. One slot costs 100 in both.
        Play.Start("weaponNum", 4, "weaponLv[1]", 9);
        GameObject panel = OpenPanel(2);
        Assert.Equal(new[] { "3600", "20", "100" }, new[] { Play.Text("upgradeCostCoinText", panel),
            Play.Text("randomAllCostDiamondText", panel), Play.Text("randomOneCostDiamondText", panel) });
        Play.Press("closeButton");
        panel = OpenPanel(4);
        Assert.Equal(new[] { "22801", "60", "100" }, new[] { Play.Text("upgradeCostCoinText", panel),
            Play.Text("randomAllCostDiamondText", panel), Play.Text("randomOneCostDiamondText", panel) });
    }

    [Fact]
    public void RerollShowsACandidateThatSaveStoresAndDiscardDrops()
    {
        Play.Start("diamondNum", 500);
        OpenPanel();
        // Below +5 both reroll buttons refuse with the same message.
        Play.Press("randomAllButton");
        Play.Press("randomOneButton");
        Assert.Equal(2, Play.Messages().FindAll(m => m == "该武器强化到+5后才可以使用该功能").Count);

        Play.Start("weaponLv[0]", 5, "weaponProperty[0]", "011", "diamondNum", 9);
        OpenPanel();
        Play.Press("randomAllButton");
        Assert.Contains("钻石数量不足", Play.Messages());

        Play.Start("weaponLv[0]", 5, "weaponProperty[0]", "011", "diamondNum", 20);
        GameObject panel = OpenPanel();
        string old = B("该武器攻击+6%");
        // The full reroll takes 20 down to 10. Its candidate replaces the current traits on
        // screen, and close and upgrade stay hidden until it is saved or discarded.
        Play.Press("randomAllButton");
        Assert.Equal("10", Play.Text("diamondNumText"));
        string candidate = Play.Text("newRandomPropertyText", panel);
        Assert.NotEqual(old, candidate);
        Assert.False(Play.Shows("weaponRandomPropertyText") || Play.Shows("closeButton") || Play.Shows("upgradeButton"));
        Assert.True(Play.Shows("saveButton") && Play.Shows("notSaveButton"));
        // showOldButton takes an argument: true shows the current traits, false the candidate.
        Assert.True(Scene.Press("showOldButton", 1, new object[] { true }));
        Assert.Equal(old, Play.Text("weaponRandomPropertyText", panel));
        Assert.False(Play.Shows("newRandomPropertyText"));
        Assert.True(Scene.Press("showOldButton", 1, new object[] { false }));
        Assert.Equal(candidate, Play.Text("newRandomPropertyText", panel));
        // Discarding keeps the saved 011 and does not refund the 10 diamonds.
        Play.Press("notSaveButton");
        Assert.Equal(old, Play.Text("weaponRandomPropertyText", panel));
        Assert.Equal("011", PlayerPrefs.GetString("weaponProperty[0]", ""));
        Assert.Equal("10", Play.Text("diamondNumText"));

        GameObject hero = Play.All("hero(Clone)")[0];
        // This second reroll spends the last 10 diamonds.
        Play.Press("randomAllButton");
        candidate = Play.Text("newRandomPropertyText", panel);
        Play.Press("saveButton");
        Assert.Equal(candidate, Play.Text("weaponRandomPropertyText", panel));
        Assert.NotEqual("011", PlayerPrefs.GetString("weaponProperty[0]", "011"));
        Assert.Equal(3, PlayerPrefs.GetString("weaponProperty[0]", "").Length);
        // Saving rebuilds the heroes, so the hero object taken earlier is gone.
        Assert.DoesNotContain(hero, Play.All("hero(Clone)"));
        Assert.True(Play.Shows("closeButton") && !Play.Shows("saveButton"));
    }

    [Fact]
    public void RerollCandidateChangesOneSlotOrAllSlotsFromTheWeaponsTables()
    {
        // Five traits, matching level 25.
        string saved = "011021111121131";
        Play.Start("weaponLv[0]", 25, "weaponProperty[0]", saved);
        WeaponPropertyView view = OpenPanel().GetComponent<WeaponPropertyView>();
        // The codes a full reroll of the first weapon is allowed to give.
        List<string> codes = new List<string> { "013", "023", "033", "113", "123", "133", "012", "022", "112", "122", "132", "011", "021", "111", "121", "131" };
        // Twenty rounds, because each candidate is random.
        for (int i = 0; i < 20; i++)
        {
            // For the first weapon's five slots, a one-slot reroll must change exactly one slot.
            string one = (string)Play.Call(view, "CreateNewRandomProperty", 0, 5, false);
            string all = (string)Play.Call(view, "CreateNewRandomProperty", 0, 5, true);
            Assert.Equal(15, one.Length);
            Assert.Equal(15, all.Length);
            // A full reroll must differ from the saved string as a whole.
            Assert.NotEqual(saved, all);
            int changed = 0;
            for (int slot = 0; slot < 5; slot++)
            {
                if (one.Substring(slot * 3, 3) != saved.Substring(slot * 3, 3)) changed++;
                Assert.Contains(all.Substring(slot * 3, 3), codes);
            }
            Assert.Equal(1, changed);
        }
    }
}
