/*
 * Owns the game database adapter and both social adapters, and joins their friend lists into one
 * Friends list of IFriend. The FriendsArrived handlers here unsubscribe themselves, so each runs
 * once per subscription. When the other side's friends are already known, the two lists are
 * merged; otherwise the arriving list alone becomes Friends. SetScore writes a new best to the
 * database under both ids and forwards the score to each adapter.
 */
using System.Collections.Generic;

public class FriendsService
{
	public DBAdapter Db { get; private set; }
	public FacebookAdapter FBAdapter { get; private set; }
	public GameCenterAdapter GCAdapter { get; private set; }
	
	public List<IFriend> Friends { get; set; }

	public FriendsService()
	{
		// Db is created first because the adapters reach it through this service, and the Facebook
		// constructor may already start a login.
		Db = new DBAdapter();
		FBAdapter = new FacebookAdapter(this);
		FBAdapter.FriendsArrived += FBAdapter_FriendsArrived;
		GCAdapter = new GameCenterAdapter(this);
		GCAdapter.FriendsArrived += GCAdapter_FriendsArrived;
	}

	public void LoginToFacebook()
	{
		FBAdapter.Login();
	}

	public void LogoutFromFacebook()
	{
		// Removing and then adding leaves exactly one subscription, so the next Facebook login's
		// friends are taken in once.
		FBAdapter.FriendsArrived -= FBAdapter_FriendsArrived;
		FBAdapter.FriendsArrived += FBAdapter_FriendsArrived;
		
		// Friends is rebuilt from Game Center friends only, dropping the Facebook ones.
		Friends = new List<IFriend>();
		
		if (GCAdapter.Friends != null && GCAdapter.Friends.Count > 0)
		{
			for (int i = 0; i < GCAdapter.Friends.Count; i++)
			{
				Friends.Add(GCAdapter.Friends[i]);
			}
		}
		
		FBAdapter.Logout();
	}

	public void LoginToGameCenter()
	{
		GCAdapter.Login();
	}

	public void SetScore(ThemeIds theme, ChallangeModes mode, int score)
	{
		if (FBAdapter.Me != null || GCAdapter.Me != null) 
		{
			// Example: with a Facebook best of 100, a Game Center best of 150 and a score of 120,
			// only setFbscore is true. One database write carries both ids, and only the Facebook
			// best becomes 120.
			bool setFbscore = (FBAdapter.Me != null && (FBAdapter.Me[theme][mode] < score));
			bool setGcScore = (GCAdapter.Me != null && GCAdapter.Me.DBUser != null && (GCAdapter.Me.DBUser[theme][mode] < score));
			
			if (setFbscore || setGcScore)
			{
				// A missing side is sent as fbId 0 or an empty Game Center id.
				long fbId = (FBAdapter.Me != null) ? (FBAdapter.Me.FbId) : (0);
				string gcId = (GCAdapter.Me != null) ? (GCAdapter.Me.GCId) : (string.Empty);
				
				Db.SetScore(fbId, gcId, theme, mode, score, null);
				
				// Each side's known best is raised only where the score beats it.
				if (setFbscore)
				{
					FBAdapter.Me[theme][mode] = score;
				}
				if (setGcScore)
				{
					GCAdapter.Me.DBUser[theme][mode] = score;
				}
			}
			
			// Both adapters get the score even when no stored best was beaten.
			FBAdapter.SetScore(theme, mode, score);
			GCAdapter.SetScore(theme, mode, score);
		}
	}

	public IFriend GetFriend(long fbid, string gcid)
	{
		if (Friends != null)
		{
			for (int i = 0; i < Friends.Count; i++)
			{
				// An fbid of 0, or a null or empty gcid, turns off that test. Facebook friends
				// match only by FbId and Game Center friends only by GCId; the first match wins.
				if ((fbid != 0 && 
				     Friends[i] is FacebookDBFriend && 
				     (Friends[i] as FacebookDBFriend).FbId == fbid)
				    ||
				    (gcid != null && gcid != string.Empty && 
				     Friends[i] is GameCenterFriend && 
				     (Friends[i] as GameCenterFriend).GCId == gcid))
				{
					return Friends[i];
				}
			}
		}
		
		return null;
	}

	public IFriend Me
	{
		get
		{
			// The Facebook player is preferred over the Game Center one.
			if (FBAdapter != null && FBAdapter.Me != null)
			{
				return FBAdapter.Me;
			}
			else if (GCAdapter != null && GCAdapter.Me != null)
			{
				return GCAdapter.Me;
			}
			else
			{
				return null;
			}
		}
	}

	private void FBAdapter_FriendsArrived(FacebookAdapter adapter, List<FacebookDBFriend> friends)
	{
		FBAdapter.FriendsArrived -= FBAdapter_FriendsArrived;
		
		if (friends == null)
		{
			return;
		}
		
		if (GCAdapter != null && GCAdapter.Friends != null)
		{
			MergeFriends();
		}
		else
		{
			Friends = new List<IFriend>(friends.Count);
			
			for (int i = 0; i < friends.Count; i++)
			{
				Friends.Add(friends[i]);
			}
		}
	}
	
	private void GCAdapter_FriendsArrived(GameCenterAdapter adapter, List<GameCenterFriend> friends)
	{
		GCAdapter.FriendsArrived -= GCAdapter_FriendsArrived;
		
		if (friends == null)
		{
			return;
		}
		
		if (FBAdapter != null && FBAdapter.Friends != null)
		{
			MergeFriends();
		}
		else
		{
			// This reads GCAdapter.Friends, which is the list the adapter passed as friends.
			Friends = new List<IFriend>(GCAdapter.Friends.Count);
			
			for (int i = 0; i < GCAdapter.Friends.Count; i++)
			{
				Friends.Add(GCAdapter.Friends[i]);
			}
		}
	}
	
	/// <summary>
	/// Facebook friends come first, and a Game Center friend is added only if no Facebook friend
	/// has the same GCId. Example: Facebook [A with GCId x] and Game Center [x, y] give [A, y].
	/// </summary>
	private void MergeFriends()
	{
		Friends = new List<IFriend>();
		
		for (int i = 0; i < FBAdapter.Friends.Count; i++)
		{
			Friends.Add(FBAdapter.Friends[i]);
		}
		
		for (int i = 0; i < GCAdapter.Friends.Count; i++)
		{
			bool same = false;
			
			for (int j = 0; j < FBAdapter.Friends.Count; j++)
			{
				if (FBAdapter.Friends[j].GCId == GCAdapter.Friends[i].GCId)
				{
					same = true;
					break;
				}
			}
			
			if (!same)
			{
				Friends.Add(GCAdapter.Friends[i]);
			}
		}
	}
}
