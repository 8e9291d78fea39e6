// Achievement row: level, goal text with progress, gem reward, and a claim button once completed.
using UnityEngine;

public class LiAchievment : MonoBehaviour
{
    public UIButton btn_Claim;
    public SpriteText lbl_Level;
    public SpriteText lbl_Desc;
    public SpriteText lbl_Progress;
    public SpriteText lbl_Reward;

    private Achievement ach;

    private void Awake()
    {
        btn_Claim.SetInputDelegate(OnBtn_ClaimInput);
    }

    public void SetAchievement(Achievement ach)
    {
        this.ach = ach;
        Refresh();
    }

    private void Refresh()
    {
        // Levels are shown from 1; a fully completed achievement keeps its last level.
        lbl_Level.Text = ((int)ach.CurrentLevel + 1).ToString();
        lbl_Desc.Text = ach.GetDescription();
        lbl_Progress.Text = Mathf.Min((int)ach.Progress, (int)ach.Goal) + "/" + ach.Goal;
        lbl_Reward.Text = '\u0085' + Achievement.Rewards[ach.CurrentLevel].ToString();
        btn_Claim.Text = "CLAIM".Localize();
        btn_Claim.gameObject.SetActive(ach.IsCompleted && !ach.CompletedAll);
    }

    private void OnBtn_ClaimInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.winGems);
        ach.ClaimReward();
        Refresh();
    }
}
