/*
 * Drives the popup that shows one map's three goals and starts that map. Set fills the labels,
 * icons and stars from Gamelogic's goal data, takes over the back button, requests an input mask,
 * plays the popup animation forward and moves the panel to z -5. HideInfo and Launch play the same
 * clip backward and park the panel at z -10000. The Start button launches when challenge tickets
 * remain and otherwise offers a purchase. OnClose hands the back button back to the star map.
 */
using UnityEngine;

public class Career : MonoBehaviour 
{	
	public PackedSprite pS_Star1;
	public PackedSprite pS_Icon1;
	public SpriteText lbl_Desc1;
	
	public PackedSprite pS_Star2;
	public PackedSprite pS_Icon2;
	public SpriteText lbl_Desc2;
	
	public PackedSprite pS_Star3;
	public PackedSprite pS_Icon3;
	public SpriteText lbl_Desc3;
	
	public SpriteText lbl_Lvl;
	public SpriteText lbl_NoStars;
	public SpriteText lbl_ChDesc;
	
	public UIButton btn_Start;
	public UIButton btn_Close;
	public UIButton btn_GetStars;
	public UIButton btn_NoThx;
	
	public GameObject aNormalPart;
	public GameObject aNoStarsPart;
	
	public GameObject animated;
	
	/// <summary>
	/// Clip that Set plays forward and that HideInfo and Launch play backward from its end.
	/// </summary>
	private string animName = "starmap popup";
	
	private void Start () 
	{
		btn_Start.SetInputDelegate(OnBtn_StartInput);
		
		btn_Start.Text = "START".Localize();
		btn_NoThx.Text = "NO".Localize();
		btn_GetStars.Text = "YES".Localize();
		btn_NoThx.SetInputDelegate(OnBtn_NoThxInput);
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
		
		// The panel begins parked at z -10000, the same position HideInfo and Launch return it to;
		// Set brings it forward to z -5.
		transform.localPosition = new Vector3(0, 0, -10000);
	}
	
	public void HideInfo()
	{
		AnimTrigger animTrigger = animated.GetComponent<AnimTrigger>();
		// When AnimTrigger fires trigger 1, this handler clears itself and then parks the panel at
		// z -10000.
		animated.GetComponent<AnimTrigger>().OnAnimTrigger1 = ()=>
		{
			animTrigger.OnAnimTrigger1 = null;
			transform.localPosition = new Vector3(0, 0, -10000);
		};
		if(InputEaterHandler.Instance.Actual != null)
			InputEaterHandler.Instance.Actual.FadeOut(animated.animation[animName].length);
		// Starting at the clip's end with speed -1 plays it backward, which closes the popup.
		animated.animation[animName].time = animated.animation[animName].length;
		animated.animation[animName].speed = -1f;
		animated.animation.Play();
	}

