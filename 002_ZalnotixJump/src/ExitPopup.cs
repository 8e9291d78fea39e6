/*
 * A confirmation popup with OK and Cancel buttons, driven by the popup system it derives from.
 * SetInfo fills in the localized title and text and asks InputEaterHandler for a background
 * blocker behind the popup. Start, run later through UpdateManager, saves the current global back
 * handler and replaces it with cancel. Cancel puts the saved handler back and closes the popup. OK
 * disables the back key and the button, then invokes OnOk.
 */
using UnityEngine;
using System;

public class ExitPopup : PopupCommon
{
	
	public UIButton btn_Ok;
	public UIButton btn_Cancel;
	
	public SpriteText lbl_Title;
	public SpriteText lbl_Desc;
	
	public PackedSprite pS_FailFrog;
	
	/// <summary>
	/// Back handler that was active before this popup opened; OnCancelInput restores it.
	/// </summary>
	private Action lastBackAction;

	// Use this for initialization
	void Awake()
	{
		btn_Ok.SetInputDelegate(OnBtn_OkInput);
		btn_Cancel.SetInputDelegate(OnBtn_CancelInput);
	}

	void Start()
	{
		UpdateManager.StartNewCoroutine(() =>
		{
			lastBackAction = GuiManagerExtra.OnBackPressed;
			// The back key now acts like the Cancel button.
			GuiManagerExtra.OnBackPressed = OnCancelInput;

		}, -1);
	}

	void OnDestroy()
	{
		// Releases the blocker only while one is active, handing over this transform as its
		// parent.
		if (InputEaterHandler.Instance.Actual != null)
			InputEaterHandler.Instance.ParentDies(transform);
	}

	public void SetInfo(string title, string desc)
	{
		lbl_Title.Text = title.Localize();
		lbl_Desc.Text = desc.Localize();
		
		var alreadyHasEater = InputEaterHandler.Instance.Actual != null;
		var eater = InputEaterHandler.Instance.RequestInputEaterBgr(transform);
		
		// Only a newly created blocker fades in, from fully clear to 0.85 alpha over 0.15; one
		// that is already shown keeps its current look.
		if (!alreadyHasEater)
		{
			eater.SetColor(new Color(0, 0, 0, 0));
			eater.FadeIn(0.85f, 0.15f);
		}
	}

	public void SetBtnLbl(string lblOk, string lblCancel)
	{
		btn_Ok.Text = lblOk.Localize();
		btn_Cancel.Text = lblCancel.Localize();
	}

	#region Input Methods
	void OnBtn_OkInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				OnOkInput();
				break;
		}
	}
	
	void OnBtn_CancelInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				OnCancelInput();
				break;
		}		
	}

	void OnOkInput()
	{
		// Back is switched to DoNothing rather than null, so the key does nothing and cannot
		// trigger a second OK.
		GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
		btn_Ok.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if (OnOk != null)
			OnOk();
	}
	
	void OnCancelInput()
	{
		GuiManagerExtra.OnBackPressed = lastBackAction;
		PopupManager.Instance.ClosePopup();
	}
	#endregion
}
