/*
 * Keeps the player's weekly mission in step between a game server and PlayerPrefs, and activates
 * it in MissionSystem. A single WeeklyMissionClient is made by Create and started by Init. Init
 * either asks the server for a status through WeeklyMissionCommunication or rebuilds one from
 * PlayerPrefs when no network or social login is usable. Both paths fill the shared
 * WeeklyMissionStatus, set MissionEndTime and raise OnWeeklyMissionStatusArrived. Once UpdateStart
 * registers WeeklyMissionUpdatable, it calls CheckStatusValidity on every update, which refetches
 * or rebuilds the status when the week ends or the connection returns. Evaluating last week's
 * mission and reading current or past results use the server when online and stored progress when
 * offline.
 */
using System;
using CustomLitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class WeeklyMissionClient : MonoBehaviour
{    
    /// <summary>
    /// Facebook id sent with every request; 0 when no Facebook user is connected, which makes
    /// isOnline ignore the Facebook path.
    /// </summary>
    [HideInInspector]
    public long fbid;
    /// <summary>
    /// Set while a status request is in flight so GetMissionStatus sends at most one at a time;
    /// onMissionStatusArrived clears it before anything else.
    /// </summary>
    private bool gettingStatus = false;

    /// <summary>
    /// Status of the current week, shared by the methods below; null until a status arrives and
    /// again after a failed fetch.
    /// </summary>
    private WeeklyMissionStatus wms;

    public event EventHandler OnWeeklyMissionStatusArrived;
    /// <summary>
    /// Raised with the previous mission's id, its results, the reward amount (-1 when not earned)
    /// and the reward type; id 0, null and 0 when there is no previous mission or the request
    /// failed.
    /// </summary>
    public event Action<int,WeeklyMissionFriendsStatus, int, eRewardType> OnLastWeeklyMissionResultsArrived;
    public event Action<WeeklyMissionFriendsStatus> OnCurrentWeeklyMissionResultsArrived;
    public event Action<WeeklyMissionFriendsStatus, int, eRewardType> OnLastWeeklyMissionEvaluated;
    /// <summary>
    /// Day zero for week numbering: week index ywoy covers the seven days starting at zeroDate plus
    /// 7*ywoy days.
    /// </summary>
    private DateTime zeroDate = new DateTime(1970, 1, 4);

    public string gcid
    {
        // Empty string when no Game Center user or id is known, which isOnline treats as not
        // logged in.
        get { return Froggy.Friends.GCAdapter.Me != null && Froggy.Friends.GCAdapter.Me.GCId != null ? Froggy.Friends.GCAdapter.Me.GCId : String.Empty; }
    }


    public bool isOnline
    {
        get
        {
            // Needs some network reachability plus at least one usable login: Facebook connected
            // with a nonzero fbid, or Game Center connected with a nonempty gcid. Reachability
            // only reports a route, so a request can still fail while this is true.
            return Application.internetReachability != NetworkReachability.NotReachable && ((Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected && fbid != 0 ) || (Froggy.Friends.GCAdapter.State == GameCenterAdapter.eState.connected && gcid != String.Empty)) ;
        }
    }

    /// <summary>
    /// null after a failed server fetch, false while the previous week's mission still awaits
    /// EvaluteLastMission, true otherwise.
    /// </summary>
    public bool? Evaluated
    {
        get;
        private set;
    }

    /// <summary>
    /// Start of the week after the active one, in UTC; CheckStatusValidity refreshes the status
    /// once UtcNow passes it.
    /// </summary>
    public DateTime MissionEndTime
    {
        get;
        private set;
    }

    public bool StatusArrived
    {
        get
        {
            return wms != null;
        }
    }

    private WeeklyMissionUpdatable updatable;
    /// <summary>
    /// isOnline as seen at the last check, so CheckStatusValidity reacts only to a change.
    /// </summary>
    private bool lastIsOnline = false;

    public static WeeklyMissionClient Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Creates the single client on its own GameObject that is kept across scene loads; later calls
    /// do nothing. No status is loaded until Init is called.
    /// </summary>
    public static void Create()
    {
        if (Instance == null)
        {
            GameObject go = new GameObject("WeeklyMission");
            Instance = go.AddComponent<WeeklyMissionClient>();
            GameObject.DontDestroyOnLoad(go);
        }
    }

    /// <summary>
    /// Online asks the server, otherwise a local status is built at once. Game Center login is
    /// watched only when no id is known yet; Facebook state changes are watched from here on, and
    /// calling Init again adds both handlers a second time.
    /// </summary>
    public void Init()
    {
        if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected)
        {
            fbid = Froggy.Friends.FBAdapter.Me.FbId;
        }
        
        if (Froggy.Friends.GCAdapter.Me == null || Froggy.Friends.GCAdapter.Me.GCId == null || Froggy.Friends.GCAdapter.Me.GCId == String.Empty)
        {
            Froggy.Friends.GCAdapter.OnLoggedIn += GCAdapter_OnLoggedIn;
        }
        if (isOnline)
        {
            Debug.Log("wmc init -> getmissionstatus");
            GetMissionStatus();
        }
        else // local loading
        {
            localMissionStatusArrived();
        }
        // Recorded after the first load so the next CheckStatusValidity does not start a second
        // fetch just because the client is online.
        lastIsOnline = isOnline; 

        Froggy.Friends.FBAdapter.onStateChanged += onFBStateChanged;
    }

    /// <summary>
    /// A fresh Game Center login makes gcid usable; GetMissionStatus still skips the call when
    /// offline or already fetching.
    /// </summary>
    void GCAdapter_OnLoggedIn()
    {
        Debug.Log("gcadapter_onloggeding -> getmissionstatus");
        GetMissionStatus();
    }

    /// <summary>
    /// Comparing the stored week with the current one gives three cases: the same week restores
    /// everything saved; exactly one week later makes the stored mission the previous one to
    /// evaluate, but only if it had progress, and starts the new mission at 0; any other gap drops
    /// all history. For example stored week 14 with progress 3 and current week 15 gives last 14,
    /// lmId the old mId, and Evaluated false.
    /// </summary>
    private void localMissionStatusArrived()
    {
        // A new status starts with last, lastEval and lmId at 0, which the first-run branch keeps.
        wms = new WeeklyMissionStatus();
        wms.ywoy = getLocal_ywoy();
        
        Debug.Log("dbg - local ywoy: " + wms.ywoy);
        Debug.Log("dbg - utcNow: "+DateTime.UtcNow);
        // Assumed true; only the check below can turn it false.
        Evaluated = true;

        // Keys read as -1 when never written, except lwm_lastProgress, which reads as 0 and is
        // kept unless a week change replaces it.
        int lastYWOY = PlayerPrefs.GetInt("lwm_ywoy", -1);
        int lastMID = PlayerPrefs.GetInt("lwm_mId", -1);            
        int last = PlayerPrefs.GetInt("lwm_last", -1);
        int lastEval = PlayerPrefs.GetInt("lwm_lastEval", -1);
        int lastLMID = PlayerPrefs.GetInt("lwm_lmId", -1);
        int progress = PlayerPrefs.GetInt("lwm_progress", -1);
        int lastMissProgress = PlayerPrefs.GetInt("lwm_lastProgress", 0);
        Debug.Log("dbg - local mission status arrived: ywoy, mId, last, lastEval, lmId, progress: " + lastYWOY + ", " + lastMID + ", " + last + ", " + lastEval + ", " + lastLMID + ", " + progress);
        
        if (lastYWOY != -1)
        { 
            if ( lastYWOY == wms.ywoy)
            {
                wms.mId = lastMID;
                wms.last = last;
                wms.lastEval = lastEval;
                wms.lmId = lastLMID;
                wms.progress = progress;
            }
            else if (lastYWOY + 1 == wms.ywoy)
            {
                if (progress > 0) //only evaluate if there's a last mission with progress
                {
                    wms.last = lastYWOY;
                    wms.lmId = lastMID;
                }
                else
                    wms.last = -1;

                // The new week starts from zero, and the old week's progress moves to
                // lwm_lastProgress for the offline evaluation and results.
                wms.progress = 0;
                wms.mId = getLocalMissionID(wms.ywoy);
                lastMissProgress = progress;
            }
            else
            {
                wms.mId = getLocalMissionID(wms.ywoy);
                wms.last = -1;
                wms.lastEval = -1;
                wms.lmId = -1;
                wms.progress = 0;
                lastMissProgress = 0;
            }

            // Pending only when the previous mission is exactly last week and no evaluation was
            // stored for this week: last 14, ywoy 15, lastEval 0 gives false; after
            // EvaluteLastMission stores lastEval 15, a same-week rebuild stays true.
            if (wms.lastEval != wms.ywoy && wms.last + 1 == wms.ywoy)
                Evaluated = false;
        }
        else
        {
            // First run on this device: last and lmId stay 0, which GetLastMissionResults treats
            // as no previous mission.
            Debug.Log("missions: "+ MissionSystem.WeeklyMissions.Count);
            wms.mId = getLocalMissionID(wms.ywoy);
            wms.progress = 0;
        }
        //save player prefs
        PlayerPrefs.SetInt("lwm_ywoy", wms.ywoy);
        // lwm_lastEval is not written here; only EvaluteLastMission stores it, so the same-week
        // restore reads the value from the last evaluation.
        PlayerPrefs.SetInt("lwm_last", wms.last);
        PlayerPrefs.SetInt("lwm_lmId", wms.lmId);
        PlayerPrefs.SetInt("lwm_progress", wms.progress);
        PlayerPrefs.SetInt("lwm_mId", wms.mId);
        PlayerPrefs.SetInt("lwm_lastProgress", lastMissProgress);

        wms.now = DateTime.Now;

        // The mission ends at the start of week ywoy+1 counted from zeroDate; e.g. ywoy 2800 gives
        // zeroDate plus 19607 days. Like ywoy itself, it is UTC, and CheckStatusValidity compares
        // UTC time against it.
        MissionEndTime = zeroDate.AddDays(7 * (wms.ywoy + 1));
        Debug.Log("dbg - MissionEndTime: "+ MissionEndTime);
        Debug.Log("dbg - ActivateWeeklyMission: mId: "+wms.mId+" progress: "+wms.progress);
        MissionSystem.ActivateWeeklyMission(wms.mId, wms.progress, false);

        if(OnWeeklyMissionStatusArrived!=null)
            OnWeeklyMissionStatusArrived(this, EventArgs.Empty);
    }

    /// <summary>
    /// Whole weeks elapsed since zeroDate in UTC; e.g. 100 days gives 100 / 7 = 14 by integer
    /// division, so the week changes at midnight UTC every seventh day.
    /// </summary>
    private int getLocal_ywoy()
    {
        return (DateTime.UtcNow - zeroDate).Days / 7;
    }

    /// <summary>
    /// Cycles through MissionSystem.WeeklyMissions by week: 4 missions and week 14 give index 14 %
    /// 4 = 2. Returns -1 when the list is null or empty.
    /// </summary>
    private int getLocalMissionID(int for_ywoy)
    {
        if (MissionSystem.WeeklyMissions != null && MissionSystem.WeeklyMissions.Count > 0)
            return MissionSystem.WeeklyMissions[for_ywoy % MissionSystem.WeeklyMissions.Count].Id; //can't be lower than 0 because ywoy isn't
        return -1;
    }

    /// <summary>
    /// Connecting refreshes fbid when the profile is available and asks for a server status;
    /// disconnecting clears fbid so isOnline may turn false on the next check. Other states are
    /// ignored.
    /// </summary>
    private void onFBStateChanged(FacebookAdapter.eState state)
    {
        if (state == FacebookAdapter.eState.connected)
        {
            if (Froggy.Friends != null && Froggy.Friends.FBAdapter != null && Froggy.Friends.FBAdapter.Me != null)
                fbid = Froggy.Friends.FBAdapter.Me.FbId;
            Debug.Log("onfbstatechanged -> getmissionstatus");
            GetMissionStatus();
        }
        else if (state == FacebookAdapter.eState.disconnected)
        {   
            fbid = 0;
        }
    }

    /// <summary>
    /// Returns false only when offline; true means a request was sent now or one is already
    /// pending, whose result reaches onMissionStatusArrived. The gettingStatus gate keeps the
    /// per-frame calls from CheckStatusValidity from sending duplicates.
    /// </summary>
    public bool GetMissionStatus()
    {
        Debug.Log("dbg - try getMissionStatus fbid, gcid, isOnline, gettingstatus: " + fbid + ", " + gcid + ", " + isOnline + ", " + gettingStatus);
        if (!isOnline)
        {
            return false;
        }

        if (gettingStatus)
        {
            return true;
        }

        gettingStatus = true;
        WeeklyMissionCommunication.GetStatus(fbid, gcid, onMissionStatusArrived);
        return true;
    }

    /// <summary>
    /// On success the stored local progress is merged first, then the status is held, the week end
    /// recomputed, the end-of-week notification set and the mission activated. Unlike the local
    /// path, Evaluated turns false whenever last is nonzero and lastEval is not the current week.
    /// Failure leaves no status, so StatusArrived turns false and CheckStatusValidity returns false
    /// until another fetch succeeds.
    /// </summary>
    private void onMissionStatusArrived(WeeklyMissionStatus wms, bool succeeded)
    {
        gettingStatus = false;
        Debug.Log("WeeklyMissionClient - onMissionStatusArrived with success: "+succeeded);
        if (succeeded && wms != null)
        {
            // Runs before this.wms is replaced, so ReportProgress inside it reads the status held
            // before this response and sends nothing if none is held yet.
            syncLocalAndOnlineMissions(wms);
            
            this.wms = wms; 
            if (wms.lastEval != wms.ywoy && wms.last != 0)
                Evaluated = false;
            else
                Evaluated = true;
            MissionEndTime = zeroDate.AddDays(7 * (wms.ywoy + 1));
            Debug.Log("dbg - onMissionStatusArrived (mid,ywoy,last,progress)" + wms.mId + ", " + wms.ywoy + ", " + wms.last + ", " + wms.progress);
            LocalNotifications.Instance.SetWeeklyMissionEndTime (MissionEndTime);
            MissionSystem.ActivateWeeklyMission(wms.mId, wms.progress, true);

            if (OnWeeklyMissionStatusArrived != null)
                OnWeeklyMissionStatusArrived(this, EventArgs.Empty);
        }
        else
        {
            Debug.Log("dbg - onMissionStatusArrived.succeeded false");
            this.wms = null;
            Evaluated = null;
        }
    }

    /// <summary>
    /// For the same week and mission the higher progress wins: local 7 against server 5 reports 7
    /// and adopts it, while server 7 against local 5 overwrites the stored value. A different
    /// mission or week makes the server win outright. lwm_last, lwm_lmId, lwm_lastEval and
    /// lwm_lastProgress are left untouched.
    /// </summary>
    private void syncLocalAndOnlineMissions(WeeklyMissionStatus onlineMissionStatus)
    {
        int localYWOY = PlayerPrefs.GetInt("lwm_ywoy", -1);
        int localMID = PlayerPrefs.GetInt("lwm_mId", -1);
        if (localYWOY == onlineMissionStatus.ywoy)
        {
            if (localMID == onlineMissionStatus.mId)
            {
                // A missing key reads as -1, so it loses to any nonnegative server progress.
                int localProgress = PlayerPrefs.GetInt("lwm_progress", -1);
                if (localProgress > onlineMissionStatus.progress)
                {
                    ReportProgress(localProgress);
                    onlineMissionStatus.progress = localProgress;
                }
                else
                {
                    PlayerPrefs.SetInt("lwm_progress", onlineMissionStatus.progress);
                }
            }
            else
            {
                PlayerPrefs.SetInt("lwm_mId", onlineMissionStatus.mId);
                PlayerPrefs.SetInt("lwm_progress", onlineMissionStatus.progress);
            }
        }
        else
        {
            PlayerPrefs.SetInt("lwm_ywoy", onlineMissionStatus.ywoy);
            PlayerPrefs.SetInt("lwm_mId", onlineMissionStatus.mId);
            PlayerPrefs.SetInt("lwm_progress", onlineMissionStatus.progress);
        }
    }

    /// <summary>
    /// Settles the previous week's mission and pays the fixed reward when it is complete; wms is
    /// read without a null check, so a status must be held. Online, the server gets week last and
    /// returns group results whose summed progress over the previous mission's goal decides
    /// completion, and the player's own progress must also be above 0. Offline, lwm_lastProgress
    /// alone decides. Either way the reward is collected only when an OnLastWeeklyMissionEvaluated
    /// handler is subscribed.
    /// </summary>
    public void EvaluteLastMission()
    {
        if (isOnline)
        {
            WeeklyMissionCommunication.SetStatusAndGetFriendsStatus(fbid, gcid, wms.last, 0, -1,
                (status, success) =>
                {
                    if (success && status != null)
                    {
                        // Persisted so a later local rebuild in the same week keeps Evaluated
                        // true.
                        wms.lastEval = wms.ywoy;
                        Evaluated = true;
                        PlayerPrefs.SetInt("lwm_lastEval", wms.lastEval);

                        setMissionProgress(status, this.wms.lmId);

                        if (OnLastWeeklyMissionEvaluated != null)
                        {
                            if (status.missionProgress >= 1 && status.progress > 0)
                            {
                                OnLastWeeklyMissionEvaluated(status, GetActReward(), GetActRewardType());
                                CollectReward(GetActRewardType(), GetActReward());
                                FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.WeeklyMissionCompleted);
                            }
                            else
                            {
                                OnLastWeeklyMissionEvaluated(status, -1, eRewardType.Nothing);
                            }
                        }
                    }
                    else
                    {
                        // Failure leaves lastEval and Evaluated unchanged, so the evaluation can
                        // be run again.
                        if (OnLastWeeklyMissionEvaluated != null)
                        {
                            OnLastWeeklyMissionEvaluated(null, -1, eRewardType.Nothing);
                        }
                    }
                }
            );
        }
        else //offline
        {
            wms.lastEval = wms.ywoy;
            Evaluated = true;
            PlayerPrefs.SetInt("lwm_lastEval", wms.lastEval);

            WeeklyMissionFriendsStatus wmfs = new WeeklyMissionFriendsStatus();
            wmfs.count = 1;
            wmfs.progress = PlayerPrefs.GetInt("lwm_lastProgress", 0);
            wmfs.pos = 0;
            // Stored progress 30 with goal 25 gives 1.2 and earns the reward; 20 gives 0.8 and
            // reports -1 with Nothing. lmId must name a mission in MissionsById.
            wmfs.missionProgress = (float)wmfs.progress / (int)MissionSystem.MissionsById[wms.lmId].Goal;

            if (OnLastWeeklyMissionEvaluated != null)
            {
                if (wmfs.missionProgress >= 1)
                {
                    OnLastWeeklyMissionEvaluated(wmfs, GetActReward(), GetActRewardType());
                    CollectReward(GetActRewardType(), GetActReward());
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.WeeklyMissionCompleted);
                }
                else
                {
                    OnLastWeeklyMissionEvaluated(wmfs, -1, eRewardType.Nothing);
                }
            }
        }
    }

    /// <summary>
    /// Goal 100 with entries 40 and 70 gives proportions 0.4 and 0.7 and missionProgress 1.1; a
    /// null list gives 0. The status's own progress field is not added, only the list counts.
    /// </summary>
    private void setMissionProgress(WeeklyMissionFriendsStatus status, int missionID)
    {
        Debug.Log("dbg - setMissionProgress mid: " + missionID);
        Mission mission = MissionSystem.MissionsById[missionID];
        
        float totalProgress = 0;
        if (status.list != null)
        {
            Debug.Log("dbg - setMissionProgress list.count= " + status.list.Length);
            for (int i = 0; i < status.list.Length; i++)
            {
                Debug.Log("dbg - setMissionProgress list[i].progress= "+status.list[i].progress);
                totalProgress += status.list[i].progress;
                status.list[i].proportion = (float)status.list[i].progress / (int)mission.Goal;
            }
        }
        status.missionProgress = totalProgress / (int)mission.Goal;
    }

    /// <summary>
    /// Does nothing until TutorialManager.Instance.IsWeeklyCompleted is true. Then it sends the
    /// value for the held week without waiting for an answer and stores it truncated, e.g. 12.7 as
    /// 12; the store happens offline too, and syncLocalAndOnlineMissions later pushes it up.
    /// </summary>
    public void ReportProgress(float progress)
    {
        if (TutorialManager.Instance.IsWeeklyCompleted)
        {
            if (isOnline && wms != null)
            {
                WeeklyMissionCommunication.SendProgress(fbid, gcid, wms.ywoy, progress, null);
            }
            PlayerPrefs.SetInt("lwm_progress", (int)progress);
        }
    }

    /// <summary>
    /// Gets the last missions results.
    /// </summary>
    public void GetLastMissionResults()
    {
        // last of 0 or -1 means no previous mission; the local rebuild leaves 0 on a first run and
        // sets -1 after a gap or a week without progress.
        if (wms == null || wms.last <= 0)
        {
            if (OnLastWeeklyMissionResultsArrived != null)
                OnLastWeeklyMissionResultsArrived(0, null, 0, eRewardType.Nothing);

            return;
        }

        // Offline results come from lwm_lastProgress alone as a one-entry group; this only reports
        // the reward and never collects it, and the reward type is passed even when the reward is
        // -1.
        if (!isOnline)
        {   
            WeeklyMissionFriendsStatus wmfs = new WeeklyMissionFriendsStatus();
            wmfs.count = 1;
            wmfs.progress = PlayerPrefs.GetInt("lwm_lastProgress",0);
            Debug.Log("Get progress: " + wmfs.progress+ " get goal: " +(String)MissionSystem.MissionsById[wms.lmId].Goal);
            wmfs.pos = 0;
            wmfs.missionProgress = (float)wmfs.progress / (int)MissionSystem.MissionsById[wms.lmId].Goal;

            int reward = -1;

            if (wmfs.missionProgress >= 1)
            {
                reward = GetActReward();
            }

            if (OnLastWeeklyMissionResultsArrived != null)
                OnLastWeeklyMissionResultsArrived(wms.lmId, wmfs, reward, GetActRewardType());

            return;
        }

        // Online, the completion rule of EvaluteLastMission is applied to the server's results for
        // week last, without paying anything.
        WeeklyMissionCommunication.GetFriendsStatus(fbid, gcid, wms.last, 0, -1, (wmfs, succeeded) =>
            {
                if (succeeded)
                {
                    setMissionProgress(wmfs, wms.lmId);
                    if (OnLastWeeklyMissionResultsArrived != null)
                    {         
                        if (wmfs.missionProgress >= 1 && wmfs.progress > 0)
                        {
                            OnLastWeeklyMissionResultsArrived(wms.lmId, wmfs, GetActReward(), GetActRewardType());
                        }
                        else
                        {
                            OnLastWeeklyMissionResultsArrived(wms.lmId, wmfs, -1, eRewardType.Nothing);
                        }
                    }
                }
                else
                {
                    if (OnLastWeeklyMissionResultsArrived != null)
                        OnLastWeeklyMissionResultsArrived(0, null, 0, eRewardType.Nothing);
                }
            });
    }

    /// <summary>
    /// Offline, progress comes from lwm_progress against the active mission's goal; online, from
    /// the server's group results for week ywoy. The online result is computed only if a handler is
    /// subscribed when it arrives, and failure sends null.
    /// </summary>
    public void GetCurrentMissionResults()
    {
        Debug.Log("dbg - GetCurrentMissionResults");
        if (wms == null)
        {
            Debug.Log("dbg - wms null!");
            if (OnCurrentWeeklyMissionResultsArrived != null)
                OnCurrentWeeklyMissionResultsArrived(null);
            return;
        }

        if (!isOnline)
        {
            Debug.Log("dbg - !isOnline");
            WeeklyMissionFriendsStatus wmfs = new WeeklyMissionFriendsStatus();
            wmfs.count = 1;
            wmfs.progress = PlayerPrefs.GetInt("lwm_progress", 0);
            Debug.Log("Get progress: " + wmfs.progress + " get goal: " + (String)MissionSystem.MissionsById[wms.mId].Goal);
            wmfs.pos = 0;
            wmfs.missionProgress = (float)wmfs.progress / (int)MissionSystem.MissionsById[wms.mId].Goal;

            if (OnCurrentWeeklyMissionResultsArrived != null)
                OnCurrentWeeklyMissionResultsArrived(wmfs);

            return;
        }
        Debug.Log("dbg - getCurrentMissionReults: fbid: "+fbid+" ywoy: "+ wms.ywoy);
        WeeklyMissionCommunication.GetFriendsStatus(fbid, gcid, wms.ywoy, 0, -1, (wmfs, succeeded) =>
            {
                if (OnCurrentWeeklyMissionResultsArrived != null)
                {
                    if (succeeded)
                    {
                        setMissionProgress(wmfs, wms.mId);
                    }

                    OnCurrentWeeklyMissionResultsArrived(succeeded ? wmfs : null);
                }
            });
    }

    public int GetActiveMissionID()
    {
        if(wms != null)
            return wms.mId;
        return -1;
    }

    public Mission GetActiveMission()
    {
        if (wms != null)
        {
            Debug.Log("dbg - GetActiveMission mId: "+wms.mId);
            return MissionSystem.MissionsById[wms.mId];
        }

        return null;
    }

    public Mission GetMission(int id)
    {
        return MissionSystem.MissionsById[id];
    }

    /// <summary>
    /// The reward is fixed at 5 gems for every evaluation and result path.
    /// </summary>
    public eRewardType GetActRewardType()
    {
        return eRewardType.Gem;
    }

    public int GetActReward()
    {
        return 5;
    }

    /// <summary>
    /// Collects the reward.
    /// </summary>
    public void CollectReward(eRewardType rewardType, int count)
    {
        // Only Coin and Gem change a balance; any other type, such as Nothing, still reaches
        // Froggy.Save.
        switch (rewardType)
        {
            case eRewardType.Coin:
                Froggy.Coins += count;
                break;
            case eRewardType.Gem:
                Froggy.Gems += count;
                break;
        }
        Froggy.Save();
    }

    /// <summary>
    /// Returns true when a current status is held, false when none is held or a server fetch was
    /// just started. Going from offline to online starts a fetch; going offline is only recorded.
    /// Once UtcNow passes MissionEndTime the status is refetched online, or rebuilt locally
    /// offline, which moves it to the new week and returns true. With no status and no connection
    /// change nothing is loaded.
    /// </summary>
    public bool CheckStatusValidity()
    {
        if (lastIsOnline != isOnline)
        {
            lastIsOnline = isOnline;
            if (isOnline)
            {
                Debug.Log("checkstatusvalidity become online -> getmissionstatus");
                GetMissionStatus();
                return false;
            }
        }

        if (wms != null)
        {
            if (DateTime.UtcNow > MissionEndTime)
            {   // refresh mission data
                Debug.Log("dbg - validity check old");
                if (isOnline)
                {
                    Debug.Log("checkstatusvalidity mission end -> getmissionstatus");
                    GetMissionStatus();
                    return false;
                }
                else
                {
                    localMissionStatusArrived();
                    return true;                
                }
            }
            else
            {   // do nothing, the data is good
                return true;
            }
        }
        else
            return false;
    }
       

    /// <summary>
    /// Creates the updatable once and registers it, so CheckStatusValidity runs every update until
    /// UpdateStop.
    /// </summary>
    public void UpdateStart()
    {
        if (updatable == null)
        {
            updatable = new WeeklyMissionUpdatable();
        }
        UpdateManager.Register(updatable);
    }

    public void UpdateStop()
    {
        UpdateManager.Unregister(updatable);
    }
}

