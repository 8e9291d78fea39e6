/*
 * A full-screen how-to-play overlay. A button tinted black at 0.85 alpha catches taps, and a tap
 * or the back key calls Back. Back destroys the overlay and invokes OnBack. When the ortho camera
 * size is above the default 480, the picture is scaled up by the ratio; for example, 600 gives
 * 1.25.
 */
using UnityEngine;
using System;


public class HowToPlay : MonoBehaviour 
{
	public UIButton btn_InputEater;
	
	public PackedSprite pS_HTP;
	
	public SpriteText lbl_HTP;
	public SpriteText lbl_HTP_Jump;
	public SpriteText lbl_HTP_Move;
	public SpriteText lbl_HTP_Rocket;
	public SpriteText lbl_TapToCont;
	
	public Action OnBack;

	void Awake()
	{
		btn_InputEater.SetInputDelegate(OnBtn_InputEaterInput);
		
		btn_InputEater.renderer.material.color = new Color(0,0,0,0.85f);
		
		if (GuiManagerExtra.ortoCam.orthographicSize > GuiManagerExtra.DEFAULT_ORTO_SIZE)
		{
			var ratio = GuiManagerExtra.ortoCam.orthographicSize / GuiManagerExtra.DEFAULT_ORTO_SIZE;
			pS_HTP.SetSize(pS_HTP.width * ratio, pS_HTP.height * ratio);
		}

		GuiManagerExtra.OnBackPressed = Back;
	}
	
	void Start () 
	{
		lbl_HTP.Text = "HOWTOPLAY".Localize();
		lbl_HTP_Jump.Text = "HTP_JUMP".Localize();
		lbl_HTP_Move.Text = "HTP_MOVE".Localize();
		lbl_HTP_Rocket.Text = "HTP_ROCKET".Localize();
		lbl_TapToCont.Text = "TTC".Localize();
	}

	public void Back()
	{
		// Unity defers Destroy until the end of the frame, so OnBack still runs on a live object.
		Destroy(gameObject);

		if (OnBack != null)
			OnBack();
	}
	
	private void OnBtn_InputEaterInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.TAP:
				SoundPlayer.Play(SoundPlayer.eGUISound.tap);
				Back();
				break;
		}
	}
	
}
