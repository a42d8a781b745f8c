/*
 * Checks the hero-count upgrade, the ad diamond shop, the music switch and the tab bar, each test
 * starting from its own save through Play.Start. Costs, times left and cooldowns are read from the
 * shown texts and saved PlayerPrefs keys. The shop cooldown is set up by saving a past purchase
 * time in whole seconds.
 */
using System;
using UnityEngine;
using Xunit;

//工作 5 到 8：英雄数量升级、看广告领钻石、音乐、标签栏，以及它们依赖的规则
public class HeroShopTests
{
    [Fact]
    public void HeroCountUpgradeSpendsDiamondsForOneMoreHeroUpToLevelFive()
    {
        Play.Start();
        Play.Press("heroTabButton");
        Play.Press("heroLvUpButton");
        Assert.Contains("钻石不足", Play.Messages());
        Assert.Single(Play.All("hero(Clone)"));

        // At level 0 the upgrade costs 40, so 40 diamonds buy exactly one step. The next step,
        // shown as 80, doubles that.
        FightControl fc = Play.Start("diamondNum", 40);
        Assert.True(fc.heroLvUpRedDotObj.activeSelf);
        Play.Press("heroTabButton");
        Play.Press("heroLvUpButton");
        Assert.Equal("0", Play.Text("diamondNumText"));
        Assert.Equal(2, Play.All("hero(Clone)").Count);
        Assert.Equal("英雄数量2→3", Play.Text("heroLvUpTitleText"));
        Assert.Equal("80", Play.Text("heroLvUpCostDiamondNumText"));
        Assert.False(fc.heroLvUpRedDotObj.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("heroAddLevel", 0));

        //钻石花在别处（洗练）而不够升级时，红点隐藏
        fc = Play.Start("diamondNum", 45, "weaponLv[0]", 5, "weaponProperty[0]", "011");
        Assert.True(fc.heroLvUpRedDotObj.activeSelf);
        Play.Press("weaponTabButton");
        Play.Press("buttonLookObj");
        Play.Press("randomAllButton");
        Assert.Equal("35", Play.Text("diamondNumText"));
        Assert.False(fc.heroLvUpRedDotObj.activeSelf);

        // Level 5 is the top: the title shows six heroes with no arrow, the cost is hidden and
        // pressing only brings 已满级.
        Play.Start("heroAddLevel", 5, "diamondNum", 5000);
        Play.Press("heroTabButton");
        Assert.Equal("英雄数量6", Play.Text("heroLvUpTitleText"));
        Assert.True(Play.Shows("heroLvUpMaxLvText") && !Play.Shows("heroLvUpIconCostObj"));
        Play.Press("heroLvUpButton");
        Assert.Contains("已满级", Play.Messages());
        Assert.Equal(6, Play.All("hero(Clone)").Count);
    }

    /// <summary>
    /// Costs double per level (40, 80, 160, 320, 640). The red dot shows only once diamonds reach
    /// the cost, so 159 against 160 stays hidden. At level 5 no cost is read, and even 5000
    /// diamonds show no dot.
    /// </summary>
    [Theory]
    [InlineData(2, 159, "160", false)]
    [InlineData(2, 160, "160", true)]
    [InlineData(4, 640, "640", true)]
    [InlineData(5, 5000, null, false)]
    public void HeroUpgradeCostDoublesAndTheRedDotShowsWhenAffordable(int level, int diamonds, string cost, bool redDot)
    {
        FightControl fc = Play.Start("heroAddLevel", level, "diamondNum", diamonds);
        if (cost != null) Assert.Equal(cost, Play.Text(fc.heroLvUpCostDiamondNumText));
        Assert.Equal(redDot, fc.heroLvUpRedDotObj.activeSelf);
    }

