// Slot machine reel cell: one reward's picture and amount; WonIt lights the cell.
using UnityEngine;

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
        pS_Pic.SetThumbnail(reward.LinkedObjectId);
    }

    public void WonIt()
    {
        pS_Bgr.SetState(1);
    }
}
