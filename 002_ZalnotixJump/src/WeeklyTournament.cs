/*
 * Keeps the weekly tournament state for the player, who is known by a Facebook id, a Game Center
 * id or both. Create makes one persistent instance; Init takes the ids, subscribes to login and
 * state changes, and asks the server for status. Each status reply stores the status, derives
 * Evaluated and the end time, schedules a notification and raises an event. SetScore uploads new
 * weekly bests, EvaluteLastTournament settles last week and grants rewards, and the results
 * methods report rankings through events, with nulls when they fail. While UpdateStart is active,
 * each update checks for the week's end and fetches the status again.
 */
using UnityEngine;
using System;

public class WeeklyTournament : MonoBehaviour
{
	/// <summary>
	/// 0 means no Facebook id; set on connect and reset on disconnect.
	/// </summary>
	[HideInInspector]
	public long fbid;

	public event EventHandler OnWeeklyTournamentStatusArrived;
	
	public static WeeklyTournament Instance { get; private set; }

	private WeeklyTournamentStatus wts;

	public bool isOnline
	{
		get
		{
			// Online needs network reachability and either a connected Facebook session with a
			// nonzero id or a non-empty Game Center id.
			return Application.internetReachability != NetworkReachability.NotReachable && 
				((Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected && fbid != 0) ||
				 gcid != string.Empty);
		}
	}
	
	public string gcid
	{
		get
		{
			// Empty when there is no Game Center user or id.
			return Froggy.Friends.GCAdapter.Me != null && Froggy.Friends.GCAdapter.Me.GCId != null ? Froggy.Friends.GCAdapter.Me.GCId : string.Empty;
		}
	}
    
   /// <summary>
   /// null when no status is held, false when the last tournament still needs evaluating, true
   /// otherwise.
   /// </summary>
   public bool? Evaluated;

	public static void Create()
	{
		// Later calls keep the existing instance.
		if( Instance == null )
		{
			GameObject go = new GameObject( "WeeklyTournament" );
			Instance = go.AddComponent<WeeklyTournament>();
			DontDestroyOnLoad( go );
		}
	}

	/// <summary>
	/// Each call adds the event handlers again, so it is meant to run once.
	/// </summary>
	public void Init()
	{
        if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected)
	      fbid = Froggy.Friends.FBAdapter.Me.FbId;
   
      // The login handler is added only while no Game Center id is known.
      if(Froggy.Friends.GCAdapter.Me == null || Froggy.Friends.GCAdapter.Me.GCId == null || Froggy.Friends.GCAdapter.Me.GCId == string.Empty)
   		Froggy.Friends.GCAdapter.OnLoggedIn += GCAdapter_OnLoggedIn;

		if (isOnline)
			GetTournamentStatus();

