// Stand-in for the Unity engine's Resources and AssetBundle: text files from folders, prefabs from the host's builders or .prefab files, blank placeholders for media.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Only these three extensions are tried here; Unity also reads text assets such as .json
        /// or .csv.
        /// </summary>
        static readonly string[] textExts = { ".xml", ".txt", ".bytes" };
        internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
        internal static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (type == null || type == typeof(Object) || type == typeof(GameObject))
            {
                var go = Prefab(path);
                if (go != null || type == typeof(GameObject)) return go;
            }
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                return TextFile(EngineHost.ResourcesFolder == null ? null : Path.Combine(EngineHost.ResourcesFolder, path), path);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = Prefab(path);
                // With no prefab at the path, a new empty object is made and cached, and the
                // component is added to it, whereas Unity gives null for a missing asset.
                if (go == null) { Engine.assetMode++; go = built[path] = new GameObject(Path.GetFileName(path)); Engine.assetMode--; }
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            if (type == typeof(AnimationClip)) return Clip(path);
            // Other types get a blank object named after the path even when no file exists; Unity
            // returns null.
            return Blank(type, path);
        }

        // A clip file <path>.anim holds lines "length 2.5", "wrapMode Once" and "event 1.2 FunctionName".
        static AnimationClip Clip(string path)
        {
            var clip = (AnimationClip)Blank(typeof(AnimationClip), path);
            var file = EngineHost.ResourcesFolder == null ? null : Path.Combine(EngineHost.ResourcesFolder, path + ".anim");
            if (file == null || !File.Exists(file)) return clip;
            foreach (var line in File.ReadAllLines(file))
            {
                var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length < 2) continue;
                if (w[0] == "length") clip.length = float.Parse(w[1], CultureInfo.InvariantCulture);
                else if (w[0] == "wrapMode") clip.wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), w[1]);
                else if (w[0] == "event" && w.Length > 2) clip.AddEvent(new AnimationEvent { time = float.Parse(w[1], CultureInfo.InvariantCulture), functionName = w[2] });
            }
            return clip;
        }

        /// <summary>
        /// Both unload calls do nothing here.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static void UnloadUnusedAssets() { }

        static GameObject Prefab(string path)
        {
            GameObject go;
            if (built.TryGetValue(path, out go) && go) return go;
            Action<GameObject> build;
            var file = EngineHost.ResourcesFolder == null ? null : Path.Combine(EngineHost.ResourcesFolder, path + ".prefab");
            if (!prefabs.TryGetValue(path, out build) && File.Exists(file)) prefabs[path] = build = root => PrefabFile.Load(file, root);
            if (build == null) return null;
            Engine.assetMode++;
            try
            {
                go = new GameObject(Path.GetFileName(path));
                built[path] = go;
                build(go);
            }
            catch (Exception e) { Engine.LogException(build.Target ?? path, "prefab " + path, e); }
            finally { Engine.assetMode--; }
            return go;
        }

        internal static TextAsset TextFile(string basePath, string name)
        {
            if (basePath == null) return null;
            foreach (var ext in textExts)
                if (File.Exists(basePath + ext))
                {
                    var t = new TextAsset(File.ReadAllText(basePath + ext));
                    t.name = Path.GetFileName(name);
                    return t;
                }
            return null;
        }

        internal static Object Blank(Type type, string path)
        {
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = Path.GetFileName(path);
            return o;
        }
    }

    public sealed class AssetBundle : Object
    {
        string folder;

        /// <summary>
        /// Takes a folder of loose files rather than a bundle file as Unity does; a path that is
        /// not a folder gives null.
        /// </summary>
        public static AssetBundle CreateFromFile(string path)
        {
            return Directory.Exists(path) ? new AssetBundle { folder = path, name = Path.GetFileName(path) } : null;
        }

        public bool Contains(string name) { return File.Exists(Path.Combine(folder, name)) || Directory.GetFiles(folder, name + ".*").Length > 0; }

        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type)
        {
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                var text = Resources.TextFile(Path.Combine(folder, name), name);
                if (text != null) return text;
            }
            if (!Contains(name)) return null;
            return Resources.Blank(type == null || type == typeof(Object) || type.IsAbstract ? typeof(TextAsset) : type, name);
        }

        public Object[] LoadAll()
        {
            var r = new List<Object>();
            foreach (var f in Directory.GetFiles(folder)) r.Add(Load(Path.GetFileNameWithoutExtension(f)));
            return r.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