    [Fact]
    public void WatchingAnAdDropsDiamondsAndStartsTheCooldown()
    {
        Play.Start();
        Play.Press("shopTabButton");
        Assert.Equal("钻石<size=36>+60</size>", Play.Text("shopTitleText"));
        Assert.Equal("今日剩余<color=#FFED54>5</color>次", Play.Text("shopLeftTimesText"));
        Assert.Equal("免费领取", Play.Text("shopButtonText"));
        Play.Press("shopButton");
        // The 60 diamonds arrive as drops, so the counter is polled.
        Assert.True(Play.RunUntil(2, () => Play.Text("diamondNumText") == "60"));
        // One claim raises the shop level, so the next reward reads +80 and four claims are left
        // today.
        Assert.Equal("钻石<size=36>+80</size>", Play.Text("shopTitleText"));
        Assert.Equal("今日剩余<color=#FFED54>4</color>次", Play.Text("shopLeftTimesText"));
        Assert.Equal("4", Play.Text("shopRedDotText"));
        // The cooldown starts at 30 seconds; a second may tick over before the read, so 00:29 is
        // also accepted.
        Assert.Contains(Play.Text("shopButtonText"), new[] { "00:30", "00:29" });
        Play.Press("shopButton");
        Assert.Contains("请等待冷却时间结束", Play.Messages());
        // Waiting past the drop time shows that the refused press added nothing.
        Scene.Wait(2);
        Assert.Equal("60", Play.Text("diamondNumText"));
        Assert.Equal(1, PlayerPrefs.GetInt("shopDiamondAddLevel", 0));
    }

    [Theory]
    [InlineData(10, "00:20", "00:19")]
    [InlineData(21, "00:09", "00:08")]
    [InlineData(40, "免费领取", "免费领取")]
    public void ShopButtonCountsDownThirtySecondsOfRealTime(int secondsAgo, string text, string oneSecondLater)
    {
        // Current UTC time in whole seconds: ticks minus a fixed offset, divided by 10,000,000
        // ticks per second, the scale used for shopBuyDateTime below.
        int now = (int)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000);
        // The purchase time is secondsAgo in the past: 10 s leaves 20 s of cooldown, 21 s leaves
        // 9, and 40 s is past the 30 s cooldown, so the button is free.
        Play.Start("shopCanBuy", 0, "shopBuyDateTime", now - secondsAgo);
        Assert.Contains(Play.Text(Scene.fightControl.shopButtonText), new[] { text, oneSecondLater });
    }

    [Fact]
    public void TimesLeftComeBackOnAnotherDay()
    {
        FightControl fc = Play.Start("shopBuyDay", DateTime.Now.Day, "shopDiamondLeftTime", 2);
        Assert.Equal("今日剩余<color=#FFED54>2</color>次", Play.Text(fc.shopLeftTimesText));
        // Day % 28 + 1 never equals today's day: 28 gives 1, 31 gives 4, and the rest give one
        // more. The save therefore looks like another day, and the count resets to 5 and is saved.
        fc = Play.Start("shopBuyDay", DateTime.Now.Day % 28 + 1, "shopDiamondLeftTime", 2);
        Assert.Equal("今日剩余<color=#FFED54>5</color>次", Play.Text(fc.shopLeftTimesText));
        Assert.Equal(5, PlayerPrefs.GetInt("shopDiamondLeftTime", 0));
    }

    [Fact]
    public void MusicButtonsSwitchTheMusicAndTheChoiceIsSaved()
    {
        FightControl fc = Play.Start();
        AudioSource music = fc.GetComponent<AudioSource>();
        Play.Press("settingTabButton");
        // musicOnButton shows while music plays; pressing it stops the music, swaps in
        // musicOffButton and saves 0.
        Play.Press("musicOnButton");
        Assert.False(music.isPlaying);
        Assert.True(Play.Shows("musicOffButton") && !Play.Shows("musicOnButton"));
        Assert.Equal(0, PlayerPrefs.GetInt("settingMusic", 1));
        Play.Press("musicOffButton");
        Assert.True(music.isPlaying);
        Assert.True(Play.Shows("musicOnButton") && !Play.Shows("musicOffButton"));
        Assert.Equal(1, PlayerPrefs.GetInt("settingMusic", 0));

        // A saved 0 keeps the music silent from the start.
        fc = Play.Start("settingMusic", 0);
        Assert.False(fc.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void EachTabButtonShowsItsTabAloneAndCloseHidesThemAll()
    {
        FightControl fc = Play.Start();
        GameObject[] tabs = { fc.heroTab, fc.weaponTab, fc.shopTab, fc.settingTab };
        string[] buttons = { "heroTabButton", "weaponTabButton", "shopTabButton", "settingTabButton" };
        // After each button press every tab is checked, so exactly its own tab is active.
        for (int i = 0; i < 4; i++)
        {
            Play.Press(buttons[i]);
            for (int j = 0; j < 4; j++) Assert.Equal(i == j, tabs[j].activeSelf);
        }
        Play.Press("closeTabButton");
        Assert.All(tabs, tab => Assert.False(tab.activeSelf));
    }
}
