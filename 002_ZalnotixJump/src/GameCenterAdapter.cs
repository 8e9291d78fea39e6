/*
 * Connects the player to Game Center through Unity's Social API and links Game Center friends with
 * the game database. Login authenticates the local user, creates Me, checks the player against the
 * database under both their Facebook and Game Center ids, and loads friends. FriendsLoaded keeps
 * only friends that have a database record, sets connected, and raises FriendsArrived and then
 * OnLoggedIn. Scores go to leaderboards whose ids GetLeaderboardID builds from theme and mode, and
 * only while connected. Score requests wait in a queue and are handled one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class GameCenterAdapter
{
	private const int TOP_SCORES_COUNT = 3;
	private const int FRIEND_SCORES_COUNT = 100;

	public const string JACKPOT_GC_ID = "com.elrira.froggyjump2.jackpot_winners";

	public event System.Action<GameCenterAdapter, List<GameCenterFriend>> FriendsArrived;
	public event System.Action OnLoggedIn;

	public eState State { get; private set; }
	public List<GameCenterFriend> Friends { get; set; }

	private FriendsService Service { get; set; }
	public GameCenterFriend Me { get; private set; }

	/// <summary>
	/// This queue holds pending score requests; its head is the request being retrieved.
	/// </summary>
	private List<GCScoreRequest> scoreRequests = new List<GCScoreRequest>();

	public enum eState{
		disconnected=0,
		connecting,
		connected
		
	};

	public GameCenterAdapter(FriendsService service)
	{
		Service = service;
		State = eState.disconnected;
	}

	public void Login()
	{
		Debug.Log("GC login");
		
		// Only a disconnected adapter starts a login; while connecting or connected the call does
		// nothing.
		if (State != eState.disconnected)
		{ 
			return; 
		}
		
		State = eState.connecting;
		
		if(!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate((auth)=>
			                              {
				if (auth)
				{
					// Me is created before CheckUser, so the callback has an object to attach the
					// database record to.
					Me = new GameCenterFriend(Social.localUser);

					PlayerPrefs.SetString("GamecenterUserID",Social.localUser.id);

					long fbid = 0;
					string fbidStr = null;
					
					// The Facebook id comes from the live Facebook player, or else from the id
					// FacebookAdapter stored; a stored id that cannot be parsed becomes 0.
					if (Service.FBAdapter.Me != null)
						fbid = Service.FBAdapter.Me.FbId;
					else if((fbidStr = PlayerPrefs.GetString("FacebookUserID",null)) != null)
					{
						try
						{
							fbid = System.Int64.Parse (fbidStr);
						}
						catch{
							fbid=0;
						}
					}

					// CheckUser runs alongside the friend load; a failed check leaves Me.DBUser
					// unset, and State still waits for FriendsLoaded.
					Service.Db.CheckUser(fbid, Social.localUser.id, Social.localUser.userName, string.Empty, (user, success) => 						{
						if (success)
						{
							Me.DBUser = user;
						}
					}
					                    );
					
					Social.localUser.LoadFriends(FriendsLoaded);
				}
				else
				{
					// Failed authentication returns to disconnected, so Login can be tried again.
					State = eState.disconnected;
					Debug.Log("GC authentication failed");
				}
			}
			                              );
		}
		else
		{
			// Already authenticated: Me is kept from an earlier login, or made for the signed-in
			// player, since FriendsLoaded reads Me.GCId.
			if (Me == null)
				Me = new GameCenterFriend(Social.localUser);
			Social.localUser.LoadFriends(FriendsLoaded);
		}
	}

	public void RefreshFriends()
	{
		// Friends are reloaded only when already authenticated; FriendsLoaded then rebuilds
		// Friends.
		if (Social.localUser.authenticated)
			Social.localUser.LoadFriends (FriendsLoaded);
	}

	public void SetScore(ThemeIds theme, ChallangeModes mode, int score)
	{
		SetScore(GetLeaderboardID(theme, mode), score);
	}
	
	public void SetScore(string leaderboardID, int score)
	{
		// Scores are reported only in connected state; calls made earlier are dropped.
		if (State == eState.connected)
		{
			Social.ReportScore(score, leaderboardID, (success) => Debug.Log("GC score " + score + " to " + leaderboardID + ": " + success));
		}
	}
	
	public void IncrementScore(ThemeIds theme, ChallangeModes mode)
	{
		IncrementScore (GetLeaderboardID (theme, mode));
	}

	public void IncrementScore(string leaderboardID)
	{
		if (State == eState.connected)
		{
		}
	}

	public string ActualLeaderboardID { get; private set; }

	public void SetLeaderboard(ThemeIds theme, ChallangeModes mode)
	{
		string id = GetLeaderboardID(theme, mode);
		
		if (id != ActualLeaderboardID)
		{
			ActualLeaderboardID = id;
		}
	}
	
	/// <summary>
	/// Only Endless gets a theme suffix; every other mode returns the bare prefix. Example: theme
	/// value 2 in Endless gives "com.elrira.froggyjump2.endless_theme2".
	/// </summary>
	public static string GetLeaderboardID(ThemeIds theme, ChallangeModes mode)
	{
		string id = "com.elrira.froggyjump2.";

		switch (mode) 
		{
			case ChallangeModes.Endless:
				id += "endless_theme"+(byte)theme;
				break;
				
			default:
				break;
		}
		
		return id;
	}
	
	public static void SetThemeAndModeByLeaderboardID(string id)
	{

	}
	
	private ChallangeModes GetModeByLeaderboardID(string id)
	{
		return ChallangeModes.Endless;
	}
	
	private ThemeIds GetThemeByLeaderboardID(string id)
	{
		return ThemeIds.Earth;
	}
	
	public void RefreshTopScores()
	{
		if (State == eState.connected)
		{
		}
	}
	
	public void RefreshFriendScores()
	{

	}
	
	private void AddScoreRequest(eScoreType type, string leaderboardID)
	{
		scoreRequests.Add(new GCScoreRequest(type, leaderboardID));
		
		// Retrieval starts only when the queue was empty before this request; later requests wait
		// behind it.
		if (scoreRequests.Count == 1)
		{
			RetrieveScores();
		}
	}
	
	private void RetrieveScores()
	{

	}
	
	public void ScoresLoadFailed()
	{
		// A failed load drops the head request and moves on to the next.
		scoreRequests.RemoveAt(0);
		RetrieveScores();
	}
	
	public List<GameCenterFriend> GetChallengeablePlayers(int score)
	{
		List<GameCenterFriend> ret = new List<GameCenterFriend>();
		
		return ret;
	}
	
	public string[] GetChallengeablePlayerIDs(int score)
	{
		// The result holds the GCIds of GetChallengeablePlayers in the same order.
		List<GameCenterFriend> cPlayers = GetChallengeablePlayers(score);
		
		List<string> ids = new List<string>();

		foreach (GameCenterFriend player in cPlayers)
		{
			ids.Add(player.GCId);
		}
		
		return ids.ToArray();
	}
	
	public void ChallengeFriends(int score, string[] playerIDs, string message)
	{

	}
	
	private void FriendsLoaded(bool loaded)
	{
		// A failed load or a missing friend array still sets connected, keeping the old Friends
		// and raising no event.
		if (loaded && (Social.localUser != null && Social.localUser.friends != null)) 
		{
			Friends = new List<GameCenterFriend>(Social.localUser.friends.Length);
			
			for(int i = 0; i < Social.localUser.friends.Length; i++)
			{
				// Null entries in the platform's friend array are skipped.
				if(Social.localUser.friends[i] != null)
				{
					Friends.Add(new GameCenterFriend(Social.localUser.friends[i]));
				}
			}

			long fbid = 0;
			// The Facebook id is read through Froggy.Friends rather than Service, and it stays 0
			// when no Facebook player is known.
			if(Froggy.Friends.FBAdapter != null && Froggy.Friends.FBAdapter.Me != null)
			{
				fbid = Froggy.Friends.FBAdapter.Me.FbId;
			}


			string[] gcids = new string[Friends.Count];
			
			for(int i = 0; i < Friends.Count; i++)
			{
				gcids[i] = Friends[i].GCId;
			}

			// The callback captures fbid and gcids, but it reads Me again when it runs.
			Froggy.Friends.Db.GetGameCenterFriends(fbid, Me.GCId, gcids,
			                              (users, success) =>
			                              {
				Debug.Log("GetGameCenterFirends fbid,gcid,gecis.length: " + fbid + " " + Me.GCId + " " + gcids.Length);
				if(success)
				{
					Debug.Log("all gc friends: ");
					
					List<GameCenterFriend> withFBCounterpart = new List<GameCenterFriend>();

					// Each friend takes the first database user with the same GCId, and friends
					// with no match are dropped. Example: friends [a, b, c] with database users
					// [c, a] keep [a, c].
					for(int i = 0; i < Friends.Count; i++)
					{
						for(int j = 0; j < users.Count; j++)
						{
							if(Friends[i].GCId == users[j].GCId)
							{
								Friends[i].DBUser = users[j];
								withFBCounterpart.Add(Friends[i]);
								break;
							}
						}
					}
					
					Friends = withFBCounterpart;

					// State is set to connected before the events fire, so handlers see it.
					State = eState.connected;
					
					if(FriendsArrived != null) { FriendsArrived(this, Friends); }
					
					if(OnLoggedIn != null) { OnLoggedIn();}
				}
				else
				{
					// A failed database lookup returns to disconnected and leaves the unfiltered
					// list in Friends.
					State = eState.disconnected;
					Debug.Log("GetGameCenterFriends failed!");
				}
			}
			                              );
		}
		else
		{
			State = eState.connected;
		}
	}
}



/// <summary>
/// Pairs a score type with a leaderboard id, both fixed at construction, for the queue in
/// AddScoreRequest.
/// </summary>
public class GCScoreRequest
{
	public eScoreType Type { get; private set; }
	public string LeaderboardID { get; private set; }
	
	public GCScoreRequest(eScoreType type, string leaderboardID)
	{
		Type = type;
		LeaderboardID = leaderboardID;
	}
}
