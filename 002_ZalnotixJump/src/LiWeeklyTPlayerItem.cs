/*
 * Shows one friend's row in the weekly ranking. SetData takes a zero-based position, displays it
 * one-based and picks the position background state. Avatars go through SetPic, where null or
 * 76x76 textures become defaultPic. OnAvatarArrived detaches after one call, and OnDestroy
 * detaches from the stored friend.
 */
using UnityEngine;

public class LiWeeklyTPlayerItem : MonoBehaviour
{
    public SpriteText lbl_Name;
    public SpriteText lbl_Pos;
    public SpriteText lbl_Score;

    public PackedSprite pS_Pic;
    public PackedSprite pS_PosBgr;
    public Texture2D defaultPic;

    private IFriend friend;

    // Use this for initialization
    void Start()
    {
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    void OnDestroy()
    {
        if (friend != null)
            friend.AvatarArrived -= OnAvatarArrived;
    }

    void OnEnable()
    {
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    public void SetPic(Texture2D pic)
    {
        if (pic == null || (pic.width == 76 && pic.height == 76))
            pic = defaultPic;

        pS_Pic.gameObject.SetActive(true);
        pS_Pic.SetTexture(pic);
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    public void SetData(IFriend friend, int pos, int score)
    {
        this.friend = friend;

        // Positions 0 to 2 each have their own background state, and every later one shares state
        // 3; pos 5 shows "6" on state 3.
        if (pos > 2) pS_PosBgr.SetState(3);
        else pS_PosBgr.SetState(pos);

        lbl_Score.Text = score.ToString();
        lbl_Name.Text = friend.DisplayName.ToUpper();
        lbl_Pos.Text = (pos + 1).ToString();
    }

    public void OnAvatarArrived(IFriend friend, Texture2D avatar)
    {
        SetPic(avatar);
        friend.AvatarArrived -= OnAvatarArrived;
    }
}
