// Slot machine prize list row: two prizes side by side, each a picture and a label.
using UnityEngine;

public class LiItemListElement : MonoBehaviour
{
    public PackedSprite pS_PicL;
    public SpriteText lbl_L;
    public PackedSprite pS_PicR;
    public SpriteText lbl_R;

    public void SetL(int linkedObjectId, string text)
    {
        lbl_L.Text = text;
        pS_PicL.SetThumbnail(linkedObjectId);
    }

    public void SetR(int linkedObjectId, string text)
    {
        lbl_R.Text = text;
        pS_PicR.SetThumbnail(linkedObjectId);
    }
}
