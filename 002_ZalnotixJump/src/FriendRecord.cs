/*
 * One friend row showing the name in upper case, a height score and an avatar. If the avatar is
 * not loaded yet, the row shows the default picture, subscribes to AvatarArrived and starts the
 * download. The handler unsubscribes after its first call, and OnDestroy also unsubscribes.
 */
using UnityEngine;
using System;

public class FriendRecord : MonoBehaviour 
{
	public Transform aMid;

	public PackedSprite pS_Pic;
	public SpriteText lbl_Name;
	public SpriteText lbl_Score;

	public Texture2D defaultPic;

	private IFriend friend;
	
	void OnDestroy()
	{
		if (friend != null)
			friend.AvatarArrived -= OnAvatarArrived;
	}
	
	private void SetPic(Texture2D pic)
	{
		// && binds tighter than ||, so a null picture or one that is exactly 76 by 76 is replaced
		// with defaultPic.
		if (pic == null
			|| pic.width == 76
			&& pic.height == 76)
			pic = defaultPic;
		
		pS_Pic.gameObject.SetActive(true);
		pS_Pic.SetTexture(pic);
		
		pS_Pic.SetUVs(new Rect(0, 0, 1, 1));
	}
	
	public void SetData(IFriend iFriend, string name, int height)
	{
		friend = iFriend;
		
		lbl_Name.Text = name.ToUpper();
		lbl_Score.Text = height.ToString();

		if (friend.Avatar == null)
		{
			SetPic(defaultPic);
			
			// Removing before adding keeps a repeated SetData call from subscribing the handler
			// twice.
			friend.AvatarArrived -= OnAvatarArrived;
			friend.AvatarArrived += OnAvatarArrived;
			friend.StartDownloadAvatar();
		}
		else
		{
			SetPic(friend.Avatar);
		}
	}

	void OnAvatarArrived(IFriend friend, Texture2D avatar)
	{
		SetPic(avatar);
		friend.AvatarArrived -= OnAvatarArrived;
	}

	public void OnLayoutChanged()
	{
		positionThis();
	}
	
	void positionThis()
	{
		float halfWidth = 0;
		
		if (GuiManagerExtra.ortoCam != null)
		{
			// Half the visible width in world units; for example, size 480 and aspect 0.5625 give
			// 270, which puts aMid at the right edge.
			halfWidth = GuiManagerExtra.ortoCam.orthographicSize * GuiManagerExtra.ortoCam.aspect;
		}
		
		aMid.localPosition = new Vector3(halfWidth, 0, aMid.transform.localPosition.z);
	}
}
