/*
 * Runs the main menu screen. It pins nine anchors to the edges of the orthographic GUI camera,
 * wires every button to a handler, and slides two side holders (Left and Right) in and out to show
 * one panel page at a time. Each radio button carries an eState slot. HandleState compares that
 * slot with leftState or rightState to open, close or swap a page, and SwitchToPanel instantiates
 * the matching prefab as the single actualPage. Opening a page hides the run controls and the gem
 * rush bar through SetMenuStuffVisibility; closing one shows them again and refreshes the red
 * badge counters. The back key goes through GuiManagerExtra.OnBackPressed, which each panel or
 * popup sets while open and clears on close.
 */
using System;
using System.Collections;
using System.Linq;
using Chartboost;
using UnityEngine;

/// <summary>
/// Unity component for the main menu. Its inspector fields hold anchors, buttons, badge sprites and
/// labels, and the prefabs of every panel it can open.
/// </summary>
public class MainMenu : MonoBehaviour
{
    #region Vars

    #region Visible

    #region Backgrounds

    /// <summary>
    /// Nine layout anchors. positionThis puts aBL, aBM and aBR on the bottom edge of the GUI
    /// camera, aML, aM and aMR on the vertical middle, and aTL, aTM and aTR on the top edge. Popups
    /// are parented under aM, and the side holders rest relative to aML and aMR.
    /// </summary>
    public GameObject aBM,
                      aBL,
                      aBR,
                      aM,
                      aML,
                      aMR,
                      aTM,
                      aTL,
                      aTR;

    #endregion

    #region Controls

    #region Top Part Buttons

    /// <summary>
    /// Radio buttons of the two side panels. Awake stores an eState slot in each one's Data, and
    /// the AllowSwitch setter enables or disables all nine together.
    /// </summary>
    public UIRadioBtn btn_Dresses,
                      btn_Shop,
                      btn_Coin,
                      btn_Gem,
                      btn_Ticket,
                      btn_Missions,
                      btn_Torunament,
                      btn_Achievements,
                      btn_Collections;

    public UIButton btn_Starmap, btn_Options, btn_MoreGames, btn_Left, btn_Right;

    #endregion

    #region Bottom Buttons

    /// <summary>
    /// StartPlatformDependantStuff places btn_Start, btn_SlotMachine and btn_FreeGem relative to
    /// the start platform. btn_FillBar opens the gem rush fill panel.
    /// </summary>
    public UIButton btn_CloseLeft, btn_CloseRight, btn_Start, btn_SlotMachine, btn_FreeGem, btn_FillBar;
    public UIProgressBar pB_ShadowGemRush, pB_GemRush;

    #endregion

    public UIButton btn_ErrorReport;
    public UIButton btn_ThemeSelect;

    #endregion

    #region Particles

    /// <summary>
    /// SetGemRushBar moves particle_GemShineAlso to the filled end of the bar and particle_GemShine
    /// to about half of it. particle_GRBFull plays only while the bar is full. particle_Touch plays
    /// whenever the hand animation fires its trigger.
    /// </summary>
    public ParticleSystem particle_GemShine,
                          particle_GemShineAlso,
                          particle_GemFall,
                          particle_GemShineFelso,
                          particle_GRBFull,
                          particle_Touch;
    /// <summary>
    /// Saved in Awake so the hand's animation trigger can bring particle_Touch back after
    /// DoStartStuff parks it at x = -10000.
    /// </summary>
    public Vector3        parTouchOrigPos;

    #endregion

    /// <summary>
    /// pS_Hand is the tapping hand. Start sets its material to gray with zero alpha, and AnimHand
    /// plays its animation over the start button.
    /// </summary>
    public PackedSprite pS_WeeklyMissionIcon, pS_WeeklyTournamentIcon, pS_Hand;

    #region Text Labels

    #region Left Part Title Text

    /// <summary>
    /// Localize fills lbl_GemRushTapToOpen, lbl_HS and lbl_MoreGames. SwitchToPanel sets the two
    /// title labels, and lbl_HSScore shows the stored best score of the current theme.
    /// </summary>
    public SpriteText lbl_TapFrog,
                      lbl_RightTitle,
                      lbl_LeftTitle,
                      lbl_GemRushTapToOpen,
                      lbl_HS,
                      lbl_HSScore,
                      lbl_MoreGames;

    #endregion

    /// <summary>
    /// Awake deactivates this label.
    /// </summary>
    public SpriteText version;

    #endregion

    #region Dynamicalli Added

    /// <summary>
    /// Left and Right are the sliding holders. They rest 330 units outside aML and aMR until AnimIn
    /// bounces them into view. aGemRush is the gem rush bar group that MoveGemRush and the
    /// GemRushAnim coroutines move.
    /// </summary>
    public GameObject     Left, Right, aGemRush;
    /// <summary>
    /// aLeft and aRight parent the panel pages. aPlatform is re-parented onto the start platform,
    /// aGemRushFill parents the fill panel, aTopBar parents the shared top bar, aHand positions the
    /// hand, and aHS carries the best score display.
    /// </summary>
    public Transform      aLeft, aRight, aPlatform, aGemRushFill, aTopBar, aHand, aHS;
    /// <summary>
    /// Created on the first fill bar tap that passes the tutorial check, then reused and only
    /// reactivated on later taps.
    /// </summary>
    public GemRushFill    gemRushFill;

    #endregion

    #endregion

    #region Prefabs

    #region Left Panels

    /// <summary>
    /// Left side page prefabs. SwitchToPanel picks one by the slot of the tapped radio button.
    /// </summary>
    public GameObject pShop,
                      pClothes,
                      pCoinIAP,
                      pGemIAP,
                      pTicketIAP;

    #endregion

    #region Right Panels

    /// <summary>
    /// Right side page prefabs, picked the same way for the right holder.
    /// </summary>
    public GameObject pWeeklyT;
    public GameObject pWeeklyMission;
    public GameObject pAchievemntsGui;
    public GameObject pCollections;

    #endregion

    /// <summary>
    /// Prefabs that popup handlers instantiate: the slot machine, options, IAP, theme select, the
    /// gem rush fill panel, and the top bar (used only when no TopBar instance exists yet).
    /// </summary>
    public GameObject pSlotMachine,
                      pOptions,
                      pIAPGui,
                      pThemeSelectGui,
                      pGemRushFill,
                      pTopBar;

    #endregion

    #region Handlers

    /// <summary>
    /// eState.off means the side is closed; any other value is the slot of its open page. Both
    /// sides share the single actualPage.
    /// </summary>
    private eState  leftState     = eState.off,
                    rightState    = eState.off;
    /// <summary>
    /// Name of the animation clip that MoveGemRush looks up in aGemRush's animation component.
    /// </summary>
    private string  moveGemRush   = "MoveGemRush",
#pragma warning disable 414
                    currPanelAnim = null;
#pragma warning restore 414
    /// <summary>
    /// Set up again in Start, in DoStartStuff and after the slot machine closes. It is hidden in
    /// career mode, and SetMenuStuffVisibility toggles its controls.
    /// </summary>
    public  DWG     dwg;

    #endregion

    #region Badges

    #region Right Menu

    /// <summary>
    /// Red counter badges. SetBadge hides a badge for zero and otherwise shows the count in its
    /// label.
    /// </summary>
    public PackedSprite pS_AchRed,
                        pS_UpgradesRed,
                        pS_FroggyUpRed,
                        pS_Clothing,
                        pS_WTRed,
                        pS_WMRed,
                        pS_CollectionsRed;

    public SpriteText   lbl_AchRed,
                        lbl_UpgradesRed,
                        lbl_FroggyUpRed,
                        lbl_Clothing,
                        lbl_WTRed,
                        lbl_WMRed,
                        lbl_CollectionsRed;

    #endregion

    #region Left Menu

    public PackedSprite pS_MoreGamesRed,
                        pS_StarMapRed,
                        pS_LeftRed,
                        pS_RightRed;

    public SpriteText   lbl_MoreGamesRed,
                        lbl_StarMapRed,
                        lbl_LeftRed,
                        lbl_RightRed;

    #endregion

    #endregion

    public delegate void dOnStartTap();
    /// <summary>
    /// Invoked by the start button after the menu controls are disabled and before Gamelogic starts
    /// the run.
    /// </summary>
    public dOnStartTap OnStartTap;

    /// <summary>
    /// Static, so it outlives the instance. OnDestroy stores aPlatform here after parenting it to
    /// the start platform, and the next Awake destroys that leftover anchor before building its
    /// own.
    /// </summary>
    private static Transform        aPlatformSave     = null;
    /// <summary>
    /// Static copy of the gem rush bar's local position, recorded after StartPlatformDependantStuff
    /// realigns the bar to the platform.
    /// </summary>
    public static UnityEngine.Vector3      GemRushLocalPos   = UnityEngine.Vector3.zero;
    /// <summary>
    /// The one live panel page for either side. AddPage and SwitchToPanel destroy the previous page
    /// before creating a new one, and AnimOut destroys it when a slide out ends.
    /// </summary>
    private UnityEngine.GameObject  actualPage;
    private UIRadioBtn              movedBtn;

