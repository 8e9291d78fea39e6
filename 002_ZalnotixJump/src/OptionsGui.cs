/*
 * Builds and runs the options screen. Awake fills the scroll list from item prefabs and wires
 * every input handler. Start localizes the labels and sets the music and sound sliders from the
 * current player volumes. Slider changes are snapped to on or off at a 0.5 threshold, and the
 * sliders are the single place where a volume is applied. Most buttons either call a platform
 * service or open a sub-screen. A sub-screen hides this object, and its close callback shows the
 * object again and hands the back key back to HandleClose.
 */
using System;
using UnityEngine;

public class OptionsGui : MonoBehaviour
{
	/// <summary>
	/// Static copy of the list assigned in Awake, so other code can reach the options list without
	/// a reference to this component.
	/// </summary>
	public static UIScrollList SL_OPTIONS;
	public UIScrollList sL_Options;
	public GameObject pLiHTPItem;
	public GameObject pLiRateItem;
	public GameObject pLiFeedbackItem;
	public GameObject pLiLoginItem;
	public GameObject pLiGCItem;
	public GameObject pLiGooglePlayItem;
	public GameObject pLiVMItem;
	public GameObject pLiLangItem;
	public GameObject pLiRestoreItem;
	public GameObject pLiAboutItem;
	public GameObject pLiCreditsItem;
	public GameObject pLiSSwitchItem;
	public GameObject pLiMSwitchItem;
	public UIButton btn_HTP;
	public UIButton btn_Languages;
	public UIButton btn_Rate;
	public UIButton btn_Feedback;
	public UIButton btn_Login;
	public UIButton btn_GC;
	public UIButton btn_GooglePlay;
	public UIButton btn_Restore;
	public UIButton btn_About;
	public UIButton btn_Credits;
	public UIButton btn_VM;
	public UIButton btn_Close;
	public UIButton btn_SSwitch;
	public UIButton btn_MSwitch;
	public SpriteText lbl_Music;
	public SpriteText lbl_Sounds;
	public SpriteText lbl_Title;
	public SpriteText lbl_MON;
	public SpriteText lbl_MOFF;
	public SpriteText lbl_SON;
	public SpriteText lbl_SOFF;
	public PackedSprite pS_MONOFF;
	public PackedSprite pS_SONOFF;
	public PackedSprite pS_MKnob;
	public PackedSprite pS_SKnob;
	public UISlider slider_M;
	public UISlider slider_S;
	public GameObject pVoiceMaker;
	public GameObject pLanguages;
	public GameObject pAbout;
	public GameObject pCredits;

	/// <summary>
	/// Prefix put in front of each OFF label's text, built from white at 0.4 alpha.
	/// </summary>
	private string colorOff = new UnityEngine.Color(1f, 1f, 1f, 0.4f).ToString();

