/*
 * Wraps the Android Facebook plugin for the game's social layer. Login opens or reuses a native
 * session. FacebookSessionOpened then fetches the player's profile, checks it against the game
 * database through the FriendsService, and asks for the Facebook friend list. GetFriendsCompleted
 * looks those friend ids up in the database, stores the matches in Friends and raises
 * FriendsArrived. State moves from disconnected to connecting to connected, and each change is
 * pushed through onStateChanged. The PlayerPrefs key "EAT" records that a session was opened
 * before, and it drives the automatic login at construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class FacebookAdapter
{

	public enum eState{
		disconnected=0,
		connecting,
		connected
		
	};

	public event Action<FacebookAdapter.eState> onStateChanged;
	private eState state;
	public FBLoggingTimer loginTimer;

	public eState State {
        get	{ return state; }
        // Every assignment raises onStateChanged, even when the value has not changed.
        set	{ 

			state = value; 
			
			if (onStateChanged != null) { onStateChanged(state); }
		} 
    }

	public FacebookDBFriend Me { get; private set; }
	public List<FacebookDBFriend> Friends { get; private set; }
	public bool CanExtendAccessToken { get; private set; }
	public bool IsFirstLogin { get; private set; }
	public event Action<FacebookAdapter , List<FacebookDBFriend> > FriendsArrived;

	private FriendsService Service { get; set; }
	private long FbId { get; set; }

	public FacebookAdapter(FriendsService service)
	{
		// The plugin's listener and manager components are put on a new GameObject before init,
		// and they raise the session events used below.
		GameObject go = new GameObject("FacebookStuff");
		go.AddComponent<FacebookEventListener>();
		go.AddComponent<FacebookManager>();

		Service = service;

		FacebookAndroid.init(true);
		
		// Both flags come from the "EAT" key: when it is present, CanExtendAccessToken is true and
		// IsFirstLogin is false.
		IsFirstLogin = !(CanExtendAccessToken = PlayerPrefs.HasKey("EAT"));

		// The adapter logs in by itself only with a network and an earlier session; otherwise the
		// caller must call Login.
		if ((Application.internetReachability != NetworkReachability.NotReachable) && CanExtendAccessToken)
		{
			Login();
		}
	}

	public void Login()
	{
		// A call while connected or connecting starts nothing new; it only reassigns the state, so
		// listeners hear it again.
		if (State == eState.connected) 
		{
			State = eState.connected;
			return;
		}
		else if (State == eState.connecting) 
		{
			State = eState.connecting;
			return;
		}

		State = eState.connecting;
		bool validSession = false;

		Debug.Log ("facebook - issessionvalid: "+FacebookAndroid.isSessionValid());
		FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSO_ONLY);

		// The timer is started only when a native login is launched; after 8 seconds still
		// connecting, it logs out. An earlier attempt's timer is stopped, so it cannot log out
		// this one.
		if (loginTimer != null) { UpdateManager.Unregister(loginTimer); }
		if(! (validSession = FacebookAndroid.isSessionValid()))
		{
			FacebookAndroid.login();
			loginTimer	= new FBLoggingTimer(this);
		}
		
		Debug.Log("Valid Session? " + validSession);
		
		// A valid session skips the native login and goes straight to FacebookSessionOpened;
		// otherwise both handlers wait for whichever plugin event fires.
		if(validSession)
		{
			FacebookSessionOpened();
		}
		else
		{
			FacebookManager.sessionOpenedEvent += FacebookSessionOpened;
			FacebookManager.loginFailedEvent += FacebookManager_loginFailedEvent;
		}
	}

	public void Logout()
	{
		Debug.Log("Facebook logout");
		
		// The session handlers are subscribed only while connecting, so only then are they
		// removed.
		if (State == eState.connecting) 
		{
			FacebookManager.sessionOpenedEvent -= FacebookSessionOpened;
			FacebookManager.loginFailedEvent -= FacebookManager_loginFailedEvent;
		}
		State = eState.disconnected;

		// With the key gone, the next construction will not log in automatically.
		PlayerPrefs.DeleteKey("EAT");
		FacebookAndroid.logout();
	}

	public void SetScore(ThemeIds theme, ChallangeModes mode, int score)
	{
		if (Me != null) 
		{
			if (Me [theme] [mode] < score) 
			{
			} 
		} 
	}

	/**
	 *	event handling 
	 * */
	
	void FacebookManager_loginFailedEvent (Prime31.P31Error error)
	{
		// Unsubscribing keeps a later Login, which subscribes again, from getting each event
		// twice.
		FacebookManager.sessionOpenedEvent -= FacebookSessionOpened;
		FacebookManager.loginFailedEvent -= FacebookManager_loginFailedEvent;
		State = eState.disconnected;
		if (Debug.isDebugBuild) { Debug.Log("Facebook login failed: " + error.message); }
	}
	
	void FacebookSessionOpened ()
	{
		Debug.Log ("FacebookSessionOpened");
		PlayerPrefs.SetInt("EAT", 1);
				
		FacebookManager.sessionOpenedEvent -= FacebookSessionOpened;
		FacebookManager.loginFailedEvent -= FacebookManager_loginFailedEvent;
		
		// State stays connecting through the /me request and the database check; only
		// GetFriendsCompleted or Logout changes it.
		Facebook.instance.getMe(
			(error, me) => {
				if (!string.IsNullOrEmpty(error))
				{
					Debug.Log("/me returened with error: " + error);
					
					Logout();
				}
				else
				{
					Debug.Log ("facebook me arrived: " + me.id);

					Debug.Log("Fbid: " + me.id);

					PlayerPrefs.SetString("FacebookUserID",me.id);

					long fbid = FbId = Int64.Parse(me.id);
					
					// The Game Center id comes from the signed-in local user, or else from the id
					// GameCenterAdapter stored; "0" counts as no id.
					string gcid = string.Empty;
					if (Social.localUser != null && Social.localUser.id != null) { gcid = Social.localUser.id; }
					else { gcid = PlayerPrefs.GetString("GamecenterUserID",string.Empty); }
					if (gcid == "0") { gcid = string.Empty; }
					
					// The friend list is requested whether or not CheckUser succeeded, so Me can
					// stay null while Friends still load.
					Service.Db.CheckUser(fbid, gcid, me.first_name, me.last_name,
					                     (user, success) => {
						if (success) {
							Me = user;

							if (user != null) {

								user.StartDownloadAvatar ();

								if (Debug.isDebugBuild) { Debug.Log("Me: " + Me.FbId + " " + Me.FirstName); }
							} 
							else 
							{
								if(Debug.isDebugBuild) { Debug.Log("Me: null"); }
							}
						} 
						else 
						{
							Debug.Log ("CheckUser failed!");
						}
						
						Facebook.instance.getFriends(GetFriendsCompleted);
					}
					 );
				}
			}
			);
	}

	private void GetFriendsCompleted(string error, FacebookFriendsResult fbFriends)
	{
		// A failed friends request still ends in connected, with Friends unchanged and no
		// FriendsArrived.
		if (!string.IsNullOrEmpty(error))
		{
			Debug.Log("/me/friends returened with error: " + error);
			
			State = eState.connected;
		}
		else
		{
			if(Debug.isDebugBuild) { Debug.Log("Friends arrived - count: " + fbFriends.data.Count); }
			
			// Facebook ids arrive as strings and are parsed into the long array the database
			// lookup takes.
			long[] fbids = new long[fbFriends.data.Count];
			
			for(int i = 0; i < fbFriends.data.Count; i++)
			{
				fbids[i] = Int64.Parse(fbFriends.data[i].id);
			}
			
			Service.Db.GetFaceBookFriends(FbId, string.Empty, fbids, 
			                              (friends, success) => 
			                              {
				try
				{
					Friends = friends;

					if(Debug.isDebugBuild)
					{
						if(Friends != null) { Debug.Log("Friends found in db: " + Friends.Count); }
						else { Debug.Log("No friends found in db."); }
					}
					
					if(Friends != null)
					{
						for(int i = 0; i < Friends.Count; i++)
						{
							Friends[i].StartDownloadAvatar();
						}

					}


					// FriendsArrived receives the database list even when it is null.
					if(FriendsArrived != null) {FriendsArrived(this, friends); }
				}
				finally
				{
					// The finally block sets connected even if a FriendsArrived handler throws.
					State = eState.connected;
				}
			}
			                              );
		}
	}
}



/// <summary>
/// Counts frame time from construction, when it registers itself with UpdateManager; once past the
/// limit it unregisters itself and clears the owner's loginTimer, so it acts only once.
/// </summary>
public class FBLoggingTimer : IUpdateable
{
	float elapsed=0;
	FacebookAdapter owner = null;
	
	public FBLoggingTimer(FacebookAdapter adapter)
	{
		owner = adapter;
		UpdateManager.Register(this);
	}

	public bool RegisteredForUpdate { get;set; }
	public void Update(float currentTime, float dTime)
	{
		elapsed+=dTime;
		
		// At 60 updates a second (dTime about 0.0167), this trips on roughly the 481st update.
		if(elapsed > 8)
		{
			if(owner != null && owner.State == FacebookAdapter.eState.connecting)
			{
				Debug.Log("Facebook login timed out.");
				owner.Logout();
			}
			UpdateManager.Unregister(this);
			owner.loginTimer = null; 
		}
	}
}
