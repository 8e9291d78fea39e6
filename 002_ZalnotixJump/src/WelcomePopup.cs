/*
 * Shows a welcome with a gem gift: Start fills the title and the button text. Tapping OK sets the
 * DidGotGems flag in SecurePlayerPrefs, adds the gift to Froggy.Gems and destroys the popup.
 */
using UnityEngine;
using System;

public class WelcomePopup : MonoBehaviour {
				
				//' object properties
				public UIButton 	btn_Ok = null;
				public SpriteText 	lbl_Welcome = null;
				
				/// <summary>
				/// The same Value is shown on the button and added on tap.
				/// </summary>
				ProtectedInt gemGift = 50;
				
				//' object oper
				void Awake () {
								// controls event bindings
								btn_Ok.SetInputDelegate(OnBtn_OkInput);
								
				}
				
				void Start(){
								lbl_Welcome.Text = "WELCOME".LocalizeFormatted("GAMENAME".Localize().ToUpper());
								btn_Ok.Text = '\u0085' + "\n" + gemGift.Value;
				}

				
				private void OnBtn_OkInput ( ref POINTER_INFO ptr ) {
								if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
												SoundPlayer.Play(SoundPlayer.eGUISound.tap);
												SecurePlayerPrefs.SetInt("DidGotGems", 1);
												Froggy.Gems += gemGift.Value;
												Destroy(gameObject);
								}	
				}
}
