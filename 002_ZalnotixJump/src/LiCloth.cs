// Clothing set row: the set's picture with a selected state; a tap reports the row.
using System;
using UnityEngine;
using ZalnotixJump;

public class LiCloth : MonoBehaviour
{
    public Action<LiCloth> OnClothSelected;

    public UIButton btn_Bgr;
    public PackedSprite pS_Bgr;
    public PackedSprite pS_Pic;

    public ClothingSet cSet;
    public int listId;

    private void Awake()
    {
        btn_Bgr.SetInputDelegate(OnBtn_BgrInput);
    }

    public void Set(int id, ClothingSet set)
    {
        listId = id;
        cSet = set;
        SetPic(set.LinkedObjectId);
    }

    public void SetSelectedState(bool isSelected)
    {
        pS_Bgr.SetState(isSelected ? 1 : 0);
    }

    private void SetPic(int linkedObjectId)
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
            pS_Pic.SetMaterial(atlas.Material);
            pS_Pic.SetUVs(obj.Thumbnail.UV);
        };
        FJAtlas a = ObjectStore.Atlases[obj.Thumbnail.AtlasId];
        if (a.IsLoaded)
            onLoaded(a);
        else
            a.OnLoaded += onLoaded;
    }

    private void OnBtn_BgrInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && OnClothSelected != null)
            OnClothSelected(this);
    }
}