		Froggy.Friends.FBAdapter.onStateChanged += onFBStateChanged;
	}

	void GCAdapter_OnLoggedIn ()
	{
		GetTournamentStatus();
	}

	void onFBStateChanged(FacebookAdapter.eState state)
	{
		if( state == FacebookAdapter.eState.connected )
		{
			if( Froggy.Friends != null && Froggy.Friends.FBAdapter != null && Froggy.Friends.FBAdapter.Me != null )
			{
				fbid = Froggy.Friends.FBAdapter.Me.FbId;
			}
			GetTournamentStatus();
		}
		else if( state == FacebookAdapter.eState.disconnected )
		{
			fbid = 0;
		}
	}
   
   /// <summary>
   /// Stops overlapping status requests; the reply clears it on success and on failure.
   /// </summary>
   private bool gettingStatus;

	/// <summary>
	/// Returns false only when offline; true when a request was sent or one is already pending.
	/// </summary>
	public bool GetTournamentStatus()
	{
		Debug.Log ("GetTournamentSTatus isonline,gettingStatus,fbid,gcid: " + isOnline + " " + gettingStatus + " " + fbid + " " + gcid);
		if (!isOnline) 
			return false;
		if( gettingStatus ) 
			return true;

		gettingStatus = true;

		WeeklyTournamentCommunications.GetStatus( fbid, gcid, onTournamentStatusArrived );
		return true;
	}

	void onTournamentStatusArrived(WeeklyTournamentStatus wts, bool succeeded)
	{
		Debug.Log( "onTournamentStatus arrived with success: "+ succeeded );

		gettingStatus = false;
		if( succeeded && wts != null )
		{
			this.wts = wts;
			// Example: ywoy 10, lastEval 9 and last 9 give false; EvaluteLastTournament later sets
			// lastEval to ywoy, which gives true.
			if(wts.lastEval != wts.ywoy && wts.last != 0)
            Evaluated = false;
         else
            Evaluated = true;

         // 7*(ywoy+1) days after zeroDate: ywoy 10 ends 77 days after it.
         TournamentEndTime = zeroDate.AddDays(7*(wts.ywoy+1));
         LocalNotifications.Instance.SetWeeklyTournamentEndTime(TournamentEndTime);
         
			if( OnWeeklyTournamentStatusArrived != null )
				OnWeeklyTournamentStatusArrived( this, EventArgs.Empty );
		}
		else
      {
			// Without status, SetScore sends nothing and the results methods report nulls.
			this.wts = null;
         Evaluated = null;
      }
	}

	public void SetScore( int score )
	{
      // Scores count only after the tutorial flag IsWeeklyCompleted is set; offline or without
      // status they are dropped.
      if (TutorialManager.Instance.IsWeeklyCompleted) {
         Debug.Log ("WeeklyTournament - setScore");
   
         if( !isOnline )
            return;
         
         if( wts == null )
            return;
         
         Debug.Log ("score, wts.points: " + score + " " + wts.points);
         Debug.Log ("wts.ywoy: " + wts.ywoy);
         // Only a new best for this week is sent. The local copy is raised once the server has
         // taken it, so a failed upload is sent again with the next score above the server's.
         if (score > wts.points) {
            Debug.Log ("fbid, gcid, score : " + fbid + " " + gcid + " " + score);
            // The callback updates the status object current at send time, even if wts has been
            // replaced since.
            WeeklyTournamentStatus status = wts;
            WeeklyTournamentCommunications.SendPoints (fbid, gcid, wts.ywoy, score, succeeded => onSendScore(succeeded, status, score));
         }
      }
	}
	
	void onSendScore(bool succeeded, WeeklyTournamentStatus status, int score)
	{
		// Raised only if still higher, since another successful upload may already have raised it.
		if (succeeded && score > status.points)
			status.points = score;
	}
   
	public event Action<WeeklyTournamentFriendsStatus, int[], eRewardType> OnLastWeeklyTournamentEvaluated;

	public void EvaluteLastTournament()
	{
		// Requires a held status. Sends last week's id with index 0 and count 3, and marks the
		// week evaluated on success.
		WeeklyTournamentCommunications.SetStatusAndGetFriendsStatus( fbid, gcid, wts.last, 0, 3, (status,success)=>
				{
					if( success && status != null )
					{
                  wts.lastEval = wts.ywoy;
                  Evaluated = true;
						int[] rewards;
                  eRewardType rewardType;
						// Six or more entries (count - 1 >= 5) pay gems from gemRewards; fewer pay
						// coins from coinRewards.
						if(status.count - 1 >= 5)
						{
							rewards = gemRewards;
							if( status.pos > -1 && status.pos < 3 )
                        Froggy.Gems += rewards[status.pos];
                     rewardType = eRewardType.Gem;
						}
						else
						{
							rewards = coinRewards;
							if( status.pos > -1 && status.pos < 3 )
                        Froggy.Coins += rewards[status.pos];
                     rewardType = eRewardType.Coin;
						}
						if( OnLastWeeklyTournamentEvaluated != null )
							OnLastWeeklyTournamentEvaluated(status,rewards,rewardType);
                  if (status.pos > -1)
                     FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.WeeklyPril);
					}
					else
					{
						if( OnLastWeeklyTournamentEvaluated != null )
							OnLastWeeklyTournamentEvaluated(null,null,eRewardType.Nothing);
					}
				});
	}

	/// <summary>
	/// Reward tables indexed by place 0 to 2.
	/// </summary>
	private int[] coinRewards = new int[]{2000,1000,500};
	private int[] gemRewards = new int[]{50,25,10};
  
	public event Action<WeeklyTournamentFriendsStatus, int[], eRewardType> OnLastWeeklyTournamentResultsArrived;

	public void GetLastTournamentResults()
	{
		Debug.Log ("GetLastTournamentResults isOnline: " + isOnline + " wts==null: " + (wts == null) + " wts.last<=0: " + (wts != null && wts.last<=0));
		// No request is made without a connection, without status, or with no previous tournament
		// (last <= 0).
		if( !isOnline || wts == null || wts.last<=0)
		{
			if( OnLastWeeklyTournamentResultsArrived != null )
				OnLastWeeklyTournamentResultsArrived(null,null,eRewardType.Nothing);
		}
		else
		{
			// Picks the reward table by the same count rule as the evaluation but grants nothing.
			WeeklyTournamentCommunications.GetFriendsStatus( fbid, gcid, wts.last, 0, -1, (wtfs, success) =>
					{
						if( success )
						{
							int[] rewards;
                     eRewardType rewardType;
							if(wtfs.count - 1 >= 5)
							{
								rewards = gemRewards;
                        rewardType = eRewardType.Gem;
							}
							else
							{
                        rewardType = eRewardType.Coin;
								rewards = coinRewards;
							}
							if( OnLastWeeklyTournamentResultsArrived != null )
								OnLastWeeklyTournamentResultsArrived(wtfs,rewards, rewardType );
						}
						else
						{
							if( OnLastWeeklyTournamentResultsArrived != null )
								OnLastWeeklyTournamentResultsArrived(null,null,eRewardType.Nothing);
							
						}
					});
		}
	}
	
	public event Action<WeeklyTournamentFriendsStatus> OnCurrentWeeklyTournamentResultsArrived;
	
	public void GetCurrentTournamentResults()
	{
		Debug.Log ("GetCurrentTournamentResults isOnline: " + isOnline + " wts==null: " + (wts == null));
		if( !isOnline || wts == null )
		{
			if( OnCurrentWeeklyTournamentResultsArrived != null )
				OnCurrentWeeklyTournamentResultsArrived(null);
		}
		else
		{
			// Asks for the current week's ranking; a failure reports null.
			WeeklyTournamentCommunications.GetFriendsStatus( fbid, gcid, wts.ywoy, 0, -1, 
				(wtfs, succeeded)=>
					{
				if( OnCurrentWeeklyTournamentResultsArrived != null )
					OnCurrentWeeklyTournamentResultsArrived(succeeded ? wtfs : null);
					});
  		}
	}
 
	public DateTime TournamentEndTime { get; private set; }
   
   /// <summary>
   /// The base the week numbers count from when the end time is derived.
   /// </summary>
   private DateTime zeroDate = new DateTime(1970,1,4);
   
   /// <summary>
   /// False without status; once UTC time passes the end time, it requests a fresh status and
   /// returns false; otherwise true.
   /// </summary>
   public bool CheckStatusValidity()
   {
      if(wts != null)
      {
         if(DateTime.UtcNow > TournamentEndTime)
         {
            GetTournamentStatus ();
            return false;
         }
         return true;
      }
      return false;
   }
   
   private WeeklyTournamentUpdatable updatable;
   
   public void UpdateStart()
   {
      // One updatable is reused; each call registers it again.
      if(updatable == null)
         updatable = new WeeklyTournamentUpdatable();
      UpdateManager.Register(updatable);
   }
   
   public void UpdateStop()
   {
      UpdateManager.Unregister(updatable);
   }
}

/// <summary>
/// On each update it checks status validity on the created instance, so the status is fetched again
/// once the week ends; gettingStatus prevents repeat requests while one is pending.
/// </summary>
public class WeeklyTournamentUpdatable : IUpdateable
{
   #region IUpdateable implementation
   public bool RegisteredForUpdate {get;set;}
   
   public void Update (float currentTime, float dTime)
   {
      WeeklyTournament.Instance.CheckStatusValidity();
   }
   #endregion
}
