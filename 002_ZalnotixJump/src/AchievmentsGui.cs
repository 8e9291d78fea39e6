/*
 * Builds the achievements list panel. Awake publishes the scroll list through the static
 * SL_ACHIEVMENTS field. Start adds one item per achievement from MissionSystem, adding nothing
 * when that collection is null, raises OnCeated, then sets the localized uppercase column
 * headings.
 */
using UnityEngine;
using System;

public class AchievmentsGui : MainMenuPanelCommon {

	public static UIScrollList SL_ACHIEVMENTS;
	public UIScrollList sL_Achievments;
	public GameObject pLiAchItem;
	public SpriteText lbl_level;
	public SpriteText lbl_goal;
	public SpriteText lbl_reward;

	private void Awake()
	{
		SL_ACHIEVMENTS = sL_Achievments;
	}

	private void Start()
	{
		if(MissionSystem.Achievements != null)
		{
			foreach (Achievement ach in MissionSystem.Achievements) 
			{
				AddAch(ach);
			}
		}

		if(OnCeated != null)
			OnCeated();

		lbl_level.Text = "LEVEL".Localize().ToUpper();
		lbl_goal.Text = "GOAL".Localize().ToUpper();
		lbl_reward.Text = "REWARD".Localize().ToUpper();
	}

	private void AddAch(Achievement ach)
	{
		// Each item is cloned from the prefab, given its achievement, then added to the list.
		GameObject item = Instantiate(pLiAchItem) as GameObject;
		LiAchievment liAch = item.GetComponent<LiAchievment>();
		liAch.SetAchievement(ach);
		sL_Achievments.AddItem(item);
	}
}
