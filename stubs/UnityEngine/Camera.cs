// Stand-in for the Unity engine's Camera, Renderer and MeshRenderer: an orthographic view box deciding which renderers are visible.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float aspectSet = -1f;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : (float)EngineHost.ScreenWidth / Math.Max(1, EngineHost.ScreenHeight); }
            set { aspectSet = value; }
        }

        public static Camera main
        {
            get
            {
                var cams = Live();
                foreach (var c in cams) if (c.tag == "MainCamera") return c;
                // With no camera tagged MainCamera this falls back to the first live camera, where
                // Unity returns null.
                return cams.Count > 0 ? cams[0] : null;
            }
        }

        /// <summary>
        /// Both conversions use orthographic math on the camera position alone, whatever
        /// orthographic says and ignoring rotation, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x / EngineHost.ScreenWidth * 2f - 1f) * orthographicSize * aspect,
                p.y + (position.y / EngineHost.ScreenHeight * 2f - 1f) * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(((position.x - p.x) / (orthographicSize * aspect) + 1f) * 0.5f * EngineHost.ScreenWidth,
                ((position.y - p.y) / orthographicSize + 1f) * 0.5f * EngineHost.ScreenHeight, position.z - p.z);
        }

        static List<Camera> Live()
        {
            var r = new List<Camera>();
            foreach (var c in Engine.comps) { var cam = c as Camera; if (cam != null && !cam.destroyed && cam.enabled && cam.go.activeInHierarchy) r.Add(cam); }
            return r;
        }

        internal static void UpdateVisibility()
        {
            var cams = Live();
            foreach (var c in Engine.comps.ToArray())
            {
                var r = c as Renderer;
                if (r == null || r.destroyed) continue;
                bool vis = false;
                if (r.enabled && r.go.activeInHierarchy)
                {
                    Vector3 rc, rh;
                    r.WorldBox(out rc, out rh);
                    foreach (var cam in cams)
                    {
                        var p = cam.transform.position;
                        float hh = cam.orthographicSize, hw = hh * cam.aspect;
                        // Only x and y overlap with the orthographic rectangle counts, with no
                        // rotation or depth clipping; Unity culls against each camera's frustum.
                        if (Math.Abs(rc.x - p.x) < rh.x + hw && Math.Abs(rc.y - p.y) < rh.y + hh) { vis = true; break; }
                    }
                }
                if (vis == r.visible) continue;
                r.visible = vis;
                foreach (var b in r.go.components.ToArray())
                    if (b is MonoBehaviour && !b.destroyed) Engine.Message((MonoBehaviour)b, vis ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }

    public class Renderer : Component
    {
        bool on = true;
        Material mat;
        [NonSerialized] bool instanced;
        [NonSerialized] internal bool visible;

        public bool enabled { get { return on; } set { on = value; } }
        public bool isVisible { get { return visible && on && go.activeInHierarchy; } }

        public Material sharedMaterial
        {
            // Unity returns null here when no material is set; this stub makes a Diffuse one.
            get { if (mat == null) mat = new Material(Shader.Find("Diffuse")); return mat; }
            set { mat = value; instanced = false; }
        }
        public Material material
        {
            get
            {
                if (!instanced) { mat = mat == null ? new Material(Shader.Find("Diffuse")) : new Material(mat); instanced = true; }
                return mat;
            }
            set { mat = value; instanced = true; }
        }
        public Material[] materials { get { return new[] { material }; } set { material = value != null && value.Length > 0 ? value[0] : null; } }

        internal void WorldBox(out Vector3 center, out Vector3 half)
        {
            var t = transform;
            var s = t.lossyScale;
            Vector3 min = new Vector3(-0.5f, -0.5f, -0.5f), max = new Vector3(0.5f, 0.5f, 0.5f);
            var mf = GetComponent<MeshFilter>();
            var verts = mf != null && mf.mesh != null ? mf.mesh.vertices : null;
            if (verts != null && verts.Length > 0)
            {
                min = max = verts[0];
                foreach (var v in verts)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
            }
            center = t.position + Vector3.Scale((min + max) * 0.5f, s);
            half = Collider.Abs(Vector3.Scale((max - min) * 0.5f, s));
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
