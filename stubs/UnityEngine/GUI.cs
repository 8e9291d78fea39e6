// Stand-in for the Unity engine's GUI and Gizmos: the drawing calls the game makes, which draw nothing here.
namespace UnityEngine
{
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
