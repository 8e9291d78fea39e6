using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one process-wide engine: every test starts it clean, on its own data folder,
// with the game's Resources and the server stand-in on loopback.
public abstract class Game : IDisposable
{
    public static readonly string Root = FindRoot();
    public static readonly GameServer.Server Server = StartServer();

    protected Game()
    {
        EngineHost.Reset();
        EngineHost.ResourcesFolder = Path.Combine(Root, "002_ZalnotixJump", "Resources");
        EngineHost.StreamingAssetsPath = Path.Combine(Root, "002_ZalnotixJump", "Bundles");
        EngineHost.PersistentDataPath = Directory.CreateTempSubdirectory("zj").FullName;
        // Each test is the game's first start on its fresh data folder: the splash counts a start, the tutorial reads its steps anew,
        // the popups load their prefabs anew.
        typeof(SplashScript).GetField("firstStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        typeof(TutorialManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(PopupManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); // holds the reset engine's prefabs
        // The store object is the reset engine's: the next test builds it anew, as the first start does, on empty product lists.
        ((System.Collections.IDictionary)typeof(InAppPurchase).GetField("productIDs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        InAppPurchase.paydProductIDs.Clear();
        WaitsForNetwork = false; // a test class that waits for the server says so in its own constructor
        // The update list outlives the engine: a login watchdog of an earlier test would time out this test's login.
        foreach (var timer in ((System.Collections.Generic.List<IUpdateable>)typeof(UpdateManager).GetField("Updateables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).FindAll(u => u is FBLoggingTimer))
            UpdateManager.Unregister(timer);
    }

    public void Dispose()
    {
        EngineHost.Reset();
    }

    // Steps frames until the condition holds; false when it never does within the time given.
    protected static bool RunUntil(Func<bool> done, float seconds = 15f)
    {
        for (float t = 0; t < seconds; t += 1f / 30f)
        {
            if (done()) return true;
            EngineHost.Step(1f / 30f);
            if (WaitsForNetwork) System.Threading.Thread.Sleep(5);
        }
        return done();
    }

    protected static bool WaitsForNetwork;

    // ZALNOTIX_PLAYER only around the calls that sign in.
    protected static void AsPlayer(string player, Action calls)
    {
        string old = Environment.GetEnvironmentVariable(SignInSetting.Variable);
        Environment.SetEnvironmentVariable(SignInSetting.Variable, player);
        try { calls(); }
        finally { Environment.SetEnvironmentVariable(SignInSetting.Variable, old); }
    }

    // The game as the README's start command runs it: booted through the console host (once per test), then the
    // host's typed commands; returns what they print.
    protected static string Host(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Program.fast = true;
            if (Application.loadedLevelName != "ingame") Program.Boot(Root, EngineHost.PersistentDataPath);
            foreach (var command in commands) Program.Run(command);
        }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "ZalnotixJump.sln"))) dir = dir.Parent;
        return dir.FullName;
    }

    static GameServer.Server StartServer()
    {
        var server = new GameServer.Server { WeeklyMissionIds = Program.WeeklyMissionIds(Path.Combine(Root, "002_ZalnotixJump", "Resources", "Missions.xml")) };
        server.Start();
        Environment.SetEnvironmentVariable("ZALNOTIX_SERVER", server.Address);
        return server;
    }
}
