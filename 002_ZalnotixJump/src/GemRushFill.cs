/*
 * A panel that explains the gem rush bar and sells an instant fill for coins. Awake builds the
 * frame from the pBgr prefab, and SetInfo fills the labels and marker from ItemSpawnManager
 * values. A tap on instant fill either pays straight away or offers the smallest coin pack that
 * covers the shortfall. Fill charges the coins and runs GetRushElements, which borrows the bar and
 * particle objects from the current screen, before AnimFill uses them.
 */
using UnityEngine;
using System.Collections;
using System;


public class GemRushFill : MonoBehaviour 
{
	private UIButton btn_Close;
	public UIButton btn_InstantFill;
	
	private SpriteText lbl_Title;
	public SpriteText lbl_Desc;
	public SpriteText lbl_ActGemTime;
	public SpriteText lbl_MinGemTime;
	public SpriteText lbl_MaxGemTime;
	public SpriteText lbl_BigDist;
	public SpriteText lbl_SmallDist;
	public SpriteText lbl_Info;
	
	public PackedSprite pS_LineLower;
	public PackedSprite pS_LineUpper;
	public PackedSprite pS_YellowBgr;
	
	private ParticleSystem particle_GemShine;
	private ParticleSystem particle_GemFall;
	private ParticleSystem particle_GemShineAlso;
	private ParticleSystem particle_GemShineFelso;
	private ParticleSystem particle_GRBFull;
	
	private UIProgressBar pB_ShadowGemRush;
	private UIProgressBar pB_GemRush;
	public GameObject pBgr;
	
	public Action OnClose;
	
	void Awake()
	{
		// The prefab copy becomes a child, and its first UIButton and first SpriteText become the
		// close button and the title.
		var go = Instantiate(pBgr) as GameObject;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0,0,0.1f);
		
		btn_Close = go.GetComponentInChildren<UIButton>();
		
		lbl_Title = go.GetComponentInChildren<SpriteText>();
		
