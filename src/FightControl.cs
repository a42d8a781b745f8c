/*
 * Loads saved progress from PlayerPrefs, derives hero stats from the owned weapons and their coded
 * property strings, spawns heroes and monster waves, and resolves each hero attack along with
 * skill effects that trigger at random. Currency, stage, boss flag, shop cooldown and music
 * setting live in private fields and are written back to PlayerPrefs when they change. Awake must
 * load the saved data before Start builds the shop text, music, heroes, weapon list, counters and
 * first wave, in that order. Update then ticks the boss timer and the shop cooldown. Monster
 * deaths reported through MonsterDie drive the loop: a cleared normal wave respawns the same stage
 * and unlocks a boss challenge, a cleared boss raises the stage by one, and an expired boss timer
 * returns to a normal wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Central controller for the fight scene; Hero, Monster, effect, Weapon and Drop objects are given
/// this instance through their Init calls, so they can reach its public methods such as Attack,
/// AttackHurt, MonsterDie and DropShow.
/// </summary>
public class FightControl : MonoBehaviour
{
    /// <summary>
    /// NormalFight spawns a multi-monster wave that respawns when cleared; BossFight spawns one
    /// boss at the centre under the timer in bossFightTimeLimit.
    /// </summary>
    public enum FightState
    {
        NormalFight,
        BossFight,
    }
    /// <summary>
    /// Changed only in UpdateStage; InitMonster, UpdateCanFightBoss, MonsterDie and Update all
    /// branch on it, so it must be set before they run for a new wave.
    /// </summary>
    private FightState fightState;
    /// <summary>
    /// Scene objects and prefabs assigned in the Inspector; the code fetches Text, Scrollbar,
    /// RectTransform and game-specific components from them, so each one must carry the component
    /// its use below expects.
    /// </summary>
    public GameObject coinNumText;
    public GameObject diamondNumText;
    public GameObject stageText;
    public GameObject rankObj;
    public GameObject rankText;
    public GameObject fightTimeBar;
    public GameObject fightTimeText;
    public GameObject normalButCanFightBossButton;
    public GameObject heroArea;
    public GameObject heroPrefab;
    public GameObject monsterArea;
    public GameObject monsterPrefab;
    public GameObject bossPrefab;
    public GameObject hitEffectPrefab;
    public GameObject effectArea;
    public GameObject roundEffectPrefab;
    public GameObject rowColEffectPrefab;
    public GameObject rowEffectPrefab;
    public GameObject colEffectPrefab;
    public GameObject xRowColEffectPrefab;
    public GameObject hurtArea;
    public GameObject hurtPrefab;
    public GameObject heroTab;
    public GameObject weaponTab;
    public GameObject weaponView;
    public GameObject weaponPrefab;
    public GameObject shopTab;
    public GameObject settingTab;
    public GameObject musicOnButton;
    public GameObject musicOffButton;
    public GameObject msgPrefab;
    public GameObject msgArea;
    public GameObject heroLvUpTitleText;
    public GameObject heroLvUpIconCostObj;
    public GameObject heroLvUpCostDiamondNumText;
    public GameObject heroLvUpMaxLvText;
    public GameObject heroLvUpRedDotObj;
    public GameObject shopTitleText;
    public GameObject shopLeftTimesText;
    public GameObject shopButtonText;
    public GameObject shopRedDotObj;
    public GameObject shopRedDotText;
    public GameObject dropArea;
    public GameObject dropPrefab;
    /// <summary>
    /// One sprite is picked at random per wave and shared by every monster in that wave; each array
    /// needs at least one entry or the random index is out of range.
    /// </summary>
    public Sprite[] monsterSprite;
    public Sprite[] bossSprite;
    /// <summary>
    /// Hero and skill stats are rebuilt from scratch by InitHeroProperty from heroAddLevel,
    /// weaponNum, weaponLv and weaponProperty; nothing else in the class writes them.
    /// </summary>
    private int heroNum;
    private int heroAtk;
    private float heroSpd;
    /// <summary>
    /// Each Prob field is a chance in 0..1 tested against a fresh uniform roll on every attack,
    /// each HurtMultiple scales heroAtk for that skill's damage, and each RangeMultiple or Num is
    /// passed to or counts that skill's effect objects.
    /// </summary>
    private float skillRoundProb;
    private float skillRoundHurtMultiple;
    private float skillRoundRangeMultiple;
    private float skillRowColProb;
    private float skillRowColHurtMultiple;
    private float skillRowColRangeMultiple;
    private float skillRowProb;
    private float skillRowHurtMultiple;
    private int skillRowNum;
    private float skillColProb;
    private float skillColHurtMultiple;
    private int skillColNum;
    private float skillXRowColProb;
    private float skillXRowColHurtMultiple;
    private float skillXRowColRangeMultiple;
    /// <summary>
    /// Seconds a boss challenge lasts; bossFightTimeLeft is reset to it when a boss fight starts
    /// and counts down in Update.
    /// </summary>
    private float bossFightTimeLimit = 30.0f;
    private float bossFightTimeLeft;
    /// <summary>
    /// Monsters alive in the current wave; InitMonster sets it to the spawn count and MonsterDie
    /// adds the reported change, treating zero or below as a cleared wave.
    /// </summary>
    private int monsterNumNow;
    private int coinNum;
    private int diamondNum;
    private int nowStage;
    /// <summary>
    /// 0 or 1 flag, saved, that shows the boss-challenge button once a normal wave has been cleared
    /// at the current stage.
    /// </summary>
    private int canFightBoss;
    private int heroAddLevel;
    /// <summary>
    /// shopDiamondAddLevel grows the ad reward by 20 per claim, shopBuyDateTime holds the claim
    /// time in whole seconds, and shopCanBuy is 0 during the 30-second cooldown.
    /// </summary>
    private int shopDiamondAddLevel;
    private int shopDiamondLeftTime;
    private int shopBuyDateTime;
    private int shopBuyDay;
    private int shopCanBuy;
    private int settingMusic;
    private int weaponNum;
    /// <summary>
    /// Upper bound on weapon slots; the weapon lists always hold exactly this many entries after
    /// GetCustomData.
    /// </summary>
    private int weaponNumMax = 6;
    /// <summary>
    /// Indexed by weapon ID 0..5 and kept in step with PlayerPrefs keys of the form weaponLv[i] and
    /// weaponProperty[i].
    /// </summary>
    private List<int> weaponLv = new List<int>();
    private List<string> weaponProperty = new List<string>();

    //存储数据初始化
    void GetCustomData()
    {
        // Second arguments are the first-run defaults used when a key has never been saved, for
        // example stage 1, one weapon and five shop claims.
        coinNum = PlayerPrefs.GetInt("coinNum", 0);
        diamondNum = PlayerPrefs.GetInt("diamondNum", 0);
        nowStage = PlayerPrefs.GetInt("nowStage", 1);
        canFightBoss = PlayerPrefs.GetInt("canFightBoss", 0);
        heroAddLevel = PlayerPrefs.GetInt("heroAddLevel", 0);
        shopDiamondAddLevel = PlayerPrefs.GetInt("shopDiamondAddLevel", 0);
        shopDiamondLeftTime = PlayerPrefs.GetInt("shopDiamondLeftTime", 5);
        shopBuyDateTime = PlayerPrefs.GetInt("shopBuyDateTime", 0);
        shopBuyDay = PlayerPrefs.GetInt("shopBuyDay", 0);
        shopCanBuy = PlayerPrefs.GetInt("shopCanBuy", 1);
        settingMusic = PlayerPrefs.GetInt("settingMusic", 1);
        weaponNum = PlayerPrefs.GetInt("weaponNum", 1);
        // Appends rather than overwrites, so this must run once; a second call would leave twelve
        // entries with the first six unchanged.
        for (int i = 0; i < weaponNumMax; i++)
        {
            // Keys embed the index in brackets; UpdateWeaponLv and UpdateWeaponProperty write with
            // the same pattern, so the formats must stay identical.
            int tempWeaponLv = PlayerPrefs.GetInt("weaponLv[" + i + "]", 0);
            weaponLv.Add(tempWeaponLv);

            string tempWeaponProperty = PlayerPrefs.GetString("weaponProperty[" + i + "]", "");
            weaponProperty.Add(tempWeaponProperty);
        }
    }

    //英雄属性初始化
    public void InitHeroProperty()
    {
        // Every stat is reset to its base before bonuses are applied, so calling this again after
        // an upgrade recomputes rather than stacks.
        heroNum = 1;
        heroAtk = 0;
        heroSpd = 1000.0f;
        skillRoundProb = 0;
        skillRoundHurtMultiple = 3;
        skillRoundRangeMultiple = 1.0f;
        skillRowColProb = 0;
        skillRowColHurtMultiple = 3;
        skillRowColRangeMultiple = 1.0f;
        skillRowProb = 0;
        skillRowHurtMultiple = 3;
        skillRowNum = 3;
        skillColProb = 0;
        skillColHurtMultiple = 3;
        skillColNum = 3;
        skillXRowColProb = 0;
        skillXRowColHurtMultiple = 3;
        skillXRowColRangeMultiple = 1.0f;

        // Each bought hero level adds one hero, so heroAddLevel 2 gives 3 heroes before any weapon
        // bonus.
        heroNum += heroAddLevel;
        for (int i = 0; i < weaponNum; i++)
        {
            // Owning weapon index 0..4 sets the matching skill's base chance to 6 percent; this
            // assigns instead of adding, and property bonuses are added afterwards.
            if (i == 0) skillRoundProb = 0.06f;
            if (i == 1) skillRowColProb = 0.06f;
            if (i == 2) skillRowProb = 0.06f;
            if (i == 3) skillColProb = 0.06f;
            if (i == 4) skillXRowColProb = 0.06f;
            int preHeroAtk = 0;
            // Weapon attack is 2^i at level 0 and 2^(i+1) times the level otherwise; for example
            // weapon 0 at level 3 gives 6 and weapon 1 at level 0 gives 2, so heroAtk is 8.
            if (weaponLv[i] == 0) preHeroAtk = (int)Mathf.Pow(2, i);
            else preHeroAtk = (int)Mathf.Pow(2, (i + 1)) * weaponLv[i];
            heroAtk += preHeroAtk;
            // A property string packs 3-character entries: two type digits then one tier digit.
            // One entry unlocks per 5 weapon levels, capped by the entries present; level 10 with
            // "013212" applies both entries.
            int weaponPropertyNum = Mathf.Min(weaponLv[i] / 5, weaponProperty[i].Length / 3);
            for(int j = 0; j < weaponPropertyNum; j++)
            {
                // Reads the two-digit type code, such as "01" giving 1; int.Parse throws
                // FormatException on non-digit text, so stored strings must hold only digits in
                // these positions.
                int weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j, 2));
                //攻击加成
                if (weaponPropertyItem == 1)
                {
                    // Tier digit 1, 2 or 3 picks the bonus size; other tiers, and type codes not
                    // matched below, add nothing. In "013212" the first entry is attack tier 3,
                    // adding ceil of 20 percent of this weapon's own attack.
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) heroAtk += (int)Mathf.Ceil(preHeroAtk * 0.06f);
                    else if (weaponPropertyItem == 2) heroAtk += (int)Mathf.Ceil(preHeroAtk * 0.12f);
                    else if (weaponPropertyItem == 3) heroAtk += (int)Mathf.Ceil(preHeroAtk * 0.20f);
                }
                //速度加成
                else if (weaponPropertyItem == 2)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    // Speed bonuses compound on the current heroSpd and are rounded up, so 1000
                    // plus a 3 percent entry gives 1030, and a following 6 percent entry adds
                    // ceil(61.8) = 62 for 1092.
                    if (weaponPropertyItem == 1) heroSpd += (int)Mathf.Ceil(heroSpd * 0.03f);
                    else if (weaponPropertyItem == 2) heroSpd += (int)Mathf.Ceil(heroSpd * 0.06f);
                    else if (weaponPropertyItem == 3) heroSpd += (int)Mathf.Ceil(heroSpd * 0.10f);
                }
                //英雄数量加成
                else if (weaponPropertyItem == 3)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    // Only tier 3 of the hero-count property adds a hero; tiers 1 and 2 of this
                    // type have no effect.
                    if (weaponPropertyItem == 3) heroNum += 1;
                }
                //旋风斩概率加成
                else if (weaponPropertyItem == 11)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRoundProb += 0.02f;
                    else if (weaponPropertyItem == 2) skillRoundProb += 0.04f;
                    else if (weaponPropertyItem == 3) skillRoundProb += 0.06f;
                }
                //旋风斩伤害加成
                else if (weaponPropertyItem == 12)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRoundHurtMultiple += 1.0f;
                    else if (weaponPropertyItem == 2) skillRoundHurtMultiple += 2.0f;
                    else if (weaponPropertyItem == 3) skillRoundHurtMultiple += 3.0f;
                }
                //旋风斩范围加成
                else if (weaponPropertyItem == 13)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRoundRangeMultiple += 0.1f;
                    else if (weaponPropertyItem == 2) skillRoundRangeMultiple += 0.2f;
                    else if (weaponPropertyItem == 3) skillRoundRangeMultiple += 0.3f;
                }
                //十字斩概率加成
                else if (weaponPropertyItem == 21)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowColProb += 0.02f;
                    else if (weaponPropertyItem == 2) skillRowColProb += 0.04f;
                    else if (weaponPropertyItem == 3) skillRowColProb += 0.06f;
                }
                //十字斩伤害加成
                else if (weaponPropertyItem == 22)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowColHurtMultiple += 1.0f;
                    else if (weaponPropertyItem == 2) skillRowColHurtMultiple += 2.0f;
                    else if (weaponPropertyItem == 3) skillRowColHurtMultiple += 3.0f;
                }
                //十字斩范围加成
                else if (weaponPropertyItem == 23)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowColRangeMultiple += 0.1f;
                    else if (weaponPropertyItem == 2) skillRowColRangeMultiple += 0.2f;
                    else if (weaponPropertyItem == 3) skillRowColRangeMultiple += 0.3f;
                }
                //横穿概率加成
                else if (weaponPropertyItem == 31)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowProb += 0.02f;
                    else if (weaponPropertyItem == 2) skillRowProb += 0.04f;
                    else if (weaponPropertyItem == 3) skillRowProb += 0.06f;
                }
                //横穿伤害加成
                else if (weaponPropertyItem == 32)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowHurtMultiple += 1.0f;
                    else if (weaponPropertyItem == 2) skillRowHurtMultiple += 2.0f;
                    else if (weaponPropertyItem == 3) skillRowHurtMultiple += 3.0f;
                }
                //横穿数量加成
                else if (weaponPropertyItem == 33)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillRowNum += 1;
                    else if (weaponPropertyItem == 2) skillRowNum += 2;
                    else if (weaponPropertyItem == 3) skillRowNum += 3;
                }
                //纵穿概率加成
                else if (weaponPropertyItem == 41)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillColProb += 0.02f;
                    else if (weaponPropertyItem == 2) skillColProb += 0.04f;
                    else if (weaponPropertyItem == 3) skillColProb += 0.06f;
                }
                //纵穿伤害加成
                else if (weaponPropertyItem == 42)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillColHurtMultiple += 1.0f;
                    else if (weaponPropertyItem == 2) skillColHurtMultiple += 2.0f;
                    else if (weaponPropertyItem == 3) skillColHurtMultiple += 3.0f;
                }
                //纵穿数量加成
                else if (weaponPropertyItem == 43)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillColNum += 1;
                    else if (weaponPropertyItem == 2) skillColNum += 2;
                    else if (weaponPropertyItem == 3) skillColNum += 3;
                }
                //八方斩概率加成
                else if (weaponPropertyItem == 51)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillXRowColProb += 0.02f;
                    else if (weaponPropertyItem == 2) skillXRowColProb += 0.04f;
                    else if (weaponPropertyItem == 3) skillXRowColProb += 0.06f;
                }
                //八方斩伤害加成
                else if (weaponPropertyItem == 52)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillXRowColHurtMultiple += 1.0f;
                    else if (weaponPropertyItem == 2) skillXRowColHurtMultiple += 2.0f;
                    else if (weaponPropertyItem == 3) skillXRowColHurtMultiple += 3.0f;
                }
                //八方斩范围加成
                else if (weaponPropertyItem == 53)
                {
                    weaponPropertyItem = int.Parse(weaponProperty[i].Substring(3 * j + 2, 1));
                    if (weaponPropertyItem == 1) skillXRowColRangeMultiple += 0.1f;
                    else if (weaponPropertyItem == 2) skillXRowColRangeMultiple += 0.2f;
                    else if (weaponPropertyItem == 3) skillXRowColRangeMultiple += 0.3f;
                }
            }
        }
    }

    //初始化英雄
    void InitHero()
    {
        //销毁旧英雄
        Transform[] heroObjNow = heroArea.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes heroArea's own transform, which the tag check leaves
        // alone, so only children tagged Hero are removed.
        foreach (Transform heroObjItem in heroObjNow)
        {
            if (heroObjNow.Length == 0) continue;
            if (heroObjItem.tag == "Hero")
            {
                // Unity destroys the object at the end of the frame, so old heroes still exist
                // while the new ones below are created.
                Destroy(heroObjItem.gameObject);
            }
        }
        //生成英雄
        for (int i = 0; i < heroNum; i++)
        {
            // All heroes spawn at the same local point (0, -175) once parented with
            // worldPositionStays false.
            GameObject heroNow = Instantiate(heroPrefab, new Vector2(0, -175), Quaternion.identity);
            heroNow.transform.SetParent(heroArea.transform, false);
            // Heroes get heroSpd only here, so InitHeroProperty must run first for a speed change
            // to reach new heroes.
            heroNow.GetComponent<Hero>().Init(this, heroSpd);
        }
    }

    //初始化怪物
    IEnumerator InitMonster(bool isStartGame, FightState _fightState)
    {
        //销毁旧怪物
        Transform[] monsterObjNow = monsterArea.GetComponentsInChildren<Transform>();
        // Same clearing pass as InitHero, by the Monster tag; removal happens at frame end.
        foreach (Transform monsterObjItem in monsterObjNow)
        {
            if (monsterObjNow.Length == 0) continue;
            if (monsterObjItem.tag == "Monster")
            {
                Destroy(monsterObjItem.gameObject);
            }
        }
        //生成新怪物
        List<Vector2>[] monsterPos = new List<Vector2>[8];
        for (int i = 0; i < 8; i++)
        {
            monsterPos[i] = new List<Vector2>();
            if (i == 0)
            {
                monsterPos[i].Add(new Vector2(0, 0));
                monsterPos[i].Add(new Vector2(-170, -170));
                monsterPos[i].Add(new Vector2(170, 170));
                monsterPos[i].Add(new Vector2(-170, 170));
                monsterPos[i].Add(new Vector2(170, -170));
            }
            else if (i == 1)
            {
                monsterPos[i].Add(new Vector2(0, 0));
                monsterPos[i].Add(new Vector2(0, -170));
                monsterPos[i].Add(new Vector2(0, 170));
                monsterPos[i].Add(new Vector2(-170, 0));
                monsterPos[i].Add(new Vector2(170, 0));
            }
            else if (i == 2)
            {
                monsterPos[i].Add(new Vector2(0, 200));
                monsterPos[i].Add(new Vector2(-200, 30));
                monsterPos[i].Add(new Vector2(200, 30));
                monsterPos[i].Add(new Vector2(-110, -190));
                monsterPos[i].Add(new Vector2(110, -190));
            }
            else if (i == 3)
            {
                monsterPos[i].Add(new Vector2(-80, 0));
                monsterPos[i].Add(new Vector2(80, 0));
                monsterPos[i].Add(new Vector2(-180, 180));
                monsterPos[i].Add(new Vector2(180, 180));
                monsterPos[i].Add(new Vector2(-180, -180));
                monsterPos[i].Add(new Vector2(180, -180));
            }
            else if (i == 4)
            {
                monsterPos[i].Add(new Vector2(0, 80));
                monsterPos[i].Add(new Vector2(0, -80));
                monsterPos[i].Add(new Vector2(-180, 180));
                monsterPos[i].Add(new Vector2(180, 180));
                monsterPos[i].Add(new Vector2(-180, -180));
                monsterPos[i].Add(new Vector2(180, -180));
            }
            else if (i == 5)
            {
                monsterPos[i].Add(new Vector2(0, 200));
                monsterPos[i].Add(new Vector2(0, -200));
                monsterPos[i].Add(new Vector2(-170, 100));
                monsterPos[i].Add(new Vector2(-170, -100));
                monsterPos[i].Add(new Vector2(170, 100));
                monsterPos[i].Add(new Vector2(170, -100));
            }
            else if (i == 6)
            {
                monsterPos[i].Add(new Vector2(0, 170));
                monsterPos[i].Add(new Vector2(0, -170));
                monsterPos[i].Add(new Vector2(-170, 0));
                monsterPos[i].Add(new Vector2(170, 0));
                monsterPos[i].Add(new Vector2(-220, 220));
                monsterPos[i].Add(new Vector2(220, -220));
            }
            else if (i == 7)
            {
                monsterPos[i].Add(new Vector2(0, 170));
                monsterPos[i].Add(new Vector2(0, -170));
                monsterPos[i].Add(new Vector2(-170, 0));
                monsterPos[i].Add(new Vector2(170, 0));
                monsterPos[i].Add(new Vector2(-220, -220));
                monsterPos[i].Add(new Vector2(220, 220));
            }
        }
        // Defaults describe a boss wave of one monster; the normal branch below replaces the count
        // with the chosen formation's size.
        bool varIsBoss = false;
        int varMonsterPosCount = 1;
        int varMonsterPosTypeID = Random.Range(0, monsterPos.Length);
        // Base HP sums the stage in 50-stage bands weighted 2, 4, 8, 16, 32 and then 64, subtracts
        // 1, then scales. Stage 1: (2-1)*10*1 = 10. Stage 60: (100+40-1)*15.9*3 rounds up to 6631.
        long varHp = (long)Mathf.Ceil((Mathf.Max(Mathf.Min(nowStage, 50), 0) * 2
                    + Mathf.Max(Mathf.Min(nowStage - 50, 50), 0) * 4
                    + Mathf.Max(Mathf.Min(nowStage - 100, 50), 0) * 8
                    + Mathf.Max(Mathf.Min(nowStage - 150, 50), 0) * 16
                    + Mathf.Max(Mathf.Min(nowStage - 200, 50), 0) * 32
                    + Mathf.Max(nowStage - 250, 0) * 64 - 1)
                    * (10.0f + (nowStage - 1) * 0.1f)
                    * Mathf.Ceil(nowStage / 20.0f));
        int varCoinAdd = nowStage;
        GameObject varMonsterPrefab = monsterPrefab;
        if (_fightState == FightState.BossFight)
        {
            varIsBoss = true;
            // Boss HP is base HP times 3 up to stage 60, plus 0.05 per stage above it, capped at
            // 10 from stage 200; stage 80 gives 4 times.
            varHp = (long)Mathf.Ceil(varHp * (3.0f + Mathf.Min(Mathf.Max((nowStage - 60) * 0.05f, 0), 7.0f)));
            // A normal monster gives coins equal to the stage, a boss twenty times that.
            varCoinAdd = varCoinAdd * 20;
            varMonsterPrefab = bossPrefab;
        }
        else
        {
            // Between waves the spawn waits one second after clearing; the first wave at game
            // start and boss waves spawn at once.
            if (isStartGame == false) yield return new WaitForSeconds(1.0f);
            varMonsterPosCount = monsterPos[varMonsterPosTypeID].Count;
            varMonsterPrefab = monsterPrefab;
        }
        // Rechecks the shared fightState after the wait: if a boss challenge started during that
        // second, this normal wave is dropped and only the boss coroutine spawns.
        if (fightState != FightState.BossFight || (fightState == FightState.BossFight && varIsBoss == true))
        {
            // Counter restarts at zero and counts each spawn, so MonsterDie sees a cleared wave
            // only after this wave's monsters are gone.
            monsterNumNow = 0;
            Sprite varMonsterSprite;
            if (varIsBoss == true) varMonsterSprite = bossSprite[Random.Range(0, bossSprite.Length)];
            else varMonsterSprite = monsterSprite[Random.Range(0, monsterSprite.Length)];
            for (int i = 0; i < varMonsterPosCount; i++)
            {
                Vector2 varMonsterPos;
                // A boss always spawns at the area centre; normal monsters take successive
                // positions from the chosen formation.
                if (_fightState == FightState.BossFight) varMonsterPos = new Vector2(0, 0);
                else varMonsterPos = monsterPos[varMonsterPosTypeID][i];
                GameObject varMonsterObj = Instantiate(varMonsterPrefab,
                    varMonsterPos, Quaternion.identity);
                varMonsterObj.transform.SetParent(monsterArea.transform, false);
                // Every monster in a wave shares the same sprite, HP and coin reward computed
                // above.
                varMonsterObj.GetComponent<Monster>().Init(this, varMonsterSprite, varIsBoss, varHp, varCoinAdd);
                monsterNumNow++;
            }
        }
        yield return null;
    }

    //攻击伤害
    public void AttackHurt(GameObject target, int hurt)
    {
        // Runs the hurt animation and hit effect before ChangeHp, then spawns the damage number at
        // the same local position.
        target.GetComponent<Monster>().ShowHurtedAnim();
        ShowHitEffect(target.transform.localPosition);
        target.GetComponent<Monster>().ChangeHp(-hurt);
        ShowHurt(target.transform.localPosition, hurt);
    }

    //攻击
    public void Attack(GameObject caster, GameObject target)
    {
        // The base hit always lands on the target at heroAtk; each skill below is then rolled
        // independently, so one attack can trigger several.
        AttackHurt(target, heroAtk);
        if (Random.Range(0.0f, 1.0f) <= skillRoundProb)
        {
            // Skill damage is heroAtk times the multiplier truncated to int, for example 8 times 3
            // gives 24; the effect starts at the caster's position.
            GameObject roundObj = Instantiate(roundEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            roundObj.transform.SetParent(effectArea.transform, false);
            roundObj.GetComponent<RoundEffect>().Init(this,
                (int)(heroAtk * skillRoundHurtMultiple), skillRoundRangeMultiple, 1800.0f, 0.2f);
        }
        if (Random.Range(0.0f, 1.0f) <= skillRowColProb)
        {
            // Four copies that differ only in the two sign arguments, covering (1,0), (-1,0),
            // (0,1) and (0,-1).
            GameObject rowColObjR = Instantiate(rowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            rowColObjR.transform.SetParent(effectArea.transform, false);
            rowColObjR.GetComponent<RowColEffect>().Init(this,
                (int)(heroAtk * skillRowColHurtMultiple), skillRowColRangeMultiple, 1, 0, 450);
            GameObject rowColObjL = Instantiate(rowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            rowColObjL.transform.SetParent(effectArea.transform, false);
            rowColObjL.GetComponent<RowColEffect>().Init(this,
                (int)(heroAtk * skillRowColHurtMultiple), skillRowColRangeMultiple, -1, 0, 450);
            GameObject rowColObjU = Instantiate(rowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            rowColObjU.transform.SetParent(effectArea.transform, false);
            rowColObjU.GetComponent<RowColEffect>().Init(this,
                (int)(heroAtk * skillRowColHurtMultiple), skillRowColRangeMultiple, 0, 1, 450);
            GameObject rowColObjD = Instantiate(rowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            rowColObjD.transform.SetParent(effectArea.transform, false);
            rowColObjD.GetComponent<RowColEffect>().Init(this,
                (int)(heroAtk * skillRowColHurtMultiple), skillRowColRangeMultiple, 0, -1, 450);
        }
        if (Random.Range(0.0f, 1.0f) <= skillRowProb)
        {
            // The first row effect is placed at the target's height, the rest at random heights;
            // the int overload of Random.Range returns -280 to 279.
            for (int i = 0; i < skillRowNum; i++)
            {
                GameObject varObjNow;
                if (i == 0) varObjNow = Instantiate(rowEffectPrefab, new Vector2(0, target.transform.localPosition.y), Quaternion.identity);
                else varObjNow = Instantiate(rowEffectPrefab, new Vector2(0, Random.Range(-280, 280)), Quaternion.identity);
                varObjNow.transform.SetParent(effectArea.transform, false);
                varObjNow.GetComponent<RowEffect>().Init(this, (int)(heroAtk * skillRowHurtMultiple), 0.2f);
            }
        }
        if (Random.Range(0.0f, 1.0f) <= skillColProb)
        {
            // Mirrors the row skill on the x axis: the first column effect is at the target's x,
            // the rest at random x values.
            for (int i = 0; i < skillColNum; i++)
            {
                GameObject varObjNow;
                if (i == 0) varObjNow = Instantiate(colEffectPrefab, new Vector2(target.transform.localPosition.x, 0), Quaternion.identity);
                else varObjNow = Instantiate(colEffectPrefab, new Vector2(Random.Range(-280, 280), 0), Quaternion.identity);
                varObjNow.transform.SetParent(effectArea.transform, false);
                varObjNow.GetComponent<ColEffect>().Init(this, (int)(heroAtk * skillColHurtMultiple), 0.2f);
            }
        }
        if (Random.Range(0.0f, 1.0f) <= skillXRowColProb)
        {
            // Eight copies covering every sign pair except (0,0): four diagonals then four axes.
            GameObject xRowColObjUR = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjUR.transform.SetParent(effectArea.transform, false);
            xRowColObjUR.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, 1, 1, 450);
            GameObject xRowColObjUL = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjUL.transform.SetParent(effectArea.transform, false);
            xRowColObjUL.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, -1, 1, 450);
            GameObject xRowColObjDL = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjDL.transform.SetParent(effectArea.transform, false);
            xRowColObjDL.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, -1, -1, 450);
            GameObject xRowColObjDR = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjDR.transform.SetParent(effectArea.transform, false);
            xRowColObjDR.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, 1, -1, 450);
            GameObject xRowColObjR = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjR.transform.SetParent(effectArea.transform, false);
            xRowColObjR.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, 1, 0, 450);
            GameObject xRowColObjL = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjL.transform.SetParent(effectArea.transform, false);
            xRowColObjL.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, -1, 0, 450);
            GameObject xRowColObjU = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjU.transform.SetParent(effectArea.transform, false);
            xRowColObjU.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, 0, 1, 450);
            GameObject xRowColObjD = Instantiate(xRowColEffectPrefab, caster.transform.localPosition, Quaternion.identity);
            xRowColObjD.transform.SetParent(effectArea.transform, false);
            xRowColObjD.GetComponent<XRowColEffect>().Init(this,
                (int)(heroAtk * skillXRowColHurtMultiple), skillXRowColRangeMultiple, 0, -1, 450);
        }
    }

    //显示击中特效
    public void ShowHitEffect(Vector2 pos)
    {
        GameObject hitEffectObj = Instantiate(hitEffectPrefab, pos, Quaternion.identity);
        hitEffectObj.transform.SetParent(effectArea.transform, false);
        // Random whole-degree rotation from 0 to 359 so repeated hits look different.
        hitEffectObj.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
    }

    //显示伤害
    public void ShowHurt(Vector2 pos, int hurt)
    {
        GameObject hurtObj = Instantiate(hurtPrefab, pos, Quaternion.identity);
        hurtObj.transform.SetParent(hurtArea.transform, false);
        // The damage value is handed to the HurtShow component on the spawned object.
        hurtObj.GetComponent<HurtShow>().hurt = hurt;
    }

    //隐藏标签栏
    public void HideAllTab()
    {
        // Each Show...Tab method hides all four tabs first, so exactly one stays visible.
        heroTab.SetActive(false);
        weaponTab.SetActive(false);
        shopTab.SetActive(false);
        settingTab.SetActive(false);
    }

    //显示英雄标签栏
    public void ShowHeroTab()
    {
        HideAllTab();
        heroTab.SetActive(true);
    }
    //显示武器标签栏
    public void ShowWeaponTab()
    {
        HideAllTab();
        weaponTab.SetActive(true);
    }
    //显示商店标签栏
    public void ShowShopTab()
    {
        HideAllTab();
        shopTab.SetActive(true);
    }
    //显示设置标签栏
    public void ShowSettingTab()
    {
        HideAllTab();
        settingTab.SetActive(true);
    }

    //获取金币数量
    public int GetCoinNum()
    {
        return coinNum;
    }

    //获取钻石数量
    public int GetDiamondNum()
    {
        return diamondNum;
    }

    //获取当前关卡
    public int GetNowStage()
    {
        return nowStage;
    }

    //获取武器等级
    public int GetWeaponLv(int _weaponID)
    {
        // Weapon IDs must be in 0..5; the lists throw ArgumentOutOfRangeException outside that.
        return weaponLv[_weaponID];
    }
    //获取武器属性
    public string GetWeaponProperty(int _weaponID)
    {
        return weaponProperty[_weaponID];
    }

    //更新武器列表
    public void UpdateWeaponView(bool initAllWeapon, int addWeaponNum)
    {
        // A full rebuild starts from slot 0; an incremental call creates only the new slots.
        int weaponID = 0;
        if (initAllWeapon == false)
        {
            // The start index is taken before weaponNum grows: with 2 weapons slots 0..2 already
            // exist, so adding one starts at 3 and creates only slot 3.
            weaponID = weaponNum + 1;
            weaponNum += addWeaponNum;
            PlayerPrefs.SetInt("weaponNum", weaponNum);
        }
        float spaceWidth = 23.0f;
        float weaponImgWidth = 200.0f;
        float oldWeaponViewHeight = weaponView.GetComponent<RectTransform>().sizeDelta.y;
        // One slot beyond the owned weapons is shown as locked, up to the maximum of six; with 3
        // weapons the view is 4 * 200 + 23 = 823 wide.
        int weaponNumShow = Mathf.Min(weaponNum + 1, weaponNumMax);
        //设置武器区域尺寸
        weaponView.GetComponent<RectTransform>().sizeDelta = new Vector2(weaponNumShow * weaponImgWidth + spaceWidth, oldWeaponViewHeight);
        //武器列表
        for (int i = weaponID; i < weaponNumShow; i++)
        {
            GameObject weaponNow = Instantiate(weaponPrefab);
            weaponNow.transform.SetParent(weaponView.transform, false);
            Weapon.WeaponState varState = Weapon.WeaponState.Open;
            // Slots at or past weaponNum are created closed, so only the extra preview slot
            // appears locked.
            if (i >= weaponNum) varState = Weapon.WeaponState.Close;
            weaponNow.GetComponent<Weapon>().Init(this, i, weaponLv[i], varState);
        }
    }

    //更新金币数量
    public void UpdateCoinNum(int numAdd)
    {
        coinNum += numAdd;
        // The total is clamped to 0..200,000,000, so a spend larger than the balance leaves zero.
        coinNum = Mathf.Min(Mathf.Max(coinNum, 0), 200000000);
        coinNumText.GetComponent<Text>().text = coinNum.ToString();
        // Passing 0 only refreshes the label without writing to PlayerPrefs; Start uses this to
        // show saved values.
        if (numAdd != 0) PlayerPrefs.SetInt("coinNum", coinNum);
    }

    //更新钻石数量
    public void UpdateDiamondNum(int numAdd)
    {
        diamondNum += numAdd;
        diamondNum = Mathf.Min(Mathf.Max(diamondNum, 0), 200000000);
        diamondNumText.GetComponent<Text>().text = diamondNum.ToString();
        if (numAdd != 0) PlayerPrefs.SetInt("diamondNum", diamondNum);
    }

    //更新关卡
    public void UpdateStage(bool isStartGame, int stageAdd, FightState _fightState)
    {
        // Stage is capped at 200,000,000 and saved only when it actually changes.
        nowStage += stageAdd;
        nowStage = Mathf.Min(nowStage, 200000000);
        stageText.GetComponent<Text>().text = "关卡 " + nowStage;
        if (stageAdd != 0) PlayerPrefs.SetInt("nowStage", nowStage);
        if (_fightState == FightState.NormalFight)
        {
            // Setting the field here, before UpdateCanFightBoss and InitMonster run, is what hides
            // the boss button during a boss fight and lets the spawn coroutine check the mode.
            fightTimeBar.SetActive(false);
            fightState = FightState.NormalFight;
        }
        else if (_fightState == FightState.BossFight)
        {
            fightTimeBar.SetActive(true);
            // Each boss challenge restarts the full timer.
            bossFightTimeLeft = bossFightTimeLimit;
            fightState = FightState.BossFight;
        }
        // Passes the current flag to redraw the button or rank text for the new mode without
        // changing the saved value.
        UpdateCanFightBoss(canFightBoss);
        // Spawning runs as a coroutine so a normal wave can wait a second before appearing.
        StartCoroutine(InitMonster(isStartGame, _fightState));
    }

    //更新武器等级
    public void UpdateWeaponLv(int _weaponID, int addLv)
    {
        // Saves the new level, then recomputes stats; heroes are not re-created here, but heroAtk
        // is read on every Attack so damage changes at once.
        weaponLv[_weaponID] += addLv;
        PlayerPrefs.SetInt("weaponLv[" + _weaponID + "]", weaponLv[_weaponID]);
        InitHeroProperty();
    }

    //更新武器属性
    public void UpdateWeaponProperty(int _weaponID, string _weaponProperty)
    {
        weaponProperty[_weaponID] = _weaponProperty;
        PlayerPrefs.SetString("weaponProperty[" + _weaponID + "]", weaponProperty[_weaponID]);
        InitHeroProperty();
        // Unlike a level change, a property change re-creates heroes, since it can alter heroNum
        // or heroSpd, which only reach heroes through InitHero.
        InitHero();
    }

    //更新是否能挑战BOSS
    public void UpdateCanFightBoss(int _canFightBoss)
    {
        // Both indicators are hidden first so only one of them is shown below, and neither during
        // a boss fight.
        rankObj.SetActive(false);
        normalButCanFightBossButton.SetActive(false);
        if (fightState != FightState.BossFight)
        {
            // The boss button takes priority; rank text appears only when no boss is pending and
            // the stage is past 1.
            if (_canFightBoss == 1) normalButCanFightBossButton.SetActive(true);
            else if(nowStage != 1)
            {
                rankObj.SetActive(true);
                // Rank is (stage-1)/(stage+23) as a percent truncated to two decimals: stage 2
                // gives 4, stage 101 gives 80.64. It rises toward 100 without reaching it.
                float rankNum = (int)((nowStage - 1.0f) / (nowStage + 23) * 10000) / 100f;
                rankText.GetComponent<Text>().text = "已击败全球 <color=#FFED54>" + rankNum + "%</color> 的玩家";
            }
        }
        // The flag is written to PlayerPrefs only on a real change, so redraw calls with the same
        // value cost no save.
        if (canFightBoss != _canFightBoss)
        {
            canFightBoss = _canFightBoss;
            PlayerPrefs.SetInt("canFightBoss", canFightBoss);
        }
    }

    //有怪物死亡
    public void MonsterDie(int numAdd)
    {
        // Callers pass the change in count, so a death is expected to pass -1; the wave ends at
        // zero or below.
        monsterNumNow += numAdd;
        if (monsterNumNow <= 0)
        {
            if (fightState == FightState.NormalFight)
            {
                // The first normal clear unlocks the boss button; the same stage respawns without
                // advancing.
                if (canFightBoss == 0) UpdateCanFightBoss(1);
                UpdateStage(false, 0, FightState.NormalFight);
            }
            else if (fightState == FightState.BossFight)
            {
                ShowMsg("挑战成功！关卡提升！");
                UpdateCanFightBoss(0);
                // A won boss fight clears the flag, advances one stage and returns to normal waves
                // with the one-second delay.
                UpdateStage(false, 1, FightState.NormalFight);
            }
        }
    }

    //掉落显示
    public void DropShow(bool isDiamond, int dropNum, int objNum, Vector2 pos, float r)
    {
        // Splits dropNum across objNum pieces, at least 1 each, with the last piece taking the
        // remainder: 60 over 50 gives 49 pieces of 1 and one of 11. objNum must be positive, since
        // zero divides by zero.
        int curDropNum = Mathf.Max(dropNum / objNum, 1);
        int allDropNum = dropNum;
        for (int i = 0; i < objNum; i++)
        {
            // Stops early when the amount runs out: 30 over 50 creates only 30 pieces of 1.
            if (allDropNum == 0) break;
            int dropNumItem;
            if (i == objNum - 1) dropNumItem = allDropNum;
            else dropNumItem = curDropNum;
            allDropNum -= dropNumItem;
            GameObject dropItem = Instantiate(dropPrefab, pos, Quaternion.identity);
            dropItem.transform.SetParent(dropArea.transform, false);
            dropItem.GetComponent<Drop>().Init(this, isDiamond, dropNumItem, r);
        }
    }

    //点击普通怪但挑战BOSS按钮
    public void ClickFightBossButton()
    {
        // Starts the boss challenge at the current stage without changing it.
        UpdateStage(false, 0, FightState.BossFight);
    }

    //更新英雄升级按钮显示
    private void UpdateHeroLvUpButtonShow()
    {
        // heroAddLevel 5 is the cap, giving 6 heroes before property bonuses.
        if (heroAddLevel == 5)
        {
            heroLvUpTitleText.GetComponent<Text>().text = "英雄数量" + (heroAddLevel + 1);
            heroLvUpMaxLvText.SetActive(true);
            heroLvUpIconCostObj.SetActive(false);
        }
        else
        {
            heroLvUpTitleText.GetComponent<Text>().text = "英雄数量" + (heroAddLevel + 1) + "→" + (heroAddLevel + 2);
            heroLvUpMaxLvText.SetActive(false);
            // Cost doubles per level from 40: 40, 80, 160, 320, 640 diamonds for levels 0 to 4.
            heroLvUpCostDiamondNumText.GetComponent<Text>().text = (40 * (int)Mathf.Pow(2, heroAddLevel)).ToString();
            heroLvUpIconCostObj.SetActive(true);
        }
    }
    //点击英雄升级按钮
    public void ClickHeroLvUpButton()
    {
        int upCost = 40 * (int)Mathf.Pow(2, heroAddLevel);
        // The cap is checked before the balance, so a maxed hero reports max level even with no
        // diamonds.
        if (heroAddLevel == 5) ShowMsg("已满级");
        else if (GetDiamondNum() < upCost) ShowMsg("钻石不足");
        else
        {
            ShowMsg("英雄数量提升");
            // Diamonds are spent and the level is saved before the stats are rebuilt, so the new
            // hero count applies in InitHeroProperty and InitHero.
            UpdateDiamondNum(-upCost);
            heroAddLevel++;
            PlayerPrefs.SetInt("heroAddLevel", heroAddLevel);
            InitHeroProperty();
            InitHero();
            UpdateHeroLvUpButtonShow();
            heroLvUpRedDotObj.SetActive(false);
        }
    }

    //更新英雄升级按钮红点显示
    private void UpdateHeroLvUpRedDotShow()
    {
        // Runs every frame from Update, so the red dot follows diamond changes from any source.
        if (heroAddLevel != 5 && diamondNum >= 40 * (int)Mathf.Pow(2, heroAddLevel))
            heroLvUpRedDotObj.SetActive(true);
        else heroLvUpRedDotObj.SetActive(false);
    }

    //点击观看广告获得钻石
    public void ClickAdsToGetDiamond()
    {
        // Claims are refused during the 30-second cooldown that WatchAdsSuccess starts.
        if (shopCanBuy == 0)
        {
            ShowMsg("请等待冷却时间结束");
            return;
        }
        if (Together.TGSDK.CouldShowAd("YOUR_TGSDK_AD_SCENE_ID"))
        {
            Together.TGSDK.ShowAd("YOUR_TGSDK_AD_SCENE_ID");
            // The close callback is assigned after ShowAd and replaces any earlier handler; the
            // reward is given only when the SDK reports an award, and another ad is preloaded
            // either way.
            Together.TGSDK.AdCloseCallback = delegate (string scene, string name, bool award)
            {
                if (award)
                {
                    WatchAdsSuccess();
                }
                //声请新的广告
                Together.TGSDK.PreloadAd();
            };
        }
        else
        {
            Together.TGSDK.PreloadAd();
            ShowMsg("广告还未准备好，请检查网络是否连接");
        }
    }

    //观看广告并领取钻石成功
    private void WatchAdsSuccess()
    {
        // Reward is 60 plus 20 per earlier claim, so 60, then 80, then 100, dropped as up to 50
        // pieces from below the screen.
        DropShow(true, 60 + shopDiamondAddLevel * 20, 50, new Vector2(0, -600f), 100);
        shopDiamondAddLevel++;
        PlayerPrefs.SetInt("shopDiamondAddLevel", shopDiamondAddLevel);
        // Ticks are 100-nanosecond units, so after subtracting the fixed offset, dividing by
        // 10,000,000 gives whole seconds; Update compares the same formula against this value.
        shopBuyDateTime = (int)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000);
        PlayerPrefs.SetInt("shopBuyDateTime", shopBuyDateTime);
        shopBuyDay = DateTime.Now.Day;
        PlayerPrefs.SetInt("shopBuyDay", shopBuyDay);
        // Starts the cooldown; saving it keeps the wait in force across restarts, since
        // shopBuyDateTime is saved too.
        shopCanBuy = 0;
        PlayerPrefs.SetInt("shopCanBuy", shopCanBuy);
        // The daily counter wraps back to 5 when it reaches zero.
        shopDiamondLeftTime--;
        if (shopDiamondLeftTime <= 0)
        {
            shopDiamondLeftTime = 5;
        }
        PlayerPrefs.SetInt("shopDiamondLeftTime", shopDiamondLeftTime);
        UpdateShopTitleAndTimesText();
    }

    //更新商店显示
    private void UpdateShopTitleAndTimesText()
    {
        // The title shows the next reward size from the same formula WatchAdsSuccess uses.
        shopTitleText.GetComponent<Text>().text = "钻石<size=36>+" + (60 + shopDiamondAddLevel * 20) + "</size>";
        // On a new day-of-month the counter resets to 5 and the day is saved, so the reset happens
        // once per new day value.
        if(DateTime.Now.Day != shopBuyDay)
        {
            shopDiamondLeftTime = 5;
            PlayerPrefs.SetInt("shopDiamondLeftTime", shopDiamondLeftTime);
            shopBuyDay = DateTime.Now.Day;
            PlayerPrefs.SetInt("shopBuyDay", shopBuyDay);
        }
        shopLeftTimesText.GetComponent<Text>().text = "今日剩余<color=#FFED54>" + shopDiamondLeftTime + "</color>次";
        // The red dot is always shown, carrying the remaining count.
        shopRedDotObj.SetActive(true);
        shopRedDotText.GetComponent<Text>().text = shopDiamondLeftTime.ToString();
    }

    //更新音乐设置
    public void UpdateMusicSetting(int _settingMusic)
    {
        // 0 means muted and stops the AudioSource on this object; any other value shows the on
        // button and plays.
        if (_settingMusic == 0)
        {
            musicOnButton.SetActive(false);
            musicOffButton.SetActive(true);
            GetComponent<AudioSource>().Stop();
        }
        else
        {
            musicOnButton.SetActive(true);
            musicOffButton.SetActive(false);
            GetComponent<AudioSource>().Play();
        }
        // Saved only on change, so Start can apply the loaded value without rewriting it.
        if (_settingMusic != settingMusic)
        {
            settingMusic = _settingMusic;
            PlayerPrefs.SetInt("settingMusic", settingMusic);
        }
    }
    //点击音乐设置按钮
    public void ClickMusicSettingButton()
    {
        // Toggles between 0 and 1.
        if (settingMusic == 0) UpdateMusicSetting(1);
        else UpdateMusicSetting(0);
    }

    //显示消息
    public void ShowMsg(string s)
    {
        // Each message is a new object in msgArea; MsgShow receives the text.
        GameObject msgObj = Instantiate(msgPrefab, new Vector2(0, 0), Quaternion.identity);
        msgObj.transform.SetParent(msgArea.transform, false);
        msgObj.GetComponent<MsgShow>().Init(s);
    }

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Loading must happen here, before Start reads the fields and before any other script's
        // Start calls into this one.
        GetCustomData();//获取存储数据
        // Initializes the ad SDK and preloads an ad so one may be ready by the first shop claim.
        Together.TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        Together.TGSDK.PreloadAd();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Keeps the screen on while the fight runs unattended.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Start order matters: hero stats before heroes, weapon levels before the weapon list, and
        // the stage last so the first wave spawns without delay.
        UpdateShopTitleAndTimesText();//初始化商店文字
        UpdateMusicSetting(settingMusic);//初始化音乐设置
        InitHeroProperty();//初始化英雄属性
        InitHero();//初始化英雄
        UpdateWeaponView(true, 0);//初始化武器列表
        UpdateCoinNum(0);//初始化金币
        UpdateDiamondNum(0);//初始化钻石
        UpdateStage(true, 0, FightState.NormalFight);//初始化关卡
        UpdateHeroLvUpButtonShow();//初始化英雄升级按钮显示
    }

    // Update is called once per frame
    void Update()
    {
        // Red dot is re-evaluated every frame.
        UpdateHeroLvUpRedDotShow();
        //挑战BOSS计时
        if (fightState == FightState.BossFight)
        {
            // The timer counts down by frame time only during a boss fight.
            bossFightTimeLeft -= Time.deltaTime;
            if (bossFightTimeLeft <= 0)
            {
                bossFightTimeLeft = 0;
                // Time-out returns to a normal wave at the same stage; passing true skips the
                // one-second spawn delay.
                UpdateStage(true, 0, FightState.NormalFight);
                ShowMsg("时间结束，挑战失败！");
            }
            // The bar shrinks from full to empty as the time ratio falls; the label shows one
            // decimal place.
            fightTimeBar.GetComponent<Scrollbar>().size = bossFightTimeLeft / bossFightTimeLimit;
            fightTimeText.GetComponent<Text>().text = bossFightTimeLeft.ToString("f1") + "秒";
        }
        //商店冷却计时
        if(shopCanBuy == 0)
        {
            // Seconds since the last claim, from the same formula used when it was saved.
            int cooling = (int)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000) - shopBuyDateTime;
            // After 30 seconds the claim reopens; before that the label counts down, padding
            // one-digit values so 25 seconds elapsed shows 00:05.
            if (cooling >= 30)
            {
                shopCanBuy = 1;
                PlayerPrefs.SetInt("shopCanBuy", shopCanBuy);
                shopButtonText.GetComponent<Text>().text = "免费领取";
            }
            else if(cooling > 20) shopButtonText.GetComponent<Text>().text = "00:0" + (30 - cooling);
            else shopButtonText.GetComponent<Text>().text = "00:" + (30 - cooling);
        }
    }
}
