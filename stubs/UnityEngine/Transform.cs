// Stand-in for the Unity engine's Transform: a plain hierarchy with local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTr;
        Vector3 localPos, localScl = new Vector3(1f, 1f, 1f);
        Quaternion localRot = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value.x, value.y, value.z); } }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
            set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
        /// <summary>
        /// Multiplies scales axis by axis and ignores rotation, whereas Unity's lossy scale
        /// reflects rotated parents.
        /// </summary>
        public Vector3 lossyScale { get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); } }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Transform parent
        {
            get { return parentTr; }
            set
            {
                var pos = position;
                var rot = rotation;
                var scl = lossyScale;
                SetParentLocal(value);
                position = pos;
                rotation = rot;
                var ps = value == null ? new Vector3(1f, 1f, 1f) : value.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x, localScl.x), Div(scl.y, ps.y, localScl.y), Div(scl.z, ps.z, localScl.z));
            }
        }

        static float Div(float a, float b, float keep) { return b == 0f ? keep : a / b; }

        internal void SetParentLocal(Transform p)
        {
            if (p == parentTr) return;
            for (var t = p; t != null; t = t.parentTr) if (t == this) return;
            if (parentTr != null) parentTr.children.Remove(this);
            parentTr = p;
            if (p != null) p.children.Add(this);
            if (go != null) Engine.RefreshTree(go);
        }

        public Transform Find(string name)
        {
            var parts = name.Split(new[] { '/' }, 2);
            foreach (var c in children)
                if (!c.destroyed && c.name == parts[0])
                {
                    if (parts.Length == 1) return c;
                    var r = c.Find(parts[1]);
                    if (r != null) return r;
                }
            return null;
        }

        /// <summary>
        /// Internal here, unlike Unity's public TransformPoint and InverseTransformPoint.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = (parentTr == null ? w : parentTr.InverseTransformPoint(w)) - localPos;
            v = Quaternion.Inverse(localRot) * v;
            return new Vector3(Div(v.x, localScl.x, 0f), Div(v.y, localScl.y, 0f), Div(v.z, localScl.z, 0f));
        }
    }
}
