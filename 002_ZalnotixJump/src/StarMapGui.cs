/*
 * Runs the star map screen: a scroll list holding one star-map item, with the shared top bar
 * reparented under it. The map item's callbacks either scroll the list or pass a chosen map id to
 * career. Update disables list scrolling while an ad impression is visible. Back, by button or
 * back key, either hands control to the tutorial or returns to the endless-mode main menu and
 * destroys this screen. positionThis pins edge anchors to the camera bounds at start and on layout
 * changes.
 */
using System;
using UnityEngine;

public class StarMapGui : MonoBehaviour
{
	public UIScrollList sL_StarMap;

	public LiStarMap starMapItem;

	public UIButton btn_Back;

	public Transform aTopBar;

	public GameObject pTopBar;

	public GameObject pStarMap;

	public GameObject pTutArrow;

	public GameObject aBL;

	public GameObject aTM;

	public GameObject aBM;

	public GameObject aM;

	public Career career;

	public TopBar topBar;

	private void Awake()
	{
		this.btn_Back.SetInputDelegate(new EZInputDelegate(this.OnBtn_BackInput));
		this.sL_StarMap.isOverscrollAllowed = false;
		// The viewable area matches the whole camera view: orthographic size 160 with aspect 1.5
		// gives 480 by 320.
		this.sL_StarMap.viewableArea = new Vector2(GuiManagerExtra.ortoCam.orthographicSize * GuiManagerExtra.ortoCam.aspect * 2f, GuiManagerExtra.ortoCam.orthographicSize * 2f);
		this.sL_StarMap.transform.localPosition = new Vector3(0f, 0f, 0f);
		GameObject starMap = UnityEngine.Object.Instantiate(this.pStarMap) as GameObject;
		this.sL_StarMap.AddItem(starMap);
		this.starMapItem = starMap.GetComponent<LiStarMap>();
		this.starMapItem.OnMoveList = new Action<float>(this.OnListMovemenetRequest);
		this.starMapItem.OnMapSelected = new Action<int>(this.MapSelected);
		// When the top-bar instance exists, it is activated and placed at the aTopBar anchor.
		this.topBar = TopBar.Instance;
		if (this.topBar != null)
		{
			this.topBar.gameObject.SetActive(true);
			this.topBar.transform.parent = this.aTopBar.transform;
			this.topBar.transform.localPosition = Vector3.zero;
		}
	}

	private void Start()
	{
		this.positionThis();
		TutorialManager.Instance.CheckForStep();
		// The back-key handler is assigned through UpdateManager rather than directly in Start.
		UpdateManager.StartNewCoroutine(delegate
		{
			GuiManagerExtra.OnBackPressed = new Action(this.OnBack);
		}, -1f);
	}

	/// <summary>
	/// Scroll control is switched only when it differs from the ad's visibility, so each frame
	/// assigns at most once.
	/// </summary>
	private void Update()
	{
		if (this.sL_StarMap.controlIsEnabled && Chartboost.CBBinding.isImpressionVisible())
		{
			this.sL_StarMap.controlIsEnabled = false;
		}
		else if (!this.sL_StarMap.controlIsEnabled && !Chartboost.CBBinding.isImpressionVisible())
		{
			this.sL_StarMap.controlIsEnabled = true;
		}
	}

	/// <summary>
	/// Brings the first planet anchor forward to z -5 and attaches a horizontally mirrored arrow
	/// offset by a quarter of the planet size. It adds an 85% black input eater moved 5 units along
	/// negative z and returns the arrow to the caller.
	/// </summary>
	public GameObject ShowArrowForTutorial()
	{
		Vector3 localPosition = this.starMapItem.lPlanetAnchors[0].transform.localPosition;
		localPosition.z = -5f;
		this.starMapItem.lPlanetAnchors[0].transform.localPosition = localPosition;
		GameObject arrow = UnityEngine.Object.Instantiate(this.pTutArrow) as GameObject;
		arrow.transform.parent = this.starMapItem.lPlanetAnchors[0];
		arrow.transform.localScale = new Vector3(-1f, 1f, 1f);
		arrow.transform.localPosition = new Vector3(-this.starMapItem.planetW / 4f, this.starMapItem.planetH / 4f, -1f);
		InputEater inputEater = InputEaterHandler.Instance.RequestInputEaterBgr(base.transform);
		inputEater.transform.localPosition -= Vector3.forward * 5f;
		inputEater.SetColor(new Color(0f, 0f, 0f, 0.85f));
		return arrow;
	}

	private void OnListMovemenetRequest(float to)
	{
		this.sL_StarMap.ScrollListTo(to);
	}

	private void MapSelected(int id)
	{
		this.career.Set(id);
	}

	/// <summary>
	/// Taps are ignored while an ad is visible or any planet is pulsing.
	/// </summary>
	private void OnBtn_BackInput(ref POINTER_INFO ptr)
	{
		if (Chartboost.CBBinding.isImpressionVisible())
		{
			return;
		}
		if (Planet.IsAnyPulsing)
		{
			return;
		}
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			this.OnBack();
			break;
		}
	}

	public void OnBack()
	{
		if (Planet.IsAnyPulsing)
		{
			return;
		}
		// During the tutorial, with no challenge tickets and no tutorial popup showing, the
		// tutorial handles the return instead of this screen.
		if (TutorialManager.Instance.IsStarMapCompleted && !TutorialManager.Instance.IsBackToEndlessCompleted && (int)Froggy.ChallangeTickets == 0 && !TutorialManager.Instance.isTutUp)
		{
			TutorialManager.Instance.HandleBackToEndless();
		}
		else
		{
			// Blocks the back key, switches to endless mode, restarts the game and shows the main
			// menu outside career mode, releases the back key through UpdateManager, and finally
			// destroys this screen.
			GuiManagerExtra.OnBackPressed = new Action(GuiManagerExtra.DoNothing);
			ItemSpawnManager.BackToEndless();
			Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
			Gamelogic.Instance.Restart(0f);
			MenuManager.RunAction<MainMenu>(Screens.MainMenu, delegate(MainMenu m)
			{
				m.SetCareerMode(false);
			});
			MenuManager.Instance.MenuMask = Screens.MainMenu;
			UpdateManager.StartNewCoroutine(delegate
			{
				GuiManagerExtra.OnBackPressed = null;
			}, -1f);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void OnLayoutChanged()
	{
		this.positionThis();
	}

	/// <summary>
	/// Half extents come from the orthographic camera; with no camera they stay 0 and every anchor
	/// goes to the origin. Size 160 and aspect 1.5 put aBL at (-240, -160). Each anchor keeps its
	/// own z.
	/// </summary>
	private void positionThis()
	{
		float halfWidth = 0f;
		float halfHeight = 0f;
		if (GuiManagerExtra.ortoCam != null)
		{
			halfHeight = GuiManagerExtra.ortoCam.orthographicSize;
			halfWidth = GuiManagerExtra.ortoCam.orthographicSize * GuiManagerExtra.ortoCam.aspect;
		}
		this.aBL.gameObject.transform.localPosition = new Vector3(-halfWidth, -halfHeight, this.aBL.transform.localPosition.z);
		this.aBM.gameObject.transform.localPosition = new Vector3(0f, -halfHeight, this.aBM.transform.localPosition.z);
		this.aM.gameObject.transform.localPosition = new Vector3(0f, 0f, this.aM.transform.localPosition.z);
		this.aTM.gameObject.transform.localPosition = new Vector3(0f, halfHeight, this.aTM.transform.localPosition.z);
	}
}
