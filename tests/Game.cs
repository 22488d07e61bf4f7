// Test helper: starts the game from the Player's scenes on the engine stand-in, steps frames
// without waiting, and reads what the game shows and logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static readonly int RoomPort, ConfigPort;
    /// <summary>The config file that the config server stand-in serves to the tests.</summary>
    public static readonly string ConfigFile = Path.Combine(Path.GetTempPath(), "storm-tests", Guid.NewGuid().ToString("N") + ".json");
    public static readonly List<string> Log = new List<string>();

    static Game()
    {
        RoomPort = RoomServer.Start(0);
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
        File.Copy(Path.Combine(AppContext.BaseDirectory, "cfg.json"), ConfigFile);
        ConfigPort = ConfigServer.Start(0, ConfigFile);
    }

    /// <summary>The config address goes through the config server stand-in, as the README's proxy setting does.</summary>
    [ModuleInitializer]
    internal static void PointConfigAtServer() =>
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ConfigPort);

    /// <summary>A fresh install: new saved data, the title scene loaded and its first frame run.</summary>
    public static void Start(string locale = "en_US.UTF-8", bool debug = false, RuntimePlatform platform = RuntimePlatform.Android, string data = null)
    {
        Host.Reset();
        PhotonNetwork.Reset();
        PhotonNetwork.ServerAddress = "127.0.0.1:" + RoomPort;
        Log.Clear();
        Host.Output = line => { lock (Log) Log.Add(line); };
        Application.persistentDataPath = data ?? Path.Combine(Path.GetTempPath(), "storm-tests", Guid.NewGuid().ToString("N"));
        Application.platform = platform;
        Application.systemLanguage = Application.LanguageOf(locale);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.isDebugBuild = debug;
        MenuNet.configDict = null;
        MenuNet.isCIG = false;
        MenuNet.GameMode = 1;
        UnityEngine.Random.InitState(7);
        Scenes.Setup();
        Host.LoadScene("game_title");
        Step();
    }

    public static void Step() => Host.Step(1f / 60f);

    public static void Run(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds * 60); i++) Step();
    }

    /// <summary>
    /// Steps frames until the condition holds; fails once both the given game time and five
    /// seconds of real time (for the servers and web requests) have passed.
    /// </summary>
    public static void Until(Func<bool> condition, float seconds = 10)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 0; i < seconds * 60 || clock.ElapsedMilliseconds < 5000; i++)
        {
            if (condition()) return;
            Step();
            System.Threading.Thread.Sleep(1);
        }
        Assert.True(condition(), "condition not met in " + seconds + " s; log:\n" + string.Join("\n", Log));
    }

    public static void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object at " + path);
        go.GetComponent<Button>().onClick.Invoke();
        Step();
    }

    public static string Text(string path) => GameObject.Find(path).GetComponentInChildren<Text>().text;

    public static bool Logged(string fragment)
    {
        lock (Log) return Log.Exists(l => l.Contains(fragment));
    }

    public static MainManager Main => Camera.main.GetComponent<MainManager>();

    /// <summary>Plays a survival round from the title, once the config has come.</summary>
    public static MainManager Survival()
    {
        Until(() => MenuNet.configDict.Count > 0);
        Click("/menu_canvas/Panel_mode/Button_survival");
        Click("/menu_canvas/Button_play");
        Until(() => Host.ActiveScene == "game_main" && Main.mineHurc != null);
        return Main;
    }
}
