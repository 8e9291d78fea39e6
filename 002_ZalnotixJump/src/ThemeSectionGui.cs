/*
 * Shows one theme's name and its three mode tiles, and routes back presses. Set fills the title,
 * gives each tile its mode and label key, and points the device back button at Back, which
 * forwards to OnBack.
 */
using UnityEngine;
using System;



public class ThemeSectionGui : MonoBehaviour
{
	public Action OnCloseThemeSelect;
	public Action OnBack;
	
	public UIButton btn_Back;
	
	public SpriteText lbl_ThemeName;
	
	public ThemeModeGui mode_endless;
	public ThemeModeGui mode_time;
	public ThemeModeGui mode_skill;
	
	public ThemeIds ShownThemeId
	{
		get;private set;
	}
	
	private void Awake()
	{
		ShownThemeId = ThemeIds.None;
		
		btn_Back.SetInputDelegate(OnBtn_BackInput);
		
		GuiManagerExtra.OnBackPressed = OnBack;
		
		// Delegates are copied by value, so the tiles only get an OnCloseThemeSelect that was
		// assigned before this Awake ran.
		mode_endless.OnCloseThemeSelect = OnCloseThemeSelect;
		mode_time.OnCloseThemeSelect = OnCloseThemeSelect;
		mode_skill.OnCloseThemeSelect = OnCloseThemeSelect;
	}
	
	private void Start()
	{
	}
	
	public void Set(ThemeIds themeId)
	{
		
		// Back reads OnBack when it is invoked, so an OnBack assigned later still takes effect.
		GuiManagerExtra.OnBackPressed = Back;
		
		ShownThemeId = themeId;
		
		lbl_ThemeName.Text = ThemeStore.Themes[(byte)ShownThemeId].Name.Localize().ToUpper();
		mode_endless.Set(themeId, ChallangeModes.Endless, "ENDLESS");
		mode_time.Set(themeId, ChallangeModes.Challange1, "TIMETRIAL");
		mode_skill.Set(themeId, ChallangeModes.Challange2, "SKILLCHALLENGE");
	}
	
	private void Back()
	{
		if (OnBack != null)
			OnBack();
	}
	
#region "InputHandling"
	private void OnBtn_BackInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		Back();
	}
#endregion
}
