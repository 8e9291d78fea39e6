// Console host: does the engine's part for the game (folders, scenes, frames, input) and takes typed commands on standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// One engine frame at 30 per second; Step advances the engine by this much and Wait counts
    /// time in these frames.
    /// </summary>
    const float Frame = 1f / 30f;
    /// <summary>
    /// Public and private instance fields, so Control and Look can reach a behaviour's private
    /// fields.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    /// <summary>
    /// Set by --fast: frames run back to back without sleeping for real time.
    /// </summary>
    public static bool fast;

    public static int Main(string[] args)
    {
        string data = null;
        for (int i = 0; i < args.Length; i++)
        {
            // A --data with no value after it is ignored, and the default folder is used.
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--fast") fast = true;
        }
        // The executable's folder is searched upward first, then the working directory.
        var root = FindRoot(AppContext.BaseDirectory) ?? FindRoot(Directory.GetCurrentDirectory());
        if (root == null)
        {
            Console.Error.WriteLine("Cannot find 002_ZalnotixJump/Resources above the executable or the working directory.");
            return 1;
        }
        var dataPath = data ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalnotixjump");
        // The server gets its weekly mission ids before it starts, and its address is put in the
        // environment before Boot starts the game.
        var server = new GameServer.Server { WeeklyMissionIds = WeeklyMissionIds(Path.Combine(root, "002_ZalnotixJump", "Resources", "Missions.xml")) };
        server.Start();
        Environment.SetEnvironmentVariable("ZALNOTIX_SERVER", server.Address);
        Boot(root, dataPath);
        Console.WriteLine("ready: level " + Application.loadedLevelName + ", server " + server.Address);

        string line;
        // Input ends on an engine quit request, the end of standard input, or the "quit" command.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            // A failing command prints its message and the loop goes on with the next line.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        EngineHost.Quit();
        server.Stop();
        return 0;
    }

    // Points the engine at the game's folders, registers the two scenes and plays the splash until the ingame scene is up.
    public static void Boot(string root, string data)
    {
        var game = Path.Combine(root, "002_ZalnotixJump");
        EngineHost.ResourcesFolder = Path.Combine(game, "Resources");
        EngineHost.StreamingAssetsPath = Path.Combine(game, "Bundles");
        EngineHost.PersistentDataPath = data;
        Directory.CreateDirectory(EngineHost.PersistentDataPath);

        // The scene files name the game's classes: its assembly must be loaded before they are read.
        typeof(SplashScript).Assembly.GetTypes();
        var scenes = Path.Combine(root, "example", "Scenes");
        foreach (var name in new[] { "Splash", "ingame" })
        {
            var file = Path.Combine(scenes, name + ".scene");
            // Each loop pass has its own file variable, so each scene's loader reads its own file.
            EngineHost.RegisterScene(name, () => PrefabFile.Load(file));
        }
        Application.LoadLevel("Splash");
        string funny = "";
        // Runs at most 20 seconds of frames (600 steps), stopping as soon as the ingame scene is
        // loaded; Boot returns either way.
        for (float t = 0f; t < 20f && Application.loadedLevelName != "ingame"; t += Frame)
        {
            Step();
            // The splash's funny texts, as the player reads them while the game loads.
            foreach (SplashScript splash in UnityEngine.Object.FindObjectsOfType(typeof(SplashScript)))
                if (splash.FunnyText && splash.FunnyText.Text != funny) Console.WriteLine("splash: " + (funny = splash.FunnyText.Text));
        }
        // One more second (30 frames) runs after the scene switch.
        Wait(1f);
    }

    static string FindRoot(string dir)
    {
        // Walks up the parents until the root, where GetDirectoryName gives null.
        for (; dir != null; dir = Path.GetDirectoryName(dir))
            if (Directory.Exists(Path.Combine(dir, "002_ZalnotixJump", "Resources"))) return dir;
        return null;
    }

    public static int[] WeeklyMissionIds(string missions)
    {
        var ids = new List<int>();
        // Without a missions file no mission is weekly.
        if (!File.Exists(missions)) return ids.ToArray();
        var doc = new XmlDocument();
        doc.Load(missions);
        foreach (XmlElement m in doc.GetElementsByTagName("*"))
        {
            var iw = m.GetAttribute("IW");
            if (iw == "1" || iw == "true") ids.Add(int.Parse(m.GetAttribute("I")));
        }
        ids.Sort(); // in id order, as MissionSystem sorts the game's own list
        return ids.ToArray();
    }

    static void Step()
    {
        EngineHost.Step(Frame);
        // The cast truncates 33.33 to a 33 ms sleep per frame.
        if (!fast) Thread.Sleep((int)(Frame * 1000));
    }

    static void Wait(float seconds)
    {
        // The small margin absorbs float rounding in t, so Wait(1) runs exactly 30 steps rather
        // than 31.
        for (float t = 0f; t < seconds - Frame * 0.001f; t += Frame) Step();
    }

    public static void Run(string line)
    {
        // Only the command word is split off, so the argument keeps its inner spaces.
        var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "tap":
                UIManager.instance.Tap(Control(arg));
                Step();
                break;
            case "drag":
                var d = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The delta is two invariant-culture numbers after the control path; a missing
                // number throws, and Main prints the error.
                UIManager.instance.Drag(Control(d[0]), new Vector3(float.Parse(d[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(d[2], System.Globalization.CultureInfo.InvariantCulture), 0f));
                Step();
                break;
            case "key":
                // Key names match without case; the key is held for one frame and released on the
                // next.
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                EngineHost.SetKey(key, true);
                Step();
                EngineHost.SetKey(key, false);
                Step();
                break;
            case "touch":
                EngineHost.TouchScreen();
                Step();
                break;
            case "left":
            case "right":
            case "none":
                // left gives -1, right 1 and none 0; the tilt is half of that, so "left" sets
                // acceleration x to -0.5 and the axis to -1.
                float x = parts[0] == "left" ? -1f : parts[0] == "right" ? 1f : 0f;
                EngineHost.Acceleration = new Vector3(x * 0.5f, 0f, 0f);
                EngineHost.HorizontalAxis = x;
                Step();
                break;
            case "wait":
                Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "look":
                Look();
                break;
            default:
                // Any unknown command prints this list of commands.
                Console.WriteLine("commands: tap Screen.field, drag Screen.field dx dy, key KeyName, touch, left, right, none, wait seconds, look, quit");
                break;
        }
    }

    // "MainMenu.btn_Start": the field of the live behaviour of that class, as a control.
    static IUIObject Control(string path)
    {
        // For "Planet[2].btn_Bgr", dot is 9, the class part is "Planet[2]", the index parsed
        // between the brackets is 2 and the field name is "btn_Bgr".
        int dot = path.LastIndexOf('.');
        // "LiOption[2]": no field; the control (button) on the live behaviour's own object.
        if (dot < 0) dot = path.Length;
        // "Planet[2].btn_Bgr": the third live behaviour of that class, in the order they were made.
        var screen = path.Substring(0, dot);
        int which = -1, open = screen.IndexOf('[');
        if (open > 0) { which = int.Parse(screen.Substring(open + 1, screen.Length - open - 2)); screen = screen.Substring(0, open); }
        var type = FindType(screen);
        var live = UnityEngine.Object.FindObjectsOfType(type);
        // Without an index any live object will do; with one, the index must be in range.
        if (live.Length <= Math.Max(which, 0)) throw new ArgumentException("no live " + type.Name + (which >= 0 ? "[" + which + "]" : ""));
        FieldInfo f = null;
        var name = dot < path.Length ? path.Substring(dot + 1) : "";
        // GetField is asked type by type with DeclaredOnly, so a private field declared in a base
        // class is found too.
        for (var t = type; t != null && f == null && name != ""; t = t.BaseType) f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
        if (f == null && name != "") throw new ArgumentException(type.Name + " has no field " + name);
        // Without an index the last object returned by FindObjectsOfType is used.
        var owner = (Component)live[which >= 0 ? which : live.Length - 1];
        // Without a field name, the owner's AutoSpriteControlBase is used, or else the owner
        // itself.
        var value = f != null ? f.GetValue(owner) : owner.GetComponent(typeof(AutoSpriteControlBase)) ?? owner;
        // A field holding a plain component yields that object's IUIObject component instead.
        var control = value as IUIObject ?? (value is Component ? ((Component)value).GetComponent(typeof(IUIObject)) as IUIObject : null);
        if (control == null) throw new ArgumentException(path + " is not a control");
        // A control on an inactive object can't be tapped, so it is rejected.
        if (!control.gameObject.activeInHierarchy) throw new ArgumentException(path + " is not shown");
        return control;
    }

    static Type FindType(string name)
    {
        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
        {
            // Assembly.GetType needs the full name, namespace included; the first assembly holding
            // a Component class of that name wins.
            var t = a.GetType(name);
            if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
        }
        throw new ArgumentException("unknown class " + name);
    }

    // What the player would see: level and round state, the screens shown with their visible texts, the purse.
    static void Look()
    {
        var gl = Gamelogic.Instance;
        Console.Write("level " + Application.loadedLevelName);
        if (gl)
        {
            // The score is a field read by reflection and is left out of the line when Gamelogic
            // has no such field.
            var score = typeof(Gamelogic).GetField("score", Fields);
            Console.Write(", state " + gl.GameState + ", height " + (int)gl.FroggyMaxHeight + (score != null ? ", score " + score.GetValue(gl) : ""));
        }
        Console.WriteLine();
        Console.WriteLine("coins " + (int)Froggy.Coins + ", gems " + (int)Froggy.Gems + ", tickets " + (int)Froggy.ChallangeTickets);

        var shown = new List<Transform>();
        var mm = MenuManager.Instance;
        if (mm)
        {
            // Menu screens placed at x of -5000 or less are left out; the rest, and everything
            // under the GUI camera, are listed.
            foreach (Transform t in mm.transform) if (t.localPosition.x > -5000f) shown.Add(t);
            if (GuiManagerExtra.ortoCam) foreach (Transform t in GuiManagerExtra.ortoCam.transform) shown.Add(t);
            // Overlays the game puts in the world in front of the cameras (e.g. HowToPlay).
            foreach (var go in EngineHost.AllObjects)
                if (go.transform.parent == null && go.GetComponent<MonoBehaviour>() && go.GetComponentsInChildren<SpriteText>().Length > 0 && !go.GetComponent<GuiManagerExtra>()) shown.Add(go.transform);
            // Screens put beside the GUI camera (e.g. the round's slot machine) are shown too.
            var gui = GuiManagerExtra.ortoCam ? GuiManagerExtra.ortoCam.transform.parent : null;
            // Everything else under the GUI camera's parent, apart from the menu manager and the
            // camera, is listed too.
            if (gui) foreach (Transform t in gui) if (t != mm.transform && t != GuiManagerExtra.ortoCam.transform) shown.Add(t);
        }
        else
            foreach (var go in EngineHost.AllObjects) if (go.transform.parent == null) shown.Add(go.transform);
        foreach (var t in shown)
        {
            // Inactive objects are skipped along with all their texts.
            if (!t.gameObject.activeInHierarchy) continue;
            var names = new List<string>();
            foreach (var b in t.GetComponents<MonoBehaviour>()) names.Add(b.GetType().Name);
            // A screen is named by its behaviours' type names joined with "+", or by its object
            // name when it has none.
            Console.WriteLine("screen " + (names.Count > 0 ? string.Join("+", names) : t.name));
            foreach (var label in t.GetComponentsInChildren<SpriteText>())
                if (!string.IsNullOrEmpty(label.Text)) Console.WriteLine("  " + label.name + ": " + Shown(label.Text));
            foreach (var control in t.GetComponentsInChildren<AutoSpriteControlBase>())
                if (!string.IsNullOrEmpty(control.Text)) Console.WriteLine("  [" + control.name + "]: " + Shown(control.Text));
        }
    }

    // A text as the player reads it: SpriteText takes an inline colour code, a colour's RGBA(...) form, as a colour, not as letters.
    static string Shown(string text)
    {
        // Each "RGBA(" up to the next ")" is removed, so "RGBA(1,0,0,1)Score" prints as "Score".
        return System.Text.RegularExpressions.Regex.Replace(text, @"RGBA\([^)]*\)", "");
    }
}