	public void Set(int mapId)
	{
		SoundPlayer.Play(SoundPlayer.eGUISound.popup);

		GoalData goalData = Gamelogic.Instance.GetMapGoals(mapId);

		// The map id rides on the Start button, and Launch reads it back from there.
		btn_Start.Data = mapId;
		
		// Maps numbered above 30 get the challenge text and no level number or stars. For example,
		// mapId 31 shows CHALLENGE_DESC, while mapId 12 shows the localized LEVEL word followed by
		// 12, together with its goals.
		if(mapId > 30)
		{
			lbl_ChDesc.Text = "CHALLENGE_DESC".Localize();
			lbl_Lvl.Text = string.Empty;
			pS_Star1.gameObject.SetActive(false);
			pS_Star2.gameObject.SetActive(false);
			pS_Star3.gameObject.SetActive(false);
		}
		else
		{		
			lbl_ChDesc.Text = string.Empty;
			lbl_Lvl.Text = "LEVEL".Localize() + " " + mapId.ToString();
			pS_Star1.gameObject.SetActive(true);
			pS_Star2.gameObject.SetActive(true);
			pS_Star3.gameObject.SetActive(true);
		
			int goalParam = goalData.firstGoalParam;
			string goalString = GetGoalString(goalData.firstGoal);
			// A parameter above 0 is passed as text to LocalizeFormatted; for example, 20 fills
			// the goal string with "20". A parameter of 0 or less uses the plain localized string.
			if(goalParam > 0)
				lbl_Desc1.Text = goalString.LocalizeFormatted(goalParam.ToString());
			else 
				lbl_Desc1.Text = goalString.Localize();
			
			goalParam = goalData.secondGoalParam;
			// The second line always uses the coin-collecting key, whatever secondGoal is, but its
			// icon below still follows secondGoal.
			goalString = "GOAL_COLLECTCOINSNOPARAM";
			if(goalParam > 0)
				lbl_Desc2.Text = goalString.LocalizeFormatted(goalParam.ToString());
			else 
				lbl_Desc2.Text = goalString.Localize();
			
			goalParam = goalData.thirdGoalParam;
			goalString = GetGoalString(goalData.thirdGoal);
			if(goalParam > 0)
				lbl_Desc3.Text = goalString.LocalizeFormatted(goalParam.ToString());
			else 
				lbl_Desc3.Text = goalString.Localize();
			
			SetGoalIcon(goalData.firstGoal, pS_Icon1);
			SetGoalIcon(goalData.secondGoal, pS_Icon2);
			SetGoalIcon(goalData.thirdGoal, pS_Icon3);
			
			// Star state 1 marks a goal completed on an earlier play, and state 0 marks one that
			// was not.
			pS_Star1.SetState(goalData.isFirstGoalCompletedEarlier ? 1 : 0);
			pS_Star2.SetState(goalData.isSecondGoalCompletedEarlier ? 1 : 0);
			pS_Star3.SetState(goalData.isThirdGoalCompletedEarlier ? 1 : 0);
		
			btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		
		// A back press now closes this popup. OnClose and Launch later replace or clear this
		// handler.
		GuiManagerExtra.OnBackPressed = OnClose;
		
		// Only a newly created mask is faded in from transparent. If a mask was already up, the
		// popup reuses it without a new fade.
		bool hadInputMask = InputEaterHandler.Instance.Actual != null;
		InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(transform);
		
		if(!hadInputMask)
		{
			inputEater.SetColor(new Color(0, 0, 0, 0));
			inputEater.FadeIn(0.85f, 0.15f);
		}
		
		animated.animation[animName].time = 0f;
		animated.animation[animName].speed = 1f;
		animated.animation.Play();
		
		transform.localPosition = new Vector3(0, 0, -5);
		
	}
	
	/// <summary>
	/// Maps a goal to its localization key; any goal not listed gives an empty string.
	/// </summary>
	public static string GetGoalString(eGoals goal)
	{
		switch(goal)
		{
		case eGoals.BreakAnyPlatform:
			return "GOAL_BREAKSOME";
		case eGoals.CollectAllCoins:
			return "GOAL_COLLECTCOINS";
		case eGoals.JumpNTimes:
			return "GOAL_JUMPN";
		case eGoals.JumpOnBreakingPlatform:
			return "GOAL_JUMPONBREAKX";
		case eGoals.JumpOnOneTouchPlatform:
			return "GOAL_JUMPONTOUCHX";
		case eGoals.JumpOnJumperPlatform:
			return "GOAL_JUMPONPOWERX";
		case eGoals.LionKing:
			return "GOAl_REACHTOP";
		case eGoals.ReachTheTop:
			return "GOAl_REACHTOP";
		case eGoals.TimeLimit:
			return "GOAL_TIMELIMIT";
		case eGoals.Wormhole:
			return "GOAL_WORMHOLE";
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Uses icon frame 1 for CollectAllCoins and frame 2 for TimeLimit and Wormhole. Every other
	/// goal, including unlisted ones, uses frame 0.
	/// </summary>
	public static void SetGoalIcon(eGoals goal, PackedSprite pS_Icon)
	{
		switch(goal)
		{
		case eGoals.BreakAnyPlatform:
			pS_Icon.SetState(0);
			break;
		case eGoals.CollectAllCoins:
			pS_Icon.SetState(1);
			break;
		case eGoals.JumpNTimes:
			pS_Icon.SetState(0);
			break;
		case eGoals.JumpOnBreakingPlatform:
			pS_Icon.SetState(0);
			break;
		case eGoals.JumpOnOneTouchPlatform:
			pS_Icon.SetState(0);
			break;
		case eGoals.JumpOnJumperPlatform:
			pS_Icon.SetState(0);
			break;
		case eGoals.LionKing:
			pS_Icon.SetState(0);
			break;
		case eGoals.ReachTheTop:
			pS_Icon.SetState(0);
			break;
		case eGoals.TimeLimit:
			pS_Icon.SetState(2);
			break;
		case eGoals.Wormhole:
			pS_Icon.SetState(2);
			break;
		default:
			pS_Icon.SetState(0);
			break;
		}
	}
	
	/// <summary>
	/// Closes the popup, hands the map id from the Start button to Gamelogic, switches MainMenu
	/// into career mode, makes it the menu mask and starts the run.
	/// </summary>
	private void Launch()
	{
		AnimTrigger animTrigger = animated.GetComponent<AnimTrigger>();
		btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		btn_Start.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		btn_Close.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		
		if(InputEaterHandler.Instance.Actual != null)
			InputEaterHandler.Instance.Actual.FadeOut(50f);
		
		// Assigns a handler that deactivates the animated object when trigger 1 fires.
		animated.GetComponent<AnimTrigger>().OnAnimTrigger1 = ()=>
		{
			animated.gameObject.SetActive(false);
		};
		animated.animation[animName].time = animated.animation[animName].length;
		animated.animation[animName].speed = -1f;
		animated.animation.Play();
		
		btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		btn_Close.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		transform.localPosition = new Vector3(0, 0, -10000);
		
		Gamelogic.Instance.SetMap((int)btn_Start.Data);

		GuiManagerExtra.OnBackPressed = null;

		// RunAction passes the MainMenu instance, so career mode is set on that instance before
		// the run starts.
		MenuManager.RunAction(Screens.MainMenu, (MainMenu m)=> 
		{
			m.SetCareerMode(true);
		});
		
		MenuManager.Instance.MenuMask = Screens.MainMenu;
		Gamelogic.Instance.StartFroggy(false);
		animTrigger.OnAnimTrigger1 = null;
	}
	
	private void BuyMoreStars()
	{
		string msg = "BUYMINSTARS".Localize();
		// Looks up the smallest ticket product; when none is found, the tap does nothing.
		InAppProduct starpack = InAppPurchase.Instance.GetSmallestProduct(1, eRewardType.Ticket);
		if(starpack != null)
		{
			// Only the first callback launches the map, after re-enabling both buttons. The other
			// two callbacks just re-enable the buttons.
			PopupManager.Instance.BuyProduct(starpack, msg, ()=>
			{
				btn_GetStars.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				Launch();
			}, ()=>
			{
				btn_GetStars.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}, ()=>
			{
				btn_GetStars.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				btn_Start.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			});
		}
	}

	private void OnBtn_StartInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		// With at least one challenge ticket the map starts at once; at zero or below, a ticket
		// purchase is offered instead.
		if(Froggy.ChallangeTickets > 0)
		{
			Launch();
		}
		else
		{
			BuyMoreStars();
		}
	}
	
	private void OnBtn_NoThxInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		HideInfo();
	}
	
	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		if(ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;

		SoundPlayer.Play(SoundPlayer.eGUISound.tap);

		OnClose();
	}
	
	private void OnClose()
	{
		// Re-enables the star map's Back button before hiding this popup.
		MenuManager.GetMenu<StarMapGui>(Screens.StarMap).btn_Back.SetControlState(UIButton.CONTROL_STATE.NORMAL);

		HideInfo();
		
		// RunAction passes the StarMapGui, so the next back press goes to its OnBack.
		MenuManager.RunAction(Screens.StarMap, (StarMapGui sm)=>
		{
			GuiManagerExtra.OnBackPressed = sm.OnBack;
		});
	}
}
