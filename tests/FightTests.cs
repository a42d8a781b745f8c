/*
 * Drives the game's fight loop frame by frame through Play and Scene, and checks it by what is on
 * screen, in saved PlayerPrefs and in private fields read by reflection. Each test first calls
 * Play.Start with its own save keys. That wipes the previous save and reseeds the random numbers,
 * so tests share no progress. A test then either runs frames until a condition holds or waits a
 * fixed time with Scene.Wait. Weapon traits are saved as three-character codes strung together,
 * one code per trait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

//工作 2 到 4：打一波怪、特性与技能、挑战 BOSS，以及它们依赖的规则
public class FightTests
{
    [Fact]
    public void HeroesClearAWaveForCoinsAndANewWaveFollowsAfterOneSecond()
    {
        Play.Start();
        // The wave size counted before any fighting is also the coin total the last two asserts
        // expect.
        int wave = Play.All("monster(Clone)").Count;
        bool hurtShown = false, hitShown = false, barFell = false;
        // The flags latch with |= after every frame, so a hurt number, hit effect or lowered HP
        // bar seen on any single frame counts.
        Assert.True(Play.RunUntil(120, () => !Play.Shows("monster(Clone)"), delegate
        {
            hurtShown |= Play.Texts("hurt(Clone)").Contains("1");
            hitShown |= Play.Shows("hitEffect(Clone)");
            barFell |= Play.All("hpBar").Exists(bar => bar.GetComponent<Scrollbar>().size < 1);
        }));
        Assert.True(hurtShown && hitShown && barFell);
        Assert.True(Play.Shows("normalButCanFightBossButton"));
        // The two waits bracket the one-second gap: at 0.9 s there is still no monster, and by 1.1
        // s the next wave is on screen.
        Scene.Wait(0.9);
        Assert.False(Play.Shows("monster(Clone)"));
        Scene.Wait(0.2);
        Assert.True(Play.Shows("monster(Clone)"));
        // Coins arrive as drop pieces, so the counter is polled for up to two seconds rather than
        // read at once.
        Assert.True(Play.RunUntil(2, () => Play.Text("coinNumText") == wave.ToString()));
        Assert.Equal(wave, PlayerPrefs.GetInt("coinNum", 0));
    }

    [Fact]
    public void EachOpenWeaponCastsItsSkillAndTheSkillHurtsMonsters()
    {
        //五把武器各 10 条特性：伤害系数各不相同（4、5、6、7、9 倍），其余提高触发概率
        Play.Start("nowStage", 251, "weaponNum", 6,
            "weaponLv[0]", 50, "weaponProperty[0]", "121" + Repeat("113", 9),
            "weaponLv[1]", 50, "weaponProperty[1]", "222" + Repeat("213", 9),
            "weaponLv[2]", 50, "weaponProperty[2]", "323" + Repeat("313", 9),
            "weaponLv[3]", 50, "weaponProperty[3]", "423421" + Repeat("413", 8),
            "weaponLv[4]", 50, "weaponProperty[4]", "523523" + Repeat("513", 8));
        //攻击 = 2×50 + 4×50 + 8×50 + 16×50 + 32×50 + 32 = 3132
        string[] effects = { "roundEffect(Clone)", "rowColEffect(Clone)", "rowEffect(Clone)", "colEffect(Clone)", "xRowColEffect(Clone)" };
        // The least number of effect objects each skill must show on one frame: 1 round slash, 4
        // for the cross, 3 row and 3 column lasers, and 8 for the eight-way slash.
        int[] pieces = { 1, 4, 3, 3, 8 };
        // Each skill hit is attack 3132 times that weapon's damage multiple: ×4 = 12528, ×5 =
        // 15660, ×6 = 18792, ×7 = 21924, ×9 = 28188.
        string[] hurts = { "12528", "15660", "18792", "21924", "28188" };
        // most[i] keeps the largest count of effects[i] seen on any single frame.
        int[] most = new int[5];
        HashSet<string> hurtShown = new HashSet<string>();
        // The return value is ignored, so when 30 seconds run out the asserts below name the
        // effect or hurt value that was missing.
        Play.RunUntil(30, () => hurtShown.IsSupersetOf(hurts) && most[1] >= 4 && most[4] >= 8 && most[2] >= 3 && most[3] >= 3, delegate
        {
            for (int i = 0; i < 5; i++) most[i] = Mathf.Max(most[i], Play.All(effects[i]).Count);
            hurtShown.UnionWith(Play.Texts("hurt(Clone)"));
        });
        // A plain hit of 3132 carries no skill multiple.
        Assert.Contains("3132", hurtShown);
        for (int i = 0; i < 5; i++)
        {
            Assert.True(most[i] >= pieces[i], effects[i]);
            Assert.Contains(hurts[i], hurtShown);
        }
    }

    /// <summary>
    /// Joins count copies of a code; for example, Repeat("113", 9) gives nine traits in 27
    /// characters.
    /// </summary>
    static string Repeat(string code, int count)
    {
        return string.Concat(System.Linq.Enumerable.Repeat(code, count));
    }

    [Fact]
    public void InitHeroPropertyReadsEachTraitTypeAndTier()
    {
        // One trait counts per five weapon levels: level 15 reads three codes, level 10 two, level
        // 5 one and level 0 none.
        FightControl fc = Play.Start("heroAddLevel", 1, "weaponNum", 6,
            "weaponLv[0]", 15, "weaponProperty[0]", "011113123",
            "weaponLv[1]", 15, "weaponProperty[1]", "212233022",
            "weaponLv[2]", 5, "weaponProperty[2]", "333",
            "weaponLv[3]", 10, "weaponProperty[3]", "431033",
            "weaponLv[4]", 5, "weaponProperty[4]", "522",
            "weaponLv[5]", 0, "weaponProperty[5]", "033");
        //30 + ceil(30×6%) + 60 + 40 + 160 + 160 + 32；0 级武器的特性不生效
        Assert.Equal(484, Play.Get<int>(fc, "heroAtk"));
        // 1060 is 1000 raised by the +6% speed trait 022 on weapon 1.
        Assert.Equal(1060f, Play.Get<float>(fc, "heroSpd"));
        // Three heroes: one to start, one from heroAddLevel 1 and one from trait 033 on weapon 3.
        // The same code on the level-0 weapon 5 adds nothing.
        Assert.Equal(3, Play.Get<int>(fc, "heroNum"));
        Assert.Equal(3, Play.All("hero(Clone)").Count);
        // Trait bonuses add to each skill's base. The round slash's 6% plus S-tier 113 (+6%) gives
        // 0.12, and its 300% plus S-tier 123 (+300%) gives a multiple of 6.
        Assert.Equal(0.12f, Play.Get<float>(fc, "skillRoundProb"), 4);
        Assert.Equal(6f, Play.Get<float>(fc, "skillRoundHurtMultiple"));
        Assert.Equal(0.10f, Play.Get<float>(fc, "skillRowColProb"), 4);
        Assert.Equal(1.3f, Play.Get<float>(fc, "skillRowColRangeMultiple"), 4);
        // Row lasers are 3 plus S-tier 333 (+3), making 6. Column lasers are 3 plus 431, making 4.
        Assert.Equal(6, Play.Get<int>(fc, "skillRowNum"));
        Assert.Equal(4, Play.Get<int>(fc, "skillColNum"));
        Assert.Equal(0.06f, Play.Get<float>(fc, "skillColProb"), 4);
        Assert.Equal(5f, Play.Get<float>(fc, "skillXRowColHurtMultiple"));
        Assert.Equal(0.06f, Play.Get<float>(fc, "skillXRowColProb"), 4);
    }

    [Fact]
    public void KillingTheBossRaisesTheStageAndDropsCoinsAndDiamonds()
    {
        // With weapon level 5 the boss is expected to fall within the 30-second limit.
        Play.Start("canFightBoss", 1, "weaponLv[0]", 5);
        Play.Press("normalButCanFightBossButton");
        // The boss button swaps the wave for a single boss and starts the 30.0-second timer.
        Assert.Single(Play.All("boss(Clone)"));
        Assert.False(Play.Shows("monster(Clone)") || Play.Shows("normalButCanFightBossButton"));
        Assert.Equal("30.0秒", Play.Text("fightTimeText"));
        Assert.True(Play.RunUntil(30, () => !Play.Shows("boss(Clone)")));
        Assert.Contains("挑战成功！关卡提升！", Play.Messages());
        Assert.Equal("关卡 2", Play.Text("stageText"));
        Assert.Equal(2, PlayerPrefs.GetInt("nowStage", 0));
        Assert.False(Play.Shows("normalButCanFightBossButton") || Play.Shows("fightTimeBar"));
        Assert.Equal("已击败全球 <color=#FFED54>4%</color> 的玩家", Play.Text("rankText"));
        // Boss drops arrive as pieces, so the counters are polled; coins are only required to
        // reach at least 20.
        Assert.True(Play.RunUntil(2, () => Play.Text("diamondNumText") == "2" && int.Parse(Play.Text("coinNumText")) >= 20));
    }

    [Fact]
    public void RunningOutOfTimeFailsTheBossChallenge()
    {
        // At stage 300 a fresh hero cannot kill the boss, so the timer ends the fight.
        Play.Start("canFightBoss", 1, "nowStage", 300);
        Play.Press("normalButCanFightBossButton");
        // 29.5 s in, half a second remains and the time bar is almost empty.
        Scene.Wait(29.5);
        Assert.Equal("0.5秒", Play.Text("fightTimeText"));
        Assert.True(Play.All("fightTimeBar")[0].GetComponent<Scrollbar>().size < 0.02f);
        Scene.Wait(0.6);
        Assert.Contains("时间结束，挑战失败！", Play.Messages());
        Assert.False(Play.Shows("boss(Clone)") || Play.Shows("fightTimeBar"));
        // A failed challenge brings back a normal wave of five or six monsters and the boss
        // button.
        Assert.InRange(Play.All("monster(Clone)").Count, 5, 6);
        Assert.True(Play.Shows("normalButCanFightBossButton"));
        Assert.Equal("关卡 300", Play.Text("stageText"));
    }

    [Theory]
    [InlineData(1, 10, 30)]
    [InlineData(51, 4635, 13905)]
    [InlineData(101, 36840, 0)]
    [InlineData(251, 1439165, 14391650)]
    public void MonsterAndBossHpFollowTheStageBands(int stage, long monsterHp, long bossHp)
    {
        // canFightBoss makes the boss button available, so the boss HP can be read too.
        Play.Start("nowStage", stage, "canFightBoss", 1);
        Assert.Equal(monsterHp, Play.Get<long>(Play.All("monster(Clone)")[0].GetComponent<Monster>(), "hpMax"));
        // A boss HP of 0 in the data means stage 101's boss is skipped. In the other rows the boss
        // has 3× the monster HP at stages 1 and 51 and 10× at 251.
        if (bossHp == 0) return;
        Play.Press("normalButCanFightBossButton");
        Assert.Equal(bossHp, Play.Get<long>(Play.All("boss(Clone)")[0].GetComponent<Monster>(), "hpMax"));
    }

    [Fact]
    public void DropShowSplitsTheTotalIntoPiecesThatAllReachTheCounters()
    {
        FightControl fc = Play.Start("nowStage", 300);
        // A total splits into at most the given number of pieces: 7 over 6 gives five 1s and a 2,
        // while 2 over 6 makes just two 1s.
        fc.DropShow(false, 7, 6, new Vector2(0, 0), 100);
        fc.DropShow(false, 2, 6, new Vector2(0, 0), 100);
        // true marks diamonds: 100 over 50 pieces gives fifty 2s, for 58 pieces in all.
        fc.DropShow(true, 100, 50, new Vector2(0, 0), 100);
        List<int> pieces = Play.All("drop(Clone)").ConvertAll(d => Play.Get<int>(d.GetComponent<Drop>(), "realDropNum"));
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 2, 1, 1 }, pieces.GetRange(0, 8));
        Assert.Equal(58, pieces.Count);
        Assert.All(pieces.GetRange(8, 50), n => Assert.Equal(2, n));
        // After two seconds every piece has reached its counter: coins 7 + 2 = 9, diamonds 100.
        Scene.Wait(2);
        Assert.False(Play.Shows("drop(Clone)"));
        Assert.Equal("9", Play.Text("coinNumText"));
        Assert.Equal("100", Play.Text("diamondNumText"));
    }

    [Fact]
    public void HeroBouncesOffTheSideOfABoxOrOffItsTopAndBottom()
    {
        Play.Start("nowStage", 300);
        Hero hero = Play.All("hero(Clone)")[0].GetComponent<Hero>();
        // ChangeDir picks the face hit from the hero's previous position, so pastPos is set before
        // each call.
        System.Reflection.FieldInfo pastPos = hero.GetType().GetField("pastPos", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        pastPos.SetValue(hero, new Vector2(290, 100));
        // Coming from (290, 100) the hero hits the side of the right wall, so x flips and y keeps
        // its sign.
        Vector2 side = (Vector2)Play.Call(hero, "ChangeDir", GameObject.Find("wallRight"), new Vector2(0.8f, 0.6f));
        Assert.True(side.x < 0 && side.y > 0);
        pastPos.SetValue(hero, new Vector2(100, 290));
        // Coming from (100, 290) it hits the top: y flips, x stays, and the unit direction keeps
        // length 1.
        Vector2 top = (Vector2)Play.Call(hero, "ChangeDir", GameObject.Find("wallTop"), new Vector2(0.6f, 0.8f));
        Assert.True(top.x > 0 && top.y < 0);
        Assert.Equal(1f, top.magnitude, 4);
    }
}
