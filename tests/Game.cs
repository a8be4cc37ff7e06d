using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine's scene, time and input are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    /// <summary>
    /// A fresh start: the engine emptied, the first-instance flags of GameManager and GUIController
    /// cleared, saved progress wiped unless kept, the log captured; the host then starts the game
    /// unless only the engine is wanted.
    /// </summary>
    public static StringWriter Start(bool keepProgress = false, bool host = true)
    {
        typeof(GameManager).GetField("objCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(GUIController).GetField("menuCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        if (!keepProgress)
        {
            PlayerPrefs.DeleteAll();
        }
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Engine.Reset();
        if (host)
        {
            Program.Start();
            Run("wait 0.1");
        }
        return log;
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    /// <summary>From a fresh start to the given level's scene, through the levels panel and the loading scene.</summary>
    public static StringWriter Play(int level = 1, GameManager.GameModes mode = GameManager.GameModes.normal, bool keepProgress = false)
    {
        StringWriter log = Start(keepProgress);
        Run("set GameManager.selectedMode " + mode, "tap GUIController.EnterChooseMode", "select Level" + level.ToString("00"), "tap GUIController.SelectLevel", "wait 2.1");
        Assert.Equal("level" + level.ToString("00"), Application.loadedLevelName);
        return log;
    }

    /// <summary>The GUI's panels that are up, by name.</summary>
    public static string Panels()
    {
        return string.Join(" ", GUIController.instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "uiRoot").Select(t => t.name));
    }

    /// <summary>A level button's part: "Lock", "Label - score" or "Stars".</summary>
    public static Transform LevelButton(int level, string part)
    {
        return GameObject.Find("Level" + level.ToString("00")).transform.GetChild(1).FindChild(part);
    }
}
