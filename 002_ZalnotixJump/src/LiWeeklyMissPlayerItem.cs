/*
 * Shows one friend's row in the weekly mission list. SetData stores the friend and writes the
 * name, progress and contribution share. The avatar goes through SetPic, where null and 76x76
 * textures become defaultPic. OnAvatarArrived detaches itself after one call, and OnDestroy drops
 * any remaining subscription on the stored friend.
 */
using UnityEngine;

public class LiWeeklyMissPlayerItem : MonoBehaviour
{
    public SpriteText lbl_Name;
    public SpriteText lbl_Score;
    public SpriteText lbl_Contribution;

    public PackedSprite pS_Pic;

    public Texture2D defaultPic;

    private IFriend friend;

    // Use this for initialization
    void Start()
    {
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    void OnEnable()
    {
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    void OnDestroy()
    {
        if (friend != null)
            friend.AvatarArrived -= OnAvatarArrived;
    }

    public void SetPic(Texture2D pic)
    {
        pS_Pic.gameObject.SetActive(true);
        if (pic == null || (pic.width == 76 && pic.height == 76))
            pS_Pic.SetTexture(defaultPic);
        else pS_Pic.SetTexture(pic);
        pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
    }

    public void SetData(IFriend friend, WeeklyMissionFriendStatus stat)
    {
        this.friend = friend;

        // proportion is a fraction that gets truncated, not rounded: 0.427 * 100 = 42.7 casts to
        // 42, giving "42%".
        lbl_Contribution.Text = (int)(stat.proportion * 100f) + "%";
        lbl_Score.Text = stat.progress.ToString();
        lbl_Name.Text = friend.DisplayName.ToUpper();
    }

    public void OnAvatarArrived(IFriend friend, Texture2D avatar)
    {
        if (avatar == null || (avatar.width == 76 && avatar.height == 76))
            SetPic(defaultPic);
        else SetPic(avatar);

        friend.AvatarArrived -= OnAvatarArrived;
    }
}
