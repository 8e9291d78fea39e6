// Not part of Unity: the console host's handle on the engine stand-in (folders, scenes, prefabs, frame steps, input and device settings).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static string ResourcesFolder { get; set; }
        public static string PersistentDataPath { get; set; }
        public static string StreamingAssetsPath { get; set; }
        public static int ScreenWidth { get; set; } = 640;
        public static int ScreenHeight { get; set; } = 960;
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        public static string LastOpenedUrl { get; set; }
        public static bool QuitRequested { get; set; }
        public static Vector3 Acceleration { get { return Input.acceleration; } set { Input.acceleration = value; } }
        public static float HorizontalAxis { get { return Input.horizontal; } set { Input.horizontal = value; } }

        public static IEnumerable<GameObject> AllObjects { get { return Engine.objects.FindAll(o => !o.destroyed); } }

        public static void RegisterScene(string name, Action build)
        {
            var entry = new KeyValuePair<string, Action>(name, build);
            int i = Engine.scenes.FindIndex(s => s.Key == name);
            if (i < 0) Engine.scenes.Add(entry); else Engine.scenes[i] = entry;
        }

        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            Resources.prefabs[path] = build;
            Resources.built.Remove(path);
        }

        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        public static void RunFor(float seconds, float step = 1f / 30f)
        {
            for (float t = 0f; t < seconds - step * 0.001f; t += step) Step(step);
        }

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void TouchScreen() { Input.TouchScreen(); }

        // The application ends: as Unity does, every live script gets OnApplicationQuit, then PlayerPrefs are written to disk.
        public static void Quit()
        {
            foreach (var b in Engine.Behaviours())
                if (b.gameObject.activeInHierarchy) Engine.Message(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            Engine.Reset();
            Resources.prefabs.Clear();
            Resources.built.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.loadedLevelName = null;
            Application.loadedLevel = 0;
            LastOpenedUrl = null;
            QuitRequested = false;
        }
    }
}
