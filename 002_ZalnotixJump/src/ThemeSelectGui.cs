/*
 * Builds the theme list screen: one scroll row per theme, a section panel for the chosen theme,
 * and a close button. Tapping a row shows that theme's section if the theme is unlocked. Back can
 * be reached from the close button or from the section; it destroys this screen and then calls
 * OnBack.
 */
using UnityEngine;
using System;



public class ThemeSelectGui : MonoBehaviour
{
	public Action OnBack;
	
	public SpriteText lbl_Title;
	
	public UIButton btn_Close;
	
	public UIScrollList sL_Themes;
	public GameObject pLiThemeItem;
	
	public ThemeSectionGui themeSectionGui;
	public GameObject themeSection;
	
	private void Awake()
	{
		themeSection.SetActive(false);
		
		btn_Close.SetInputDelegate(OnBtn_CloseInput);
		
		themeSectionGui.OnCloseThemeSelect = Back;
		
		// One row per theme; a tap shows that theme's section.
		foreach (Theme theme in ThemeStore.Themes)
		{
			if (theme == null)
				continue;
			GameObject item = Instantiate(pLiThemeItem) as GameObject;
			sL_Themes.AddItem(item);
			poUpListItem row = item.GetComponent<poUpListItem>();
			row.Set((int)theme.Id, theme.Name.Localize().ToUpper(), theme.Resources);
			row.OnSelect = id => OnThemeSelected((ThemeIds)id);
		}
		
		// Earth's section is shown at start, provided Earth is unlocked.
		OnThemeSelected(ThemeIds.Earth);
	}
	
	private void Start()
	{
		lbl_Title.Text = "THEMESELECT".Localize();
	}
	
	private void OnThemeSelected(ThemeIds selectedTheme)
	{
		// Locked themes are ignored, and the section already shown stays.
		if (ThemeStore.Themes[(byte)selectedTheme].IsUnlocked())
		{
			themeSection.SetActive(true);
			themeSectionGui.Set(selectedTheme);
			themeSectionGui.OnBack = Back;
		}
	}
	
	private void Back()
	{
		// Unity defers Destroy to the end of the frame, so OnBack still runs on a live object.
		Destroy(gameObject);
		if (OnBack != null)
			OnBack();
	}
	
#region "InputHandling"
	private void OnBtn_CloseInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
			return;
		
		Back();
	}
#endregion
}
