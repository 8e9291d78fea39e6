// Stand-in for EZ GUI's SpriteText: keeps text, colour and size; width and line count are estimates.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public Color color = Color.white;
    public float characterSize = 1f;
    public float maxWidth;
    public bool dynamicLength;
    private string text = string.Empty;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; }
    }

    public void SetCharacterSize(float size) { characterSize = size; }

    public float GetWidth(string s)
    {
        return s == null ? 0f : s.Length * characterSize * 0.5f;
    }

    public int GetDisplayLineCount()
    {
        return string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
    }
}
