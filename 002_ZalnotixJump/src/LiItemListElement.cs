// Slot machine prize list row: two prizes side by side, each a picture and a label.
using System;
using UnityEngine;
using ZalnotixJump;

public class LiItemListElement : MonoBehaviour
{
    public PackedSprite pS_PicL;
    public SpriteText lbl_L;
    public PackedSprite pS_PicR;
    public SpriteText lbl_R;

    public void SetL(int linkedObjectId, string text)
    {
        lbl_L.Text = text;
        SetPic(pS_PicL, linkedObjectId);
    }

    public void SetR(int linkedObjectId, string text)
    {
        lbl_R.Text = text;
        SetPic(pS_PicR, linkedObjectId);
    }

    private void SetPic(PackedSprite ps, int linkedObjectId)
    {
        if (linkedObjectId <= 0)
            return;

        FJObject obj = ObjectStore.Objects[linkedObjectId];
        if (obj.Thumbnail == null || ObjectStore.Atlases[obj.Thumbnail.AtlasId].Material == null)
            return;

        Action<FJAtlas> onLoaded = null;
        onLoaded = atlas =>
        {
            atlas.OnLoaded -= onLoaded;
            ps.SetMaterial(atlas.Material);
            ps.SetUVs(obj.Thumbnail.UV);
        };
        FJAtlas a = ObjectStore.Atlases[obj.Thumbnail.AtlasId];
        if (a.IsLoaded)
            onLoaded(a);
        else
            a.OnLoaded += onLoaded;
    }
}