    private AchievmentsGui achievmentsGui;
    /// <summary>
    /// Non-null while the options popup exists. ShowOptionsMenu returns early while it is set, and
    /// HandleBack_Options destroys the popup and clears it.
    /// </summary>
    private OptionsGui     optionsGui;

    private static Action tq;
    #endregion

    #region Properties

    /// <summary>
    /// True while either side holder has a page open.
    /// </summary>
    public bool isVisible
    {
        get { return (leftState != eState.off)
                    || (rightState != eState.off); }
    }
    /// <summary>
    /// Gate for panel switching. Writing it also sets controlIsEnabled on every side radio button
    /// and on the left, right and star map buttons, and HandleState ignores taps while it is false.
    /// AnimOut holds it false for the whole slide, and an in-place swap holds it false until the
    /// new page reports creation.
    /// </summary>
    private bool AllowSwitch
    {
        get
        {
            return allowSwitch;
        }
        set
        {
            allowSwitch = value;

            btn_Shop.controlIsEnabled = value;
            btn_Dresses.controlIsEnabled = value;
            btn_Coin.controlIsEnabled = value;
            btn_Gem.controlIsEnabled = value;
            btn_Ticket.controlIsEnabled = value;
            btn_Missions.controlIsEnabled =value;
            btn_Torunament.controlIsEnabled = value;
            btn_Achievements.controlIsEnabled = value;
            btn_Collections.controlIsEnabled = value;
            btn_Left.controlIsEnabled = value;
            btn_Right.controlIsEnabled = value;
            btn_Starmap.controlIsEnabled = value;
        }
    }

    #endregion
    /// <summary>
    /// The last value passed to SetMenuStuffVisibility. AnimHand plays only while it is true.
    /// </summary>
    private bool isShowing = true;
    /// <summary>
    /// Lets SetupIAP open one IAP popup at a time. It is set false on open and true again in the
    /// popup's OnBack.
    /// </summary>
    private bool isIAPClosed = true;
    private bool allowSwitch = true;
    
    #region Public Methods

    #region Awake, Start

    /// <summary>
    /// Returns at once when Gamelogic has no instance, which leaves every button unwired and no
    /// event subscribed.
    /// </summary>
    private void Awake()
    {
        if (Gamelogic.Instance == null)
            return;

        #region Fix Platform

        // Removes the platform anchor that the previous menu instance left behind in OnDestroy.
        if (aPlatformSave != null)
        {
            Destroy(aPlatformSave.gameObject);
            aPlatformSave = null;
        }

        #endregion

        // Drops any back handler left over from the screen shown before this one.
        GuiManagerExtra.OnBackPressed = null;

        #region Buttons

        btn_Starmap.SetInputDelegate(OnBtn_StarmapInput);
        btn_Options.SetInputDelegate(OnBtn_OptionsInput);
        btn_MoreGames.SetInputDelegate(OnBtn_MoreGamesInput);
        btn_Left.SetInputDelegate(OnBtn_LeftInput);
        btn_Right.SetInputDelegate(OnBtn_RightInput);
        btn_Start.SetInputDelegate(OnBtn_StartInput);
        btn_SlotMachine.SetInputDelegate(OnBtn_SlotMachineInput);
        btn_FreeGem.SetInputDelegate(OnBtn_FreeGemInput);
        
        // Each radio button's Data holds its slot on one side. Left: shop=left, clothes=midLeft,
        // coins=mid, gems=midRight, tickets=right. Right: missions=midLeft, achievements=mid,
        // tournament=midRight, collections=right. SwitchToPanel maps the same values back to
        // prefabs, so the two mappings must be changed together.
        btn_Shop.SetValueChangedDelegate(OnBtn_ShopValueChanged);
        btn_Shop.Data = eState.left;
        btn_Dresses.SetValueChangedDelegate(OnBtn_DressesValueChanged);
        btn_Dresses.Data = eState.midLeft;
        btn_Coin.SetValueChangedDelegate(OnBtn_CoinValueChanged);
        btn_Coin.Data = eState.mid;
        btn_Gem.SetValueChangedDelegate(OnBtn_GemValueChanged);
        btn_Gem.Data = eState.midRight;
        btn_Ticket.SetValueChangedDelegate(OnBtn_TicketValueChanged);
        btn_Ticket.Data = eState.right;

        btn_Missions.SetValueChangedDelegate(OnBtn_MissionsValueChanged);
        btn_Missions.Data = eState.midLeft;
        btn_Achievements.SetValueChangedDelegate(OnBtn_AchievementsValueChanged);
        btn_Achievements.Data = eState.mid;
        btn_Torunament.SetValueChangedDelegate(OnBtn_TorunamentValueChanged);
        btn_Torunament.Data = eState.midRight;
        btn_Collections.SetValueChangedDelegate(OnBtn_CollectionsValueChanged);
        btn_Collections.Data = eState.right;

        btn_CloseLeft.SetInputDelegate(OnBtn_CloseLeftInput);
        btn_CloseRight.SetInputDelegate(OnBtn_CloseRightInput);
        btn_FillBar.SetInputDelegate(OnBtn_FillBarInput);

        btn_ErrorReport.SetInputDelegate(OnBtn_ErrorReportInput);
        btn_ThemeSelect.SetInputDelegate(OnBtn_ThemeSelectInput);
        #endregion

        // Both side holders start closed.
        leftState = eState.off;
        rightState = eState.off;

        GA_Froggy.TrackView(GA_Froggy.View.MainMenu);

        // These four subscriptions and the localization one are removed in OnDestroy.
        WeeklyTournament.Instance.OnWeeklyTournamentStatusArrived += Instance_OnWeeklyTournamentStatusArrived;
        WeeklyMissionClient.Instance.OnWeeklyMissionStatusArrived += Instance_OnWeeklyMissionStatusArrived;
        WeeklyTournament.Instance.OnLastWeeklyTournamentEvaluated += Instance_OnLastWeeklyTournamentEvaluated;
        WeeklyMissionClient.Instance.OnLastWeeklyMissionEvaluated += Instance_OnLastWeeklyMissionEvaluated;

        Localizer.OnLocalsChanged += OnLocalsChanged;

        // When the player is not signed in, silent sign-in starts on the next frame and setAdCalls
        // is delayed by 0.5 seconds. Otherwise setAdCalls runs at once.
        if (!PlayGameServices.isSignedIn())
        {
            StartCoroutine(InitGooglePlay());
            UpdateManager.StartNewCoroutine(()=> { setAdCalls();}, 0.5f);
        }
        else
            setAdCalls();

        // Installs the empty default creation callback. SwitchToPanel overwrites it on every
        // switch.
        MainMenuPanelCommon.OnCeated = OnPanelCeated;

        parTouchOrigPos = particle_Touch.transform.localPosition;

        #region TopBar
        // A top bar is created only when none exists. ResetTopBar re-parents an existing one
        // instead.
        if (TopBar.Instance == null)
        {
            GameObject topB = Instantiate(pTopBar) as GameObject;
            topB.transform.parent = aTopBar.transform;
            topB.transform.localPosition = Vector3.zero;

        }
        #endregion

        // The version label stays hidden.
        version.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Runs first so the anchors and side holders are in place before any platform-relative
        // placement.
        positionThis();
        WeeklyTournament.Instance.CheckStatusValidity();

        dwg.Setup();
        RefreshBadges();
        
        // Only career mode is story; endless, time trial and skill challenge keep the run controls.
        SetCareerMode(Froggy.CurrentTheme.CurrentMode == ChallangeModes.Career);

        // Platform-relative layout runs only when a start platform exists and the menu was not
        // reached from the end game screen.
        if (Gamelogic.Instance.StartPlatform && !EndgameScreen.IsFromEndscreen)
        {
            StartPlatformDependantStuff();
            TutorialManager.Instance.CheckForStep();
        }

        pS_Hand.renderer.material.color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0);
        // Each time the hand animation fires trigger 1, particle_Touch returns to its saved spot
        // and plays.
        pS_Hand.gameObject.GetComponent<AnimTrigger>().OnAnimTrigger1 = () =>
        {
            particle_Touch.transform.localPosition = parTouchOrigPos;
            particle_Touch.Play();
        };

        // aHS is parented to the start screen background's root bone, so it moves with that
        // skeleton. It sits at local (320, 732, -10) at unit scale.
        aHS.transform.parent = Gamelogic.backgroundManager.startScreenObject.obj.SkeletonImpl.Root.Trans;
        aHS.localPosition = new Vector3(320, 732, -10);
        aHS.localScale = Vector3.one;
        Localize();
        // The best score is stored as a float under the current theme id's string key and
        // truncated for display. For example, 1523.7 shows as "1523", and 0 shows when nothing is
        // saved.
        lbl_HSScore.Text = ((int)SecurePlayerPrefs.GetFloat(Froggy.CurrentTheme.Id.ToString(), 0)).ToString();

        UpdateManager.Mute(false);

