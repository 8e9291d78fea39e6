// Clothing set row: the set's picture with a selected state; a tap reports the row.
using System;
using UnityEngine;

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

    /// <summary>
    /// listId keeps the row's index for the owner. The picture is the thumbnail for the set's
    /// LinkedObjectId.
    /// </summary>
    public void Set(int id, ClothingSet set)
    {
        listId = id;
        cSet = set;
        pS_Pic.SetThumbnail(set.LinkedObjectId);
    }

    public void SetSelectedState(bool isSelected)
    {
        pS_Bgr.SetState(isSelected ? 1 : 0);
    }

    /// <summary>
    /// Only taps are reported. The row never changes its own selected state; the listener must call
    /// SetSelectedState.
    /// </summary>
    private void OnBtn_BgrInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && OnClothSelected != null)
            OnClothSelected(this);
    }
}
