/*
 * Lets the tests start the game from a chosen save, press buttons, advance frames and read what is
 * on screen or in private members. Start wipes PlayerPrefs, writes the given pairs and reseeds
 * Unity's random generator before Scene.Start, so each test begins on its own. Every lookup
 * searches the canvas again on each call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

//场景只有一个，测试逐个运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

//测试辅助：按给定存档开始游戏，逐帧运行，读取画面上的物体
static class Play
{
    //清空存档，写入键值对形式的进度，固定随机数，然后像 examples/Play 一样开始
    public static FightControl Start(params object[] saved)
    {
        PlayerPrefs.DeleteAll();
        // Arguments alternate key and value. An int value is saved with SetInt; any other value is
        // cast to string.
        for (int i = 0; i < saved.Length; i += 2)
        {
            if (saved[i + 1] is int n) PlayerPrefs.SetInt((string)saved[i], n);
            else PlayerPrefs.SetString((string)saved[i], (string)saved[i + 1]);
        }
        // A fixed seed makes spawns, drops and rerolls repeat from run to run.
        UnityEngine.Random.InitState(7);
        return Scene.Start();
    }

    //root 下（默认画布）显示中的同名物体
    public static List<GameObject> All(string name, GameObject root = null)
    {
        List<GameObject> list = new List<GameObject>();
        // GetComponentsInChildren without includeInactive skips inactive objects and includes root
        // itself, so only shown objects match.
        foreach (Transform t in (root ?? Scene.canvas).GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name == name) list.Add(t.gameObject);
        }
        return list;
    }

    public static bool Shows(string name)
    {
        return All(name).Count > 0;
    }

    public static string Text(GameObject obj)
    {
        return obj.GetComponent<Text>().text;
    }

    public static string Text(string name, GameObject root = null)
    {
        // Takes the first match; with no match the [0] index throws.
        return Text(All(name, root)[0]);
    }

    public static List<string> Texts(string name, GameObject root = null)
    {
        return All(name, root).ConvertAll(Text);
    }

    //显示中的提示消息
    public static List<string> Messages()
    {
        return Texts("textObj");
    }

    public static void Press(string name, int n = 1)
    {
        Assert.True(Scene.Press(name, n), "没有显示中的按钮 " + name);
    }

    //逐帧运行，直到 done 成立或 seconds 秒用完；每帧之后调用 watch
    public static bool RunUntil(double seconds, Func<bool> done, Action watch = null)
    {
        // Runs seconds × 60 frames. done is checked before each frame and once more after the last
        // one.
        for (int i = 0; i < seconds * 60; i++)
        {
            if (done()) return true;
            SceneLoop.RunFrame(Scene.FrameTime);
            if (watch != null) watch();
        }
        return done();
    }

    //读私有字段
    public static T Get<T>(object obj, string field)
    {
        // If the field is missing, GetField returns null and the call throws.
        return (T)obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
    }

    //调私有方法
    public static object Call(object obj, string method, params object[] args)
    {
        return obj.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(obj, args);
    }
}
