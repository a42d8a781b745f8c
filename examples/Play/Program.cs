/*
 * Runs a console session: it builds and prints the scene, echoes each input line with the screen
 * that results, and saves preferences when input ends.
 */
using System;
using UnityEngine;

//启动：搭好场景跑一帧并打印画面，然后逐行读入命令，每行之后再打印画面；输入结束时保存存档
public static class Program
{
    public static void Main()
    {
        Scene.Start();
        Console.Write(Scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(Scene.Do(line));
        }
        PlayerPrefs.Save();
    }
}
