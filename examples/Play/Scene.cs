/*
 * Builds the game's UI tree in code, points FightControl's fields at the objects it creates and
 * keeps prefab originals under an inactive container. It then drives play through SceneLoop. Start
 * must run before Press, Do or Screen, because they read canvas and eventSystem, which Build sets.
 * Do turns a command into a Wait, which runs fixed 1/60 s frames, or a Press, which queues a click
 * on the EventSystem and runs two frames. Screen walks the active tree depth first and prints one
 * line per object that has text, an image, a scrollbar or a button.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

//场景：用代码搭出画布、FightControl 与它的字段所指的物体、四面墙和预制体，
//并代替 Unity 跑帧、点按钮、打印画面
public static class Scene
{
    /// <summary>
    /// Every frame run by Start, Wait and Press advances game time by this step, so one second of
    /// game time is 60 frames.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Root of the tree that Press searches and Screen prints; Build replaces it.
    /// </summary>
    public static GameObject canvas;
    public static FightControl fightControl;
    /// <summary>
    /// Set by Build; Press queues clicks here so they run during its Update inside a frame.
    /// </summary>
    static EventSystem eventSystem;

    /// <summary>
    /// x and y become offsets from the parent, and w and h become sizeDelta, which the overlap
    /// check uses as the box size, so the defaults give a zero-size box. The cast holds because
    /// every GameObject is created with a RectTransform.
    /// </summary>
    static GameObject Add(Transform parent, string name, float w = 0, float h = 0, float x = 0, float y = 0)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = new Vector2(x, y);
        ((RectTransform)obj.transform).sizeDelta = new Vector2(w, h);
        return obj;
    }

    static GameObject Label(Transform parent, string name, string text = "")
    {
        GameObject obj = Add(parent, name);
        obj.AddComponent<Text>().text = text;
        return obj;
    }

    static GameObject Picture(Transform parent, string name, string sprite, float w = 0, float h = 0)
    {
        GameObject obj = Add(parent, name, w, h);
        obj.AddComponent<Image>().sprite = sprite == null ? null : Art(sprite);
        return obj;
    }

    /// <summary>
    /// Stores the default arguments Press uses when a command gives none; through params, Bind(...,
    /// true) stores { true } and no extra argument stores an empty array.
    /// </summary>
    static GameObject Bind(Transform parent, string name, MonoBehaviour target, string method, params object[] args)
    {
        GameObject obj = Add(parent, name);
        Button button = obj.AddComponent<Button>();
        button.target = target;
        button.method = method;
        button.args = args;
        return obj;
    }

    static GameObject Hidden(GameObject obj)
    {
        // Inactive objects and their whole subtrees are skipped by the frame loop, by Press and by
        // Screen.
        obj.SetActive(false);
        return obj;
    }

    //空白的占位图，只有名字
    static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    static Sprite[] Arts(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        // Numbering starts at 1: Arts("monster", 3) names monster1, monster2 and monster3.
        for (int i = 0; i < count; i++) sprites[i] = Art(name + (i + 1));
        return sprites;
    }

    /// <summary>
    /// The Collider2D puts the object into the per-frame overlap check; without a size given
    /// through Add, its box has zero size.
    /// </summary>
    static GameObject Collider(GameObject obj, string tag)
    {
        obj.tag = tag;
        obj.AddComponent<Collider2D>();
        return obj;
    }

    static GameObject MonsterPrefab(Transform prefabs, string name, float size)
    {
        // The box is a square of the given side, so the boss (200) is twice the normal monster
        // (100) on each side.
        GameObject obj = Collider(Add(prefabs, name, size, size), "Monster");
        Monster monster = obj.AddComponent<Monster>();
        // These are children of the prefab, so Instantiate remaps the fields to the clone's own
        // children.
        monster.monsterSpriteObj = Picture(obj.transform, "sprite", null);
        monster.monsterSpriteObj.AddComponent<Animator>();
        monster.hpBar = Add(obj.transform, "hpBar");
        monster.hpBar.AddComponent<Scrollbar>();
        monster.monsterHurtedAnim = new AnimationClip { name = "hurt" };
        return obj;
    }

    static GameObject EffectPrefab<T>(Transform prefabs, string name, float w, float h) where T : MonoBehaviour, new()
    {
        // The image sprite is named after the prefab. Because the prefab container is hidden, the
        // original gets no Awake.
        GameObject obj = Collider(Picture(prefabs, name, name, w, h), "Effect");
        obj.AddComponent<T>();
        return obj;
    }

    //武器详情面板预制体
    static GameObject WeaponPropertyViewPrefab(Transform prefabs)
    {
        GameObject obj = Add(prefabs, "weaponPropertyView");
        Transform t = obj.transform;
        WeaponPropertyView view = obj.AddComponent<WeaponPropertyView>();
        view.weaponIcon = Arts("weaponIcon", 6);
        view.weaponIconObj = Picture(t, "weaponIconObj", null);
        view.weaponNameText = Label(t, "weaponNameText");
        view.weaponDesText = Label(t, "weaponDesText");
        view.weaponNormalPropertyText = Label(t, "weaponNormalPropertyText");
        view.weaponRandomPropertyText = Label(t, "weaponRandomPropertyText");
        // Starts hidden, like randomButtonArea below, so Screen lists neither until something
        // activates it.
        view.newRandomPropertyText = Hidden(Label(t, "newRandomPropertyText"));
        view.upgradeButtonArea = Add(t, "upgradeButtonArea");
        Transform area = view.upgradeButtonArea.transform;
        view.upgradeButton = Bind(area, "upgradeButton", view, "ClickUpgradeButton");
        view.upgradeCostCoinText = Label(view.upgradeButton.transform, "upgradeCostCoinText");
        view.upgradeMaxLvButton = Bind(area, "upgradeMaxLvButton", view, "ClickUpgradeMaxLvButton");
        // Both random buttons call one method and differ only in the stored argument: true here,
        // false for randomOneButton.
        GameObject randomAllButton = Bind(area, "randomAllButton", view, "ClickRandomPropertyButton", true);
        view.randomAllCostDiamondText = Label(randomAllButton.transform, "randomAllCostDiamondText");
        GameObject randomOneButton = Bind(area, "randomOneButton", view, "ClickRandomPropertyButton", false);
        view.randomOneCostDiamondText = Label(randomOneButton.transform, "randomOneCostDiamondText");
        view.randomButtonArea = Hidden(Add(t, "randomButtonArea"));
        area = view.randomButtonArea.transform;
        // These three buttons are stored in no field, so they can be reached only through Press by
        // name.
        Bind(area, "saveButton", view, "ClickSaveNewPropertyButton");
        Bind(area, "notSaveButton", view, "ClickNotSaveNewPropertyButton");
        Bind(area, "showOldButton", view, "TouchShowOldProperty");
        view.closeButton = Bind(t, "closeButton", view, "ClickCloseButton");
        return obj;
    }

    //武器卡片预制体
    static GameObject WeaponPrefab(Transform prefabs)
    {
        GameObject obj = Add(prefabs, "weapon", 200, 260);
        Transform t = obj.transform;
        Weapon weapon = obj.AddComponent<Weapon>();
        weapon.weaponIcon = Arts("weaponIcon", 6);
        weapon.weaponIconObj = Picture(t, "weaponIconObj", null);
        weapon.weaponNameText = Label(t, "weaponNameText");
        weapon.buttonLookObj = Bind(t, "buttonLookObj", weapon, "ClickLookWeaponButton");
        weapon.buttonCanUpgadeObj = Bind(t, "buttonCanUpgadeObj", weapon, "ClickLookWeaponButton");
        weapon.buttonUnlockObj = Bind(t, "buttonUnlockObj", weapon, "ClickCanUnlockButton");
        weapon.buttonUnlockBlackObj = Bind(t, "buttonUnlockBlackObj", weapon, "ClickCanNotUnlockButton");
        // The detail view is built beside the weapon under the prefab container, not inside it. A
        // cloned weapon therefore keeps pointing at this shared prefab, while its button bindings
        // are remapped to the clone's Weapon.
        weapon.weaponPropertyViewPrefab = WeaponPropertyViewPrefab(prefabs);
        return obj;
    }

    //搭出场景（FightControl 的 Awake 在此读取存档）
    public static FightControl Build()
    {
        // Clearing marks every previous root and its subtree destroyed and drops pending
        // coroutines and actions, so calling Build again starts from an empty scene.
        SceneLoop.Clear();
        // The hidden root keeps all originals out of Start, Update and trigger checks, and adding
        // components under it sends no Awake.
        Transform prefabs = Hidden(new GameObject("Prefabs")).transform;
        canvas = new GameObject("Canvas");
        Transform c = canvas.transform;
        eventSystem = Add(c, "EventSystem").AddComponent<EventSystem>();
        GameObject fightObj = Add(c, "FightControl");
        // The AudioSource already exists when AddComponent sends FightControl's Awake. The fields
        // below are assigned after that Awake and are in place by its Start in the first frame.
        fightObj.AddComponent<AudioSource>();
        FightControl fc = fightObj.AddComponent<FightControl>();
        fightControl = fc;

        fc.coinNumText = Label(c, "coinNumText");
        fc.diamondNumText = Label(c, "diamondNumText");
        fc.stageText = Label(c, "stageText");
        fc.rankObj = Add(c, "rankObj");
        fc.rankText = Label(fc.rankObj.transform, "rankText");
        fc.fightTimeBar = Add(c, "fightTimeBar");
        fc.fightTimeBar.AddComponent<Scrollbar>();
        fc.fightTimeText = Label(fc.fightTimeBar.transform, "fightTimeText");
        fc.normalButCanFightBossButton = Bind(c, "normalButCanFightBossButton", fc, "ClickFightBossButton");

        //约 600 x 600 的场地，四面是墙
        Collider(Add(c, "wallLeft", 40, 680, -320, 0), "Wall");
        // Centres sit 320 from the middle and walls are 40 thick, so the inner faces are at ±300,
        // which leaves a 600 x 600 interior; the 680 length makes the corners overlap.
        Collider(Add(c, "wallRight", 40, 680, 320, 0), "Wall");
        Collider(Add(c, "wallTop", 680, 40, 0, 320), "Wall");
        Collider(Add(c, "wallBottom", 680, 40, 0, -320), "Wall");
        fc.heroArea = Add(c, "heroArea");
        fc.monsterArea = Add(c, "monsterArea");
        fc.effectArea = Add(c, "effectArea");
        fc.hurtArea = Add(c, "hurtArea");
        fc.dropArea = Add(c, "dropArea");

        Transform heroTabButton = Bind(c, "heroTabButton", fc, "ShowHeroTab").transform;
        fc.heroLvUpRedDotObj = Hidden(Picture(heroTabButton, "heroLvUpRedDotObj", "redDot"));
        Bind(c, "weaponTabButton", fc, "ShowWeaponTab");
        Transform shopTabButton = Bind(c, "shopTabButton", fc, "ShowShopTab").transform;
        fc.shopRedDotObj = Picture(shopTabButton, "shopRedDotObj", "redDot");
        fc.shopRedDotText = Label(fc.shopRedDotObj.transform, "shopRedDotText");
        Bind(c, "settingTabButton", fc, "ShowSettingTab");
        Bind(c, "closeTabButton", fc, "HideAllTab");

        // The tab panels start hidden, so their contents stay off screen until something activates
        // them.
        fc.heroTab = Hidden(Add(c, "heroTab"));
        fc.heroLvUpTitleText = Label(fc.heroTab.transform, "heroLvUpTitleText");
        Transform heroLvUpButton = Bind(fc.heroTab.transform, "heroLvUpButton", fc, "ClickHeroLvUpButton").transform;
        fc.heroLvUpIconCostObj = Picture(heroLvUpButton, "heroLvUpIconCostObj", "diamond");
        fc.heroLvUpCostDiamondNumText = Label(fc.heroLvUpIconCostObj.transform, "heroLvUpCostDiamondNumText");
        fc.heroLvUpMaxLvText = Label(heroLvUpButton, "heroLvUpMaxLvText", "满级");
        fc.weaponTab = Hidden(Add(c, "weaponTab"));
        fc.weaponView = Add(fc.weaponTab.transform, "weaponView", 0, 260);
        fc.shopTab = Hidden(Add(c, "shopTab"));
        fc.shopTitleText = Label(fc.shopTab.transform, "shopTitleText");
        fc.shopLeftTimesText = Label(fc.shopTab.transform, "shopLeftTimesText");
        Transform shopButton = Bind(fc.shopTab.transform, "shopButton", fc, "ClickAdsToGetDiamond").transform;
        fc.shopButtonText = Label(shopButton, "shopButtonText", "免费领取");
        fc.settingTab = Hidden(Add(c, "settingTab"));
        fc.musicOnButton = Bind(fc.settingTab.transform, "musicOnButton", fc, "ClickMusicSettingButton");
        fc.musicOffButton = Bind(fc.settingTab.transform, "musicOffButton", fc, "ClickMusicSettingButton");
        // Stored in no field, so it can be reached only by name.
        Add(c, "WeaponPropertyViewArea");
        fc.msgArea = Add(c, "msgArea");

        //预制体放在隐藏的容器下，自己不会运行
        GameObject hero = Collider(Picture(prefabs, "hero", "hero", 50, 50), "Hero");
        hero.AddComponent<Hero>();
        fc.heroPrefab = hero;
        fc.monsterPrefab = MonsterPrefab(prefabs, "monster", 100);
        fc.bossPrefab = MonsterPrefab(prefabs, "boss", 200);
        fc.monsterSprite = Arts("monster", 3);
        fc.bossSprite = Arts("boss", 2);
        fc.hitEffectPrefab = Picture(prefabs, "hitEffect", "hit");
        fc.hitEffectPrefab.AddComponent<HitEffect>();
        fc.hurtPrefab = Label(prefabs, "hurt");
        fc.hurtPrefab.AddComponent<HurtShow>();
        fc.msgPrefab = Add(prefabs, "msg");
        // The text child is assigned after AddComponent; on a clone, the copied field is remapped
        // to the clone's own child.
        fc.msgPrefab.AddComponent<MsgShow>().textObj = Label(fc.msgPrefab.transform, "textObj");
        fc.dropPrefab = Picture(prefabs, "drop", null);
        Drop drop = fc.dropPrefab.AddComponent<Drop>();
        drop.coinSprite = Art("coin");
        drop.diamondSprite = Art("diamond");
        // Effect boxes: round is 200 x 200, row and column are 600 x 40 (the interior width), and
        // the two small ones are 80 x 40.
        fc.roundEffectPrefab = EffectPrefab<RoundEffect>(prefabs, "roundEffect", 200, 200);
        fc.rowColEffectPrefab = EffectPrefab<RowColEffect>(prefabs, "rowColEffect", 80, 40);
        fc.rowEffectPrefab = EffectPrefab<RowEffect>(prefabs, "rowEffect", 600, 40);
        fc.colEffectPrefab = EffectPrefab<ColEffect>(prefabs, "colEffect", 600, 40);
        fc.xRowColEffectPrefab = EffectPrefab<XRowColEffect>(prefabs, "xRowColEffect", 80, 40);
        fc.weaponPrefab = WeaponPrefab(prefabs);
        return fc;
    }

    //开始：搭好场景并跑一帧
    public static FightControl Start()
    {
        Build();
        // This frame sends Start to every active script, including scripts on objects created
        // during Start, so the first Screen shows their results.
        SceneLoop.RunFrame(FrameTime);
        return fightControl;
    }

    //跑若干秒游戏时间
    public static void Wait(double seconds)
    {
        // The frame count is rounded: wait 1 gives 60 frames, wait 0.5 gives 30, and anything
        // under half a frame, or negative, runs none.
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) SceneLoop.RunFrame(FrameTime);
    }

    //按下第 n 个显示中的同名按钮（args 为空时用按钮自己绑定的参数）：点击在这一帧的事件系统中处理，
    //再跑一帧让新显示的物体开始
    public static bool Press(string name, int n = 1, object[] args = null)
    {
        List<Button> buttons = new List<Button>();
        // Collects only active buttons under the canvas, depth first in tree order, so n counts
        // visible matches from top to bottom.
        foreach (Button button in canvas.GetComponentsInChildren<Button>())
        {
            if (button.gameObject.name == name) buttons.Add(button);
        }
        // n is 1-based; a missing name or an out-of-range n runs no frame.
        if (n < 1 || n > buttons.Count) return false;
        Button pressed = buttons[n - 1];
        // Arguments from the command replace the button's stored ones only when they are given.
        eventSystem.clicks.Add(delegate { pressed.Press(args ?? pressed.args); });
        // The first frame handles the click in the EventSystem's Update. Objects it creates or
        // activates start only in the second frame, which also runs actions queued with
        // SceneLoop.Later.
        SceneLoop.RunFrame(FrameTime);
        SceneLoop.RunFrame(FrameTime);
        return true;
    }

    //执行一行命令并返回之后的画面
    public static string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // "name down" or "name up" passes true or false as the single argument, "name 2" presses
        // the second match, a lone name presses the first, and anything else fails.
        bool done = true;
        // A blank line prints nothing, not even the screen.
        if (words.Length == 0) return "";
        // wait needs exactly one invariant-culture number: wait 1.5 runs 90 frames, while wait abc
        // falls through to the other branches and fails.
        if (words[0] == "wait" && words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds)) Wait(seconds);
        else if (words.Length == 2 && (words[1] == "down" || words[1] == "up")) done = Press(words[0], 1, new object[] { words[1] == "down" });
        else if (words.Length == 2 && int.TryParse(words[1], out int n)) done = Press(words[0], n);
        else if (words.Length == 1) done = Press(words[0]);
        else done = false;
        // The screen follows every command; an unknown button or command only adds an error line
        // above it.
        return (done ? "" : "没有这个按钮或命令：" + line + "\n") + Screen();
    }

    //画面：画布下每个显示中的、带文字、图片、滚动条或按钮的物体一行，按深度缩进
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        // Printing starts at the canvas's children, so neither the canvas itself nor the Prefabs
        // root ever appears.
        Print(sb, canvas.transform, 0);
        return sb.ToString();
    }

    static void Print(StringBuilder sb, Transform parent, int depth)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject obj = parent.GetChild(i).gameObject;
            if (!obj.activeSelf) continue;
            string line = "";
            Text text = obj.GetComponent<Text>();
            if (text != null)
            {
                line += " \"" + text.text.Replace("\n", "\\n") + "\"";
                Color32 white = new Color32(255, 255, 255, 255);
                // Non-white text adds its colour as rounded 0–255 channels: (1, 0.2, 0, 1) prints
                // 255,51,0.
                if (!text.color.Equals((Color)white)) line += string.Format(" (颜色 {0:0},{1:0},{2:0})", text.color.r * 255, text.color.g * 255, text.color.b * 255);
            }
            Image image = obj.GetComponent<Image>();
            if (image != null) line += " [" + (image.sprite == null ? "" : image.sprite.name) + "]";
            Scrollbar bar = obj.GetComponent<Scrollbar>();
            // Two decimals: a size of 0.5 prints as |0.50|.
            if (bar != null) line += " |" + bar.size.ToString("0.00", CultureInfo.InvariantCulture) + "|";
            if (obj.GetComponent<Button>() != null) line += " <按钮>";
            // Objects with none of these components print no line, but their children are still
            // printed one level deeper.
            if (line != "") sb.Append(new string(' ', depth * 2)).Append(obj.name).Append(line).Append('\n');
            Print(sb, obj.transform, depth + 1);
        }
    }
}
