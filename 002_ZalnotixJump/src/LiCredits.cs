// Credits row: a role title over the names, one per line.
using UnityEngine;

public class LiCredits : MonoBehaviour
{
    public SpriteText lbl_Title;
    public SpriteText lbl_Names;

    public void SetInfo(string title, string[] names)
    {
        lbl_Title.Text = title;
        lbl_Names.Text = string.Join("\n", names);
    }
}