        // HowToPlay is shown only when Gamelogic.StartCount is 1. While it is open, the back key
        // calls its Back, and its OnBack clears the back handler.
        if (Gamelogic.StartCount == 1)
        {
            GameObject howToPlay = Instantiate(Resources.Load("HowToPlay")) as GameObject;
            howToPlay.transform.localPosition = new Vector3(0, Gamelogic.Instance.orthographicSize, -990);
            howToPlay.GetComponent<HowToPlay>().OnBack = () =>
            {
                GuiManagerExtra.OnBackPressed = null;
                howToPlay = null;
            };
            GuiManagerExtra.OnBackPressed = howToPlay.GetComponent<HowToPlay>().Back;
        }

        // The welcome gift waits until it is taken (WelcomePopup sets DidGotGems).
        if (SecurePlayerPrefs.GetInt("DidGotGems", 0) == 0)
        {
            // Parented to the GUI camera so the popup stays in front of the menu.
            GameObject welcome = Instantiate(Resources.Load("WelcomePopup")) as GameObject;
            welcome.transform.parent = GuiManagerExtra.ortoCam.transform;
        }
    }

    /// <summary>
    /// Removes every subscription taken in Awake and InitGooglePlay. The badge handler is removed
    /// under the same PlayHavenOpened condition under which setAdCalls adds it.
    /// </summary>
    private void OnDestroy()
    {
        Localizer.OnLocalsChanged -= OnLocalsChanged;
        WeeklyTournament.Instance.OnWeeklyTournamentStatusArrived -= Instance_OnWeeklyTournamentStatusArrived;
        WeeklyMissionClient.Instance.OnWeeklyMissionStatusArrived -= Instance_OnWeeklyMissionStatusArrived;
        WeeklyTournament.Instance.OnLastWeeklyTournamentEvaluated -= Instance_OnLastWeeklyTournamentEvaluated;
        WeeklyMissionClient.Instance.OnLastWeeklyMissionEvaluated -= Instance_OnLastWeeklyMissionEvaluated;
        if (PublisherInfo.PlayHavenOpened)
            UpsightManager.badgeCountRequestSucceededEvent -= OnBadgeUpdated;
        GPGManager.authenticationSucceededEvent -= AuthenticationSucceeded;
        if (Gamelogic.Instance == null)
            return;

        // set only when destroyed, for background change.
        if (Gamelogic.Instance.StartPlatform && aPlatform)
        {
            // Saving and restoring the world position keeps the anchor where it appears while it
            // changes parent.
            Vector3 pos = aPlatform.position;
            aPlatform.parent = Gamelogic.Instance.StartPlatform.LinkedObject.SkeletonImpl.Root.Trans;
            aPlatform.position = pos;
        }
        // Handed to the next instance's Awake, which destroys it.
        aPlatformSave = aPlatform;
    }

    /// <summary>
    /// Sets the three fixed labels. OnLocalsChanged calls this again when the language changes.
    /// Panel titles are set in SwitchToPanel, not here.
    /// </summary>
    private void Localize()
    {
        lbl_GemRushTapToOpen.Text = "TTO".Localize();
        lbl_HS.Text = "BESTSCORE".Localize();
        lbl_MoreGames.Text = "MORE_GAMES".Localize();
    }

    /// <summary>
    /// Moves the shared TopBar back under this menu's aTopBar at local zero.
    /// </summary>
    public void ResetTopBar()
    {
        if (TopBar.Instance != null)
        {
            TopBar.Instance.transform.parent = aTopBar.transform;
            TopBar.Instance.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// This runs on MenuManager.EndTransiting >> ON START. If called
    /// on awake, in page close OK-Cancel, when user goes back, this
    /// triggers an Awake, because the object is inactive, but not destroyed.
    /// </summary>
    public void DoStartStuff()
    {
        // The same setup steps as Start, apart from layout and the hand's trigger. It also brings
        // the top bar back and shows it.
        ResetTopBar();
        if (TopBar.Instance != null)
            TopBar.Instance.show();

        WeeklyTournament.Instance.CheckStatusValidity();
        dwg.Setup();
        RefreshBadges();

        SetCareerMode(Froggy.CurrentTheme.CurrentMode == ChallangeModes.Career);

        if (Gamelogic.Instance.StartPlatform && !EndgameScreen.IsFromEndscreen)
        {
            StartPlatformDependantStuff();
            TutorialManager.Instance.CheckForStep();
        }

        // Stops the hand and parks particle_Touch far to the left at x = -10000 until the hand's
        // trigger moves it back.
        pS_Hand.animation.Stop();
        particle_Touch.Stop();
        particle_Touch.transform.localPosition = new Vector3(-10000, 0, 0);
        lbl_HSScore.Text = ((int)SecurePlayerPrefs.GetFloat(Froggy.CurrentTheme.Id.ToString(), 0)).ToString();
    }

    /// <summary>
    /// isStory true hides the run controls, the gem rush group, dwg and the top bar, and removes
    /// the slot machine and free gem from the start platform. False shows and adds them.
    /// EnableControls at the start needs TopBar.Instance to exist.
    /// </summary>
    public void SetCareerMode(bool isStory)
    {
        EnableControls(true);

        btn_Start.gameObject.SetActive(!isStory);
        btn_SlotMachine.gameObject.SetActive(!isStory);
        btn_FreeGem.gameObject.SetActive(!isStory);

        btn_Options.gameObject.SetActive(!isStory);
        btn_Left.gameObject.SetActive(!isStory);
        btn_Right.gameObject.SetActive(!isStory);
        btn_Starmap.gameObject.SetActive(!isStory);
        btn_MoreGames.gameObject.SetActive(!isStory);
        btn_ThemeSelect.gameObject.SetActive(!isStory);
        aGemRush.SetActive(!isStory);

        dwg.gameObject.SetActive(!isStory);
        if (TopBar.Instance!=null)
            TopBar.Instance.gameObject.SetActive(!isStory);

        // The start button is disabled in both modes. Only the non-story branch re-enables it, 0.5
        // seconds later through EnableSatrtButton.
        btn_Start.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if (isStory)
        {
            StartPlatform.RemoveSlotMachine(Gamelogic.Instance.StartPlatform);
            StartPlatform.RemoveFreeGem(Gamelogic.Instance.StartPlatform);
        }
        else
        {
            StartPlatform.AddSlotMachine(Gamelogic.Instance.StartPlatform);
            StartPlatform.AddFreeGem(Gamelogic.Instance.StartPlatform);

            StartCoroutine(EnableSatrtButton(true));
        }
    }

    /// <summary>
    /// Waits half a second, then sets the start button to NORMAL or DISABLED.
    /// </summary>
    private IEnumerator EnableSatrtButton(bool enabled)
    {
        yield return new WaitForSeconds(0.5f);
        btn_Start.SetControlState(enabled ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
    }
    /// <summary>
    /// Stops this object's own animation, ends the MenuManager transition, then lets the tutorial
    /// check its next step.
    /// </summary>
    public void AnimingFromResults()
    {
        animation.Stop();

        MenuManager.Instance.EndTransiting ();

        TutorialManager.Instance.CheckForStep();
    }

    /// <summary>
    /// Lines the GUI elements up with the start platform. The platform root's world position goes
    /// through the in-game camera to screen space, then back through the GUI orthographic camera.
    /// orthoRatio is the GUI size divided by the in-game size; for example, 480 / 240 = 2 scales
    /// aPlatform by 2.
    /// </summary>
    public void StartPlatformDependantStuff()
    {
        Gamelogic.Instance.StartPlatform.LinkedObject.SetState("challenge");
        float orthoRatio = (GuiManagerExtra.ortoCam.orthographicSize / Gamelogic.Instance.IngameCamera.orthographicSize );
        Vector3 tmp = Gamelogic.Instance.camera.WorldToScreenPoint(Gamelogic.Instance.StartPlatform.LinkedObject.SkeletonImpl.Root.Trans.position);
        tmp = GuiManagerExtra.ortoCam.ScreenToWorldPoint(tmp);
        aPlatform.parent = Gamelogic.Instance.StartPlatform.LinkedObject.SkeletonImpl.Root.Trans;
        aPlatform.transform.position = tmp;
        aPlatform.transform.localScale = new UnityEngine.Vector3(orthoRatio, orthoRatio, 1);

        // Offsets scale with orthoRatio. With a ratio of 2, Start sits 350 units above the
        // platform anchor, the slot machine is 350 up and 370 left, the free gem is 350 up and 370
        // right, and both side buttons are 5 units toward the camera.
        btn_Start.transform.position = aPlatform.transform.position + UnityEngine.Vector3.up * (175f * orthoRatio);
        btn_SlotMachine.transform.position = aPlatform.transform.position + UnityEngine.Vector3.up * (175f * orthoRatio) + UnityEngine.Vector3.left * (185f * orthoRatio)+ UnityEngine.Vector3.back * 5;
        btn_FreeGem.transform.position = aPlatform.transform.position + UnityEngine.Vector3.up * (175f * orthoRatio) + UnityEngine.Vector3.right * (185f * orthoRatio)+ UnityEngine.Vector3.back * 5;

        // Takes bone 10's sprite position, lowers it by the sprite's height, and projects the
        // result the same way to find where the gem rush bar should sit.
        tmp = Gamelogic.Instance.StartPlatform.LinkedObject.SkeletonImpl.GetBoneById(10).Sprite.Trans.position;
        tmp = new UnityEngine.Vector3(tmp.x, tmp.y - (Gamelogic.Instance.StartPlatform.LinkedObject.SkeletonImpl.GetBoneById(10).Sprite.LinkedSprite.Size.y), tmp.z);
        tmp = Gamelogic.Instance.camera.WorldToScreenPoint(tmp);
        tmp = GuiManagerExtra.ortoCam.ScreenToWorldPoint(tmp);
        // The bar moves to 10 units below that point, divided by orthoRatio. y ends as the old
        // local y minus the new one, and aGemRushFill shifts down by that amount. For example, a
        // bar moving from local y 100 to 60 gives y = 40 and moves the fill anchor 40 down.
        float y = pB_GemRush.transform.localPosition.y;
        pB_GemRush.transform.position = new UnityEngine.Vector3(pB_GemRush.transform.position.x, (tmp.y - 10) / orthoRatio, pB_GemRush.transform.position.z);
        y -= pB_GemRush.transform.localPosition.y;
        GemRushLocalPos = pB_GemRush.transform.localPosition;
        aGemRushFill.localPosition += UnityEngine.Vector3.down * y;
    }
    /// <summary>
    /// Maps a fill fraction to the bar's visible range. Lerp clamps its input to 0..1 and maps it
    /// onto 0.052..0.94, so 0 gives 0.052, 0.5 gives 0.496, and 1 or more gives 0.94.
    /// </summary>
    public void SetGemRushBar(float val)
    {
        const float endVal = 0.9400f;

        val = Mathf.Lerp(0.052f, endVal, val);
        pB_GemRush.Value = val;

        UnityEngine.Vector3 tmp = particle_GemShineAlso.transform.localPosition;
        // particle_GemShineAlso goes to width times the bar value. particle_GemShine goes to half
        // that plus 12, and its z scale stretches with the value.
        particle_GemShineAlso.transform.localPosition = new UnityEngine.Vector3((pB_GemRush.width * pB_GemRush.Value), tmp.y, tmp.z);
        tmp = particle_GemShineAlso.transform.localPosition;
        particle_GemShine.transform.localPosition = new UnityEngine.Vector3(tmp.x / 2 + 12, tmp.y, tmp.z);
        particle_GemShine.transform.localScale = new UnityEngine.Vector3(1, 1, pB_GemRush.Value);

        // Only an input of 1 or more reaches 0.94, so the full effect plays only for a full bar.
        if (val >= endVal)
            particle_GRBFull.Play();
        else
            particle_GRBFull.Stop();
    }

    #endregion

    #region BACK and button handle methods

    /// <summary>
    /// Default creation callback installed in Awake; it does nothing.
    /// </summary>
    private void OnPanelCeated()
    {
    }

    /// <summary>
    /// Closes the options popup, shows the menu controls, clears the back key, re-enables the
    /// buttons and records the main menu view again.
    /// </summary>
    public void HandleBack_Options()
    {
        if (optionsGui != null)
        {
            Destroy(optionsGui.gameObject);
        }

        optionsGui = null;
        Showing();
        GuiManagerExtra.OnBackPressed = null;

        EnableControls(true);
        GA_Froggy.TrackView(GA_Froggy.View.MainMenu);
    }

    /// <summary>
    /// Unchecks every left radio button, then closes the left side. Unchecking fires the
    /// value-changed handlers, which ignore false values.
    /// </summary>
    public void HandleBack_Left()
    {
        btn_Dresses.Value = false;
        btn_Shop.Value = false;
        btn_Coin.Value = false;
        btn_Gem.Value = false;
        btn_Ticket.Value = false;
        HandleState(Left, eState.off);
        GuiManagerExtra.OnBackPressed = null;
        EnableControls(true);
    }

    /// <summary>
    /// Same as HandleBack_Left for the right side.
    /// </summary>
    private void HandleBack_Right()
    {
        btn_Missions.Value = false;
        btn_Achievements.Value = false;
        btn_Torunament.Value = false;
        btn_Collections.Value = false;
        HandleState(Right, eState.off);
        GuiManagerExtra.OnBackPressed = null;
        EnableControls(true);
    }

    #endregion

    /// <summary>
    /// Shows or hides the menu buttons and the run buttons, toggles dwg's controls, and slides the
    /// gem rush bar in when visible and out when hidden.
    /// </summary>
    public void SetMenuStuffVisibility(bool isVisible)
    {
        isShowing = isVisible;

        #region Buttons

        btn_Starmap.gameObject.SetActive(isVisible);
        btn_Left.gameObject.SetActive(isVisible);
        btn_Right.gameObject.SetActive(isVisible);
        btn_Options.gameObject.SetActive(isVisible);
        btn_MoreGames.gameObject.SetActive(isVisible);
        btn_ThemeSelect.gameObject.SetActive(isVisible);

        btn_Start.gameObject.SetActive(isVisible);
        btn_SlotMachine.gameObject.SetActive(isVisible);
        btn_FreeGem.gameObject.SetActive(isVisible);
        #endregion

        dwg.SetContorlsEnabled(isVisible);
        MoveGemRush(isVisible);
    }

    /// <summary>
    /// Moving in plays the clip backward from its end (speed -1), and moving out plays it forward
    /// from 0. If the clip is already playing, only the speed flips, so the running animation
    /// reverses from wherever it is.
    /// </summary>
    private void MoveGemRush(bool moveIn)
    {
        if (moveIn)
        {
            aGemRush.animation[moveGemRush].speed = -1;
            if (!aGemRush.animation.isPlaying)
            {
                aGemRush.animation[moveGemRush].time = aGemRush.animation[moveGemRush].length;
                aGemRush.animation.Play(moveGemRush);
            }
        }
        else
        {
            aGemRush.animation[moveGemRush].speed = 1;
            if (!aGemRush.animation.isPlaying)
            {
                aGemRush.animation[moveGemRush].time = 0;
                aGemRush.animation.Play(moveGemRush);
            }
        }
    }

    #region IEnumerator

    #region AnimOut

    /// <summary>
    /// Slides a side holder out to 330 units beyond its middle anchor, the same resting spot
    /// positionThis uses. The menu is shown at once, and switching stays locked until the slide
    /// ends, when the page is destroyed.
    /// </summary>
    private IEnumerator AnimOut(GameObject which)
    {
        AllowSwitch = false;
        Showing();
        UnityEngine.Vector3 origPos = which.transform.position;
        UnityEngine.Vector3 goalPos;

        if (which == Left)
            goalPos = aML.transform.position - new UnityEngine.Vector3(330, 0, 0);
        else
            goalPos = aMR.transform.position + new UnityEngine.Vector3(330, 0, 0);

        float progress = 0.0f;
        UnityEngine.Transform whichTransform = which.transform;

        bool eventCalled = false;
        if (actualPage != null)
        {
            MainMenuPanelCommon panelScript = actualPage.GetComponent<MainMenuPanelCommon>();
            // A clothing page is told to end dressing before the slide starts.
            if (panelScript is ClothingGui)
                ((ClothingGui) panelScript).EndDressing();
        }

        while (true)
        {
            // At a speed of 4, progress reaches 1 after about 0.25 seconds. Lerp clamps there, so
            // the exact x comparison below ends the loop.
            progress += Time.deltaTime * 4;
            whichTransform.position = UnityEngine.Vector3.Lerp(origPos, goalPos, progress);

            // The page's OnSlideOut fires once, as soon as progress passes 0.25, about a sixteenth
            // of a second in.
            if (!eventCalled && progress > 0.25f)
            {
                MainMenuPanelCommon panel = actualPage.GetComponent<MainMenuPanelCommon>();

                if (panel != null)
                {
                    if (panel.OnSlideOut != null)
                        panel.OnSlideOut();
                }

                eventCalled = true;
            }

            if (whichTransform.position.x != goalPos.x)
                yield return 0;
            else
                break;
        }

        AllowSwitch = true;

        if (actualPage != null)
        {
            Destroy(actualPage);
        }
    }

    #endregion

    #region AnimIn

    /// <summary>
    /// Bounce-in for a side holder. It waits 0.5 seconds, then moves in three legs: the left holder
    /// goes to local x 22, then -3, then 0, and the right holder mirrors this. Each leg raises the
    /// speed by 2 (4, 6, 8), so the legs take about 0.25, 0.17 and 0.125 seconds.
    /// </summary>
    private IEnumerator AnimIn(GameObject side)
    {
        UnityEngine.Vector3 origPos = side.transform.localPosition;
        float progress = 0.0f;
        float progressMultiplier = 4f;
        UnityEngine.Transform sideTransform = side.transform;

        // The close buttons stay inactive during the bounce, so a close cannot start a slide out
        // over it.
        btn_CloseLeft.controlIsEnabled = false;
        btn_CloseRight.controlIsEnabled = false;

        yield return new WaitForSeconds(0.5f);

        int[] aGoals = new int[3];
        if (side == Left)
        {
            aGoals[0] = 22;
            aGoals[1] = -3;
        }
        else
        {
            aGoals[0] = -22;
            aGoals[1] = 3;
        }
        aGoals[2] = 0;

        int actGoal = 0;
        UnityEngine.Vector3 goal = new UnityEngine.Vector3(aGoals[actGoal], 0, 0);

        while (true)
        {
            progress += Time.deltaTime * progressMultiplier;
            sideTransform.localPosition = UnityEngine.Vector3.Lerp(origPos, goal, progress);

            // Each leg ends only when x equals its goal exactly, which the clamped Lerp reaches
            // once progress hits 1.
            if (sideTransform.localPosition.x != aGoals[actGoal])
                yield return 0;
            else
            {
                if (actGoal < aGoals.Length - 1)
                {
                    origPos = side.transform.localPosition;
                    progress = 0.0f;

                    progressMultiplier += 2;

                    actGoal++;
                    goal = new UnityEngine.Vector3(aGoals[actGoal], 0, 0);
                }
                else
                    break;
            }
        }

        btn_CloseLeft.controlIsEnabled = true;
        btn_CloseRight.controlIsEnabled = true;

        // After the bounce, the back key closes the side that just opened.
        if (side == Left)
            GuiManagerExtra.OnBackPressed = HandleBack_Left;
        else
            GuiManagerExtra.OnBackPressed = HandleBack_Right;
    }

    #endregion

    #region GemRush anim in out

    /// <summary>
    /// Slides the gem rush group left to reveal the fill panel and dims the background with an
    /// input eater, unless one is already active. The fill bar button stays disabled until
    /// GemRushAnimOut finishes.
    /// </summary>
    private IEnumerator GemRushAnimIn()
    {
        btn_FillBar.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if (InputEaterHandler.Instance.Actual == null)
        {
            InputEater ie = InputEaterHandler.Instance.RequestInputEaterBgr(aGemRush.transform);
            ie.SetColor(new Color(0, 0, 0, 0));
            ie.FadeIn(0.85f, 0.3f);
        }


        lbl_GemRushTapToOpen.gameObject.SetActive(false);
        UnityEngine.Vector3 origPos = aGemRush.transform.localPosition;
        float progress = 0.0f;
        float progressMultiplier = 4f;
        UnityEngine.Transform gemRushTransform = aGemRush.transform;

        // diff is the distance between aM and aMR plus the fill anchor's x. The goals repeat
        // AnimIn's overshoot shifted by diff. For example, aMR at 240, aM at 0 and a fill x of 60
        // give diff 300 and goals -322, -297, -300.
        float diff = Mathf.Abs(aM.transform.localPosition.x - aMR.transform.localPosition.x) + aGemRushFill.localPosition.x;
        float[] aGoals = new float[3];
        aGoals[0] = -22 - diff;
        aGoals[1] = 3 - diff;
        aGoals[2] = 0 - diff;

        int actGoal = 0;
        UnityEngine.Vector3 goal = origPos;

        goal.x = aGoals[actGoal];

        gemRushFill.pS_YellowBgr.gameObject.SetActive(true);

        while (true)
        {
            progress += Time.deltaTime * progressMultiplier;
            gemRushTransform.localPosition = UnityEngine.Vector3.Lerp(origPos, goal, progress);

            if (gemRushTransform.localPosition.x != aGoals[actGoal])
                yield return 0;
            else
            {
                if (actGoal < aGoals.Length - 1)
                {
                    origPos = gemRushTransform.transform.localPosition;
                    progress = 0.0f;

                    progressMultiplier += 2;

                    actGoal++;
                    goal.x = aGoals[actGoal];
                }
                else
                    break;
            }
        }

        // Once the group has settled, the back key closes the fill panel, whose OnClose starts
        // GemRushAnimOut.
        GuiManagerExtra.OnBackPressed = gemRushFill.Close;
    }
    /// <summary>
    /// Fades the input eater out over 0.2 seconds, shows the tap-to-open label again, and slides
    /// the group back to x 0 at a speed of 4 while keeping its z.
    /// </summary>
    private IEnumerator GemRushAnimOut()
    {
        if (InputEaterHandler.Instance.Actual != null)
            InputEaterHandler.Instance.Actual.FadeOut(0.2f);

        lbl_GemRushTapToOpen.gameObject.SetActive(true);
        UnityEngine.Vector3 origPos = aGemRush.transform.localPosition;
        UnityEngine.Vector3 goalPos = UnityEngine.Vector3.zero;
        goalPos.z = origPos.z;
        float progress = 0.0f;

        UnityEngine.Transform whichTransform = aGemRush.transform;

        while (true)
        {
            progress += Time.deltaTime * 4;
            whichTransform.localPosition = UnityEngine.Vector3.Lerp(origPos, goalPos, progress);

            if (whichTransform.localPosition.x != goalPos.x)
                yield return 0;
            else
                break;
        }

        gemRushFill.pS_YellowBgr.gameObject.SetActive(false);
        // Resets the group to (0, 0, -10) after the slide. The fill bar tap had moved it to z
        // -100.
        aGemRush.transform.localPosition = UnityEngine.Vector3.back * 10;
        btn_FillBar.SetControlState(UIButton.CONTROL_STATE.NORMAL);
    }

    #endregion

    #endregion

    /// <summary>
    /// Handles one side's state. If the side is closed, it hides the menu, creates the page and
    /// bounces the holder in once the page reports creation. Tapping the open slot again, or
    /// passing off, slides the side out. A different slot swaps the page in place with no slide.
    /// For example, coins open then gems tapped means mid changes to midRight.
    /// </summary>
    private void HandleState(GameObject side, eState newState)
    {
        if (!AllowSwitch)
            return;

        eState activeState;

        if (side == Left)
            activeState = leftState;
        else
            activeState = rightState;

        if (activeState == eState.off)
        {
            activeState = newState;
            Hiding();
            SwitchToPanel(side, activeState,()=>
                {
                    StartCoroutine("AnimIn", side);
                });
        }
        else if (activeState == newState || newState == eState.off)
        {
            // AnimIn is started by name above, so a bounce still running is stopped here.
            StopCoroutine("AnimIn");
            StartCoroutine(AnimOut(side));
            activeState = eState.off;
            GA_Froggy.TrackView(GA_Froggy.View.MainMenu);
        }
        else
        {
            // In a swap, switching stays locked until the new page invokes
            // MainMenuPanelCommon.OnCeated.
            AllowSwitch = false;
            activeState = newState;
            SwitchToPanel(side, activeState, ()=>
                {
                    AllowSwitch = true;
                    Debug.Log("AllowSwitch = true");
                });
        }

        // Writes the updated local state back to the field for this side.
        if (side == Left)
            leftState = activeState;
        else
            rightState = activeState;
    }

    /// <summary>
    /// Replaces actualPage with a new instance of the prefab at local zero under the given parent.
    /// </summary>
    private void AddPage(GameObject pref, Transform parent)
    {
        if (actualPage != null)
            Destroy(actualPage);

        actualPage = Instantiate(pref) as GameObject;
        actualPage.transform.parent = parent;
        actualPage.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Switches from a gui to another gui. If already has one open closes it.
    /// </summary>
    /// <param name="side">The gui is on left or right</param>
    /// <param name="which">Which gui is selected</param>
    /// <param name="doOnCreated">do this when the page is created</param>
    private void SwitchToPanel(GameObject side, eState which, Action doOnCreated = null)
    {
        // The callback is set before the page is instantiated, so the new page can invoke it.
        // Otherwise it is cleared, so an earlier callback cannot fire for this page. Slots a side
        // does not list, such as left on the right side, create no page.
        if (actualPage != null)
            Destroy(actualPage);

        if (doOnCreated != null)
        {
            MainMenuPanelCommon.OnCeated = doOnCreated;
        }
        else
        {
            MainMenuPanelCommon.OnCeated = null;
        }

        if (side == Left)
        {
            switch (which)
            {
                #region Left (Customize panel)
                case eState.left:
                    lbl_LeftTitle.Text = "SHOP".Localize();
                    AddPage(pShop, aLeft);
                    GA_Froggy.TrackView(GA_Froggy.View.Shop);
                    break;
                case eState.midLeft:
                    lbl_LeftTitle.Text = "CLOTHES".Localize();
                    AddPage(pClothes, aLeft);
                    GA_Froggy.TrackView(GA_Froggy.View.ClothesMenu);
                    break;
                #endregion

                #region Right (IAP panel)
                case eState.mid:
                    lbl_LeftTitle.Text = "IAP_COINS".Localize();
                    AddPage(pCoinIAP, aLeft);
                    GA_Froggy.TrackView(GA_Froggy.View.IAP_Coins);
                    break;
                case eState.midRight:
                    lbl_LeftTitle.Text = "IAP_GEMS".Localize();
                    AddPage(pGemIAP, aLeft);
                    GA_Froggy.TrackView(GA_Froggy.View.IAP_Gems);
                    // The gem page also sends the BUTTON8 custom event, the same one the free gem
                    // button sends.
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON8);
                    break;
                case eState.right:
                    lbl_LeftTitle.Text = "IAP_CHALLENGETICKETS".Localize();
                    AddPage(pTicketIAP, aLeft);
                    GA_Froggy.TrackView(GA_Froggy.View.IAP_ChallengeTickets);
                    break;
                #endregion
            }
        }
        else
        {
            switch (which)
            {
                #region Left (Customize panel)
                case eState.midLeft:
                    lbl_RightTitle.Text = "WEEKLYMISSION".Localize();
                    AddPage(pWeeklyMission, aRight);
                    GA_Froggy.TrackView(GA_Froggy.View.WeeklyMission);
                    break;
                case eState.mid:
                    lbl_RightTitle.Text = "ACHIEVEMENTS".Localize();
                    AddPage(pAchievemntsGui, aRight);
                    GA_Froggy.TrackView(GA_Froggy.View.Achievements);
                    break;
                case eState.midRight:
                    lbl_RightTitle.Text = "WEEKLYTOURNAMENT".Localize();
                    AddPage(pWeeklyT, aRight);
                    GA_Froggy.TrackView(GA_Froggy.View.WeeklyTournament);
                    break;
                // The collections page sets its title but records no view.
                case eState.right:
                    lbl_RightTitle.Text = "COLLECTIONS".Localize();
                    AddPage(pCollections, aRight);
                    break;
                #endregion
            }
        }
    }

    #region Weekly handlers

    /// <summary>
    /// A status arrival refreshes the badges only while that weekly item is still unevaluated. The
    /// two evaluation handlers below always refresh.
    /// </summary>
    private void Instance_OnWeeklyTournamentStatusArrived(object sender, EventArgs e)
    {
        if (WeeklyTournament.Instance.Evaluated == false)
            RefreshBadges();
    }

    private void Instance_OnWeeklyMissionStatusArrived(object sender, EventArgs e)
    {
        if (WeeklyMissionClient.Instance.Evaluated == false)
            RefreshBadges();
    }
    
    private void Instance_OnLastWeeklyMissionEvaluated(WeeklyMissionFriendsStatus arg1, int arg2, eRewardType arg3)
    {
        RefreshBadges();
    }

    private void Instance_OnLastWeeklyTournamentEvaluated(WeeklyTournamentFriendsStatus arg1, int[] arg2, eRewardType arg3)
    {
        RefreshBadges();
    }

    #endregion

    #endregion

    /// <summary>
    /// Opens one IAP popup at a time, on the requested section. Menu buttons are disabled only when
    /// the main menu is the active screen mask. The popup is parented to the GUI camera's parent at
    /// z 80.
    /// </summary>
    public void SetupIAP(IAPGui.eSections section)
    {
        if (!isIAPClosed)
            return;

        isIAPClosed = false;
        if(MenuManager.Instance.MenuMask == Screens.MainMenu)
            EnableControls(false);

        GameObject go = Instantiate(pIAPGui) as GameObject;

        go.transform.parent = GuiManagerExtra.ortoCam.transform.parent;
        go.transform.localPosition = new Vector3(0, 0, 80);
        IAPGui script = go.GetComponent<IAPGui>();
        script.SetSection(section);

        // Closing reopens the gate and clears the back key. Buttons are re-enabled only if the
        // main menu is still the active mask.
        script.OnBack = () =>
        {
            GuiManagerExtra.OnBackPressed = null;
            isIAPClosed = true;
            if (MenuManager.Instance.MenuMask == Screens.MainMenu)
                EnableControls(true);
        };
    }

    private void Hiding()
    {
        SetMenuStuffVisibility(false);
    }

    /// <summary>
    /// Badges are refreshed before the controls reappear, so counts changed inside a panel show at
    /// once.
    /// </summary>
    private void Showing()
    {
        RefreshBadges();

        SetMenuStuffVisibility(true);
    }

    #region IEnumerator

    /// <summary>
    /// Plays a GUI sound after a delay. The side buttons use it with 0.5 seconds, which matches
    /// AnimIn's initial wait.
    /// </summary>
    private IEnumerator PlaySound(SoundPlayer.eGUISound sound, float delay)
    {
        yield return new WaitForSeconds(delay);

        SoundPlayer.Play(sound);
    }

    #endregion

    #region Badges

    /// <summary>
    /// Left total = buyable powerups + froggy upgrades + clothing sets. Right total = completed
    /// achievements, plus 1 for each unevaluated weekly mission or tournament, plus 1 if the
    /// theme's collection is complete. For example, 2 powerups, 1 upgrade and 0 clothing sets give
    /// an upgrades badge of 3, a hidden clothing badge and a left badge of 3.
    /// </summary>
    public void RefreshBadges()
    {
        #region data

        SetAchievementsBadge(MissionSystem.GetCompletedAchievementCount());

        int buyablePowerupsCount = ItemStore.GetBuyablePowerupsCount();
        int boyableFroggyUpgrades = ItemStore.GetBuyableFroggyUpgCount();
        int buyableClothingSetsCount = ItemStore.GetBuyableClothingSetsCount();

        SetFroggyUpgradesBadge(boyableFroggyUpgrades + buyablePowerupsCount);
        SetClothingBadge(buyableClothingSetsCount);

        SetLeftBadge(buyablePowerupsCount + boyableFroggyUpgrades + buyableClothingSetsCount);

        int weeklyMissionBadge,
            weeklyTournamentBadge;

        weeklyMissionBadge = WeeklyMissionClient.Instance.Evaluated == false ? 1 : 0;
        weeklyTournamentBadge = WeeklyTournament.Instance.Evaluated == false ? 1 : 0;
        int collectionsBadge = Froggy.CurrentTheme.IsCollectionCompleted() ? 1 : 0;

        #endregion

        #region Data Setting

        SetWMBadge(weeklyMissionBadge);
        SetWTBadge(weeklyTournamentBadge);
        SetCollectionsBadge(collectionsBadge);

        SetRightBadge(MissionSystem.GetCompletedAchievementCount() + weeklyMissionBadge + weeklyTournamentBadge + collectionsBadge);

        #endregion
    }

    #region Left Badges

    public void SetAchievementsBadge(int no)
    {
        SetBadge(no, pS_AchRed, lbl_AchRed);
    }

    public void SetPowerupUpgradesBadge(int no)
    {
        SetBadge(no, pS_UpgradesRed, lbl_UpgradesRed);
    }

    public void SetFroggyUpgradesBadge(int no)
    {
        SetBadge(no, pS_FroggyUpRed, lbl_FroggyUpRed);
    }

    public void SetClothingBadge(int no)
    {
        SetBadge(no, pS_Clothing, lbl_Clothing);
    }

    public void SetWTBadge(int no)
    {
        SetBadge(no, pS_WTRed, lbl_WTRed);
    }

    public void SetWMBadge(int no)
    {
        SetBadge(no, pS_WMRed, lbl_WMRed);
    }

    public void SetCollectionsBadge(int no)
    {
        SetBadge(no, pS_CollectionsRed, lbl_CollectionsRed);
    }

    #endregion

    #region Right Badges

    public void SetMoreGamesBadge(int no)
    {
        no = 0;

        SetBadge(no, pS_MoreGamesRed, lbl_MoreGamesRed);
    }

    public void SetStarMapBadge(int no)
    {
        SetBadge(no, pS_StarMapRed, lbl_StarMapRed);
    }

    public void SetLeftBadge(int no)
    {
        SetBadge(no, pS_LeftRed, lbl_LeftRed);
    }

    public void SetRightBadge(int no)
    {
        SetBadge(no, pS_RightRed, lbl_RightRed);
    }

    /// <summary>
    /// Zero hides the badge. Counts from 1 to 9 use sprite state 0, and counts above 9 use state 1;
    /// for example, 12 shows "12" on state 1.
    /// </summary>
    private void SetBadge(int no, PackedSprite ps, SpriteText lbl)
    {
        if (no == 0)
        {
            ps.gameObject.SetActive(false);
        }
        else
        {
            ps.gameObject.SetActive(true);

            if (no > 9)
                ps.SetState(1);
            else
                ps.SetState(0);

            lbl.Text = no.ToString();
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Applies one control state to nine menu buttons and to the top bar's get-gems button, which
    /// requires TopBar.Instance to exist. The side radio buttons are handled by AllowSwitch
    /// instead.
    /// </summary>
    private void EnableControls(bool enable)
    {
        UIButton.CONTROL_STATE state = enable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED;

        btn_FillBar.SetControlState(state);
        btn_FreeGem.SetControlState(state);
        btn_Left.SetControlState(state);
        btn_MoreGames.SetControlState(state);
        btn_Options.SetControlState(state);
        btn_Right.SetControlState(state);
        btn_SlotMachine.SetControlState(state);
        btn_Starmap.SetControlState(state);
        btn_Start.SetControlState(state);
        TopBar.Instance.btn_GetGems.SetControlState(state);
    }

    #region Control events

    #region Value changed

    /// <summary>
    /// Reacts only when the button becomes checked. If its slot is already open, the button is
    /// unchecked; that change arrives here as false and is ignored. HandleState then closes the
    /// side. Any other state opens or swaps to this slot. The handlers that follow repeat this
    /// pattern for their own slots.
    /// </summary>
    private void OnBtn_DressesValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.midLeft)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.midLeft);
        }
    }

    private void OnBtn_ShopValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.left)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.left);
        }
    }

    private void OnBtn_CoinValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.mid)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.mid);
        }
    }

    private void OnBtn_GemValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.midRight)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.midRight);
        }
    }

    private void OnBtn_TicketValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.right)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.right);
        }
    }

    private void OnBtn_UpgradePowerupsValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (leftState == eState.midRight)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Left, eState.midRight);
        }
    }

    private void OnBtn_MissionsValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (rightState == eState.midLeft)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Right, eState.midLeft);
        }
    }

    public void OnBtn_AchievementsValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (rightState == eState.mid)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Right, eState.mid);
        }
    }

    private void OnBtn_TorunamentValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (rightState == eState.midRight)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Right, eState.midRight);
        }
    }

    private void OnBtn_CollectionsValueChanged(IUIObject obj)
    {
        UIRadioBtn btn = (UIRadioBtn)obj;
        if (btn.Value)
        {
            if (rightState == eState.right)
                btn.Value = false;

            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            HandleState(Right, eState.right);
        }
    }

    #endregion

    /// <summary>
    /// Ignores input while the exit popup or an ad impression is showing, and ignores anything but
    /// a tap. The same guards open the other run-screen handlers.
    /// </summary>
    private void OnBtn_StarmapInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        // Until the star map tutorial is done, with no tutorial on screen, the tap goes to the
        // tutorial. Otherwise the back key is disabled, the run controls are hidden through
        // SetCareerMode(true), and the MenuManager mask switches to the star map.
        if(!TutorialManager.Instance.IsStarMapCompleted && !TutorialManager.Instance.isTutUp)
            TutorialManager.Instance.HandleStarMap();
        else
        {
            GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
            EnableControls(false);
            GA_Froggy.TrackView(GA_Froggy.View.GalaxyMapMenu);
            SetCareerMode(true);
            MenuManager.Instance.MenuMask = Screens.StarMap;
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON10);
        }
    }

    /// <summary>
    /// Creates the options popup under aM at z -5, hides the menu, routes the back key to
    /// HandleBack_Options and records the view.
    /// </summary>
    public void ShowOptionsMenu()
    {
        if (optionsGui != null)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.popup);

        GameObject go = Instantiate(pOptions) as GameObject;
        go.transform.parent = aM.transform;
        go.transform.localPosition = new Vector3(0, 0, -5);

        optionsGui = go.GetComponent<OptionsGui>();

        Hiding();

        GuiManagerExtra.OnBackPressed = HandleBack_Options;

        GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
    }

    private void OnBtn_ThemeSelectInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.popup);
        EnableControls(false);

        GameObject go = Instantiate(pThemeSelectGui) as GameObject;
        go.transform.parent = aM.transform;
        go.transform.localPosition = new Vector3(0, 0, -5);
        // Closing the theme popup clears the back key, shows the menu and re-enables the buttons.
        go.GetComponent<ThemeSelectGui>().OnBack = () =>
        {
            GuiManagerExtra.OnBackPressed = null;
            Showing();
            EnableControls(true);
        };

        Hiding();
    }

    private void OnBtn_OptionsInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        EnableControls(false);
        ShowOptionsMenu();
    }

    /// <summary>
    /// Ignored while the left side is already closed. Unchecking the radio buttons fires their
    /// handlers, which skip false values, so only HandleState closes the side.
    /// </summary>
    private void OnBtn_CloseLeftInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        if (leftState == eState.off)
            return;

        GuiManagerExtra.OnBackPressed = null;
        SoundPlayer.Play(SoundPlayer.eGUISound.tap);

        btn_Dresses.Value = false;
        btn_Shop.Value = false;
        btn_Coin.Value = false;
        btn_Gem.Value = false;
        btn_Ticket.Value = false;

        HandleState(Left, eState.off);
        EnableControls(true);
    }

    /// <summary>
    /// Same as the left close, for the right side and its four radio buttons.
    /// </summary>
    private void OnBtn_CloseRightInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        if (rightState == eState.off)
            return;

        GuiManagerExtra.OnBackPressed = null;
        SoundPlayer.Play(SoundPlayer.eGUISound.tap);

        btn_Missions.Value = false;
        btn_Achievements.Value = false;
        btn_Torunament.Value = false;
        btn_Collections.Value = false;

        HandleState(Right, eState.off);
        EnableControls(true);
    }

    private void OnBtn_SlotMachineInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        EnableControls(false);

        SoundPlayer.Play(SoundPlayer.eGUISound.slide);

        GameObject slotMachine = Instantiate(pSlotMachine)
                              as GameObject;

        slotMachine.transform.parent = aM.transform;
        // The slot machine sits 5 units toward the camera from aM, at (0, 0, -5), and the back key
        // does nothing while it is open.
        slotMachine.transform.localPosition = Vector3.zero - (Vector3.forward * 5);
        slotMachine.GetComponent<SlotMachineGui>().SetMode(true);
        slotMachine.GetComponent<SlotMachineGui>().AnimIn(true);

        btn_SlotMachine.controlIsEnabled = false;
        GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
        // On close, the slot machine button is re-enabled, this callback removes itself, dwg is
        // set up again and the tutorial checks its next step.
        slotMachine.GetComponent<SlotMachineGui>().OnClose = () =>
        {
            btn_SlotMachine.controlIsEnabled = true;
            slotMachine.GetComponent<SlotMachineGui>().OnClose = null;
            dwg.Setup();
            TutorialManager.Instance.CheckForStep();
            EnableControls(true);
        };
    }

    private void OnBtn_FreeGemInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.popup);
        // Opens the IAP popup on its free gems section.
        SetupIAP(IAPGui.eSections.freegems);
        FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON8);
    }

    private void OnBtn_StartInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        // The menu controls are disabled before the start callback and the run start, so a second
        // tap cannot start another run.
        EnableControls(false);

        if(OnStartTap!= null)
            OnStartTap();

        Gamelogic.Instance.StartFroggy(false);
    }

    private void OnBtn_MoreGamesInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.popup);

        // Without network, an info popup is shown instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            PopupManager.Instance.ThrowInfoPopup("NEEDNET".Localize(), false, () => { PopupManager.Instance.ClosePopup(); }, null);
        else
        {
            // With PlayHavenOpened, the "more_games" placement is requested through Upsight. Each
            // of the three handlers unsubscribes all three when that placement reports back. A
            // dismissal of type "NoContent" or a request error falls back to
            // CBBinding.showMoreApps. Events for other placements are ignored and the
            // subscriptions kept.
            if (PublisherInfo.PlayHavenOpened)
            {
                UpsightManager.contentDidDisplayEvent += HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent;
                UpsightManager.contentRequestFailedEvent += HandlePlayHavenMoreGamesContentRequestOnError;
                UpsightManager.contentDismissedEvent += HandlePlayHavenMoreGamesContentDismiss;
                Upsight.sendContentRequest("more_games", true, true, null);
            }
            else
                CBBinding.showMoreApps();

            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON12);
        }
    }

    private void HandlePlayHavenMoreGamesContentDismiss(string placement, string dismissType)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenMoreGamesContentDismiss( " + placement + ", " + dismissType + " )");

        if (placement == "more_games")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenMoreGamesContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenMoreGamesContentDismiss;

            if (dismissType == "NoContent")
                CBBinding.showMoreApps();
        }
    }

    private void HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent(string placement)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent( " + placement + " )");

        if (placement == "more_games")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenMoreGamesContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenMoreGamesContentDismiss;
        }
    }

    private void HandlePlayHavenMoreGamesContentRequestOnError(string placement, string error)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenMoreGamesContentRequestOnError( " + placement + ", " + error + " )");

        if (placement == "more_games")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenMoreGamesContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenMoreGamesContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenMoreGamesContentDismiss;
            CBBinding.showMoreApps();
        }
    }

    private void OnBtn_LeftInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        // The back key does nothing while the panel opens; AnimIn installs the real handler after
        // the bounce.
        GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
        if(!TutorialManager.Instance.IsShopCompleted && !TutorialManager.Instance.isTutUp)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            TutorialManager.Instance.HandleShop();
        }
        else
        {
            EnableControls(false);
            StartCoroutine(PlaySound(SoundPlayer.eGUISound.slide, 0.5f));
            // Checking the shop radio button runs OnBtn_ShopValueChanged, which opens the shop
            // page through HandleState.
            btn_Shop.Value = true;
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON9);
        }
    }

    private void OnBtn_RightInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;

        if (!TutorialManager.Instance.IsWeeklyCompleted && !TutorialManager.Instance.isTutUp)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            TutorialManager.Instance.HandleWeekly();
        }
        else
        {
            EnableControls(false);
            StartCoroutine(PlaySound(SoundPlayer.eGUISound.slide, 0.5f));
            // Checking the missions radio button opens the weekly mission page through
            // OnBtn_MissionsValueChanged.
            btn_Missions.Value = true;
			FroggyAnalitics.CustomEvent (FroggyAnalitics.CustomEvents.BUTTON11);
        }
    }

    private void OnBtn_FillBarInput(ref POINTER_INFO ptr)
    {
        if (GuiManagerExtra.ExitPopupShown)
            return;
        if(CBBinding.isImpressionVisible())
            return;

        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.slide);

        if (!TutorialManager.Instance.IsGemRushCompleted && !TutorialManager.Instance.isTutUp)
            TutorialManager.Instance.HandleGemRush();
        else
        {
            EnableControls(false);
            // The group moves 100 units toward the camera before the fill panel opens.
            // GemRushAnimOut later resets it to z -10.
            aGemRush.transform.localPosition = UnityEngine.Vector3.back * 100;

            if (gemRushFill == null)
            {
                GameObject fillPanel = Instantiate(pGemRushFill) as GameObject;

                fillPanel.transform.parent = aGemRushFill;
                fillPanel.transform.localPosition = Vector3.zero;

                gemRushFill = fillPanel.GetComponent<GemRushFill>();
                gemRushFill.OnClose = () =>
                {
                    EnableControls(true);
                    // The fill bar stays off until GemRushAnimOut has slid it back.
                    btn_FillBar.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                    StartCoroutine(GemRushAnimOut());
                };
            }

            // Each open reactivates the panel and refreshes its info with SetInfo before the slide
            // starts.
            gemRushFill.gameObject.SetActive(true);
            gemRushFill.SetInfo();

            GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
            StartCoroutine(GemRushAnimIn());
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.BUTTON14);
        }
    }

    public void OnLocalsChanged(Localizer.Locals language)
    {
        Localize();
    }

    #endregion

    /// <summary>
    /// Sends an error report and hides the button, so only one report can be sent per menu
    /// instance.
    /// </summary>
    void OnBtn_ErrorReportInput(ref POINTER_INFO ptr)
    {
        if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        UpdateManager.SendErrorReport();
        btn_ErrorReport.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-runs the anchor layout after a screen layout change.
    /// </summary>
    public void OnLayoutChanged()
    {
        positionThis();
    }

    /// <summary>
    /// Half the GUI camera height is its orthographic size, and half the width is that size times
    /// the screen ratio. For example, 1280x720 with size 480 gives an orthoAspect of about 853.3
    /// and puts aBL at (-853.3, -480). Each anchor keeps its z. Without a GUI camera, all anchors
    /// collapse to the origin.
    /// </summary>
    private void positionThis()
    {
        float ratio = (float)Screen.width / Screen.height;

        float orthoSize = 0;
        float orthoAspect = 0;

        if (GuiManagerExtra.ortoCam != null)
        {
            orthoSize = GuiManagerExtra.ortoCam.orthographicSize;
            orthoAspect = GuiManagerExtra.ortoCam.orthographicSize * ratio;
        }

        aBL.gameObject.transform.localPosition = new Vector3(-orthoAspect, -orthoSize, aBL.transform.localPosition.z);
        aBM.gameObject.transform.localPosition = new Vector3(0, -orthoSize, aBM.transform.localPosition.z);
        aBR.gameObject.transform.localPosition = new Vector3(orthoAspect, -orthoSize, aBR.transform.localPosition.z);

        aML.gameObject.transform.localPosition = new Vector3(-orthoAspect,  0, aML.transform.localPosition.z);
        aM .gameObject.transform.localPosition = new Vector3(0,          0, aM.transform.localPosition.z);
        aMR.gameObject.transform.localPosition = new Vector3( orthoAspect,  0, aMR.transform.localPosition.z);

        aTL.gameObject.transform.localPosition = new Vector3(-orthoAspect,  orthoSize, aTL.transform.localPosition.z);
        aTM.gameObject.transform.localPosition = new Vector3(0,          orthoSize, aTM.transform.localPosition.z);
        aTR.gameObject.transform.localPosition = new Vector3( orthoAspect,  orthoSize, aTR.transform.localPosition.z);

        // The side holders are parked 330 world units outside the middle anchors, the spot AnimOut
        // returns them to.
        Left.transform.position = aML.transform.position - new UnityEngine.Vector3(330, 0, 0);
        Right.transform.position = aMR.transform.position + new UnityEngine.Vector3(330, 0, 0);
    }

    #region GooglePlay

    /// <summary>
    /// Waits one frame, subscribes to the success event, turns on debug logging in debug builds,
    /// and attempts Google Play Games silent sign-in.
    /// </summary>
    IEnumerator InitGooglePlay()
    {
        yield return null;

        GPGManager.authenticationSucceededEvent += AuthenticationSucceeded;

        if (Debug.isDebugBuild)
            PlayGameServices.enableDebugLog(true);

        PlayGameServices.attemptSilentAuthentication();
    }

    /// <summary>
    /// Unsubscribes itself after the first success, then reloads achievement and leaderboard data.
    /// </summary>
    void AuthenticationSucceeded(string userId)
    {
        GPGManager.authenticationSucceededEvent -= AuthenticationSucceeded;

        if (Debug.isDebugBuild)
            Debug.Log("Google Play AuthenticationSucceeded - " + userId);

        PlayGameServices.reloadAchievementAndLeaderboardData();
    }

    #endregion

    #region UpsightManager

    void OnBadgeUpdated(int count)
    {
        // The count is clamped to 0..9 before it reaches the more games badge.
        SetMoreGamesBadge(Mathf.Clamp(count, 0, 9));
    }

    /// <summary>
    /// Skipped while a tutorial is on screen. With PlayHavenOpened, the main menu interstitial
    /// placement is requested through Upsight, and its handlers unsubscribe and fall back the same
    /// way as the more games ones. Otherwise the interstitial is shown through CBBinding, and the
    /// placement is stored in CBEventListener.lastInterstitial.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (TutorialManager.Instance.isTutUp)
            return;

        if (PublisherInfo.PlayHavenOpened)
        {
            UpsightManager.contentDidDisplayEvent += HandlePlayHavenInterstitialContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent += HandlePlayHavenInterstitialContentRequestOnError;
            UpsightManager.contentDismissedEvent += HandlePlayHavenInterstitialContentDismiss;
            Upsight.sendContentRequest("interstital_mainmenu", true, true, null);
        }
        else
        {
            CBBinding.showInterstitial(PublisherInfo.chartboostMainMenu);
            CBEventListener.lastInterstitial = PublisherInfo.chartboostMainMenu;
        }
    }

    void HandlePlayHavenInterstitialContentDismiss(string placement, string dismissType)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenInterstitialContentDismiss( " + placement + ", " + dismissType + " )");

        if (placement == "interstital_mainmenu")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenInterstitialContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenInterstitialContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenInterstitialContentDismiss;

            if (dismissType == "NoContent")
            {
                CBBinding.showInterstitial(PublisherInfo.chartboostMainMenu);
                CBEventListener.lastInterstitial = PublisherInfo.chartboostMainMenu;
            }
        }
    }

    void HandlePlayHavenInterstitialContentRequestOnDidDisplayContent(string placement)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenInterstitialContentRequestOnDidDisplayContent( " + placement + " )");

        if (placement == "interstital_mainmenu")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenInterstitialContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenInterstitialContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenInterstitialContentDismiss;
        }
    }

    void HandlePlayHavenInterstitialContentRequestOnError(string placement, string error)
    {
        if (Debug.isDebugBuild)
            Debug.Log("HandlePlayHavenInterstitialContentRequestOnError( " + placement + ", " + error + " )");

        if (placement == "interstital_mainmenu")
        {
            UpsightManager.contentDidDisplayEvent -= HandlePlayHavenInterstitialContentRequestOnDidDisplayContent;
            UpsightManager.contentRequestFailedEvent -= HandlePlayHavenInterstitialContentRequestOnError;
            UpsightManager.contentDismissedEvent -= HandlePlayHavenInterstitialContentDismiss;
            CBBinding.showInterstitial(PublisherInfo.chartboostMainMenu);
            CBEventListener.lastInterstitial = PublisherInfo.chartboostMainMenu;
        }
    }

    #endregion

    /// <summary>
    /// Subscribes to badge counts only when PlayHavenOpened is true; OnDestroy removes the handler
    /// under the same condition.
    /// </summary>
    private void setAdCalls()
    {
        if(PublisherInfo.PlayHavenOpened)
        {
            UpsightManager.badgeCountRequestSucceededEvent += OnBadgeUpdated;
        }
	}

    public void AnimHand()
    {
        if (isShowing)//only at first menu
        {
            // The hand is placed on the start button, 100 units toward the camera, and its
            // animation restarts from time 0.
            aHand.transform.position = btn_Start.transform.position - Vector3.forward * 100 + Vector3.up * 0;
            pS_Hand.animation["HandTapAnim"].time = 0;
            pS_Hand.animation.Play();
        }
    }

    public static char GetThemeResourceChar(ThemeIds themeId)
    {
        switch (themeId)
        {
            default:
                return '\0';
        }
    }
}
