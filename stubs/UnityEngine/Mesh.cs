// Stand-in for the Unity engine's Mesh and MeshFilter: vertex, triangle, uv and colour arrays kept as set.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
    }

    public sealed class MeshFilter : Component
    {
        Mesh shared;

        // As in Unity, reading mesh with none assigned creates and assigns an empty one.
        public Mesh mesh
        {
            get { return shared ?? (shared = new Mesh()); }
            set { shared = value; }
        }

        public Mesh sharedMesh
        {
            get { return shared; }
            set { shared = value; }
        }
    }
}
