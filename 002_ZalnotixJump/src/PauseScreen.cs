/*
 * Runs the in-game pause overlay. Awake wires the buttons, dims the game behind a dark
 * input-eating background and mutes updates; Start fills in the career, challenge or endless
 * layout. Continue starts a three-second countdown that ramps time scale back to 1 before handing
 * control to Gamelogic. Restart, Map and Main Menu each restore time scale, restart the game
 * logic, slide in the TopBar and finish their own transition from the TopBar's OnDecTicketFinished
 * callback. Between the tap and that callback, the back-button handler is cleared and the mission
 * buttons are disabled.
 */
using System.Collections;
using UnityEngine;

public class PauseScreen : MonoBehaviour
{
	void Awake()
	{
		// btn_Continue and btn_ContinueMission share one handler, so the endless and mission
		// layouts resume the same way.
		btn_Menu.SetInputDelegate(OnBbtn_MenuInput);
		btn_Continue.SetInputDelegate(OnBtn_ContinueInput);
		btn_Map.SetInputDelegate(OnBtn_MapInput);
		btn_ContinueMission.SetInputDelegate(OnBtn_ContinueInput);
		btn_Restart.SetInputDelegate(OnBtn_RestartInput);
		btn_MainMenu.SetInputDelegate(OnBtn_MainMenuInput);

		// The requested background is parented to anchor, so hiding anchor in OnContinue also
		// hides the dimming during the countdown.
		InputEater ipEater = InputEaterHandler.Instance.RequestInputEaterBgr(anchor.transform);
		ipEater.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.85f));

		// This mute is undone by Mute(false) in OnContinue, Restart, the Map and Main Menu
		// handlers, and the Menu handler.
		UpdateManager.Mute(true);
	}

	void Start()
	{
		lbl_PauseGame.Text = LocalizeExtensions.Localize("PAUSE_GAME");
		lbl_PauseGameMission.Text = LocalizeExtensions.Localize("PAUSE_GAME");

		// Career shows the three goals with stars, Challange2 shows a single medal, and every
		// other mode falls back to the endless background.
		if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Career)
		{
			SetToMission();
		}
		else
		if (Froggy.CurrentTheme.CurrentMode == ChallangeModes.Challange2)
		{
			SetToChallenge();
		}
		else
		{
			EndlesBgr.SetActive(true);
			MissionBgr.SetActive(false);
		}
		positionThis();

		// Only the RGB changes, white inside a wormhole and black elsewhere; alpha stays at
		// 152/255 (about 60%) in both cases.
		if (Gamelogic.IsInWormhole)
		{
			lbl_321.Color = new Color(1, 1, 1, 152.0f / 255.0f);
		}
		else
		{
			lbl_321.Color = new Color(0, 0, 0, 152.0f / 255.0f);
		}

		// The Android back key acts like the Continue button while the menu is showing.
		GuiManagerExtra.OnBackPressed = OnContinue;
	}

	void OnDestroy()
	{
		// The TopBar is a shared singleton, so a callback that closes over this screen must not
		// outlive it; Restart's own callback destroys this object and lands here.
		TopBar.Instance.OnDecTicketFinished = null;
	}

	private void SetToChallenge()
	{
		EndlesBgr.SetActive(false);
		MissionBgr.SetActive(true);

		pS_Star1.gameObject.SetActive(false);
		pS_Star2.gameObject.SetActive(false);
		pS_Star3.gameObject.SetActive(false);

		lbl_Lvl.Text = LocalizeExtensions.Localize("CHALLENGE");
		lbl_ChDesc.Text = LocalizeExtensions.Localize("CHALLENGE_DESC");

		// Map 31 uses the first medal sprite and every other challenge map uses the second; the
		// unused one is hidden so only pS_UsedMedal is visible.
		if (LiStarMap.SELECTEDMAPID == 31)
		{
			pS_UsedMedal = pS_Medal1;
			pS_Medal2.gameObject.SetActive(false);
		}
		else
		{
			pS_UsedMedal = pS_Medal2;
			pS_Medal1.gameObject.SetActive(false);
		}
		if (Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedEarlier)
		{
			pS_UsedMedal.SetState(1);
		}
		else
		{
			pS_UsedMedal.SetState(0);
		}
	}

	private void SetToMission()
	{
		EndlesBgr.SetActive(false);
		MissionBgr.SetActive(true);

		pS_Medal1.gameObject.SetActive(false);
		pS_Medal2.gameObject.SetActive(false);
		lbl_ChDesc.gameObject.SetActive(false);

		// For example, career map 7 gives the localized "LEVEL" text followed by " 7".
		lbl_Lvl.Text = LocalizeExtensions.Localize("LEVEL") + " " + Gamelogic.CurrentCareerMapNo.ToString();

		lbl_Desc1.Color = TutorialPopup.DESC_COLOR;
		lbl_Desc2.Color = TutorialPopup.DESC_COLOR;
		lbl_Desc3.Color = TutorialPopup.DESC_COLOR;

		// A goal parameter of 0 or less means its text has no placeholder, so it is localized
		// plainly instead of formatted.
		int goalParam = Gamelogic.Instance.CurrentMapGoals.firstGoalParam;
		string goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.firstGoal);
		if (goalParam > 0)
			lbl_Desc1.Text = LocalizeExtensions.LocalizeFormatted(goalString, new string[] { goalParam.ToString() });
		else
			lbl_Desc1.Text = LocalizeExtensions.Localize(goalString);

		goalParam = Gamelogic.Instance.CurrentMapGoals.secondGoalParam;
		goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.secondGoal);
		
		// The second goal's formatted text takes two arguments: the collected coin count first and
		// the goal parameter second.
		if (goalParam > 0)
			lbl_Desc2.Text = LocalizeExtensions.LocalizeFormatted(goalString, new string[] { Gamelogic.Instance.collectedCoinCount, goalParam.ToString() });
		else
			lbl_Desc2.Text = LocalizeExtensions.Localize(goalString);


		goalParam = Gamelogic.Instance.CurrentMapGoals.thirdGoalParam;
		goalString = Career.GetGoalString(Gamelogic.Instance.CurrentMapGoals.thirdGoal);
		if (goalParam > 0)
			lbl_Desc3.Text = LocalizeExtensions.LocalizeFormatted(goalString, new string[] { goalParam.ToString() });
		else
			lbl_Desc3.Text = LocalizeExtensions.Localize(goalString);

		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.firstGoal, pS_Icon1);
		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.secondGoal, pS_Icon2);
		Career.SetGoalIcon(Gamelogic.Instance.CurrentMapGoals.thirdGoal, pS_Icon3);

		// A star is lit (state 1) only for a goal already completed in an earlier run.
		pS_Star1.SetState(Gamelogic.Instance.CurrentMapGoals.isFirstGoalCompletedEarlier ? 1 : 0);
		pS_Star2.SetState(Gamelogic.Instance.CurrentMapGoals.isSecondGoalCompletedEarlier ? 1 : 0);
		pS_Star3.SetState(Gamelogic.Instance.CurrentMapGoals.isThirdGoalCompletedEarlier ? 1 : 0);
	}

	/// <summary>
	/// Cancels a running countdown and shows the pause menu again. The string overload of
	/// StopCoroutine only stops coroutines started by name, which is why OnContinue starts
	/// Countdown with a string.
	/// </summary>
	public void	StopCD()
	{
		anchor.SetActive(true);
		StopCoroutine("Countdown");
		lbl_321.Text = string.Empty;

		GuiManagerExtra.OnBackPressed = OnContinue;
	}

	/// <summary>
	/// Timing uses Time.realtimeSinceStartup, which ignores Time.timeScale, so the countdown
	/// advances even while the game is slowed to a stop.
	/// </summary>
	private IEnumerator Countdown()
	{
		int toHudElapsed = 0;
		// Starting at 1 suppresses an update on the first second: elapsed time in (0,1] rounds up
		// to 1, so the "3" set in OnContinue stays and only the "countdown_3" sound plays.
		int prevToHudElapsed = 1;
		SoundPlayer.Play(new string[] {"countdown_3"});
		while (true)
		{
			float timeElapsed = Time.realtimeSinceStartup - timeStampCD_Start;

			toHudElapsed = Mathf.CeilToInt(timeElapsed);
			if (prevToHudElapsed != toHudElapsed)
			{
				// Elapsed 1.4 s rounds up to 2 and shows "2" with the countdown_2 sound; 2.3 s
				// rounds up to 3 and shows "1" with countdown_1.
				lbl_321.Text = (4 - toHudElapsed).ToString();
				prevToHudElapsed = toHudElapsed;
				if (toHudElapsed == 2)
					SoundPlayer.Play(new string[] {"countdown_2"});

				if (toHudElapsed == 3)
					SoundPlayer.Play(new string[] {"countdown_1"});
			}

			if (timeElapsed >= 2 && timeElapsed <= 3.0f)
			{
				// During the last second, time scale eases linearly from 0 to 1; for example, 2.5
				// s elapsed gives a scale of 0.5.
				Time.timeScale = Mathf.Lerp(0, 1, (timeElapsed - 2));
			}

			if (timeElapsed > 3.0f)
				break;
			
			yield return 0;
		}

		// Gamelogic takes over only after more than 3 s of real time have passed.
		Gamelogic.Instance.OnPauseEnd();
	}

	private void Restart()
	{
		UnityEngine.Debug.Log("PauseScreen.Restart()");

		// Clearing the back handler and disabling the four mission buttons stops a second tap from
		// starting another transition while the TopBar animates.
		GuiManagerExtra.OnBackPressed = null;


		btn_ContinueMission.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_Map.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_Restart.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_MainMenu.SetControlState(UIButton.CONTROL_STATE.DISABLED);


		Time.timeScale = 1;

		// Main menu and pause screen flags stay set together until the ticket animation ends. The
		// callback then narrows the mask to the main menu.
		MenuManager.Instance.MenuMask = Screens.MainMenu | Screens.PauseScreen;

		Gamelogic.Instance.Restart();

		MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
		{
			m.SetCareerMode(true);
		});
		
		// The shared TopBar is reparented under this screen's anchor so it shows on top of the
		// pause overlay during the animation.
		TopBar.Instance.transform.parent = aTopBar.transform;
		TopBar.Instance.transform.localPosition = Vector3.zero;
		TopBar.Instance.gameObject.SetActive(true);

		UpdateManager.Mute(false);

		// Runs once the TopBar's animIn sequence reports finishing. It starts in-game music,
		// resets the main menu top bar, hides the TopBar, starts a new run and destroys this
		// screen.
		TopBar.Instance.OnDecTicketFinished = delegate()
		{
			UnityEngine.Debug.Log("PauseScreen Restart OnDecTicketFinished");
			StreamedMusicPlayer.Instance.Play(StreamedMusicPlayer.eMusicType.ingame, 1, 0.5f);

			MenuManager.Instance.MenuMask = Screens.MainMenu;
			MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
			{
				m.ResetTopBar();
			});
			TopBar.Instance.gameObject.SetActive(false);
			Gamelogic.Instance.StartFroggy(false);
			Destroy (this.gameObject);
		};
		TopBar.Instance.animIn(true);

		FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.RestartMission);
	}

	private void StarPurchaseFailCancel()
	{
		PopupManager.Instance.ThrowInfoPopup(LocalizeExtensions.Localize("NOPURCHASE"), false,
			delegate {
				PopupManager.Instance.ClosePopup();
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}, null);
	}

	private void BuyMoreStars()
	{
		string message;

		// Asks for the smallest in-app product that rewards at least one Ticket. If none exists,
		// no popup appears and the Restart button is left as it is.
		InAppProduct ipInfo = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Ticket);
		
		message = LocalizeExtensions.Localize("BUYMINSTARS");
		
		if (ipInfo != null) {
			// The first callback runs on a successful purchase and goes straight into Restart; the
			// other two only re-enable the Restart button.
			PopupManager.Instance.BuyProduct(ipInfo, message, delegate{
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				Restart();
			},
			delegate{
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			},
			delegate {
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			});
		}
	}

	/// <summary>
	/// Leaves for the menu without disabling buttons or touching the TopBar; Gamelogic.Restart does
	/// the rest.
	/// </summary>
	private void OnBbtn_MenuInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
                 
                 GuiManagerExtra.OnBackPressed = null;
				StreamedMusicPlayer.Instance.Play(StreamedMusicPlayer.eMusicType.menu, 0, 0.5f);

				UpdateManager.Mute(false);
				ItemSpawnManager.EndSession();
				Gamelogic.Instance.Restart();
				break;
			default:
				break;
		}
	}
	private void OnBtn_ContinueInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				OnContinue();

				break;
			default:
				break;
		}
	}

	private void OnContinue()
	{
		UpdateManager.Mute(false);

		// Sets the starting point that Countdown measures real elapsed time from.
		timeStampCD_Start = Time.realtimeSinceStartup;

		// From now on, back pauses the game again instead of resuming it.
		GuiManagerExtra.OnBackPressed = Gamelogic.Instance.OnPause;

		anchor.SetActive(false);
		
		ItemSpawnManager.StartSession();
		// Passes -1 to the screen sleep timeout, which in Unity means the screen never dims while
		// playing.
		UpdateManager.SetScreenSleepTimeout(-1);
		MenuManager.Instance.MenuMask = Screens.IngameHUD | Screens.PauseScreen;
		lbl_321.Text = "3";
		
		StartCoroutine("Countdown");
	}

	/// <summary>
	/// Same sequence as Restart, except that it ends the item spawn session and stops the music,
	/// and its callback only switches the menu mask to the star map.
	/// </summary>
	private void OnBtn_MapInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);

				GuiManagerExtra.OnBackPressed = null;
				btn_ContinueMission.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_Map.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_MainMenu.SetControlState(UIButton.CONTROL_STATE.DISABLED);

				Time.timeScale = 1;

				MenuManager.Instance.MenuMask = Screens.MainMenu | Screens.PauseScreen;
				
				ItemSpawnManager.EndSession();

				Gamelogic.Instance.Restart ();

				MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
				{
					m.SetCareerMode(true);
				});
				
				TopBar.Instance.transform.parent = aTopBar.transform;
				TopBar.Instance.transform.localPosition = Vector3.zero;
				TopBar.Instance.gameObject.SetActive(true);
				UpdateManager.Mute(false);
				StreamedMusicPlayer.Instance.Stop(0);

				TopBar.Instance.OnDecTicketFinished = delegate()
				{
					UnityEngine.Debug.Log("TopBar.Instance.OnDecTicketFinished");
					MenuManager.Instance.MenuMask = Screens.StarMap;
				};
				TopBar.Instance.animIn(true);

				FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.MapFromMission);

				break;
			default:
				break;
		}
	}

	private void OnBtn_RestartInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				StreamedMusicPlayer.Instance.Stop(0);

				// Any ticket pays for the restart directly. With none left the purchase offer is
				// shown.
				if (Froggy.ChallangeTickets > 0)
				{
					Restart();
				}
				else
				{
					BuyMoreStars();
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Besides leaving the mission, this switches the theme to Endless mode and restores endless
	/// item spawning before the restart, so the main menu opens in non-career mode.
	/// </summary>
	private void OnBtn_MainMenuInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);

				GuiManagerExtra.OnBackPressed = null;
				btn_ContinueMission.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_Map.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_Restart.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				btn_MainMenu.SetControlState(UIButton.CONTROL_STATE.DISABLED);

				Time.timeScale = 1;

				Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;

				MenuManager.Instance.MenuMask = Screens.MainMenu | Screens.PauseScreen;
				
				ItemSpawnManager.EndSession();

				ItemSpawnManager.BackToEndless();
				Gamelogic.Instance.Restart ();

				MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
				{
					m.SetCareerMode(false);
				});
				
				TopBar.Instance.transform.parent = aTopBar.transform;
				TopBar.Instance.transform.localPosition = Vector3.zero;
				TopBar.Instance.gameObject.SetActive(true);
				UpdateManager.Mute(false);
				StreamedMusicPlayer.Instance.Stop(0);

				TopBar.Instance.OnDecTicketFinished = delegate()
				{
					UnityEngine.Debug.Log("TopBar.Instance.OnDecTicketFinished");

					MenuManager.Instance.MenuMask = Screens.MainMenu;
					MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
					{
						m.ResetTopBar();
					});

					StreamedMusicPlayer.Instance.Play(StreamedMusicPlayer.eMusicType.menu, 0, 0.5f);
				};
				TopBar.Instance.animIn(true);

				FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.MainMenuFromMission);

				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Re-runs the top anchoring after a layout change, such as a new orthographic size.
	/// </summary>
	public void OnLayoutChanged()
	{
		positionThis();
	}

	/// <summary>
	/// Places aTM at a y equal to the orthographic camera's size, which is half the view height,
	/// and keeps its z. With no camera, y falls back to 0.
	/// </summary>
	private void positionThis()
	{
		float topY = 0;
		if (GuiManagerExtra.ortoCam != null)
		{
			topY = GuiManagerExtra.ortoCam.orthographicSize;
		}
		
		aTM.gameObject.transform.localPosition = new Vector3(0, topY, aTM.transform.localPosition.z);
	}

	public UIButton btn_Menu = null;
	public UIButton btn_Continue = null;
	public SpriteText lbl_PauseGame = null;
	public SpriteText lbl_321 = null;
	public GameObject EndlesBgr = null;
	public GameObject MissionBgr = null;
	
	//countdown
	public GameObject anchor = null;
	/// <summary>
	/// Written by OnContinue and read each frame by Countdown.
	/// </summary>
	private float  timeStampCD_Start = 0;
	//career
	public PackedSprite pS_Star1 = null;
	public PackedSprite pS_Star2 = null;
	public PackedSprite pS_Star3 = null;
	public PackedSprite pS_Icon1 = null;
	public PackedSprite pS_Icon2 = null;
	public PackedSprite pS_Icon3 = null;
	public SpriteText lbl_Desc1 = null;
	public SpriteText lbl_Desc2 = null;
	public SpriteText lbl_Desc3 = null;
	public SpriteText lbl_PauseGameMission = null;
	public SpriteText lbl_Lvl = null;
	//challenge
	public PackedSprite pS_Medal1 = null;
	public PackedSprite pS_Medal2 = null;
	public SpriteText lbl_ChDesc = null;
	/// <summary>
	/// Points to whichever challenge medal SetToChallenge picked; it stays null in the other modes.
	/// </summary>
	private PackedSprite pS_UsedMedal = null;
	//career endless continue
	public UIButton btn_Map = null;
	public UIButton btn_ContinueMission = null;
	public UIButton btn_Restart = null;
	public UIButton btn_MainMenu = null;

	//topbar
	public GameObject pTopBar = null;
	public Transform aTopBar = null;
	public GameObject aTM = null;
}