		btn_InstantFill.SetInputDelegate(OnBtn_InstantFillInput);
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
	}
	
	void Start () 
	{
		
	}
	
	public void SetInfo()
	{
		lbl_Title.Text = "GEMRUSHBAR".Localize();
		// German text gets size 30 and every other language gets 40.
		lbl_Title.SetCharacterSize(Localizer.Current == Localizer.Locals.German ? 30 : 40);
		// Whole minutes and leftover seconds; 150 gives "2 MINUTE 30 SECOND". A zero part is left
		// out, so 0 gives an empty string.
		int minutes = Mathf.FloorToInt(ItemSpawnManager.GemInterval / 60f);
		int seconds = (int)(ItemSpawnManager.GemInterval % 60);
		
		string totalTime = (minutes > 0 ? minutes + "MINUTE".Localize() + " " : "")
							+ (seconds > 0 ? seconds + "SECOND".Localize() : "");
		
		lbl_Desc.Text = "GEMRUSHTIME".LocalizeFormatted((Color.yellow) + totalTime + Color.white);
		lbl_Desc.SetMaxLineCount(2, 30, 28);
		
		
		// Same minute and second format as above, used for the longest spawn time.
		minutes = Mathf.FloorToInt(ItemSpawnManager.GemSpawnMaxTime / 60f);
		seconds = (int)(ItemSpawnManager.GemSpawnMaxTime % 60);
		
		lbl_MaxGemTime.Text = (minutes > 0 ? minutes + "MINUTE".Localize() + " " : "")
							+ (seconds > 0 ? seconds + "SECOND".Localize() : "");
		
		
		minutes = Mathf.FloorToInt(ItemSpawnManager.GemSpawnMinTime / 60f);
		seconds = (int)(ItemSpawnManager.GemSpawnMinTime % 60);
		
		lbl_MinGemTime.Text = (minutes > 0 ? minutes + "MINUTE".Localize() + " " : "")
			+ (seconds > 0 ? seconds + "SECOND".Localize() : "");
		
		
		lbl_SmallDist.Text = '\u0087' + "0";
		lbl_BigDist.Text = '\u0087' + ItemSpawnManager.GemRushBarMaxValue.ToString();
		
		btn_InstantFill.Text = "INSTANTFILL".Localize() + " " + '\u0084' + ItemSpawnManager.GemRushBarFillPrice;
		
		// Mathf.Lerp clamps t to 0..1; for example, a lower line at y 0, an upper line at 200 and
		// a bar value of 0.25 put the marker at 50.
		float markerY = Mathf.Lerp(pS_LineLower.transform.localPosition.y,
								 pS_LineUpper.transform.localPosition.y,
								 ItemSpawnManager.GemRushBarValue);
		
		pS_YellowBgr.transform.localPosition = new Vector3(pS_YellowBgr.transform.localPosition.x,
														   markerY,
														   pS_YellowBgr.transform.localPosition.z);
		
		// Instant fill is offered only outside the tutorial and while the bar is below 0.9.
		btn_InstantFill.gameObject.SetActive(!TutorialManager.Instance.isTutUp && ItemSpawnManager.GemRushBarValue < 0.9f);
	}
	
	
	/// <summary>
	/// Animates a fill in two stages. A shadow bar first moves from the current value to 0.94, with
	/// particles following it and the text counting down the spawn time. After a one-second pause
	/// the real bar follows the same range.
	/// </summary>
	private IEnumerator AnimFill() 
	{
		btn_InstantFill.gameObject.SetActive(false);
		
		float duration = 0.5f;
		
		float actTime = 0;
		
		float startValue = pB_GemRush.Value;
		
		pB_ShadowGemRush.Value = startValue;
		
		Vector3 actRoundStartPos = particle_GemShineAlso.transform.localPosition;
		
		particle_GemShineFelso.loop = true;
		particle_GemShineFelso.Play();
		
		particle_GemFall.gravityModifier /= (Physics.gravity.y/-9.81f);
		particle_GemFall.loop = true;
		particle_GemFall.Play();

		SoundPlayer.Play("gembar_fill_03");
		// A fuller bar waits less before moving: a start of 0.3 waits 0.7 seconds.
		yield return new WaitForSeconds(1-startValue);
		
		while (actTime < duration)
		{
			actTime += Time.deltaTime;
			
			// Lerp clamps, so the frame that passes duration still ends at exactly 0.94.
			pB_ShadowGemRush.Value = Mathf.Lerp(startValue, 0.94f, actTime/duration);
			
			// The head particle follows the bar end: width 400 at value 0.5 gives x 200. The shine
			// below sits at half that plus 12, which is 112, and its z scale tracks the value.
			particle_GemShineAlso.transform.localPosition = new Vector3(((SpriteRoot)pB_ShadowGemRush).width * pB_ShadowGemRush.Value,
																		actRoundStartPos.y,
																		actRoundStartPos.z);
			
			var actParticlePos = particle_GemShineAlso.transform.localPosition;
			
			particle_GemShine.transform.localPosition = new Vector3(actParticlePos.x/2+12, actParticlePos.y, actParticlePos.z);
			particle_GemShine.transform.localScale = new Vector3(1, 1, pB_ShadowGemRush.Value);
			
			// Adding 0.06 makes t reach 1 when the shadow hits 0.94, so the text ends at
			// GemSpawnMinTime, going from the longest time toward the shortest.
			var time_ = Mathf.Lerp(ItemSpawnManager.GemSpawnMaxTime, ItemSpawnManager.GemSpawnMinTime, pB_ShadowGemRush.Value + 0.06f);
			
			int minutes = Mathf.FloorToInt(time_ / 60f);
			int seconds = (int)(time_ % 60);
			
			string totalTime = (minutes > 0 ? minutes + "MINUTE".Localize() + " " : "")
								+ (seconds > 0 ? seconds + "SECOND".Localize() : "");
			
			lbl_Desc.Text = "GEMRUSHTIME".LocalizeFormatted((Color.yellow) + totalTime + Color.white);
			
			
			// time_ is reused here as a y position, so the marker reaches the upper line as the
			// fill completes.
			time_ = Mathf.Lerp(pS_LineLower.transform.localPosition.y,
							   pS_LineUpper.transform.localPosition.y,
							   pB_ShadowGemRush.Value + 0.06f);
			
			pS_YellowBgr.transform.localPosition = new Vector3(pS_YellowBgr.transform.localPosition.x,
															   time_,
															   pS_YellowBgr.transform.localPosition.z);
			yield return 0;
		}
		
		lbl_Desc.SetMaxLineCount(2, 30, 28);
		
		
		particle_GemShineFelso.loop = false;
		particle_GemShineFelso.Stop();
		
		particle_GemFall.loop = false;
		particle_GemFall.Stop();

		yield return new WaitForSeconds(1f);
		
		duration = 0.5f;
		actTime = 0;
		
		while (actTime < duration)
		{
			actTime += Time.deltaTime;
			
			// startValue was captured before the shadow moved, so the real bar repeats the
			// shadow's full range.
			pB_GemRush.Value = Mathf.Lerp(startValue, 0.94f, actTime/duration);

			yield return 0;
		}
		
		// These objects were activated by GetRushElements for the main menu; they are hidden again
		// once the bar is full.
		particle_GRBFull.Play();
		particle_GemFall.gameObject.SetActive(false);
		particle_GemShineFelso.gameObject.SetActive(false);
		pB_ShadowGemRush.gameObject.SetActive(false);
	}
	
	private void Fill()
	{
		Froggy.Coins -= (int)ItemSpawnManager.GemRushBarFillPrice;
		// The stored charge is set straight to the maximum; the animation only shows the change.
		ItemSpawnManager.GemRushBarChargeValue = ItemSpawnManager.GemRushBarMaxValue;
		
		GetRushElements();
		StartCoroutine(AnimFill());
		
		FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.ClassicPurchase
		                            , FroggyAnalitics.ParamType.PurchaseStatus
		                            , ItemSpawnManager.GemRushBarFillPrice.ToString());
	}
	
	void GetRushElements()
	{
		// Any screen other than the main menu takes its objects from the endgame screen, and in
		// that case none of them are switched on here.
		if (MenuManager.Instance.MenuMask == Screens.MainMenu)
		{
			var mainMenu = MenuManager.GetMenu<MainMenu>(Screens.MainMenu);
			
			particle_GemShine = mainMenu.particle_GemShine;
			particle_GemShineAlso = mainMenu.particle_GemShineAlso;
			particle_GRBFull = mainMenu.particle_GRBFull;
			pB_GemRush = mainMenu.pB_GemRush;
			
			particle_GemFall = mainMenu.particle_GemFall;
			particle_GemFall.gameObject.SetActive(true);
			
			particle_GemShineFelso = mainMenu.particle_GemShineFelso;
			particle_GemShineFelso.gameObject.SetActive(true);
			
			pB_ShadowGemRush = mainMenu.pB_ShadowGemRush;
			pB_ShadowGemRush.gameObject.SetActive(true);
		}
		else
		{
			var endGameScreen = MenuManager.GetMenu<EndgameScreen>(Screens.EndgameScreen);
			
			particle_GemShine = endGameScreen.particle_GemShine;
			particle_GemShineAlso = endGameScreen.particle_GemShineAlso;
			particle_GRBFull = endGameScreen.particle_GRBFull;
			pB_GemRush = endGameScreen.pB_GemRush;
			particle_GemFall = endGameScreen.particle_GemFall;
			particle_GemShineFelso = endGameScreen.particle_GemShineFelso;
			pB_ShadowGemRush = endGameScreen.pB_ShadowGemRush;
		}
	}
	
	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				Close();
				break;
		}
	}

	public void Close()
	{
		// Clearing the global back handler to null lets GuiManagerExtra fall back to its default
		// Escape handling.
		GuiManagerExtra.OnBackPressed = null;
		if (OnClose != null)
			OnClose();
	}
	
	private void OnBtn_InstantFillInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				
				var needed = (int)ItemSpawnManager.GemRushBarFillPrice;
				// Shortfall example: price 50 and 30 coins ask for a pack of at least 20. If no
				// product is found, only the tap sound plays.
				if (Froggy.Coins.Value < needed) //Nincs elég pontja
				{
					SoundPlayer.Play(SoundPlayer.eGUISound.tap);
					var product = InAppPurchase.Instance.GetSmallestProduct(needed - Froggy.Coins.Value, eRewardType.Coin);
					var message = "BUYSMALLESTPRODUCT".LocalizeFormatted('\u0084'.ToString(), (needed - Froggy.Coins.Value).ToString());
					if (product != null)
					{
						// Of the three callbacks, only the first charges and fills. Every callback
						// resets the button and makes the back key close this panel again.
						PopupManager.Instance.BuyProduct(product,
						                                 message,
						                                 () =>
						    							{
								btn_InstantFill.SetControlState(UIButton.CONTROL_STATE.NORMAL);
								SoundPlayer.Play(SoundPlayer.eGUISound.buy);
								Fill();
								GuiManagerExtra.OnBackPressed = Close;
								
							},
							                             () =>
							    							{
								btn_InstantFill.SetControlState(UIButton.CONTROL_STATE.NORMAL);
								GuiManagerExtra.OnBackPressed = Close;
							},
							                             ()=>
							    							{
								btn_InstantFill.SetControlState(UIButton.CONTROL_STATE.NORMAL);
								GuiManagerExtra.OnBackPressed = Close;
							});
					}
				}
				
				else
				{
					SoundPlayer.Play(SoundPlayer.eGUISound.buy);
					Fill();
				}
				
				break;
		}
	}
}
