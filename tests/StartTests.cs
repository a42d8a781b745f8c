/*
 * Checks what a fresh start shows, and that a second Scene.Start without wiping PlayerPrefs shows
 * what the first run wrote. The second test plays for coins and turns the music off before saving,
 * so those values come from the earlier run.
 */
using System;
using UnityEngine;
using Xunit;

//工作 1：开始时读取存档并显示
public class StartTests
{
    [Fact]
    public void FirstStartShowsFreshProgress()
    {
        FightControl fc = Play.Start();
        Assert.Equal("0", Play.Text("coinNumText"));
        Assert.Equal("0", Play.Text("diamondNumText"));
        Assert.Equal("关卡 1", Play.Text("stageText"));
        Assert.Equal("钻石<size=36>+60</size>", Play.Text(fc.shopTitleText));
        Assert.Equal("今日剩余<color=#FFED54>5</color>次", Play.Text(fc.shopLeftTimesText));
        Assert.Equal("5", Play.Text("shopRedDotText"));
        Assert.True(fc.musicOnButton.activeSelf && fc.GetComponent<AudioSource>().isPlaying);
        Assert.Single(Play.All("hero(Clone)"));
        // A wave has five or six monsters, each with its own HP bar.
        Assert.InRange(Play.All("monster(Clone)").Count, 5, 6);
        Assert.Equal(Play.All("monster(Clone)").Count, Play.All("hpBar").Count);
        Assert.False(Play.Shows("normalButCanFightBossButton") || Play.Shows("rankText") || Play.Shows("fightTimeBar"));
        Assert.Equal("英雄数量1→2", Play.Text(fc.heroLvUpTitleText));
        Play.Press("weaponTabButton");
        Assert.Equal(new[] { "开天斧", "关卡50解锁" }, Play.Texts("weaponNameText"));
    }

    [Fact]
    public void SecondStartShowsWhatTheFirstSaved()
    {
        // Four heroes are expected: heroAddLevel 2 gives three, and trait 033 on the level-5 first
        // weapon adds one. The title 3→4 counts only the bought level.
        Play.Start("nowStage", 7, "canFightBoss", 1, "diamondNum", 45, "heroAddLevel", 2,
            "shopDiamondAddLevel", 1, "shopDiamondLeftTime", 3, "shopBuyDay", DateTime.Now.Day,
            "weaponNum", 2, "weaponLv[0]", 5, "weaponProperty[0]", "033");
        Play.Press("settingTabButton");
        Play.Press("musicOnButton");
        // Coins come from fighting, for up to 60 seconds, so the saved coin count is one the game
        // wrote itself.
        Assert.True(Play.RunUntil(60, () => Play.Text("coinNumText") != "0"));
        string coins = Play.Text("coinNumText");
        PlayerPrefs.Save();

        // Calls Scene.Start directly rather than Play.Start, so the save is not cleared.
        FightControl fc = Scene.Start();
        Assert.Equal(coins, Play.Text("coinNumText"));
        Assert.Equal("45", Play.Text("diamondNumText"));
        Assert.Equal("关卡 7", Play.Text("stageText"));
        Assert.True(Play.Shows("normalButCanFightBossButton"));
        Assert.Equal(4, Play.All("hero(Clone)").Count);
        Assert.Equal("英雄数量3→4", Play.Text(fc.heroLvUpTitleText));
        Assert.Equal("钻石<size=36>+80</size>", Play.Text(fc.shopTitleText));
        Assert.Equal("今日剩余<color=#FFED54>3</color>次", Play.Text(fc.shopLeftTimesText));
        Assert.True(fc.musicOffButton.activeSelf && !fc.musicOnButton.activeSelf);
        Assert.False(fc.GetComponent<AudioSource>().isPlaying);
        Play.Press("weaponTabButton");
        // An upgraded card's name gains +level. With two weapons the locked card reads 关卡100解锁.
        Assert.Equal(new[] { "开天斧+5", "国王权杖", "关卡100解锁" }, Play.Texts("weaponNameText"));
    }
}
