/*
 * Runs a one-time, step-by-step onboarding on the main menu and star map, and nudges idle players
 * with a pointing-hand animation. Each step's done flag is loaded from SecurePlayerPrefs once, in
 * the lazily created singleton, and is written back by the matching Complete method. CheckForStep
 * waits one frame, then picks at most one pending step from the best-score mission's progress and
 * calls its Handle method. Each Handle method darkens the screen, brings one control forward,
 * shows a tutorial popup and stores a cleanup closure in OnTargetClick. A tap on that control runs
 * the closure through OnBtn_TargetInput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : IUpdateable
{
    /// <summary>
    /// Backing field for Instance; null until the first access.
    /// </summary>
    private static TutorialManager instance;

    /// <summary>
    /// Value inactiveTime is reset to after each hand animation, so the next wait runs 1.2 seconds
    /// longer than handInterval.
    /// </summary>
    private const float IN_TUTORIAL_TIME = -1.2f;
    /// <summary>
    /// Bounds of the random wait between hand animations, in the same units as the dTime passed to
    /// Update.
    /// </summary>
    private const float HAND_TIME_MIN = 3f;
    private const float HAND_TIME_MAX = 5f;

    private bool IsHandRunning;
    /// <summary>
    /// Single shared cleanup slot: each Handle method overwrites it, and each closure clears it so
    /// a second tap does nothing.
    /// </summary>
    private Action OnTargetClick;
    /// <summary>
    /// Set when a tutorial popup is raised and cleared by every Complete method.
    /// </summary>
    public bool isTutUp;
    /// <summary>
    /// Keeps AddHelperHand from registering for updates and the tap listener twice until StopHand
    /// clears it.
    /// </summary>
    private bool isListenerAdded;
    /// <summary>
    /// Time since the last hand animation or the last tap on an object; it goes negative after each
    /// animation.
    /// </summary>
    private float inactiveTime;
    /// <summary>
    /// Set once the main-menu star map step has been shown, so DelayedCheckForStep keeps choosing
    /// that step below the score thresholds until CompleteSM clears it.
    /// </summary>
    private bool isSMUp;
    /// <summary>
    /// Starts at 3 and is re-rolled between HAND_TIME_MIN and HAND_TIME_MAX after each animation.
    /// </summary>
    private float handInterval = 3f;

    /// <summary>
    /// Field initializers run before this body, so these stored values replace the default true. A
    /// step counts as done only if its key holds exactly 1. The free gem and slot machine flags are
    /// never loaded and stay true.
    /// </summary>
    private TutorialManager()
    {
        isShopCompleted = (SecurePlayerPrefs.GetInt("ShopStep", 0) == 1);
        isStarMapCompleted = (SecurePlayerPrefs.GetInt("MapStep", 0) == 1);
        isGemRushCompleted = (SecurePlayerPrefs.GetInt("GemRushStep", 0) == 1);
        isDWGCompleted = (SecurePlayerPrefs.GetInt("WordGameStep", 0) == 1);
        isWeeklyCompleted = (SecurePlayerPrefs.GetInt("WeeklyStep", 0) == 1);
        
        isBackToEndlessCompleted = (SecurePlayerPrefs.GetInt("BackToEndlessStep", 0) == 1);

        isTutorialCompleted = (SecurePlayerPrefs.GetInt("TutorialCompleted", 0) == 1);
    }

    /// <summary>
    /// Leaving the main menu stops the hand and unregisters from updates. Otherwise the hand plays
    /// once inactiveTime reaches handInterval. Example: with an interval of 3 the hand plays after
    /// 3; inactiveTime becomes -1.2; if the new interval is 4, the next play comes 5.2 later unless
    /// a tap resets the timer to 0.
    /// </summary>
    void IUpdateable.Update(float currentTime, float dTime) {
        if (MenuManager.Instance.MenuMask != Screens.MainMenu) {
            StopHand();
            return;
        }

        inactiveTime += dTime;
        if (inactiveTime >= handInterval) {
            inactiveTime = IN_TUTORIAL_TIME;
                handInterval = UnityEngine.Random.Range(HAND_TIME_MIN, HAND_TIME_MAX);
                MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m) { m.AnimHand(); });
        }
    }

    #region Properties

    /// <summary>
    /// Created on first access; the constructor reads the saved step flags at that moment.
    /// </summary>
    public static TutorialManager Instance {
        get {
            if (instance == null) {
                instance = new TutorialManager();
            }
            return instance;
        }
    }

    private bool isShopCompleted = true;
    public bool IsShopCompleted { get { return isShopCompleted; } }

    private bool isStarMapCompleted = true;
    public bool IsStarMapCompleted { get { return isStarMapCompleted; } }

    private bool isGemRushCompleted = true;
    public bool IsGemRushCompleted { get { return isGemRushCompleted; } }

    private bool isDWGCompleted = true;
    public bool IsDWGCompleted { get { return isDWGCompleted; } }

    private bool isWeeklyCompleted = true;
    public bool IsWeeklyCompleted { get { return isWeeklyCompleted; } }

    private bool isBackToEndlessCompleted = true;
    public bool IsBackToEndlessCompleted { get { return isBackToEndlessCompleted; } }

    private bool isFreeGemCompleted = true;
    public bool IsFreeGemCompleted { get { return isFreeGemCompleted; } }

    private bool isSlotMachineCompleted = true;
    public bool IsSlotMachineCompleted { get { return isSlotMachineCompleted; } }

    private bool isTutorialCompleted = true;
    public bool IsTutorialCompleted { get { return isTutorialCompleted; } }
    #endregion

    #region CheckForStep
    /// <summary>
    /// Defers the check to the Bridge coroutine rather than running it during the caller's frame.
    /// </summary>
    public void CheckForStep() {
     UpdateManager.StartNewCoroutine(Bridge());
    }

    /// <summary>
    /// Yielding null skips one frame before DelayedCheckForStep runs.
    /// </summary>
    IEnumerator Bridge() {
        yield return null;
        DelayedCheckForStep();
    }

    /// <summary>
    /// Does nothing outside Endless mode. Otherwise it closes any open popup, attaches the idle
    /// hand and runs the first pending step whose condition holds. Each step returns, so one call
    /// starts at most one step.
    /// </summary>
    private void DelayedCheckForStep() {
        if (MenuManager.Instance == null) {
            return;
        }
        if(Froggy.CurrentTheme.CurrentMode != ChallangeModes.Endless) {
            return;
        }

        PopupManager.Instance.ClosePopup();

        // Progress of mission 62 stands in as the best score; 0 if that mission is not present.
        var bestScore = MissionSystem.MissionsById.ContainsKey(62) ? MissionSystem.MissionsById[62].Progress.Value : 0;

        if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Endless) {
            AddHelperHand();
        } else if (IsHandRunning || Froggy.CurrentTheme.CurrentMode != ChallangeModes.Endless) {
            StopHand();
        }

        // The word game step takes priority over every score threshold, but only while the game is
        // finished and its reward is unclaimed.
        if (!isDWGCompleted && WordGame.IsCompleted && !WordGame.IsRewarded) {
            HandleWordGame();
            return;
        }
        
        // Thresholds are checked in rising order. Example: a score of 45000 with the shop step
        // done and the star map step pending reaches HandleStarMap.
        if (!isShopCompleted && bestScore >= 30000) {
            HandleShop();
            return;
        }

        if (!isStarMapCompleted && bestScore >= 40000) {
            HandleStarMap();
            return;
        }

        // With isSMUp set, the star map step is chosen again at any score, so its second phase can
        // follow the first.
        if (!isStarMapCompleted && (bestScore >= 60000 || isSMUp)) {
            HandleStarMap();
            return;
        }

        if (!isGemRushCompleted && bestScore >= 100000) {
            HandleGemRush();
            return;
        }

        if (!isWeeklyCompleted && bestScore >= 150000) {
            HandleWeekly();
            return;
        }

        // Shares the 150000 threshold with the weekly step, but the weekly check returns first, so
        // this runs on a later call once that step is done. It only persists the flag and logs the
        // analytics event; no UI is shown.
        if (!isTutorialCompleted && bestScore >= 150000) {
            SecurePlayerPrefs.SetInt("TutorialCompleted", 1);
            isTutorialCompleted = true;
            FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.tutorial_end);
            return;
        }
    }


    /// <summary>
    /// Marks every step complete and persisted, then restarts the game through Gamelogic with
    /// argument 0.
    /// </summary>
    public void SkipTutorials() {
        CompleteDWG();
        CompleteGemRush();
        CompleteShop();
        CompleteFreeGem();
        CompleteSlotmachinePlant();
        CompleteSM();
        CompleteWeekly();
        CompleteBackToEndless();
        Gamelogic.Instance.Restart(0);
    }
    #endregion

    #region FreeGem

    /// <summary>
    /// Only switches the Froggy state by name; it sets no done flag and raises no popup.
    /// </summary>
    public void HandleFreeGem() {
        Froggy.SetState("freegem_varakozas");
    }

    private void CompleteFreeGem() {
    }
    #endregion

    #region Slotmachine
    /// <summary>
    /// Like HandleFreeGem, this only switches the Froggy state by name.
    /// </summary>
    public void HandleSlotmachinePlant() {
        Froggy.SetState("slotmachine_plant");
    }

    private void CompleteSlotmachinePlant() {
    }
    #endregion
    #region Helper Hand

    /// <summary>
    /// Works only on the main menu with a UIManager present, and only once until StopHand resets
    /// isListenerAdded.
    /// </summary>
    private void AddHelperHand() {
        if (MenuManager.Instance.MenuMask == Screens.MainMenu && UIManager.instance != null && !isListenerAdded) {
            IsHandRunning = true;
            UpdateManager.Register(this);
            UIManager.instance.AddMouseTouchPtrListener(OnInput);
            isListenerAdded = true;
        }
    }

    /// <summary>
    /// Without a UIManager nothing is undone, including IsHandRunning and the update registration.
    /// </summary>
    public void StopHand() {
        if (UIManager.instance != null) {
            IsHandRunning = false;
            UpdateManager.Unregister(this);
            UIManager.instance.RemoveMouseTouchPtrListener(OnInput);
            isListenerAdded = false;
        }
    }

    /// <summary>
    /// A tap on any object restarts the idle timer, delaying the next hand animation; taps on empty
    /// space do not.
    /// </summary>
    private void OnInput(POINTER_INFO ptr) {
        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.TAP:
                if (ptr.targetObj != null) {
                    inactiveTime = 0;
                }
                break;
        }
    }
    #endregion

    #region GemRush
    /// <summary>
    /// Picks its targets from the endgame screen when that is showing, and from the main menu in
    /// every other case. The main-menu path also pushes the top bar back and disables its gem
    /// button until the closure restores them.
    /// </summary>
    public void HandleGemRush() {
        MainMenu menu = null;
        EndgameScreen endgameMenu = null;
        Transform background;
        Transform highlightedObj;

        if (MenuManager.Instance.MenuMask == Screens.EndgameScreen) {
            endgameMenu = MenuManager.GetMenu<EndgameScreen>(Screens.EndgameScreen);
            background = endgameMenu.aBM.transform;
            highlightedObj = endgameMenu.pB_GemRush.transform;

            // Places the gem rush object at a fixed local depth of -11 on the endgame screen.
            endgameMenu.aGemRush.transform.localPosition = Vector3.back * 11;

            endgameMenu.btn_FillBar.AddInputDelegate(OnBtn_TargetInput);
        } else {
            menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
            background = menu.aBM.transform;
            highlightedObj = menu.pB_GemRush.transform;

            menu.btn_FillBar.AddInputDelegate(OnBtn_TargetInput);
            menu.aGemRush.SetActive(true);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        if (menu != null || endgameMenu != null) {
            // A dark overlay is created only when none exists, so one left by an earlier step is
            // reused. It starts fully transparent and fades in.
            if (InputEaterHandler.Instance.Actual == null) {
                InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(menu != null ? menu.aM.transform : endgameMenu.aM.transform);
                inputEater.transform.localPosition -= Vector3.forward * 11;
                inputEater.SetColor(new Color(0, 0, 0, 0f));
                inputEater.FadeIn(0.85f, 0.3f);
            }

            // The popup returns an arrow object that the closure destroys after the tap.
            GameObject arrow = PopupManager.Instance.ThrowTutorialPopup(eTutorials.gemrush, background, -Vector3.forward * 15 + Vector3.up * 490, null, "T_GEMTUBE".Localize(), "T_GEMTUBE_DESC".Localize(), highlightedObj, new Vector3(390f, 20, -4.1f), Vector3.one, 320f);
            isTutUp = true;
            OnTargetClick = delegate() {
                CompleteGemRush();
                OnTargetClick = null;
                GameObject.Destroy(arrow);
                PopupManager.Instance.ClosePopup();
                if (endgameMenu != null) {
                    endgameMenu.btn_FillBar.RemoveInputDelegate(OnBtn_TargetInput);
                } else if (menu != null) {
                    menu.btn_FillBar.RemoveInputDelegate(OnBtn_TargetInput);
                    // On the main menu the shared overlay is moved under the gem rush object at
                    // local z +11 rather than faded out.
                    InputEaterHandler.Instance.Actual.transform.parent = menu.aGemRush.transform;
                    InputEaterHandler.Instance.Actual.transform.localPosition = Vector3.forward * 11;
                    TopBar.Instance.ToForeground();
                    TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                
            };
        }
    }

    public void CompleteGemRush() {
        SecurePlayerPrefs.SetInt("GemRushStep", 1);
        isGemRushCompleted = true;
        isTutUp = false;
    }
    #endregion

    #region WordGame
    /// <summary>
    /// Runs only on the main menu. It lifts the word game panel above a dark overlay, adds a
    /// skeleton object and a popup, and waits for the claim reward button.
    /// </summary>
    public void HandleWordGame() {
        if (MenuManager.Instance.MenuMask == Screens.MainMenu) {
            isTutUp = true;
            MainMenu menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
            Transform background = menu.aM.transform;
            InputEater inputEater = null;
            if (InputEaterHandler.Instance.Actual == null) {
                inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
                inputEater.transform.localPosition -= Vector3.forward * 16;
                inputEater.SetColor(new Color(0, 0, 0, 0f));
                inputEater.FadeIn(0.85f, 0.3f);
            }
            Vector3 origPos = menu.aPlatform.transform.position;
            menu.dwg.gameObject.SetActive(true);
            // Moves the platform to 30 units below the overlay's z, whichever overlay is current.
            // Example: overlay z 100 and platform z 120 gives 120 - (120 - 100 + 30) = 70.
            menu.aPlatform.transform.position -= Vector3.forward * (menu.aPlatform.transform.position.z - InputEaterHandler.Instance.Actual.transform.position.z + 30);
            menu.dwg.btn_ClaimReward.AddInputDelegate(OnBtn_TargetInput);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            // Stored in plat1 so the closure can destroy it; a second call before the tap would
            // replace the reference.
            plat1 = new FJObjectImpl(2831);

            // Ratio of the GUI camera's orthographic size to the in-game camera's. Example: sizes
            // 480 and 10 give a scale of 48, so the object looks the same size under the GUI
            // camera.
            float ratio = GuiManagerExtra.ortoCam.orthographicSize / Gamelogic.Instance.IngameCamera.orthographicSize;
            // Moved to the EZGuiImmune layer before being parented to the overlay and placed just
            // in front of the word game panel.
            GuiManagerExtra.MoveToLayer(plat1.SkeletonImpl.Root.U3DObject.transform, LayerMask.NameToLayer("EZGuiImmune"));
            plat1.SkeletonImpl.Root.U3DObject.transform.localScale = new Vector3(ratio, ratio, 1);
            plat1.SkeletonImpl.Root.U3DObject.transform.parent = InputEaterHandler.Instance.Actual.transform;
            plat1.SkeletonImpl.Root.U3DObject.transform.position = menu.dwg.transform.position + Vector3.forward * 20 + Vector3.up * 9;

            PopupManager.Instance.ThrowTutorialPopup(eTutorials.worldgame, background, Vector3.back * 16 + Vector3.up * 140, null, "T_WORDGAME".Localize(), "T_WORDGAME_DESC".Localize());
            OnTargetClick = delegate() {
                OnTargetClick = null;
                CompleteDWG();
                InputEaterHandler.Instance.Actual.FadeOut(0.1f);
                PopupManager.Instance.ClosePopup();
                // World position saved before the platform was moved is put back.
                menu.aPlatform.transform.position = origPos;
                menu.dwg.btn_ClaimReward.RemoveInputDelegate(OnBtn_TargetInput);
                TopBar.Instance.ToForeground();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);

                plat1.Destroy();
                plat1 = null;
            };
        }
    }

    /// <summary>
    /// Skeleton object shown only during the word game step; null at all other times.
    /// </summary>
    FJObjectImpl plat1;

    public void CompleteDWG() {
        SecurePlayerPrefs.SetInt("WordGameStep", 1);
        isDWGCompleted = true;
        isTutUp = false;
    }
    #endregion

    #region Shop
    /// <summary>
    /// Runs only on the main menu. It brings the left button 15 units forward and waits for a tap
    /// on it.
    /// </summary>
    public void HandleShop() {
        if (MenuManager.Instance.MenuMask == Screens.MainMenu) {
            MainMenu menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
            Transform background = menu.aM.transform;
            InputEater inputEater = null;
            if (InputEaterHandler.Instance.Actual == null) {
                inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
                inputEater.transform.localPosition -= Vector3.forward * 14.2f;
                inputEater.SetColor(new Color(0, 0, 0, 0f));
                inputEater.FadeIn(0.85f, 0.3f);
            }
            Vector3 origPos = menu.btn_Left.transform.localPosition;
            menu.btn_Left.gameObject.SetActive(true);
            menu.btn_Left.transform.localPosition -= Vector3.forward * 15;
            menu.btn_Left.AddInputDelegate(OnBtn_TargetInput);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            // The description is formatted with "10", the same number of gems the closure grants.
            PopupManager.Instance.ThrowTutorialPopup(eTutorials.shop, background, -Vector3.forward * 15 + Vector3.up * 17, null,
                "T_SHOP".Localize(),
                "T_SHOP_DESC".LocalizeFormatted(10.ToString() + Color.white + '\u0085' + TutorialPopup.DESC_COLOR),
                menu.btn_Left.transform, new Vector3(40, -15f, -3), new Vector3(1f, 1f, 1f), 280);
            isTutUp = true;
            OnTargetClick = delegate() {
                // Gems are granted on the tap, before the step is marked complete.
                Froggy.Gems += 10;
                CompleteShop();
                OnTargetClick = null;
                InputEaterHandler.Instance.Actual.FadeOut(0.1f);
                menu.btn_Left.transform.localPosition = origPos;
                menu.btn_Left.RemoveInputDelegate(OnBtn_TargetInput);
                TopBar.Instance.ToForeground();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                PopupManager.Instance.ClosePopup();
            };
        }
    }

    public void CompleteShop() {
        SecurePlayerPrefs.SetInt("ShopStep", 1);
        isShopCompleted = true;
        isTutUp = false;
    }
    #endregion

    #region Weekly
    /// <summary>
    /// Same pattern as HandleShop, applied to the right button, with no reward.
    /// </summary>
    public void HandleWeekly() {
        if (MenuManager.Instance.MenuMask == Screens.MainMenu) {
            MainMenu menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
            Transform background = menu.aM.transform;
            InputEater inputEater = null;
            if (InputEaterHandler.Instance.Actual == null) {
                inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
                inputEater.transform.localPosition -= Vector3.forward * 14.2f;
                inputEater.SetColor(new Color(0, 0, 0, 0f));
                inputEater.FadeIn(0.85f, 0.3f);
            }
            Vector3 origPos = menu.btn_Right.transform.localPosition;
            menu.btn_Right.gameObject.SetActive(true);
            menu.btn_Right.transform.localPosition -= Vector3.forward * 15;
            menu.btn_Right.AddInputDelegate(OnBtn_TargetInput);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            PopupManager.Instance.ThrowTutorialPopup(eTutorials.weekly, background, Vector3.back * 15 + Vector3.up * 15, null, "T_WEEKLY".Localize(), "T_WEEKLY_DESC".Localize(),
                menu.btn_Right.transform, new Vector3(40, -20, -3), new Vector3(-1f, -1f, 1f), 110);
            isTutUp = true;
            OnTargetClick = delegate() {
                CompleteWeekly();
                OnTargetClick = null;
                // Unlike the other closures, this one checks for a current overlay before fading
                // it out.
                if (InputEaterHandler.Instance.Actual != null) {
                    InputEaterHandler.Instance.Actual.FadeOut(0.1f);
                }
                menu.btn_Right.transform.localPosition = origPos;
                menu.btn_Right.RemoveInputDelegate(OnBtn_TargetInput);
                TopBar.Instance.ToForeground();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                PopupManager.Instance.ClosePopup();
            };
        }
    }

    public void CompleteWeekly() {
        SecurePlayerPrefs.SetInt("WeeklyStep", 1);
        isWeeklyCompleted = true;
        isTutUp = false;
    }
    #endregion

    #region StarMap
    /// <summary>
    /// Has two phases chosen by the current screen. On the main menu it highlights the star map
    /// button and sets isSMUp. On the star map screen it points at the first planet. The step is
    /// marked complete only after the last popup closes.
    /// </summary>
    public void HandleStarMap() {
        Debug.Log("MenuManager.Instance.MenuMask: " + MenuManager.Instance.MenuMask);
        if (MenuManager.Instance.MenuMask == Screens.MainMenu) {
            MainMenu menu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
            Transform background = menu.aM.transform;
            InputEater inputEater = null;
            if (InputEaterHandler.Instance.Actual == null) {
                inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
                inputEater.transform.localPosition -= Vector3.forward * 14.2f;
                inputEater.SetColor(new Color(0, 0, 0, 0f));
                inputEater.FadeIn(0.85f, 0.3f);
            }
            Vector3 origPos = menu.btn_Starmap.transform.localPosition;
            menu.btn_Starmap.gameObject.SetActive(true);
            menu.btn_Starmap.transform.localPosition -= Vector3.forward * 15;
            menu.btn_Starmap.AddInputDelegate(OnBtn_TargetInput);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            // Clears the back-button handler while the star map step is shown.
            GuiManagerExtra.OnBackPressed = null;

            PopupManager.Instance.ThrowTutorialPopup(eTutorials.jurney, background, Vector3.zero - Vector3.right * 20 - Vector3.forward * 20 - Vector3.up * 40, null, "T_MAP1".Localize(), "T_MAP1_DESC".Localize(),
                menu.btn_Starmap.transform, new Vector3(40f, 40f, -10), new Vector3(1, 1, 1), 0);
            isTutUp = true;
            isSMUp = true;
            OnTargetClick = delegate() {
                PopupManager.Instance.ClosePopup();
                OnTargetClick = null;
                menu.btn_Starmap.transform.localPosition = origPos;
                menu.btn_Starmap.RemoveInputDelegate(OnBtn_TargetInput);
                TopBar.Instance.ToForeground();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                
                // The main-menu tap switches the menu into career mode; the step stays incomplete,
                // so a later check runs the star map phase.
                MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu mm) { mm.SetCareerMode(true); });
            };
        }

        if (MenuManager.Instance.MenuMask == Screens.StarMap) {
            StarMapGui sm = MenuManager.GetMenu<StarMapGui>(Screens.StarMap);
            GameObject arrow = sm.ShowArrowForTutorial();
            // Back button, list scrolling and the career close button are disabled so the first
            // planet is the only target.
            sm.btn_Back.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            sm.sL_StarMap.controlIsEnabled = false;
            // The delegate is set on the first planet button rather than added, unlike the other
            // targets.
            sm.starMapItem.GetFirstPlanetButton().SetInputDelegate(OnBtn_TargetInput);
            sm.career.btn_Close.gameObject.SetActive(false);

            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            OnTargetClick = delegate () {
                GameObject.Destroy(arrow);
                OnTargetClick = null;
                sm.starMapItem.GetFirstPlanetButton().RemoveInputDelegate(OnBtn_TargetInput);
                HandleStarMapLastStep();
                TopBar.Instance.ToForeground();

                Vector3 origPos = sm.starMapItem.lPlanetAnchors[0].transform.localPosition;
                // The first planet anchor is placed at local z -0.01 after the tap.
                origPos.z = -0.01f;
                sm.starMapItem.lPlanetAnchors[0].transform.localPosition = origPos;
            };
        }
    }

    /// <summary>
    /// Requests a new overlay without checking for an existing one, pulls the ticket display 9
    /// units forward and grants 5 challenge tickets. Completion happens in the popup's close
    /// callback, which also activates the first planet.
    /// </summary>
    private void HandleStarMapLastStep() {
        if (MenuManager.Instance.MenuMask == Screens.StarMap) {
            StarMapGui sm = MenuManager.GetMenu<StarMapGui>(Screens.StarMap);
            Transform background = sm.transform;

            InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
            inputEater.transform.localPosition = Vector3.zero - Vector3.forward * 9;
            // These Color components are passed as given: 0 for red, green and blue and 85 for
            // alpha.
            inputEater.SetColor(new Color(0, 0, 0, 85));
            inputEater.FadeIn(0.85f, 0f);

            TopBar.Instance.ShowTickets(true);

            TopBar.Instance.ticketObj.SkeletonImpl.Root.U3DObject.transform.localPosition -= Vector3.forward * 9;
            TopBar.Instance.lbl_Tickets.transform.localPosition -= Vector3.forward * 9;

            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            Froggy.ChallangeTickets += 5;

            PopupManager.Instance.ThrowTutorialPopup(eTutorials.lives, background, Vector3.zero - Vector3.forward * 10 + Vector3.up * 70, delegate () {
                CompleteSM();
                PopupManager.Instance.ClosePopup();
                sm.starMapItem.ActivateFirst();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            } ,
            "T_MAP2".Localize(), "T_MAP2_DESC".LocalizeFormatted(Color.white + '\u0086'.ToString() + TutorialPopup.DESC_COLOR, "5"));
        }
    }

    /// <summary>
    /// Also clears isSMUp, so the star map step is no longer forced at low scores.
    /// </summary>
    public void CompleteSM() {
        SecurePlayerPrefs.SetInt("MapStep", 1);
        isStarMapCompleted = true;
        isTutUp = false;
        isSMUp = false;
    }
    #endregion

    #region BackToEndless
    /// <summary>
    /// Runs only on the star map screen. Like the step above, it always requests a new overlay,
    /// then highlights the back button until it is tapped.
    /// </summary>
    public void HandleBackToEndless() {
        if (MenuManager.Instance.MenuMask == Screens.StarMap) {
            StarMapGui sm = MenuManager.GetMenu<StarMapGui>(Screens.StarMap);
            Transform background = sm.aM.transform;
            InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(background);
            inputEater.transform.localPosition -= Vector3.forward * 14.2f;
            inputEater.SetColor(new Color(0, 0, 0, 0f));
            inputEater.FadeIn(0.85f, 0.3f);
            Vector3 origPos = sm.btn_Back.transform.localPosition;
            sm.btn_Back.gameObject.SetActive(true);
            sm.btn_Back.transform.localPosition -= Vector3.forward * 15;
            sm.btn_Back.AddInputDelegate(OnBtn_TargetInput);


            TopBar.Instance.ToBackground();
            TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            PopupManager.Instance.ThrowTutorialPopup(eTutorials.@default, background, Vector3.zero - Vector3.right * 20 - Vector3.forward * 20 - Vector3.up * 40, null, "T_BACKTOENDLESS".Localize(), "T_BACKTOENDLESS_DESC".Localize(),
                sm.btn_Back.transform, new Vector3(-20f, 40f, -10), new Vector3(-1, 1, 1), 0);
            isTutUp = true;
            OnTargetClick = delegate() {
                CompleteBackToEndless();
                PopupManager.Instance.ClosePopup();
                OnTargetClick = null;
                sm.btn_Back.transform.localPosition = origPos;
                sm.btn_Back.RemoveInputDelegate(OnBtn_TargetInput);
                TopBar.Instance.ToForeground();
                TopBar.Instance.btn_GetGems.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            };
        }
    }

    /// <summary>
    /// Persists the flag that the constructor reads back on the next launch.
    /// </summary>
    public void CompleteBackToEndless() {
        SecurePlayerPrefs.SetInt("BackToEndlessStep", 1);
        isBackToEndlessCompleted = true;
        isTutUp = false;
    }
    #endregion

    /// <summary>
    /// Shared input delegate for every highlighted control. Only a tap runs the current
    /// OnTargetClick, and nothing happens if it is null.
    /// </summary>
    private void OnBtn_TargetInput(ref POINTER_INFO ptr) {
        switch (ptr.evt) {
            case POINTER_INFO.INPUT_EVENT.TAP:
                if (OnTargetClick != null) {
                    OnTargetClick();
                }
                break;
        }
    }

    /// <summary>
    /// Selects which tutorial popup ThrowTutorialPopup shows.
    /// </summary>
    public enum eTutorials {
        gemrush,
        worldgame,
        shop,
        jurney,
        lives,
        weekly,
        @default
    }



    /// <summary>
    /// Auto-property with no logic; this class never reads or writes it itself.
    /// </summary>
    public bool RegisteredForUpdate {
        get; set;
    }
}
