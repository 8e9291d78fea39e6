/*
 * A mission tied to one theme, stored as P with None as the default, which the factory uses for
 * several mission types; increments and absolute progress count only for that theme.
 */
using System.Xml;
using UnityEngine;

public class MissionOnTheme : Mission
{

	public MissionOnTheme()
		: base()
	{
	}

	public ThemeIds ThemeId { get; set; }

	public override void SaveToXml(XmlNode node)
	{
		base.SaveToXml(node);
		node.AddAttribute("P", ThemeId.ToString(), ThemeIds.None.ToString());
	}

	public override void LoadFromXml(XmlNode node)
	{
		base.LoadFromXml(node);
		ThemeId = (ThemeIds)System.Enum.Parse(typeof(ThemeIds), node.GetAttribute("P", ThemeIds.None.ToString()));
	}

	public override void IncrementProgress(ThemeIds param, int amount)
	{
		if (ThemeId == param)
		{
			base.IncrementProgress(amount);
		}
	}

	/// <summary>
	/// Absolute values only raise progress, as in Mission.SetProgress.
	/// </summary>
	public override void SetProgress(ThemeIds param, int amount)
	{
		if (ThemeId == param)
		{
			base.SetProgress(amount);
		}
	}
}