	/// <summary>
	/// The order of the AddOption calls sets the order of the rows in the scroll list. Close, the
	/// two switches and both sliders are not created here; they must already be assigned in the
	/// inspector, or the SetInputDelegate calls on them throw.
	/// </summary>
	private void Awake()
	{
		btn_HTP = AddOption(pLiHTPItem);
		btn_Languages = AddOption(pLiLangItem);
		btn_Rate = AddOption(pLiRateItem);
		btn_Login = AddOption(pLiLoginItem);
		btn_GC = AddOption(pLiGCItem);
		btn_GooglePlay = AddOption(pLiGooglePlayItem);
		btn_Feedback = AddOption(pLiFeedbackItem);
		btn_Restore = AddOption(pLiRestoreItem);
		btn_Credits = AddOption(pLiCreditsItem);
		btn_About = AddOption(pLiAboutItem);
		btn_HTP.SetInputDelegate(OnBtn_HTPInput);
		btn_Languages.SetInputDelegate(OnBtn_LanguagesInput);
		btn_Rate.SetInputDelegate(OnBtn_RateInput);
		btn_Feedback.SetInputDelegate(OnBtn_FeedbackInput);
		btn_Login.SetInputDelegate(OnBtn_LoginInput);
		btn_GC.SetInputDelegate(OnBtn_GCInput);
		btn_GooglePlay.SetInputDelegate(OnBtn_GooglePlayInput);
		btn_Restore.SetInputDelegate(OnBtn_RestoreInput);
		btn_About.SetInputDelegate(OnBtn_AboutInput);
		btn_Credits.SetInputDelegate(OnBtn_CreditsInput);
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
		btn_SSwitch.SetInputDelegate(OnBtn_SSwitchInput);
		btn_MSwitch.SetInputDelegate(OnBtn_MSwitchInput);
		slider_M.SetInputDelegate(OnSlider_MInput);
		slider_S.SetInputDelegate(OnSlider_SInput);
		SL_OPTIONS = sL_Options;
		// Starts store setup early if it is not ready yet, so a later Restore tap has a better
		// chance of finding it initialized.
		if (!InAppPurchase.Instance.Inited)
		{
			InAppPurchase.CheckStoreInited();
		}
	}

