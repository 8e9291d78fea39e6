/*
 * Fills one mode tile (endless, time trial or skill challenge) of a theme and switches the game to
 * that theme and mode when its button is tapped. A parent calls Set, which stores the theme and
 * mode that the tap handler later reads. An unlocked mode shows highscore and rank captions. Its
 * button is disabled and tinted orange when it is already the active theme and mode. A locked mode
 * disables and greys the button and shows the unlock mission with its progress.
 */
using System;
using UnityEngine;



public class ThemeModeGui : MonoBehaviour
{
	public Action OnCloseThemeSelect;
	
	public UIButton btn_Select;
	
	public PackedSprite pS_Pic;

	public SpriteText lbl_ModeName;
	public SpriteText lbl_HsScore;
	public SpriteText lbl_Hs;

	public SpriteText lbl_Rank;
	public SpriteText lbl_RankNo;

	//Locked
	public SpriteText lbl_M1;
	public SpriteText lbl_M1Progress;
	
	private ChallangeModes cMode;
	private ThemeIds themeId = ThemeIds.Earth;
	private void Awake()
	{
		btn_Select.SetInputDelegate(OnBtn_SelectInput);
	}
	
	public void Set(ThemeIds themeId, ChallangeModes mode, string modeName)
	{
		cMode = mode;
		this.themeId = themeId;
		
		lbl_ModeName.Text = modeName.Localize();
		
		// Reset on every call because the tile can be set again for another theme; the branches
		// below may disable or tint it again.
		btn_Select.controlIsEnabled = true;
		btn_Select.renderer.material.color = Color.white;
		
		var themeDef = ThemeStore.Themes[(byte)themeId];
		
		// Endless has no challenge entry, and the || short-circuits so it never reaches the
		// Challenges lookup, which maps the other modes by enum value minus one.
		if (cMode == ChallangeModes.Endless || themeDef.Challenges[(int)cMode-1].IsUnlocked())
		{
			lbl_Hs.Text = "HIGHSCORE".Localize()+":";
			lbl_Rank.Text = "RANK".Localize()+":";
			
			if (Froggy.Friends.GCAdapter != null && Froggy.Friends.GCAdapter.Me != null)
			{
			}
			else
			{
				lbl_HsScore.Text = "-";
				lbl_RankNo.Text = "-";
			}
			
			pS_Pic.SetState(1);
			
			if (Froggy.CurrentTheme.Id == themeId && Froggy.CurrentTheme.CurrentMode == mode)
			{
				btn_Select.controlIsEnabled = false;
				// Orange (1, about 0.5, 0) with input off marks the mode already being played.
				btn_Select.renderer.material.color = new Color(255.0f/255.0f,127.0f/255.0f,0.0f/255.0f);
			}
			
		}
		else
		{
			btn_Select.controlIsEnabled = false;
			
			// The challenge entry names the mission that unlocks it; progress shows as, for
			// example, "3 / 10".
			var mission = MissionSystem.MissionsById[themeDef.Challenges[(int)cMode-1].UnlockMission];
			
			lbl_M1.Text = mission.GetDescription();
			lbl_M1Progress.Color = Color.white;
			lbl_M1Progress.Text = mission.Progress.ToString() + " / " + mission.Goal.ToString();
			
			var g = 32.0f/255.0f;
			btn_Select.renderer.material.color = new Color(g,g,g);
		}
	}
	
#region "InputHandling"
	private void OnBtn_SelectInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		var changeOk = false;
		
		// ChangeTheme's result is negated, and the game restarts only when that negated value is
		// true. Endless closes the theme select only in that case, while both challenge modes
		// close it on every tap.
		switch(cMode)
		{
			case ChallangeModes.Endless:
				changeOk = !Froggy.ChangeTheme(themeId);
				Froggy.CurrentTheme.CurrentMode = ChallangeModes.Endless;
				Debug.Log("Current: "+Froggy.CurrentTheme.Id+" mode: "+Froggy.CurrentTheme.CurrentMode);
				if (changeOk)
				{
					Gamelogic.Instance.Restart();
					if (OnCloseThemeSelect != null)
						OnCloseThemeSelect();
				}
				break;
			case ChallangeModes.Challange1:
				changeOk = !Froggy.ChangeTheme(themeId);
				Froggy.CurrentTheme.CurrentMode = ChallangeModes.Challange1;
				Debug.Log("Current: "+Froggy.CurrentTheme.Id+" mode: "+Froggy.CurrentTheme.CurrentMode);
				if (changeOk)
				{
					Gamelogic.Instance.Restart();
				}
				if (OnCloseThemeSelect != null)
					OnCloseThemeSelect();
				break;
			case ChallangeModes.Challange2:
				changeOk = !Froggy.ChangeTheme(themeId);
				Froggy.CurrentTheme.CurrentMode = ChallangeModes.Challange2;
				Debug.Log("Current: "+Froggy.CurrentTheme.Id+" mode: "+Froggy.CurrentTheme.CurrentMode);
				if (changeOk)
				{
					Gamelogic.Instance.Restart();
				}
				if (OnCloseThemeSelect != null)
					OnCloseThemeSelect();
				break;
		}
	}
	
#endregion
}
