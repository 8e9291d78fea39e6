/*
 * A mission that counts only while it is the active weekly mission, caps progress at Goal, and
 * sends changed progress to WeeklyMissionClient while a game is in the Start state. IsChanged
 * records whether progress moved since the last report that was sent. Saved user progress is read
 * and written only when onlineMission is true.
 */
using System;
using System.Xml;
using UnityEngine;

public class WeeklyMission : Mission
{
	public WeeklyMission()
		: base()
	{
	}

	public bool IsActive { get; set; }
	public bool IsChanged { get; private set; }
    [HideInInspector]
	public bool onlineMission = true;
	
	public override void SaveToXml(XmlNode node)
	{
		base.SaveToXml(node);
		node.AddAttribute("IW", true);
	}

	public override void IncrementProgress(int amount)
	{
		if (!IsActive)
		{
			return;
		}

		var oldProgress = (int)Progress;
		Progress += amount;

		if (Progress > Goal)
		{
			Progress = Goal;
		}

		var oldIsCompleted = IsCompleted;
		IsCompleted = Progress >= Goal;

        Debug.Log("oldProgress: " + oldProgress + " progress: " + (string)Progress);

		// Stays true across calls until ReportProgress actually sends.
		IsChanged = IsChanged || oldProgress != Progress;

        ReportProgress();

		if (!oldIsCompleted && IsCompleted)
		{
			OnCompleted();
		}
	}

	public override void SetProgress(int progress)
	{
		// Overwrites progress, even downward, without touching IsCompleted, IsChanged or
		// OnCompleted.
		Progress = progress;
	}

	public void ReportProgress()
	{
        Debug.Log("WeeklyMission.ReportProgress mid: " + Id + " progress: " + (string)Progress + " isChanged: " + IsChanged + " gamestate: " + (Gamelogic.Instance ? Gamelogic.Instance.GameState.ToString() : "none"));

		if (Gamelogic.Instance && Gamelogic.Instance.GameState == eGameState.Start && IsChanged)
		{
			WeeklyMissionClient.Instance.ReportProgress((int)Progress);
			IsChanged = false;
		}
	}

	public override void MergeUserDataFromXml(XmlNode node)
	{
		if (onlineMission)
		{
			base.MergeUserDataFromXml(node);
		}
	}

	public override void SaveUserDataToXml(XmlNode node)
	{
		if (onlineMission)
		{
			base.SaveUserDataToXml(node);
		}
	}
}
