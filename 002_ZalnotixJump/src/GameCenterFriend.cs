using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Wraps a Game Center profile; the name and avatar come from the platform and their setters have
/// no effect.
/// </summary>
public class GameCenterFriend : IFriend
{
	public event System.Action<IFriend, Texture2D> AvatarArrived;
	
	private IUserProfile GCUser { get; set; }
	
	public string GCId { get { return GCUser.id; } }
	public string DisplayName { get { return GCUser.userName; } set { } }

	public Texture2D Avatar
	{
		get 
		{
			// Reading Avatar logs the image size, or that the profile has no image yet.
			Debug.Log("GameCenterFriend.Avatar.get() " + DisplayName + " " + (GCUser.image != null ? GCUser.image.width + "x" + GCUser.image.height : "no image"));
			return GCUser.image;
		}
		set 
		{ 
			Debug.Log("GameCenterFriend.Avatar.set()");
		}
	}
	
	public byte ShowCount { get; set; }
	public DBUser DBUser { get; set; }

	public int MapProgress
	{
		get
		{
			// Zero until the game's own record is attached.
			return (DBUser != null) ? (DBUser.MapProgress) : (0);
		}
	}
	
	public GameCenterFriend(IUserProfile gcUser)
	{
		GCUser = gcUser;
	}

	public void StartDownloadAvatar()
	{
		if (AvatarArrived != null)
		{
			AvatarArrived(this, GCUser.image);
		}
	}
	
	public int GetScore(ThemeIds theme, ChallangeModes mode)
	{
		int ret = 0;
		
		// The game's own record holds the friend's best scores, as it holds the map progress.
		if (DBUser != null)
			ret = DBUser[theme][mode];
		
		return ret;
	}

	public int GetGameCenterScoreValue(ThemeIds theme, ChallangeModes mode)
	{
		int ret = 0;
		
		return ret;
	}
}
