// Stand-in for the Unity engine's Instantiate: copies a hierarchy and its components' serialized fields, remapping inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null)
            {
                var o = original.CloneShallow();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Suspend();
            try
            {
                var copy = CloneTree(src, map);
                foreach (var kv in map)
                    if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
                copy.name = src.name + "(Clone)";
                copy.transform.localPosition = position ?? src.transform.position;
                copy.transform.localRotation = rotation ?? src.transform.rotation;
                copy.transform.localScale = src.transform.localScale;
                RefreshTree(copy);
            }
            finally { Resume(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.SetActive(src.activeSelf);
            map[src] = g;
            map[src.transform] = g.transform;
            var st = src.transform;
            g.transform.localPosition = st.localPosition;
            g.transform.localRotation = st.localRotation;
            g.transform.localScale = st.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, nc);
                map[c] = nc;
                if (c is Behaviour) ((Behaviour)nc).enabled = ((Behaviour)c).enabled;
            }
            foreach (var ch in st.children.ToArray())
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.SetParentLocal(g.transform);
            }
            return g;
        }

        static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
        }

        // Unity's rules for the game's classes (public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type); stand-ins copy every field but delegates.
        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> r;
            if (fieldCache.TryGetValue(type, out r)) return r;
            r = new List<FieldInfo>();
            for (var t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (stub || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && Serializable(f.FieldType)) r.Add(f);
                }
            }
            return fieldCache[type] = r;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            // Nested containers such as List<List<int>> or int[][] pass this check, though Unity's
            // serializer skips them.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return IsSer(t) && !t.IsAbstract && !t.IsInterface && !(t.Namespace ?? "").StartsWith("System");
        }

#pragma warning disable SYSLIB0050
        static bool IsSer(Type t) { return t.IsSerializable; }
#pragma warning restore SYSLIB0050

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the clone; Unity's serializer has no null for custom
            // serializable classes and would give a fresh instance.
            if (v == null) return null;
            var o = v as Object;
            if (!ReferenceEquals(o, null)) { Object c; return map.TryGetValue(o, out c) ? c : o; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
            var a = v as Array;
            if (a != null)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
                return r;
            }
            if (t.IsGenericType && v is IList)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(CopyValue(x, map));
                return r;
            }
            if (t.IsGenericType && v is IDictionary)
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) r[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return r;
            }
            // Keeps the value's runtime type; Unity's serializer would rebuild it as the field's
            // declared type, dropping a derived class.
            if (IsSer(t) && t.Assembly != typeof(Object).Assembly && !(t.Namespace ?? "").StartsWith("System"))
            {
                var r = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, r, map);
                return r;
            }
            return v;
        }
    }
}