/// <summary>
/// Lets UpdateManager drive the singleton's CheckStatusValidity, ignoring both times and the
/// returned value.
/// </summary>
public class WeeklyMissionUpdatable : IUpdateable
{
    #region IUpdateable implementation
    public bool RegisteredForUpdate
    {
        get;
        set;
    }

    public void Update(float currentTime, float dTime)
    {
        WeeklyMissionClient.Instance.CheckStatusValidity();
    }
    #endregion
}

/// <summary>
/// Week state shared by the server and local paths: ywoy is the current week index, mId and
/// progress its mission, last the week of the previous mission to evaluate (0 or -1 for none), lmId
/// that mission's id, and lastEval the week in which it was last evaluated.
/// </summary>
public sealed class WeeklyMissionStatus
{
    public int last;
    public int lastEval;
    public int ywoy;
    public DateTime now;
    public int progress;
    public int lmId;
    public int mId;
}

/// <summary>
/// progress is the player's own value, checked above 0 before a reward; list holds the entries
/// summed by setMissionProgress, which also overwrites missionProgress.
/// </summary>
public sealed class WeeklyMissionFriendsStatus
{
    public int pos;
    public int progress;
    public int count;
    public WeeklyMissionFriendStatus[] list;
    public float missionProgress;

    public override string ToString()
    {
        // e.g. progress 7, pos 2, count 5 gives [7:2 - 5].
        return String.Format("[{0}:{1} - {2}]", progress, pos, count);
    }
}

