// Stand-in for the Unity engine's Mesh and MeshFilter: vertex, triangle, uv and colour arrays kept as set.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }
        public Color[] colors { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        public Mesh sharedMesh
        {
            get { return mesh; }
            set { mesh = value; }
        }
    }
}
