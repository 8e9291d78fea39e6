// Stand-in for EZ GUI's SpriteRoot: keeps a sprite's size, UVs, material and texture (nothing is drawn).
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public float width;
    public float height;
    private Rect uvs;
    private Material material;
    private Texture2D texture;

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public void SetUVs(Rect uv) { uvs = uv; }
    public Rect GetUVs() { return uvs; }
    public void SetMaterial(Material mat) { material = mat; }
    public Material GetMaterial() { return material; }
    public void SetTexture(Texture2D tex) { texture = tex; }
    public Texture2D GetTexture() { return texture; }
}
