// Challenge friend row: the friend's name and picture with a tick that toggles the selection.
using System;
using UnityEngine;

public class LiChallengePlayerItem : MonoBehaviour
{
    public Action<IFriend, bool> OnFriendSelectionChange;

    public UIButton btn_Select;
    public PackedSprite pS_Check;
    public PackedSprite pS_Pic;
    public SpriteText lbl_Name;
    public Texture2D defaultPic;

    private GameCenterFriend friend;
    // Every listed friend starts selected, as ChallengeGui adds them all.
    private bool isSelected = true;

    private void Awake()
    {
        btn_Select.SetInputDelegate(OnBtn_SelectInput);
    }

    /// <summary>
    /// Unsubscribes in case the avatar never arrived, so the friend cannot call back into a
    /// destroyed row.
    /// </summary>
    private void OnDestroy()
    {
        if (friend != null)
            friend.AvatarArrived -= OnAvatarArrived;
    }

    /// <summary>
    /// Shows defaultPic until the avatar arrives. The handler is attached before the download
    /// starts, so an avatar that arrives during the call still reaches this row.
    /// </summary>
    public void SetData(GameCenterFriend friend)
    {
        this.friend = friend;
        lbl_Name.Text = friend.DisplayName.ToUpper();
        pS_Check.SetState(isSelected ? 1 : 0);
        SetPic(null);
        friend.AvatarArrived += OnAvatarArrived;
        friend.StartDownloadAvatar();
    }

    private void SetPic(Texture2D pic)
    {
        // A null picture falls back to defaultPic. The UVs are reset to cover the whole texture.
        pS_Pic.SetTexture(pic != null ? pic : defaultPic);
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    /// <summary>
    /// The handler detaches itself from the friend that raised it, so each subscription updates the
    /// picture at most once.
    /// </summary>
    private void OnAvatarArrived(IFriend friend, Texture2D avatar)
    {
        friend.AvatarArrived -= OnAvatarArrived;
        SetPic(avatar);
    }

    private void OnBtn_SelectInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        // Flips the tick, then reports the friend with its new state to the listener.
        isSelected = !isSelected;
        pS_Check.SetState(isSelected ? 1 : 0);
        if (OnFriendSelectionChange != null)
            OnFriendSelectionChange(friend, isSelected);
    }
}