	/// <summary>
	/// Runs after Awake, so the buttons that Localize writes to already exist.
	/// </summary>
	private void Start()
	{
		Localize();
		// Each knob sprite is parented to its slider's knob and pushed 0.3 back along z, so it
		// moves with the knob while dragging.
		pS_SKnob.transform.parent = slider_S.GetKnob().transform;
		pS_SKnob.transform.localPosition = Vector3.back * 0.3f;
		pS_MKnob.transform.parent = slider_M.GetKnob().transform;
		pS_MKnob.transform.localPosition = Vector3.back * 0.3f;
		pS_MONOFF.SetState(0);
		pS_SONOFF.SetState(0);
		// Only a volume of exactly 1 counts as on; any other value, such as 0.5, shows the OFF
		// state with the slider at 0.
		if (SoundPlayer.Volume == 1f)
		{
			pS_SONOFF.SetState(0);
			slider_S.Value = 1f;
			pS_SKnob.SetState(0);
			lbl_SON.Text = "OPTIONS_ON".Localize();
			lbl_SOFF.Text = string.Empty;
		}
		else
		{
			slider_S.Value = 0f;
			pS_SKnob.SetState(1);
			lbl_SOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_SON.Text = string.Empty;
		}
		if (MusicPlayer.Volume == 1f)
		{
			pS_MONOFF.SetState(0);
			slider_M.Value = 1f;
			pS_MKnob.SetState(0);
			lbl_MON.Text = "OPTIONS_ON".Localize();
			lbl_MOFF.Text = string.Empty;
		}
		else
		{
			slider_M.Value = 0f;
			pS_MKnob.SetState(1);
			lbl_MOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_MON.Text = string.Empty;
		}
		// The value-changed handlers are registered only after the initial slider values are
		// written, so those writes reach no handler in this class.
		slider_S.AddValueChangedDelegate(OnSlider_SValueChanged);
		slider_M.AddValueChangedDelegate(OnSlider_MValueChanged);
		FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.SOUND_OPTIONS);
	}

	/// <summary>
	/// Subscribes only while active. When a sub-screen hides this object, Facebook state changes
	/// are missed until the next event or the next Localize call.
	/// </summary>
	void OnEnable()
	{
		Froggy.Friends.FBAdapter.onStateChanged += refreshFBBtnState;
	}

	void OnDisable()
	{
		Froggy.Friends.FBAdapter.onStateChanged -= refreshFBBtnState;
	}

	/// <summary>
	/// Sets every visible text for the current language. It is also called again after a language
	/// change, so it repeats the ON/OFF label logic from Start and refreshes the login button text.
	/// </summary>
	private void Localize()
	{
		lbl_Title.Text = "OPTIONS".Localize();
		lbl_Music.Text = "MUSIC".Localize();
		lbl_Sounds.Text = "SOUNDS".Localize();
		btn_HTP.Text = "HOWTOPLAY".Localize();
		btn_Languages.Text = "LANGUAGE".Localize();
		btn_Rate.Text = "RATE".Localize();
		btn_Feedback.Text = "FEEDBACK".Localize();
		btn_Restore.Text = "RESTORE_TRANSACTIONS".Localize();
		btn_About.Text = "ABOUT".Localize();
		btn_Credits.Text = "CREDITS".Localize();
		if (SoundPlayer.Volume == 1f)
		{
			lbl_SON.Text = "OPTIONS_ON".Localize();
			lbl_SOFF.Text = string.Empty;
		}
		else
		{
			lbl_SOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_SON.Text = string.Empty;
		}
		if (MusicPlayer.Volume == 1f)
		{
			lbl_MON.Text = "OPTIONS_ON".Localize();
			lbl_MOFF.Text = string.Empty;
		}
		else
		{
			lbl_MOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_MON.Text = string.Empty;
		}
		btn_GooglePlay.Text = "ACHIEVEMENTS".Localize();
		btn_GC.Text = "GAMECENTER".Localize();
		refreshFBBtnState(Froggy.Friends.FBAdapter.State);
	}

	/// <summary>
	/// Instantiates an option prefab, appends it to the scroll list and returns the UIButton on the
	/// item's root, the same object that carries LiOption.
	/// </summary>
	private UIButton AddOption(GameObject optionPrefab)
	{
		GameObject item = Instantiate(optionPrefab) as GameObject;
		LiOption option = item.GetComponent<LiOption>();
		sL_Options.AddItem(item);
		return option.GetComponent<UIButton>();
	}

	private UIButton AddSoundOption(GameObject optionPrefab)
	{
		GameObject item = Instantiate(optionPrefab) as GameObject;
		LiOption option = item.GetComponent<LiOption>();
		sL_Options.AddItem(item);
		return option.GetComponentInChildren<UIButton>();
	}

	private void SoundOptionSetup()
	{
	}

	/// <summary>
	/// Closing is delegated to the main menu screen, which runs its own back-from-options handling.
	/// </summary>
	private void HandleClose()
	{
		MenuManager.RunAction(Screens.MainMenu, delegate(MainMenu m)
		{
			m.HandleBack_Options();
		});
	}

	/// <summary>
	/// Login button text follows the Facebook state. Any state other than connected or disconnected counts
	/// as in progress, and the button is disabled then.
	/// </summary>
	private void refreshFBBtnState(FacebookAdapter.eState state)
	{
		if (state == FacebookAdapter.eState.connected)
		{
			btn_Login.Text = "LOGOUT".Localize();
			btn_Login.controlIsEnabled = true;
		}
		else if (state == FacebookAdapter.eState.disconnected)
		{
			btn_Login.Text = "LOGIN".Localize();
			btn_Login.controlIsEnabled = true;
		}
		else
		{
			btn_Login.Text = "CONNECTING".Localize();
			btn_Login.controlIsEnabled = false;
		}
	}

	/// <summary>
	/// Touches only five buttons: close, feedback, how-to-play, login and rate. The other rows stay
	/// usable while these are disabled.
	/// </summary>
	private void EnableControls(bool enable)
	{
		UIButton.CONTROL_STATE controlState = (!enable) ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL;
		btn_Close.SetControlState(controlState);
		btn_Feedback.SetControlState(controlState);
		btn_HTP.SetControlState(controlState);
		btn_Login.SetControlState(controlState);
		btn_Rate.SetControlState(controlState);
	}

	/// <summary>
	/// A tap only flips the slider between 0 and 1. OnSlider_SValueChanged then applies the volume
	/// and the labels. For example, a slider at 0.3 is nonzero, so it becomes 0.
	/// </summary>
	private void OnBtn_SSwitchInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			slider_S.Value = (slider_S.Value != 0f) ? 0f : 1f;
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			break;
		}
	}

	private void OnBtn_MSwitchInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			slider_M.Value = (slider_M.Value != 0f) ? 0f : 1f;
			break;
		}
	}

	/// <summary>
	/// Snaps the slider's continuous value to on or off at 0.5. Each branch also checks the current
	/// volume, so moving within one side does nothing. For example, dragging from 1 to 0.6 leaves
	/// music on, and moving on to 0.4 sets the volume to 0 once. defaultValue follows the chosen
	/// state.
	/// </summary>
	private void OnSlider_MValueChanged(IUIObject obj)
	{
		UISlider slider = obj as UISlider;
		if (slider.Value > 0.5 && MusicPlayer.Volume < 1f)
		{
			MusicPlayer.Volume = 1f;
			pS_MONOFF.SetState(0);
			slider_M.defaultValue = 1f;
			pS_MKnob.SetState(0);
			lbl_MON.Text = "OPTIONS_ON".Localize();
			lbl_MOFF.Text = string.Empty;
		}
		else if (slider.Value <= 0.5 && MusicPlayer.Volume > 0f)
		{
			MusicPlayer.Volume = 0f;
			slider_M.defaultValue = 0f;
			pS_MKnob.SetState(1);
			lbl_MOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_MON.Text = string.Empty;
		}
	}

	private void OnSlider_SValueChanged(IUIObject obj)
	{
		UISlider slider = obj as UISlider;
		if (slider.Value > 0.5 && SoundPlayer.Volume < 1f)
		{
			SoundPlayer.Volume = 1f;
			pS_SONOFF.SetState(0);
			slider_S.defaultValue = 1f;
			pS_SKnob.SetState(0);
			lbl_SON.Text = "OPTIONS_ON".Localize();
			lbl_SOFF.Text = string.Empty;
		}
		else if (slider.Value <= 0.5 && SoundPlayer.Volume > 0f)
		{
			SoundPlayer.Volume = 0f;
			slider_S.defaultValue = 0f;
			pS_SKnob.SetState(1);
			lbl_SOFF.Text = colorOff + "OPTIONS_OFF".Localize();
			lbl_SON.Text = string.Empty;
		}
	}

	/// <summary>
	/// A tap flips between the two ends. On release, inside or outside the control, the slider
	/// snaps to 1 or 0 to match the volume the value-changed handler chose, so a knob dropped at
	/// 0.7 ends at 1.
	/// </summary>
	private void OnSlider_SInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			slider_S.Value = (slider_S.Value != 0f) ? 0f : 1f;
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			if (SoundPlayer.Volume == 1f)
			{
				slider_S.Value = 1f;
			}
			else
			{
				slider_S.Value = 0f;
			}
			break;
		}
	}

	private void OnSlider_MInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			slider_M.Value = (slider_M.Value != 0f) ? 0f : 1f;
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			if (MusicPlayer.Volume == 1f)
			{
				slider_M.Value = 1f;
			}
			else
			{
				slider_M.Value = 0f;
			}
			break;
		}
	}

	/// <summary>
	/// A tap plays the click sound, then leaves the screen through HandleClose.
	/// </summary>
	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			HandleClose();
			break;
		}
	}

	/// <summary>
	/// Checks three cases in order: no network shows a popup; a ready store restores purchases;
	/// otherwise only store setup is retried, and the user must tap again to restore.
	/// </summary>
	private void OnBtn_RestoreInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupManager.Instance.ThrowInfoPopup("NEEDNET".Localize(), false, delegate
				{
					PopupManager.Instance.ClosePopup();
				}, null);
			}
			else if (InAppPurchase.Instance.Inited)
			{
				// The success callback is assigned with =, not added, so it replaces any handler
				// set earlier on the shared store instance.
				InAppPurchase.Instance.OnPurchaseSuccessful = delegate
				{
					PopupManager.Instance.ThrowInfoPopup("PURCHASESUCCESFUL".Localize(), true, delegate
					{
						PopupManager.Instance.ClosePopup();
					}, null);
				};
				InAppPurchase.Instance.RestoreTransactions();
				GA_Froggy.TrackEvent(GA_Froggy.Category.IAP, GA_Froggy.Action.RestoreTransactions, string.Empty, 1L);
			}
			else
			{
				InAppPurchase.CheckStoreInited();
			}
			break;
		}
	}

	private void OnBtn_HTPInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.popup);
			GA_Froggy.TrackView(GA_Froggy.View.HowToPlay);
			// The how-to-play screen is loaded by resource name, placed under the same parent as
			// this screen at z -100, and this screen is hidden until OnBack runs.
			GameObject htp = Instantiate(Resources.Load("HowToPlay")) as GameObject;
			htp.transform.parent = base.transform.parent;
			htp.transform.localPosition = new Vector3(0f, 0f, -100f);
			base.gameObject.SetActive(false);
			htp.GetComponent<HowToPlay>().OnBack = delegate
			{
				GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
				GuiManagerExtra.OnBackPressed = HandleClose;
				base.gameObject.SetActive(true);
				// Clearing the captured reference before UnloadUnusedAssets means this closure no
				// longer holds the how-to-play instance.
				htp = null;
				Resources.UnloadUnusedAssets();
			};
			FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.HOW_TO_PLAY);
			break;
		}
	}

	private void OnBtn_RateInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			// Controls stay disabled from the tap until the sound fade finishes and the store page
			// opens, so repeated taps cannot queue several openings.
			EnableControls(false);
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			UpdateManager.FadeOutSounds(delegate
			{
				Application.OpenURL("market://details?id=com.example.froggyjump2");
				EnableControls(true);
			});
			break;
		}
	}

	private void OnBtn_FeedbackInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			EnableControls(false);
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			// Same pattern as rating: the page opens only after the sound fade-out, and the
			// controls are re-enabled in the same callback.
			UpdateManager.FadeOutSounds(delegate
			{
				Application.OpenURL("http://www.studio.example/company/support.php");
				EnableControls(true);
			});
			break;
		}
	}

	/// <summary>
	/// A tap plays the click sound and starts the Game Center login.
	/// </summary>
	private void OnBtn_GCInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			Froggy.Friends.LoginToGameCenter();
			break;
		}
	}

	private void OnBtn_GooglePlayInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			// The controls are re-enabled right after the calls below return, so they are disabled
			// only during the synchronous part, not while authentication is pending.
			EnableControls(false);
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			if (PlayGameServices.isSignedIn())
			{
				PlayGameServices.showAchievements();
			}
			else
			{
				// Success and failure both route to OpenAchievements, which unsubscribes from
				// both, so one authentication result is handled once.
				GPGManager.authenticationSucceededEvent += OpenAchievements;
				GPGManager.authenticationFailedEvent += OpenAchievements;
				PlayGameServices.authenticate();
			}
			EnableControls(true);
			break;
		}
	}

	/// <summary>
	/// Runs for either authentication outcome. It shows achievements only if the sign-in actually
	/// succeeded; the string argument is ignored.
	/// </summary>
	private void OpenAchievements(string param)
	{
		GPGManager.authenticationSucceededEvent -= OpenAchievements;
		GPGManager.authenticationFailedEvent -= OpenAchievements;
		if (PlayGameServices.isSignedIn())
		{
			PlayGameServices.showAchievements();
		}
	}

	private void OnBtn_LoginInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			// Only the connected and disconnected states act. In any in-progress state a tap does
			// nothing, matching the button being disabled by refreshFBBtnState.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupManager.Instance.ThrowInfoPopup("NEEDNET".Localize(), false, delegate
				{
					PopupManager.Instance.ClosePopup();
				}, null);
			}
			else if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.connected)
			{
				Froggy.Friends.LogoutFromFacebook();
			}
			else if (Froggy.Friends.FBAdapter.State == FacebookAdapter.eState.disconnected)
			{
				Froggy.Friends.LoginToFacebook();
				FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.FB_LOGIN);
			}
			break;
		}
	}

	private void OnBtn_LanguagesInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			// The sub-screen is not opened while the voice maker GUI reports itself open.
			if (!VoiceMakerGui.IsOpen)
			{
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				GameObject languages = Instantiate(pLanguages) as GameObject;
				languages.transform.parent = base.gameObject.transform.parent;
				// Unlike About and Credits, the languages screen is placed at the parent's origin
				// instead of at this screen's local position.
				languages.transform.localPosition = Vector3.zero;
				GA_Froggy.TrackView(GA_Froggy.View.Languages);
				base.gameObject.SetActive(false);
				// The language is captured before the screen opens. On close, Localize runs only
				// if the language actually changed, and the new language is then reported to
				// analytics.
				Localizer.Locals lang = Localizer.Current;
				LanguagesGUI gui = languages.GetComponent<LanguagesGUI>();
				gui.OnClose = delegate
				{
					base.gameObject.SetActive(true);
					GuiManagerExtra.OnBackPressed = HandleClose;
					GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
					if (lang != Localizer.Current)
					{
						Localize();
						FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.CHANGE_LANG, FroggyAnalitics.ParamType.ACTION, Localizer.Current.ToString());
					}
				};
			}
			break;
		}
	}

	private void OnBtn_VMInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			if (!VoiceMakerGui.IsOpen)
			{
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				GameObject vm = Instantiate(pVoiceMaker) as GameObject;
				vm.transform.parent = base.gameObject.transform.parent;
				vm.transform.localPosition = base.gameObject.transform.localPosition;
				GA_Froggy.TrackView(GA_Froggy.View.VoiceMakerMenu);
				base.gameObject.SetActive(false);
				VoiceMakerGui gui = vm.GetComponent<VoiceMakerGui>();
				gui.OnClose = delegate
				{
					base.gameObject.SetActive(true);
					GuiManagerExtra.OnBackPressed = HandleClose;
					GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
				};
			}
			break;
		}
	}

	/// <summary>
	/// Opens About beside this screen, hides this screen, and on close restores visibility, the
	/// back-key handler and the options analytics view.
	/// </summary>
	private void OnBtn_AboutInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			GameObject about = Instantiate(pAbout) as GameObject;
			about.transform.parent = base.gameObject.transform.parent;
			about.transform.localPosition = base.gameObject.transform.localPosition;
			GA_Froggy.TrackView(GA_Froggy.View.About);
			base.gameObject.SetActive(false);
			AboutGui gui = about.GetComponent<AboutGui>();
			gui.OnClose = delegate
			{
				base.gameObject.SetActive(true);
				GuiManagerExtra.OnBackPressed = HandleClose;
				GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
			};
			break;
		}
	}

	/// <summary>
	/// Same flow as About, using the credits prefab and CreditsGUI's close callback.
	/// </summary>
	private void OnBtn_CreditsInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			SoundPlayer.Play(SoundPlayer.eGUISound.tap);
			GameObject credits = Instantiate(pCredits) as GameObject;
			credits.transform.parent = base.gameObject.transform.parent;
			credits.transform.localPosition = base.gameObject.transform.localPosition;
			GA_Froggy.TrackView(GA_Froggy.View.Credits);
			base.gameObject.SetActive(false);
			CreditsGUI gui = credits.GetComponent<CreditsGUI>();
			gui.OnClose = delegate
			{
				base.gameObject.SetActive(true);
				GuiManagerExtra.OnBackPressed = HandleClose;
				GA_Froggy.TrackView(GA_Froggy.View.OptionsMenu);
			};
			break;
		}
	}
}
