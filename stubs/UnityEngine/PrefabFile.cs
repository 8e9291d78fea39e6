// Stand-in for the Unity engine's prefab and scene deserializer: builds objects, components and serialized field values from a small indented text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class PrefabFile
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        class Node
        {
            public int indent;
            public GameObject go;
            public Component comp;
            public string key, value, where;
        }

        // Builds every top-level object of the file in the current mode (asset while a prefab is built, live in a scene builder).
        // A given root takes the place of the first top-level object. Returns the top-level objects.
        public static GameObject[] Build(string text, string source, GameObject root = null)
        {
            var roots = new List<GameObject>();
            var stack = new List<Node>();
            var sets = new List<Node>();
            var made = new List<Component>();
            var given = new HashSet<Tuple<Component, string>>();
            var lines = text.Replace("\r", "").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                var line = lines[n];
                var body = line.Trim();
                if (body.Length == 0 || body[0] == '#') continue;
                var node = new Node { indent = line.Length - line.TrimStart().Length, where = source + ":" + (n + 1) };
                while (stack.Count > 0 && stack[stack.Count - 1].indent >= node.indent) stack.RemoveAt(stack.Count - 1);
                var owner = stack.Count > 0 ? stack[stack.Count - 1] : null;
                int eq = body.IndexOf('=');
                if (eq > 0)
                {
                    if (owner == null || owner.go == null && owner.comp == null) continue;
                    node.go = owner.go;
                    node.comp = owner.comp;
                    node.key = body.Substring(0, eq).Trim();
                    node.value = body.Substring(eq + 1).Trim();
                    sets.Add(node);
                    continue;
                }
                if (body[0] == ':')
                {
                    if (owner == null || owner.go == null) continue;
                    var type = FindType(body.Substring(1).Trim());
                    if (type == null) Debug.LogWarning(node.where + ": unknown component " + body.Substring(1).Trim() + " skipped");
                    else if (type == typeof(Transform)) node.comp = owner.go.transform;
                    else node.comp = Add(owner.go, type, made);
                }
                else if (owner == null)
                {
                    node.go = roots.Count == 0 && root != null ? root : new GameObject(body);
                    node.go.name = body;
                    roots.Add(node.go);
                }
                else if (owner.go != null)
                {
                    node.go = new GameObject(body);
                    node.go.transform.SetParentLocal(owner.go.transform);
                }
                stack.Add(node);
            }
            foreach (var s in sets)
            {
                try
                {
                    if (s.comp != null) { given.Add(Tuple.Create(s.comp, s.key)); Assign(s.comp, s.key, s.value, roots, made); }
                    else SetObject(s.go, s.key, s.value);
                }
                catch (Exception e) { Debug.LogWarning(s.where + ": " + s.key + " = " + s.value + ": " + e.Message); }
            }
            for (int i = 0; i < made.Count; i++) Defaults(made[i], made, given);
            return roots.ToArray();
        }

        public static GameObject[] Load(string file, GameObject root = null)
        {
            return Build(File.ReadAllText(file), Path.GetFileName(file), root);
        }

        static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null && typeof(Component).IsAssignableFrom(t)) break;
                t = null;
            }
            return types[name] = t;
        }

        static void SetObject(GameObject go, string key, string value)
        {
            var t = go.transform;
            switch (key)
            {
                case "active": go.SetActive(ParseBool(value)); break;
                case "tag": go.tag = value; break;
                case "layer": int l; go.layer = int.TryParse(value, out l) ? l : LayerMask.NameToLayer(value); break;
                case "position": t.localPosition = (Vector3)Parse(typeof(Vector3), value, null, null, null, null); break;
                case "rotation": var r = (Vector3)Parse(typeof(Vector3), value, null, null, null, null); t.localRotation = Quaternion.Euler(r.x, r.y, r.z); break;
                case "scale": t.localScale = (Vector3)Parse(typeof(Vector3), value, null, null, null, null); break;
                default: throw new ArgumentException("unknown object setting");
            }
        }

        /// <summary>
        /// Writable properties are set as well as fields, so a line can set an engine property such
        /// as a collider's size; Unity's deserializer writes only serialized fields and never calls
        /// property setters.
        /// </summary>
        static void Assign(Component c, string key, string value, List<GameObject> roots, List<Component> made)
        {
            for (var t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(key, All | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Parse(f.FieldType, value, c, key, roots, made)); return; }
                var p = t.GetProperty(key, All | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(p.PropertyType, value, c, key, roots, made)); return; }
            }
            throw new ArgumentException("no such field on " + c.GetType().Name);
        }

        static object Parse(Type type, string value, Component owner, string name, List<GameObject> roots, List<Component> made)
        {
            if (value == "null") return null;
            var elem = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                var items = new List<object>();
                int count;
                if (IsRef(elem) && int.TryParse(value, out count))
                    for (int i = 0; i < count; i++) items.Add(Child(owner, name + i, elem, made));
                else if (value.Length > 0)
                    foreach (var part in value.Split(',')) items.Add(Parse(elem, part.Trim(), owner, name + items.Count, roots, made));
                IList list = type.IsArray ? (IList)Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++) { if (type.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                return list;
            }
            if (IsRef(type))
            {
                if (value == "new") return Child(owner, name, type, made);
                GameObject go = null;
                if (value.StartsWith("@")) go = Resources.Load(value.Substring(1), typeof(GameObject)) as GameObject;
                else if (value.StartsWith("/"))
                {
                    var parts = value.Substring(1).Split(new[] { '/' }, 2);
                    var top = roots.Find(r => r.name == parts[0]);
                    var tr = top == null || parts.Length == 1 ? (top == null ? null : top.transform) : top.transform.Find(parts[1]);
                    go = tr == null ? null : tr.gameObject;
                }
                else throw new ArgumentException("a reference starts with @ (prefab) or / (object of this file)");
                if (go == null) throw new ArgumentException("not found");
                return Pick(go, type);
            }
            if (value == "new" && typeof(Object).IsAssignableFrom(type)) return Resources.Blank(type, name);
            if (value.StartsWith("@") && typeof(Object).IsAssignableFrom(type)) return Resources.Load(value.Substring(1), type);
            if (type == typeof(string)) return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
            if (type == typeof(bool)) return ParseBool(value);
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type.IsPrimitive) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            var v = Array.ConvertAll(value.Split(';'), s => float.Parse(s.Trim(), CultureInfo.InvariantCulture));
            float z = v.Length > 2 ? v[2] : 0f, w = v.Length > 3 ? v[3] : 1f;
            if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
            if (type == typeof(Vector3)) return new Vector3(v[0], v[1], z);
            if (type == typeof(Color)) return new Color(v[0], v[1], z, w);
            if (type == typeof(Rect)) return new Rect(v[0], v[1], z, v[3]);
            if (type == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], z);
            throw new ArgumentException("cannot read a " + type.Name);
        }

        static bool ParseBool(string s) { return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }

        static bool IsRef(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object Pick(GameObject go, Type type)
        {
            if (type == typeof(GameObject)) return go;
            var c = go.GetComponent(type);
            if (c == null) throw new ArgumentException(go.name + " has no " + type.Name);
            return c;
        }

        // A child object named after the field, holding a component of the field's type (an empty object for GameObject/Transform).
        static object Child(Component owner, string name, Type type, List<Component> made)
        {
            var go = new GameObject(name);
            go.transform.SetParentLocal(owner.transform);
            return type == typeof(GameObject) || type == typeof(Transform) ? Pick(go, type) : Add(go, type, made);
        }

        // Game scripts join the list that gets Unity's defaults; an EZ GUI part gets the MeshRenderer it always carries.
        static Component Add(GameObject go, Type type, List<Component> made)
        {
            var c = go.AddComponent(type);
            if (type.Assembly != typeof(Object).Assembly) made.Add(c);
            else if (type.Namespace == null && c is MonoBehaviour && go.GetComponent<Renderer>() == null) go.AddComponent<MeshRenderer>();
            return c;
        }

        // As Unity leaves a deserialized script: serialized strings, arrays, lists and [Serializable] classes are never null, and here an unset
        // GameObject/Transform field or engine/EZ GUI component field gets a child object of its own.
        static void Defaults(Component c, List<Component> made, HashSet<Tuple<Component, string>> given)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.GetValue(c) != null || given.Contains(Tuple.Create(c, f.Name))) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && ft.Assembly == typeof(Object).Assembly && !ft.IsAbstract)
                        f.SetValue(c, Child(c, f.Name, ft, made));
                }
        }
    }
}
