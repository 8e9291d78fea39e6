/*
 * Drives the weekly mission panel of the main menu, which shows either the current mission's
 * progress and participants or last week's outcome with a reward claim. Awake subscribes to
 * WeeklyMissionClient result and status events and to Facebook adapter state changes, and Start
 * then calls Setup, which either waits for data or asks the client for current or last results
 * depending on the Evaluated flag. Both requests first run CleanUp and show a loading indicator
 * through waitingForData. The matching result event fills the labels, slider and participant list
 * through FillUpGui and hides the indicator. Tapping Ok or Claim Reward evaluates the last mission
 * and switches to the current one, and OnDestroy removes the subscriptions and stops the client
 * updates.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class WeeklyMissionGui : MainMenuPanelCommon, IUpdateable
{
    /// <summary>
    /// Panel connectivity state; mode starts at allGood as the enum default, and Setup moves it to
    /// noNet when the device reports no internet reachability.
    /// </summary>
    private enum eInnerMode
    {
        allGood,
        noNet,
        noFB
    }

    public UIButton btn_FB;

    public UIButton btn_GC;

    public UIButton btn_Ok;

    public UIButton btn_ClaimReward;

    public SpriteText lbl_ResultsHeader;

    public SpriteText lbl_ResultsMsg;

    public SpriteText lbl_ResultsReward;

    public SpriteText lbl_ResultsRewardNo;

    public SpriteText lbl_ResultsMissionDesc;

    public SpriteText lbl_MissionDesc;

    public SpriteText lbl_Hint;

    public SpriteText lbl_Reward;

    public SpriteText lbl_RewardNo;

    public SpriteText lbl_TimeLeft;

    public SpriteText lbl_SelfContribution;

    public SpriteText lbl_SelfName;

    public SpriteText lbl_SelfScore;

    public SpriteText lbl_BigMsg;

    public PackedSprite pS_ResultsFrogSuccess;

    public PackedSprite pS_ResultsFrogFail;

    public PackedSprite aSelf;

    public PackedSprite pS_SelfPic;

    public UISlider slider_Progress;

    public UIScrollList sL_Participants;

    public TimeLeft timeLeft;

    public GameObject InProgressOnlyPart;

    public GameObject FinishedOnlyPart;

    public GameObject pLiPlayerItem;

    public Texture2D defaultPic;

    public UIButton btn_CompleteMission;

    /// <summary>
    /// Once set to noNet by Setup, nothing in this class sets it back, so the no-network branch in
    /// Setup runs at most once.
    /// </summary>
    private WeeklyMissionGui.eInnerMode mode;

    /// <summary>
    /// Seconds accumulated by the IUpdateable callback since the last Setup retry; reset to zero
    /// each time Setup is rerun.
    /// </summary>
    private float elapsedSecs;

    /// <summary>
    /// Mirrors whether the loading indicator is shown, so waitingForData can skip calls that would
    /// not change anything.
    /// </summary>
    private bool waiting;

    /// <summary>
    /// Name of the animation clip on the Facebook button whose wrap mode is changed when the button
    /// is tapped.
    /// </summary>
    private string animAlphaPulse = "AlphaPulse";

    /// <summary>
    /// True while the current mission view is shown, and false after ShowLastWeeklyMissionResults;
    /// the status handler uses it to decide whether to switch to last week's results.
    /// </summary>
    private bool CurrentMission = true;

    public WeeklyMissionGui()
    {
    }

    private void Awake()
    {
        // Resets every label, the participant list and the picture before any event handler can
        // fill them.
        this.CleanUp();
        this.btn_FB.SetInputDelegate(new EZInputDelegate(this.OnBtn_FBInput));
        this.btn_GC.SetInputDelegate(new EZInputDelegate(this.OnBtn_GCInput));
        this.btn_Ok.SetInputDelegate(new EZInputDelegate(this.OnBtn_OkInput));
        this.btn_ClaimReward.SetInputDelegate(new EZInputDelegate(this.OnBtn_ClaimRewardInput));
        this.btn_CompleteMission.SetInputDelegate(new EZInputDelegate(this.OnBtn_CompleteMissionInput));
        // These handlers stay attached until OnDestroy, which removes the same three.
        WeeklyMissionClient.Instance.OnCurrentWeeklyMissionResultsArrived += new Action<WeeklyMissionFriendsStatus>(this.Instance_OnCurrentWeeklyMissionResultsArrived);
        WeeklyMissionClient.Instance.OnLastWeeklyMissionResultsArrived += new Action<int, WeeklyMissionFriendsStatus, int, eRewardType>(this.Instance_OnLastWeeklyMissionResultsArrived);
        WeeklyMissionClient.Instance.OnWeeklyMissionStatusArrived += new EventHandler(this.Instance_OnWeeklyMissionStatusArrived);
        // Paired with UpdateStop in OnDestroy.
        WeeklyMissionClient.Instance.UpdateStart();
        this.slider_Progress.gameObject.SetActive(false);
        this.lbl_Reward.Text = string.Empty;
        Froggy.Friends.FBAdapter.onStateChanged += new Action<FacebookAdapter.eState>(this.FBAdapter_onStateChanged);
        // Applies the current Facebook state right away, so buttons and messages are correct even
        // if no state change ever fires.
        this.FBAdapter_onStateChanged(Froggy.Friends.FBAdapter.State);
        // Scale zero keeps the GC button invisible even when FBAdapter_onStateChanged activates
        // its GameObject.
        this.btn_GC.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Handles last week's result. reward is the earned reward amount, and a value of zero or less
    /// means the mission failed. rewardType is appended as a single character next to the amount.
    /// </summary>
    private void Instance_OnLastWeeklyMissionResultsArrived(int lmid, WeeklyMissionFriendsStatus status, int reward, eRewardType rewardType)
    {
        // Switches to the finished layout; FBAdapter_onStateChanged checks this part's
        // activeInHierarchy to keep the social buttons hidden while results are shown.
        this.FinishedOnlyPart.SetActive(true);
        Debug.Log("dbg - OnLastWeeklyMissionResultsArrived");
        this.FillUpGui(status);
        this.waitingForData(false);
        this.btn_Ok.gameObject.SetActive(true);
        Mission mission = WeeklyMissionClient.Instance.GetMission(lmid);
        this.btn_FB.gameObject.SetActive(false);
        this.btn_GC.gameObject.SetActive(false);
        this.lbl_Hint.Text = string.Empty;
        // Failure branch: Ok becomes the only way forward, relabelled for the next mission and
        // moved to x = -20 while keeping its y and z.
        if (reward <= 0)
        {
            this.btn_Ok.Text = "NEXTMISSION".Localize();
            this.btn_Ok.transform.localPosition = new Vector3(-20f, this.btn_Ok.transform.localPosition.y, this.btn_Ok.transform.localPosition.z);
            this.btn_ClaimReward.gameObject.SetActive(false);
            this.lbl_ResultsHeader.Color = Color.red;
            this.lbl_ResultsHeader.Text = "MISSION_FAIL".Localize();
            this.pS_ResultsFrogSuccess.gameObject.SetActive(false);
        }
        else
        {
            // Builds the button text as the localized label, a space, the amount, then rewardType
            // cast to a char, e.g. reward 50 gives "<label> 50" followed by that character.
            this.btn_ClaimReward.Text = string.Concat(new object[] { "CLAIMREWARD".Localize(), " ", reward, (char)rewardType });
            this.btn_ClaimReward.transform.localPosition = new Vector3(0f, this.btn_ClaimReward.transform.localPosition.y, this.btn_ClaimReward.transform.localPosition.z);
            this.lbl_ResultsHeader.Color = Color.yellow;
            this.lbl_ResultsHeader.Text = "MISSION_SUCCESS".Localize();
            this.lbl_ResultsReward.Text = "YOURREWARDIS".Localize();
            // The shown amount comes from the client's GetActReward and GetActRewardType, not from
            // the reward parameter.
            this.lbl_ResultsRewardNo.Text = string.Concat(new object[] { WeeklyMissionClient.Instance.GetActReward(), (char)WeeklyMissionClient.Instance.GetActRewardType() });
            this.pS_ResultsFrogFail.gameObject.SetActive(false);
            // On success only Claim Reward remains, and tapping it evaluates the mission just as
            // Ok does.
            this.btn_Ok.gameObject.SetActive(false);
        }
        // Without a matching mission the results message keeps the empty text set by CleanUp.
        if (mission != null)
        {
            this.lbl_ResultsMsg.Text = mission.GetDescription();
        }
    }

    /// <summary>
    /// Fills the in-progress layout; FinishedOnlyPart stays hidden because
    /// ShowCurrentWeeklyMissionResults ran CleanUp before requesting these results.
    /// </summary>
    private void Instance_OnCurrentWeeklyMissionResultsArrived(WeeklyMissionFriendsStatus status)
    {
        Debug.Log("dbg - OnCurrentWeeklyMissionResultsArrived");
        this.FillUpGui(status);
        this.waitingForData(false);
        this.lbl_Reward.Text = "REWARD".Localize();
        // Reward number plus the reward type cast to a char, the same format used on the results
        // screen.
        this.lbl_RewardNo.Text = WeeklyMissionClient.Instance.GetActReward().ToString() + (char)WeeklyMissionClient.Instance.GetActRewardType();
    }

    private void Instance_OnWeeklyMissionStatusArrived(object sender, EventArgs e)
    {
        // The invite hint is only set here when the client is online; otherwise the text already
        // present is kept.
        if (WeeklyMissionClient.Instance.isOnline)
        {
            this.lbl_Hint.Text = "MISSION_INVITE".Localize();
        }
        // When there is no evaluation flag, or it is already set, the status refresh shows the
        // current mission. A status that has not been evaluated, arriving while the current
        // mission is shown, moves to last week's results, and leaves them on screen while shown.
        if (!WeeklyMissionClient.Instance.Evaluated.HasValue || WeeklyMissionClient.Instance.Evaluated.Value)
        {
            this.ShowCurrentWeeklyMissionResults();
            return;
        }
        if (this.CurrentMission)
        {
            this.ShowLastWeeklyMissionResults();
        }
    }

    /// <summary>
    /// One-shot handler: after setting the own picture it detaches from that friend, so a later
    /// avatar event for the same friend is ignored.
    /// </summary>
    public void OnAvatarArrived(IFriend friend, Texture2D avatar)
    {
        Debug.Log("WeeklyMission - OnAvatarArrived - SetSelfPic(arg2)");
        this.SetSelfPic(avatar);
        friend.AvatarArrived -= new Action<IFriend, Texture2D>(this.OnAvatarArrived);
    }

    private void OnBtn_ClaimRewardInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return;
        }
        SoundPlayer.Play(SoundPlayer.eGUISound.winGems);
        // Evaluates last week's mission before switching views, so the following status refresh
        // sees it as evaluated and stays on the current mission.
        WeeklyMissionClient.Instance.EvaluteLastMission();
        this.ShowCurrentWeeklyMissionResults();
    }

    private void OnBtn_FBInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return;
        }
        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        // If the pulse animation is running, WrapMode.Once lets it finish its current play instead
        // of looping.
        if (this.btn_FB.animation.isPlaying)
        {
            this.btn_FB.animation[this.animAlphaPulse].wrapMode = WrapMode.Once;
        }
        // A disconnected state starts a Facebook login and a connected state opens the friend
        // invite; while connecting the tap only plays the sound and logs the analytics event.
        if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.disconnected)
        {
            Froggy.Friends.LoginToFacebook();
        }
        else if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected)
        {
            WeeklyTournamentGui.InviteFriendsMobile();
        }
        FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.SOCIAL_INVITE_BUTTON);
    }

    /// <summary>
    /// The GC button only plays the tap sound; it is also kept at zero scale since Awake.
    /// </summary>
    private void OnBtn_GCInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return;
        }
        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
    }

    private void OnBtn_OkInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return;
        }
        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        // Same evaluation and view switch as Claim Reward, but with the plain tap sound.
        WeeklyMissionClient.Instance.EvaluteLastMission();
        this.ShowCurrentWeeklyMissionResults();
    }

    private void OnBtn_CompleteMissionInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
        {
            return;
        }
        Mission activeMission = WeeklyMissionClient.Instance.GetActiveMission();
        if (activeMission != null && !activeMission.IsCompleted)
        {
            // Raises progress by exactly the missing amount, e.g. Goal 10 and Progress 7 give an
            // increment of 3; both values are cast to int first, so fractional parts are
            // truncated.
            activeMission.IncrementProgress((int)activeMission.Goal - (int)activeMission.Progress);
        }
        // Reloads the current view so the changed progress is requested and shown again.
        this.ShowCurrentWeeklyMissionResults();
    }

    /// <summary>
    /// Returns the panel to an empty in-progress state; both Show methods call it before requesting
    /// data, so stale participants and labels never mix with new results.
    /// </summary>
    private void CleanUp()
    {
        Debug.Log("cleanup");
        this.FinishedOnlyPart.SetActive(false);
        this.lbl_BigMsg.Text = string.Empty;
        this.lbl_ResultsMsg.Text = string.Empty;
        this.lbl_MissionDesc.Text = string.Empty;
        this.lbl_ResultsMissionDesc.Text = string.Empty;
        this.lbl_Reward.Text = string.Empty;
        this.lbl_RewardNo.Text = string.Empty;
        this.lbl_SelfContribution.Text = string.Empty;
        this.lbl_SelfName.Text = string.Empty;
        this.lbl_SelfScore.Text = string.Empty;
        // Removes the previous participant items, so FillUpGui can add a fresh set without
        // duplicates.
        this.sL_Participants.ClearList(true);
        // The own picture is hidden by scale until SetSelfPic restores scale one.
        this.pS_SelfPic.transform.localScale = Vector3.zero;
        this.slider_Progress.Value = 0f;
        this.aSelf.gameObject.SetActive(false);
        this.btn_CompleteMission.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the social buttons, hint and big message in step with the Facebook login state; states
    /// other than the three handled leave the panel unchanged.
    /// </summary>
    private void FBAdapter_onStateChanged(FacebookAdapter.eState state)
    {
        if (state == FacebookAdapter.eState.connecting)
        {
            this.lbl_BigMsg.Text = "CONNECTING".Localize();
            this.btn_FB.gameObject.SetActive(false);
            this.btn_GC.gameObject.SetActive(false);
            this.lbl_Hint.Text = string.Empty;
            return;
        }
        if (state == FacebookAdapter.eState.disconnected)
        {
            // While last week's results are shown the buttons stay hidden; the login hint appears
            // only when the weekly mission client is offline.
            if (!this.FinishedOnlyPart.activeInHierarchy)
            {
                if (!WeeklyMissionClient.Instance.isOnline)
                {
                    this.lbl_Hint.Text = "FB_LOGIN_HINT".Localize();
                }
                this.btn_FB.gameObject.SetActive(true);
                this.btn_GC.gameObject.SetActive(true);
            }
            this.lbl_BigMsg.Text = string.Empty;
            return;
        }
        if (state == FacebookAdapter.eState.connected)
        {
            this.btn_FB.gameObject.SetActive(true);
            this.btn_GC.gameObject.SetActive(true);
            this.lbl_BigMsg.Text = string.Empty;
            return;
        }
    }

    /// <summary>
    /// Fills the own row (name, picture, score, contribution), the progress slider and the
    /// participant list from one status; a null status changes nothing.
    /// </summary>
    private void FillUpGui(WeeklyMissionFriendsStatus status)
    {
        Debug.Log("dbg - FillUpGUI");
        if (status != null)
        {
            IFriend friend;
            GameObject item;
            LiWeeklyMissPlayerItem playerItem = null;
            bool selfFound = false;
            IFriend me = Froggy.Friends.Me;
            // The own row is made visible before its data is known, and falls back to "0" and "0%"
            // if no own entry is found.
            this.aSelf.gameObject.SetActive(true);
            if (me != null)
            {
                this.lbl_SelfName.Text = me.DisplayName;
                // A missing avatar is downloaded and delivered later through OnAvatarArrived,
                // which then detaches itself.
                if (me.Avatar == null)
                {
                    me.AvatarArrived += new Action<IFriend, Texture2D>(this.OnAvatarArrived);
                    me.StartDownloadAvatar();
                }
                else
                {
                    Debug.Log(string.Concat("WeeklyMission - SetSelfPic(me.Avatar)"));
                    // An avatar of exactly 76 by 76 pixels is replaced by defaultPic; an avatar of
                    // any other size is shown as it is.
                    if (me.Avatar.width != 76 || me.Avatar.height != 76)
                    {
                        this.SetSelfPic(me.Avatar);
                    }
                    else
                    {
                        this.SetSelfPic(this.defaultPic);
                    }
                }
            }
            else if (!PlayGameServices.isSignedIn() || PlayGameServices.getLocalPlayerInfo() == null || string.IsNullOrEmpty(PlayGameServices.getLocalPlayerInfo().name))
            {
                this.lbl_SelfName.Text = "PLAYER";
                Debug.Log(string.Concat("WeeklyMission - SetSelfPic(defaultPic)"));
                this.SetSelfPic(this.defaultPic);
            }
            else
            {
                this.lbl_SelfName.Text = PlayGameServices.getLocalPlayerInfo().name;
                Debug.Log(string.Concat("LocalPlayerInfo().avatarUrl: ", PlayGameServices.getLocalPlayerInfo().avatarUrl));
                Debug.Log(string.Concat("LocalPlayerInfo().avatarUrlHiRes: ", PlayGameServices.getLocalPlayerInfo().avatarUrlHiRes));
                // The Play Games avatar is fetched through the Facebook image loader, so it needs
                // both Facebook.instance and a non-empty URL; otherwise the default picture is
                // used.
                if (Facebook.instance == null || string.IsNullOrEmpty(PlayGameServices.getLocalPlayerInfo().avatarUrl))
                {
                    this.SetSelfPic(this.defaultPic);
                }
                else
                {
                    // The fetch runs as a coroutine and calls SetSelfPic when done, which turns a
                    // null texture into defaultPic.
                    UpdateManager.StartNewCoroutine(Facebook.instance.fetchImageAtUrl(PlayGameServices.getLocalPlayerInfo().avatarUrl, (Texture2D pic) => this.SetSelfPic(pic)));
                }
            }
            // Maps progress onto the slider range 0.0962 to 0.9174; e.g. missionProgress 0.5 gives
            // 0.0962 + 0.5 × 0.8212 = 0.5068, and anything at or above 1 gives 0.9174.
            float sliderValue = Mathf.Lerp(0.0962f, 0.9174f, Math.Min(status.missionProgress, 1));
            this.slider_Progress.Value = sliderValue;
            this.slider_Progress.defaultValue = sliderValue;
            // Offline, the own values come straight from the status, no participants are listed,
            // and the contribution is truncated, e.g. 0.456 becomes "45%".
            if (!WeeklyMissionClient.Instance.isOnline)
            {
                this.lbl_SelfScore.Text = status.progress.ToString();
                this.lbl_SelfContribution.Text = string.Concat((int)(status.missionProgress * 100f), "%");
                selfFound = true;
            }
            else if (status.list != null)
            {
                foreach (WeeklyMissionFriendStatus friendStatus in status.list)
                {
                    // An entry is the player's own when its non-zero fbid equals the client's
                    // fbid, or its non-empty gid equals the client's gcid; every other entry is
                    // treated as a friend.
                    if ((friendStatus.fbid == 0 || friendStatus.fbid != WeeklyMissionClient.Instance.fbid) && (friendStatus.gid == string.Empty || !(friendStatus.gid == WeeklyMissionClient.Instance.gcid)))
                    {
                        // Entries with no matching local friend are skipped, so the list can be
                        // shorter than status.list.
                        friend = Froggy.Friends.GetFriend(friendStatus.fbid, friendStatus.gid);
                        if (friend == null)
                        {
                            continue;
                        }
                        // Each participant row is a fresh instance of the pLiPlayerItem prefab,
                        // filled with the friend and status and then handed to the scroll list.
                        item = UnityEngine.Object.Instantiate(this.pLiPlayerItem) as GameObject;
                        playerItem = item.GetComponent<LiWeeklyMissPlayerItem>();
                        playerItem.SetData(friend, friendStatus);
                        this.sL_Participants.AddItem(item);
                        // Rows whose friend has no avatar yet subscribe their own handler, so the
                        // picture lands on that row when the download finishes.
                        if (friend.Avatar == null)
                        {
                            friend.AvatarArrived += new Action<IFriend, Texture2D>(playerItem.OnAvatarArrived);
                            friend.StartDownloadAvatar();
                        }
                        else
                        {
                            playerItem.SetPic(friend.Avatar);
                        }
                    }
                    else
                    {
                        this.lbl_SelfScore.Text = friendStatus.progress.ToString();
                        // The own contribution uses the entry's proportion, truncated the same way
                        // as the offline case.
                        this.lbl_SelfContribution.Text = string.Concat((int)(friendStatus.proportion * 100f), "%");
                        selfFound = true;
                    }
                }
            }
            if (!selfFound)
            {
                this.lbl_SelfScore.Text = "0";
                this.lbl_SelfContribution.Text = "0%";
            }
        }
    }

    /// <summary>
    /// A null texture is replaced by defaultPic, so every path ends with a visible picture at full
    /// scale.
    /// </summary>
    private void SetSelfPic(Texture2D pic)
    {
        if (pic == null)
        {
            pic = this.defaultPic;
        }
        this.pS_SelfPic.gameObject.SetActive(true);
        this.pS_SelfPic.transform.localScale = Vector3.one;
        this.pS_SelfPic.SetTexture(pic);
        // Maps the whole texture onto the sprite, from 0,0 to 1,1.
        this.pS_SelfPic.SetUVs(new Rect(0f, 0f, 1f, 1f));
    }

    /// <summary>
    /// Decides what the panel shows: it waits while status data is missing or invalid, and
    /// otherwise picks the current or last mission view with the same Evaluated rule as the status
    /// event handler.
    /// </summary>
    private void Setup()
    {
        // The no-network message and hidden buttons are applied only on the first transition into
        // noNet.
        if (Application.internetReachability == NetworkReachability.NotReachable && this.mode != WeeklyMissionGui.eInnerMode.noNet)
        {
            this.btn_FB.gameObject.SetActive(false);
            this.btn_GC.gameObject.SetActive(false);
            this.timeLeft.transform.localScale = Vector3.zero;
            this.mode = WeeklyMissionGui.eInnerMode.noNet;
            this.lbl_BigMsg.Text = "NONETWORK".Localize();
        }
        // Every Setup call unregisters from the update manager, so a retry started from the
        // IUpdateable callback runs once and polling stops until registered again.
        UpdateManager.Unregister(this);
        this.lbl_Reward.Text = "REWARD".Localize();
        this.lbl_RewardNo.Text = string.Empty;
        this.slider_Progress.gameObject.SetActive(true);
        if (WeeklyMissionClient.Instance.isOnline)
        {
            this.lbl_Hint.Text = "MISSION_INVITE".Localize();
        }
        // Waits when no status has arrived yet, or when online and the status fails
        // CheckStatusValidity; the status event later chooses the view.
        if (!WeeklyMissionClient.Instance.StatusArrived || WeeklyMissionClient.Instance.isOnline && !WeeklyMissionClient.Instance.CheckStatusValidity())
        {
            this.waitingForData(true);
            return;
        }
        if (!WeeklyMissionClient.Instance.Evaluated.HasValue || WeeklyMissionClient.Instance.Evaluated.Value)
        {
            this.ShowCurrentWeeklyMissionResults();
            return;
        }
        this.ShowLastWeeklyMissionResults();
    }

    private void ShowCurrentWeeklyMissionResults()
    {
        Debug.Log("dbg - ShowCurrentWeeklyMissionResults");
        this.CleanUp();
        // The indicator stays until OnCurrentWeeklyMissionResultsArrived calls
        // waitingForData(false).
        this.waitingForData(true);
        this.timeLeft.transform.localScale = Vector3.one;
        Mission activeMission = WeeklyMissionClient.Instance.GetActiveMission();
        if (activeMission != null)
        {
            string description = activeMission.GetDescription();
            this.lbl_ResultsMissionDesc.Text = description;
            this.lbl_MissionDesc.Text = description;
        }
        // The answer arrives through the OnCurrentWeeklyMissionResultsArrived subscription made in
        // Awake.
        WeeklyMissionClient.Instance.GetCurrentMissionResults();
        this.CurrentMission = true;
        // The countdown is restarted for the client's MissionEndTime each time the current view is
        // shown.
        this.timeLeft.SetEndTime(WeeklyMissionClient.Instance.MissionEndTime);
    }

    private void ShowLastWeeklyMissionResults()
    {
        Debug.Log("dbg - ShowLastWeeklyMissionResults");
        this.CleanUp();
        this.waitingForData(true);
        WeeklyMissionClient.Instance.GetLastMissionResults();
        // The countdown is hidden by scale in the last results view;
        // ShowCurrentWeeklyMissionResults sets it back to scale one.
        this.timeLeft.transform.localScale = Vector3.zero;
        this.CurrentMission = false;
    }

    private void Start()
    {
        this.lbl_TimeLeft.Text = "TIMELEFT".Localize();
        // Polling is registered here only when mode is not allGood at this point; Setup then runs
        // immediately either way.
        if (this.mode != WeeklyMissionGui.eInnerMode.allGood)
        {
            this.elapsedSecs = 0f;
            UpdateManager.Register(this);
        }
        // Notifies subscribers of the static OnCeated event before the panel sets itself up.
        if (MainMenuPanelCommon.OnCeated != null)
        {
            MainMenuPanelCommon.OnCeated();
        }
        this.Setup();
    }

    private void OnDestroy()
    {
        WeeklyMissionClient.Instance.OnCurrentWeeklyMissionResultsArrived -= new Action<WeeklyMissionFriendsStatus>(this.Instance_OnCurrentWeeklyMissionResultsArrived);
        WeeklyMissionClient.Instance.OnLastWeeklyMissionResultsArrived -= new Action<int, WeeklyMissionFriendsStatus, int, eRewardType>(this.Instance_OnLastWeeklyMissionResultsArrived);
        WeeklyMissionClient.Instance.OnWeeklyMissionStatusArrived -= new EventHandler(this.Instance_OnWeeklyMissionStatusArrived);
        WeeklyMissionClient.Instance.UpdateStop();
        Froggy.Friends.FBAdapter.onStateChanged -= new Action<FacebookAdapter.eState>(this.FBAdapter_onStateChanged);
        // Removes OnAvatarArrived from FBAdapter.Me's AvatarArrived event, and only when the
        // friends object, its adapter and Me all exist.
        if (Froggy.Friends != null && Froggy.Friends.FBAdapter != null && Froggy.Friends.FBAdapter.Me != null)
        {
            Froggy.Friends.FBAdapter.Me.AvatarArrived -= new Action<IFriend, Texture2D>(this.OnAvatarArrived);
        }
    }

    /// <summary>
    /// Polling retry: dTime is accumulated and Setup is rerun once the total exceeds 3 seconds,
    /// e.g. frames of 0.5 s trigger it on the seventh frame at 3.5 s, and the counter is then
    /// reset.
    /// </summary>
    void IUpdateable.Update(float currentTime, float dTime)
    {
        this.elapsedSecs += dTime;
        if (this.elapsedSecs <= 3)
        {
            return;
        }
        this.Setup();
        this.elapsedSecs = 0f;
    }

    private void waitingForData(bool wait)
    {
        // Repeated calls with the same value return early, so the indicator is never shown twice
        // or hidden twice.
        if (this.waiting == wait)
        {
            return;
        }
        this.waiting = wait;
        if (this.waiting)
        {
            // The indicator is shown at a fixed local offset under this panel's transform.
            PopupManager.Instance.ShowLoadingIndicator(new Vector3(-20f, 0f, -15f), base.transform);
        }
        else
        {
            PopupManager.Instance.HideLoadingIndicator();
        }
        // Time left, reward labels, slider and mission description are hidden while waiting, and
        // shown again together when data arrives.
        this.timeLeft.gameObject.SetActive(!this.waiting);
        this.lbl_Reward.gameObject.SetActive(!this.waiting);
        this.lbl_RewardNo.gameObject.SetActive(!this.waiting);
        this.slider_Progress.gameObject.SetActive(!this.waiting);
        this.lbl_MissionDesc.gameObject.SetActive(!this.waiting);
    }

    public bool RegisteredForUpdate
    {
        get;
        set;
    }
}
