// Stand-in for the Unity engine's Texture and Texture2D: a size and, once loaded, the encoded image bytes.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] imageBytes { get; private set; }

        public bool LoadImage(byte[] data)
        {
            imageBytes = data;
            return true;
        }

        public void Apply()
        {
        }
    }
}
