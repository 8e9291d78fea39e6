/*
 * Drives the weekly tournament panel, with a podium for positions 0 to 2 and a scroll list for the
 * rest. Awake subscribes to WeeklyTournament events and runs Setup, which picks a no-network,
 * not-online or online layout; until it reaches the online layout, Setup is retried every three
 * seconds through UpdateManager. Once online, it requests last week's results while they are not
 * yet evaluated, or the current ones otherwise, and the arriving events fill the podium and list
 * through FillUpGui. Avatars load asynchronously, so the podium keeps each slot's friend in a
 * field and detaches its handler on replacement or destroy. The Ok and claim buttons mark last
 * week evaluated and switch the panel to current results.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class WeeklyTournamentGui : MainMenuPanelCommon, IUpdateable{
				
				/// <summary>
				/// Records which layout Setup last applied, so the three-second retries rebuild
				/// buttons and labels only when the state changes.
				/// </summary>
				private enum eInnerMode 
				{
								allGood,
								noNet,
								noFB,
				}
				
				//' object properties
				public GameObject 	aResultsStuff = null;
				public UIButton 	btn_Ok = null;
				public UIButton 	btn_FB = null;
				public UIButton 	btn_GC = null;
				public UIButton 	btn_GooglePlay= null;
				public UIButton 	btn_ClaimReward = null;
				
				public SpriteText 	lbl_Msg = null;
				public SpriteText 	lbl_Name1st = null;
				public SpriteText 	lbl_Name2nd = null;
				public SpriteText 	lbl_Name3rd = null;
				public SpriteText 	lbl_Score1st = null;
				public SpriteText 	lbl_Score2nd = null;
				public SpriteText 	lbl_Score3rd = null;
				public SpriteText 	lbl_ResultsMsg = null;
				public SpriteText 	lbl_BigMsg = null;
				public PackedSprite pS_Pic1st = null;
				public PackedSprite pS_Pic2nd = null;
				public PackedSprite pS_Pic3rd = null;
				
				
				public UIScrollList sL_Participants = null;
				public TimeLeft timeLeft = null;
				public GameObject pLiPlayerItem = null;
				public Texture2D defaultPic = null;
				
				private IFriend      f1st = null;
				private IFriend      f2nd = null;
				private IFriend      f3rd = null;
				private eInnerMode   mode = eInnerMode.allGood;
				
				/// <summary>
				/// Reward suffix (space, amount, glyph), kept so Localize can rebuild the claim
				/// button text after a language change.
				/// </summary>
				string currentReward = string.Empty;
				/// <summary>
				/// Seconds accumulated by Update since the last Setup retry.
				/// </summary>
				float elapsedSecs = 0;
				/// <summary>
				/// Whether the loading indicator is up; waitingForData compares against it so show
				/// and hide run only on a change.
				/// </summary>
				bool waiting = false;
				/// <summary>
				/// Set to false when last week's results are requested and to true when the current
				/// ones are; read by the status handler.
				/// </summary>
				bool CurrentTournament = true;
				
				private string animAlphaPulse = "AlphaPulse";
				//' object methods

#region IUpdateable
				void IUpdateable.Update (float currentTime, float dTime) {
								elapsedSecs += dTime;
								if(elapsedSecs > 3.0f) {
												Setup();
												elapsedSecs = 0;
								}
				}
				public bool RegisteredForUpdate{get; set;}
#endregion
				
				void Awake () {
								// controls event bindings
								btn_Ok.SetInputDelegate(OnBtn_OkInput);
								btn_FB.SetInputDelegate(OnBtn_FBInput);
								btn_GC.SetInputDelegate(OnBtn_GCInput);
								btn_GooglePlay.SetInputDelegate(OnBtn_GooglePlayInput);
								btn_ClaimReward.SetInputDelegate(OnBtn_ClaimRewardInput);
								
								// Last week's results block starts hidden; only
								// Instance_OnLastWeeklyTournamentResultsArrived shows it.
								aResultsStuff.SetActive(false);
				
								
								
								//Subs
								WeeklyTournament.Instance.OnCurrentWeeklyTournamentResultsArrived += Instance_OnCurrentWeeklyTournamentResultsArrived;
								WeeklyTournament.Instance.OnLastWeeklyTournamentResultsArrived += Instance_OnLastWeeklyTournamentResultsArrived;
								WeeklyTournament.Instance.OnWeeklyTournamentStatusArrived += Instance_OnWeeklyTournamentStatusArrived;
								// UpdateStart runs after the three handlers are attached, so
								// anything it raises already reaches this panel; OnDestroy pairs
								// it with UpdateStop.
								WeeklyTournament.Instance.UpdateStart();
								
								Setup();
								
								Froggy.Friends.FBAdapter.onStateChanged += FBAdapter_onStateChanged;
								// Calling the handler with the current state syncs lbl_BigMsg now;
								// because it comes after Setup, its CONNECTING or NEED_FB_LOGIN
								// text replaces what Setup wrote.
								FBAdapter_onStateChanged(Froggy.Friends.FBAdapter.State);
								// Zero scale keeps the Game Center button invisible even when
								// Setup changes its active flag.
								btn_GC.transform.localScale = Vector3.zero;
					
									
								Localizer.OnLocalsChanged += OnLocalsChanged;
				}
				
				void Start()
				{
								// Setup in Awake has already set mode; anything other than allGood
								// means it stopped early, so retries are scheduled through
								// IUpdateable.Update.
								if(mode != eInnerMode.allGood)
								{
												elapsedSecs = 0;
												UpdateManager.Register(this);
								}
				
								if (OnCeated != null)
												OnCeated();
				}
				
				/// <summary>
				/// Undoes the event subscriptions made in Awake, the podium avatar handlers held in
				/// f1st to f3rd, and the update registration.
				/// </summary>
				void OnDestroy () {
								WeeklyTournament.Instance.OnCurrentWeeklyTournamentResultsArrived -= Instance_OnCurrentWeeklyTournamentResultsArrived;
								WeeklyTournament.Instance.OnLastWeeklyTournamentResultsArrived -= Instance_OnLastWeeklyTournamentResultsArrived;
								WeeklyTournament.Instance.OnWeeklyTournamentStatusArrived -= Instance_OnWeeklyTournamentStatusArrived;
								
								WeeklyTournament.Instance.UpdateStop();
								if(f1st != null)
												f1st.AvatarArrived -= On1stAvatarArrived;
								if(f2nd != null)
												f2nd.AvatarArrived -= On2ndAvatarArrived;
								if(f3rd != null)
												f3rd.AvatarArrived -= On3rdAvatarArrived;
								UpdateManager.Unregister(this);
					
								Froggy.Friends.FBAdapter.onStateChanged -= FBAdapter_onStateChanged;
				
								Localizer.OnLocalsChanged -= OnLocalsChanged;
				}
				
				/// <summary>
				/// Reapplies localized text after a language change. Buttons are updated only while
				/// active, the claim text keeps the currentReward suffix, and lbl_BigMsg follows
				/// the same Facebook state rules as FBAdapter_onStateChanged.
				/// </summary>
				void Localize()
				{
								if(btn_Ok.gameObject.activeSelf)
												btn_Ok.Text = "NEXTMISSION".Localize();
								if(btn_ClaimReward.gameObject.activeSelf)
												btn_ClaimReward.Text = "CLAIMREWARD".Localize() + currentReward;
								if(Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connecting)
												lbl_BigMsg.Text = "CONNECTING".Localize();
								else if(Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.disconnected)
												lbl_BigMsg.Text = "NEED_FB_LOGIN".Localize();
				}
				
				
				/// <summary>
				/// Shows or hides the loading indicator and hides the countdown while loading;
				/// repeated calls with the same value do nothing.
				/// </summary>
				void waitingForData(bool wait)
				{
								if(wait != waiting)
								{
												waiting = wait;
												if (waiting)
																PopupManager.Instance.ShowLoadingIndicator(new Vector3(-20, 0, -15), transform);
												else
																PopupManager.Instance.HideLoadingIndicator();
												
												timeLeft.gameObject.SetActive(!waiting);
								}
				}
				
				/// <summary>
				/// Only the connecting and disconnected states change the label; any other state
				/// leaves the current text.
				/// </summary>
				void FBAdapter_onStateChanged (FacebookAdapter.eState state)
				{
								if(state == FacebookAdapter.eState.connecting)
												lbl_BigMsg.Text = "CONNECTING".Localize();
								else if(state == FacebookAdapter.eState.disconnected)
												lbl_BigMsg.Text = "NEED_FB_LOGIN".Localize();
				}
				
				/// <summary>
				/// Chooses one of three layouts. Without network, or when WeeklyTournament is not
				/// online, it lays out the buttons once per mode change and returns, leaving the
				/// retry loop running. Otherwise it stops the retries, moves the buttons to their
				/// online positions and raises the loading indicator.
				/// </summary>
				void Setup()
				{
								if(Application.internetReachability == NetworkReachability.NotReachable)
								{
												if(mode != eInnerMode.noNet)
												{
																lbl_BigMsg.Text = "NONETWORK".Localize();
																btn_FB.gameObject.SetActive(false);
																btn_GC.gameObject.SetActive(false);
																btn_GooglePlay.gameObject.SetActive(false);
																// The countdown is hidden by zero scale, which holds
																// even when waitingForData reactivates its
																// GameObject.
																timeLeft.transform.localScale = Vector3.zero;
																
																mode = eInnerMode.noNet;
												}
												return;
								}
								if(!WeeklyTournament.Instance.isOnline){
												Debug.Log("WeeklyTournament not online");
												if(mode != eInnerMode.noFB)
												{
																btn_FB.gameObject.SetActive(true);
																btn_GC.gameObject.SetActive(false);
																btn_GooglePlay.gameObject.SetActive(true);
																lbl_BigMsg.Text = "NEED_FB_LOGIN".Localize();
																btn_FB.transform.localPosition = new Vector3(-60, -55, -0.1f);
																btn_GooglePlay.transform.localPosition = new Vector3(20, -55, -0.1f);
																timeLeft.transform.localScale = Vector3.zero;
																
																mode = eInnerMode.noFB;
												}
												return;
								}
								Debug.Log("weekly tournament setup");
								
								// Reaching this point ends the three-second retry loop started in
								// Start.
								UpdateManager.Unregister(this);
								btn_FB.gameObject.SetActive(true);
								btn_GC.gameObject.SetActive(false);
								btn_GooglePlay.gameObject.SetActive(true);
								btn_FB.transform.localPosition = new Vector3(130, -150, -0.1f);
								btn_GooglePlay.transform.localPosition = new Vector3(210, -150, -0.1f);
								// The indicator stays up until a results event arrives; if
								// CheckStatusValidity fails, no request is made here, and one
								// follows only when the status handler calls a Show method.
								waitingForData(true);
								mode = eInnerMode.allGood;
					
								if(WeeklyTournament.Instance.CheckStatusValidity())
								{
												// A null Evaluated counts as evaluated, so the
												// current tournament is shown; only an explicit
												// false shows last week's results.
												if(WeeklyTournament.Instance.Evaluated != null && WeeklyTournament.Instance.Evaluated.Value == false)
																ShowLastWeeklyTournamentResults();
												else
																ShowCurrentWeeklyTournamentResults();
								}
								
								// A missing friend list or fewer than five friends passes true;
								// for example, four friends selects the first message.
								if(Froggy.Friends.Friends == null || Froggy.Friends.Friends.Count < 5)
												SetFriendDependantMsg(true);
								else
												SetFriendDependantMsg(false);
				}
				
				/// <summary>
				/// Clears the panel so old rows don't mix with new ones, then requests last week's
				/// results, which arrive through Instance_OnLastWeeklyTournamentResultsArrived.
				/// </summary>
				public void ShowLastWeeklyTournamentResults()
				{
								waitingForData(true);
								CleanUp();
								
								WeeklyTournament.Instance.GetLastTournamentResults();
								timeLeft.transform.localScale = Vector3.zero;
								CurrentTournament = false;
				}
				
				/// <summary>
				/// Requests the current results, which are answered by
				/// Instance_OnCurrentWeeklyTournamentResultsArrived. It also hides last week's
				/// block and restores the countdown with the tournament end time.
				/// </summary>
				public void ShowCurrentWeeklyTournamentResults()
				{
								waitingForData(true);
								CleanUp();
								aResultsStuff.SetActive(false);
								timeLeft.transform.localScale = Vector3.one;
								WeeklyTournament.Instance.GetCurrentTournamentResults();
								CurrentTournament = true;
								timeLeft.SetEndTime(WeeklyTournament.Instance.TournamentEndTime);
				}
				
				private void Instance_OnCurrentWeeklyTournamentResultsArrived (WeeklyTournamentFriendsStatus status)
				{
								// The indicator is hidden before the null check, so an empty
								// answer still ends the loading state and leaves the panel blank.
								waitingForData(false);
								Debug.Log("WeeklyTournamentGui - current results arrived");
								if(status == null || status.list == null)
												return;
								FillUpGui(status);
				}
				
				/// <summary>
				/// Shows last week's block, then either the claim button with the reward for a
				/// podium finish or the Ok button for any other position, before filling the podium
				/// and list.
				/// </summary>
				private void Instance_OnLastWeeklyTournamentResultsArrived (WeeklyTournamentFriendsStatus status, int[] rewards, eRewardType rewardType)
				{
								Debug.Log("weeklyTournamentGui - onLastWeeklyTournamentEvaluated");
								waitingForData(false);
								if(status == null || status.list == null)
												return;
								
								aResultsStuff.SetActive(true);
					
								// Only positions 0 to 2 earn a reward. rewards is indexed by
								// position, so it must hold at least three entries. The reward
								// type is cast to a char and appended as a glyph after the amount,
								// for example " 50" plus that glyph.
								if(0 <= status.pos && status.pos < 3){
												currentReward = " " + rewards[status.pos] + (char)rewardType;
												btn_ClaimReward.Text = "CLAIMREWARD".Localize() + currentReward;
												btn_Ok.gameObject.SetActive(false);
								}else{
												// A position of 3 or more, or a negative one, takes
												// this branch and clears the reward suffix, so
												// Localize writes the plain claim text.
												btn_Ok.Text = "NEXTMISSION".Localize();
												btn_ClaimReward.gameObject.SetActive(false);
												currentReward = string.Empty;
								}
								FillUpGui(status);
								// Runs after FillUpGui and keeps the countdown hidden while last
								// week's results are on screen.
								timeLeft.transform.localScale = Vector3.zero;
				}
				
				/// <summary>
				/// When Evaluated is null or true, each status arrival clears the panel and
				/// requests the current results again.
				/// </summary>
				private void Instance_OnWeeklyTournamentStatusArrived (object sender, EventArgs e)
				{
								// CurrentTournament is false after last week's results were
								// requested. That keeps a status arrival from requesting them
								// again, or leaving them, while they are on screen.
								if(WeeklyTournament.Instance.Evaluated != null && WeeklyTournament.Instance.Evaluated.Value == false)
								{
												if(CurrentTournament)
																ShowLastWeeklyTournamentResults();
								}
								else
												ShowCurrentWeeklyTournamentResults();
				}
				
				/// <summary>
				/// Routes rows by stat.pos: positions 0 to 2 go to the podium through
				/// HandleForFirst3, and 3 and above become new list items added in the order of
				/// status.list. A row that matches the player's own fbid or gid uses
				/// Froggy.Friends.Me; a zero fbid or an empty gid never counts as a match on its
				/// own.
				/// </summary>
				void FillUpGui(WeeklyTournamentFriendsStatus status){
								if(status == null || status.list == null)
												return;
								
								IFriend friend = null;
								GameObject itemObject;
								LiWeeklyTPlayerItem item = null;
								Debug.Log("FillUpGUI arg1.list.count: " + status.list.Length);
								foreach(WeeklyTournamentFriendStatus stat in status.list){
												if((stat.fbid != 0 && stat.fbid == WeeklyTournament.Instance.fbid) || (stat.gid != string.Empty && stat.gid == WeeklyTournament.Instance.gcid)){
																friend = Froggy.Friends.Me;
												}else{
																friend = Froggy.Friends.GetFriend(stat.fbid, stat.gid);
												}
												// Negative positions also pass this test but match
												// no slot in HandleForFirst3, so they are not shown.
												if(stat.pos < 3)
																HandleForFirst3(stat, friend);
												else{
																itemObject = Instantiate(pLiPlayerItem) as GameObject;
																item = itemObject.GetComponent<LiWeeklyTPlayerItem>();
																item.SetData(friend, stat.pos, stat.points);
																sL_Participants.AddItem(itemObject);
																// Items without an avatar subscribe their own
																// handler to the friend's AvatarArrived and start
																// the download; items with one get the picture at
																// once.
																if(friend.Avatar == null){
																				friend.AvatarArrived += item.OnAvatarArrived;
																				friend.StartDownloadAvatar();
																}
																else{
																				item.SetPic(friend.Avatar);
																}
												}
								}
				}
								
				/// <summary>
				/// The flag is true when the player has fewer than five friends (see Setup). The
				/// first message fills {0} with 50; the second inserts the localized game name.
				/// </summary>
				public void SetFriendDependantMsg(bool isGoldPlayer){
								if(isGoldPlayer)
												lbl_Msg.Text = "WEEKLY_MOREFRIENDSTIP".Localize("{0}", 50 + string.Empty);
								else
												lbl_Msg.Text = "WEEKLY_EVENMORETIP".LocalizeFormatted("GAMENAME".Localize());
				}
				
				/// <summary>
				/// Each avatar handler detaches itself first, so its slot is updated once per
				/// download. An avatar that is missing or exactly 76 by 76 is replaced by
				/// defaultPic; any other size is shown, with UVs covering the whole texture.
				/// </summary>
				void On1stAvatarArrived (IFriend friend, Texture2D avatar)
				{
								friend.AvatarArrived -= On1stAvatarArrived;
								pS_Pic1st.gameObject.SetActive(true);
								if(friend.Avatar != null && (friend.Avatar.width != 76 || friend.Avatar.height != 76))
												pS_Pic1st.SetTexture(friend.Avatar);
								else
												pS_Pic1st.SetTexture(defaultPic);
								pS_Pic1st.SetUVs(new Rect(0,0,1,1));
				}
				
				/// <summary>
				/// Same rules as On1stAvatarArrived, for the second podium slot.
				/// </summary>
				void On2ndAvatarArrived (IFriend friend, Texture2D avatar)
				{
								friend.AvatarArrived -= On2ndAvatarArrived;
								pS_Pic2nd.gameObject.SetActive(true);
								if(friend.Avatar != null && (friend.Avatar.width != 76 || friend.Avatar.height != 76))
												pS_Pic2nd.SetTexture(friend.Avatar);
								else
												pS_Pic2nd.SetTexture(defaultPic);
								
								pS_Pic2nd.SetUVs(new Rect(0,0,1,1));
				}
				
				/// <summary>
				/// Same rules as On1stAvatarArrived, for the third podium slot.
				/// </summary>
				void On3rdAvatarArrived (IFriend friend, Texture2D avatar)
				{
								friend.AvatarArrived -= On3rdAvatarArrived;
								pS_Pic3rd.gameObject.SetActive(true);
								if(friend.Avatar != null && (friend.Avatar.width != 76 || friend.Avatar.height != 76))
												pS_Pic3rd.SetTexture(friend.Avatar);
								else
												pS_Pic3rd.SetTexture(defaultPic);
								
								pS_Pic3rd.SetUVs(new Rect(0,0,1,1));
				}
				
				/// <summary>
				/// Before a new friend takes a slot, the old friend's handler is detached, so a
				/// late avatar from someone no longer in that place can't overwrite the picture.
				/// </summary>
				void HandleForFirst3(WeeklyTournamentFriendStatus stat, IFriend friend){
								Debug.Log("handleForFirst3 " + stat.pos + " " + friend.DisplayName);
								if(stat.pos == 0)
								{
												if(f1st != null)
																f1st.AvatarArrived -= On1stAvatarArrived;
												f1st = friend;
												SetForFirst3(f1st, stat, lbl_Name1st, lbl_Score1st, On1stAvatarArrived, pS_Pic1st);
								}
								else if(stat.pos == 1)
								{
												if(f2nd != null)
																f2nd.AvatarArrived -= On2ndAvatarArrived;
												f2nd = friend;
												SetForFirst3(f2nd, stat, lbl_Name2nd, lbl_Score2nd, On2ndAvatarArrived, pS_Pic2nd);
								}
								else if(stat.pos == 2)
								{
												if(f3rd != null)
																f3rd.AvatarArrived -= On3rdAvatarArrived;
												f3rd = friend;
												SetForFirst3(f3rd, stat, lbl_Name3rd, lbl_Score3rd, On3rdAvatarArrived, pS_Pic3rd);
								}
				}
				
				/// <summary>
				/// Shared by the three podium slots; the caller passes the slot's labels, sprite
				/// and matching avatar handler. With an avatar already loaded, the picture is set
				/// at once using the same 76 by 76 rule as the handlers; otherwise the handler
				/// waits for the download.
				/// </summary>
				void SetForFirst3(IFriend friend, WeeklyTournamentFriendStatus stat, SpriteText lbl_Name, SpriteText lbl_Score, Action<IFriend, Texture2D> onAvatarArrived, PackedSprite pS_Pic){
								lbl_Name.Text = friend.DisplayName;
								lbl_Score.Text = stat.points.ToString();
								lbl_Name.SetMaxLineCount(2, 30, 42);
								if(friend.Avatar == null){
												friend.AvatarArrived += onAvatarArrived;
												friend.StartDownloadAvatar();
								}
								else{
												pS_Pic.gameObject.SetActive(true);
												if(friend.Avatar.width != 76 || friend.Avatar.height != 76)
																pS_Pic.SetTexture(friend.Avatar);
												else
																pS_Pic.SetTexture(defaultPic);
												pS_Pic.SetUVs(new Rect(0,0,1,1));
								}
				}
				
				/// <summary>
				/// Empties the podium labels and messages, hides the three pictures and clears the
				/// list before each new request. The friends in f1st to f3rd and their handlers
				/// stay until HandleForFirst3 replaces them.
				/// </summary>
				void CleanUp()
				{
								lbl_Name1st.Text = string.Empty;
								lbl_Name2nd.Text = string.Empty;
								lbl_Name3rd.Text = string.Empty;
								lbl_Score1st.Text = string.Empty;
								lbl_Score2nd.Text = string.Empty;
								lbl_Score3rd.Text = string.Empty;
								lbl_BigMsg.Text = string.Empty;
								lbl_ResultsMsg.Text = string.Empty;
								
								pS_Pic1st.gameObject.SetActive(false);
								pS_Pic2nd.gameObject.SetActive(false);
								pS_Pic3rd.gameObject.SetActive(false);
								
								sL_Participants.ClearList(true);
				}
				
				/// <summary>
				/// Ok and claim differ only in sound: both mark last week evaluated and switch the
				/// panel to current results.
				/// </summary>
				private void OnBtn_OkInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												SoundPlayer.Play(SoundPlayer.eGUISound.tap);
												WeeklyTournament.Instance.EvaluteLastTournament();
												ShowCurrentWeeklyTournamentResults();
								}	
				}
				
				private void OnBtn_ClaimRewardInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												SoundPlayer.Play(SoundPlayer.eGUISound.winCoins);
												WeeklyTournament.Instance.EvaluteLastTournament();
												ShowCurrentWeeklyTournamentResults();
								}	
				}
				
				private void OnBtn_FBInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												SoundPlayer.Play(SoundPlayer.eGUISound.tap);
												// WrapMode.Once lets the running pulse finish its
												// cycle and then stop.
												if(btn_FB.animation.isPlaying)
																btn_FB.animation[animAlphaPulse].wrapMode = WrapMode.Once;
												// Disconnected logs in, connected opens the invite
												// dialog, and connecting does nothing; the analytics
												// event is sent in every case.
												if(Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.disconnected)
																Froggy.Friends.LoginToFacebook();
												else if(Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected)
																InviteFriendsMobile();
												
												FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.WT_InviteFriends);
								}	
				}
				
				
				private void OnBtn_GCInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												SoundPlayer.Play(SoundPlayer.eGUISound.tap);
								}
				}
				
				/// <summary>
				/// When not signed in, OpenLeaderboard is attached to both the success and failure
				/// events before authenticate, so it runs whichever outcome comes.
				/// </summary>
				private void OnBtn_GooglePlayInput ( ref POINTER_INFO ptr ) {
												if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
																SoundPlayer.Play(SoundPlayer.eGUISound.tap);
																if(PlayGameServices.isSignedIn())
																				PlayGameServices.showLeaderboards();
																else
																{
																				GPGManager.authenticationSucceededEvent += OpenLeaderboard;
																				GPGManager.authenticationFailedEvent += OpenLeaderboard;
																				PlayGameServices.authenticate();
																}
												}
								}
				
				/// <summary>
				/// Detaches from both events, so a later authentication doesn't reopen the
				/// leaderboards, and shows them only if sign-in succeeded.
				/// </summary>
				private void OpenLeaderboard(string param){
								GPGManager.authenticationSucceededEvent -= OpenLeaderboard;
								GPGManager.authenticationFailedEvent -= OpenLeaderboard;
								if(PlayGameServices.isSignedIn())
												PlayGameServices.showLeaderboards();
				}
				
				/// <summary>
				/// Static, so it can be called without a panel. It does nothing unless Facebook is
				/// connected, then opens the apprequests dialog with a localized invite that names
				/// the game.
				/// </summary>
				public static void InviteFriendsMobile()
				{
								if(Froggy.Friends.FBAdapter.State != FacebookAdapter.eState.connected)
												return;
								
								Dictionary<string, string> friendsParams = new Dictionary<string,string>();
								friendsParams.Add("message", "FB_INVITE".LocalizeFormatted("GAMENAME".Localize()));
								
								FacebookAndroid.showDialog("apprequests", friendsParams);
				}
				
				
				public void OnLocalsChanged(Localizer.Locals language)
				{
								Localize();
				}
}