public sealed class WeeklyMissionFriendStatus
{
    /// <summary>
    /// proportion is this entry's progress over the mission goal, set by setMissionProgress.
    /// </summary>
    public long fbid;
    public String gid;
    public int pos;
    public int progress;
    public float proportion;
}

/// <summary>
/// Each call posts form fields to an endpoint under DBAdapter.ServerAddress and routes the reply to
/// the callback through CommunicationBaseHandlers; without a callback no reply handler is set.
/// </summary>
public static class WeeklyMissionCommunication
{
    public static void GetStatus(long fbId, string gcid, Action<WeeklyMissionStatus, bool> callback)
    {        
		WWWRequest request = new WWWRequest(String.Format("{0}/WeeklyMissionGetStatus", DBAdapter.ServerAddress), callback);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        if (callback != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler<WeeklyMissionStatus>;
        WWWClient.Send(request);
    }

    /// <summary>
    /// The reply text is parsed with JsonMapper into WeeklyMissionFriendsStatus; every caller in
    /// this class passes idx 0 and count -1.
    /// </summary>
    public static void GetFriendsStatus(long fbId, string gcid, int ywoy, int idx, int count, Action<WeeklyMissionFriendsStatus,bool> callback)
    {
        WWWRequest request = new WWWRequest(String.Format("{0}/WeeklyMissionFriendsStatus", DBAdapter.ServerAddress), callback, idx);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("ywoy", ywoy.ToString());
        request.AddField("idx", idx.ToString());
        request.AddField("count", count.ToString());

        if (callback != null)
            request.PrivateCallback = (req) => CommunicationBaseHandlers.CallbackHandler<WeeklyMissionFriendsStatus>(req, (r)=>
                {
                    return JsonMapper.ToObject<WeeklyMissionFriendsStatus>(r.WWW.response.Text);
                });
        
        WWWClient.Send(request);
    }

    /// <summary>
    /// Same fields, parsing and callback as GetFriendsStatus, sent to a different endpoint.
    /// </summary>
    public static void SetStatusAndGetFriendsStatus(long fbId, string gcid, int ywoy, int idx, int count, Action<WeeklyMissionFriendsStatus, bool> callback)
    {
        WWWRequest request = new WWWRequest(String.Format("{0}/WeeklyMissionSetStatusAndGetFriendsStatus", DBAdapter.ServerAddress), callback, idx);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("ywoy", ywoy.ToString());
        request.AddField("idx", idx.ToString());
        request.AddField("count", count.ToString());

        if (callback != null)
            request.PrivateCallback = (req) => CommunicationBaseHandlers.CallbackHandler<WeeklyMissionFriendsStatus>(req, (r) =>
            {
                return JsonMapper.ToObject<WeeklyMissionFriendsStatus>(r.WWW.response.Text);
            });
        
        WWWClient.Send(request);
    }

    
    public static void SendProgress(long fbId, string gcid, int ywoy, float progress, Action<bool> callback)
    {
        WWWRequest request = new WWWRequest(String.Format("{0}/WeeklyMissionSendProgress", DBAdapter.ServerAddress), callback);
        request.AddField("fid", fbId.ToString());
        request.AddField("gid", gcid);
        request.AddField("ywoy", ywoy.ToString());
        request.AddField("progress", progress.ToString());
        // The signed string joins fbid, ywoy, gcid and progress in that order, not field order:
        // fbid 12, week 2800, gcid g1 and progress 3 give 122800g13. progress.ToString() follows
        // the current culture in both the field and the signed string.
        request.AddHMAC(fbId.ToString()+ywoy+gcid+progress.ToString());
        if (callback != null)
            request.PrivateCallback = CommunicationBaseHandlers.CallbackHandler;
        WWWClient.Send(request);
    }
}
