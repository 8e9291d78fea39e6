// Slot machine reel cell: one reward's picture and amount; WonIt lights the cell.
using System;
using UnityEngine;
using ZalnotixJump;

public class LiSMachineSlot : MonoBehaviour
{
    public PackedSprite pS_Bgr;
    public PackedSprite pS_Pic;
    public SpriteText lbl_Amount;

    public MysteryBoxReward reward;

    public void Set(MysteryBoxReward reward, int id)
    {
        this.reward = reward;
        GetComponent<UIListItemContainer>().Data = id;
        // Rewards with data show its localized name, the others their amount.
        lbl_Amount.Text = reward.Data == null ? "x" + reward.Amount : reward.Data.ToString().Localize();
        pS_Bgr.SetState(0);
        SetPic(reward.LinkedObjectId);
    }

    public void WonIt()
    {
        pS_Bgr.SetState(1);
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
}
