/*
 * Holds every loaded mission in static lookups by Id, by type, by session flag and by achievement
 * and weekly kind, and routes game events to them. Load fetches the mission definitions as XML
 * from the server, falling back to the bundled Missions resource, and LoadImpl rebuilds all
 * lookups from that XML. MergeUserDataFromXml then applies saved progress by Id, and only after
 * that merge will SaveUserDataToXml write progress back. IncrementProgress and SetProgress send an
 * event to every mission of a type, and each mission filters by its own parameter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class MissionSystem
{
	/// <summary>
	/// Set once saved progress has been merged; saving waits for it so that unmerged state does not
	/// replace the saved file.
	/// </summary>
	private static bool Merged;

	/// <summary>
	/// Keyed by the MissionTypes value cast to byte.
	/// </summary>
	private static Dictionary<byte, List<Mission>> MissionsByType = new Dictionary<byte, List<Mission>>();
	public static Dictionary<int, Mission> MissionsById = new Dictionary<int, Mission>();
	private static List<Mission> SessionMissions = new List<Mission>();
	public static List<Achievement> Achievements = new List<Achievement>();
	public static List<WeeklyMission> WeeklyMissions = new List<WeeklyMission>();

    public static WeeklyMission ActiveWeeklyMission { get; set; }

    public static void Load(Action onFinished, bool forceResource = false)
    {
        if (forceResource)
        {
            // Loads synchronously from the bundled resource and calls onFinished right away.
            XmlHelper.LoadResource(LoadImpl, "Missions");
            if (onFinished != null)
            {
                onFinished();
            }
        }
        else
        {
            Debug.Log("MissionSystem Async Request - " + System.DateTime.Now.ToString());
            WWWClient.SendAsync(string.Format("{0}/66E0A6C2D1FC1EFFE326D18C2BE8A6BD.xml", DBAdapter.ServerAddress), req => {
                // Stays true if the request fails or the downloaded XML throws while loading, so
                // either case falls back to the resource.
                bool loadFromResource = true;
                if (req.WWW.Success)
                {
                    try
                    {
                        Debug.Log("End Request - Xml donwloaded. " + System.DateTime.Now.ToString());
                        XmlHelper.LoadXml(LoadImpl, req.WWW.response.bytes);
                        loadFromResource = false;
                    }
                    catch
                    { }
                }

                if (loadFromResource)
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("End Request - Missions loading from resource. " + System.DateTime.Now.ToString());
                    }
                    XmlHelper.LoadResource(LoadImpl, "Missions");
                }

                // onFinished runs after whichever source was used.
                if (onFinished != null)
                {
                    onFinished();
                }
            }, false);
        }
    }

	private static void LoadImpl(XmlDocument doc)
	{
		var node = doc["R"];

		// Without an R root, the existing lookups are kept as they are.
		if (node == null)
		{
			return;
		}

		// All lookups are cleared together so that a reload keeps no missions from an earlier
		// definition set.
		MissionsById.Clear();
		MissionsByType.Clear();
		SessionMissions.Clear();
		Achievements.Clear();
		WeeklyMissions.Clear();

		foreach (XmlNode typeNode in node.ChildNodes)
		{
			var typeStr = typeNode.GetAttribute("T", MissionTypes.Collect.ToString());

			// Unknown type names are logged and their whole group is skipped; a missing T defaults
			// to Collect.
			if (!Enum.IsDefined(typeof(MissionTypes), typeStr))
			{
				Debug.Log("Can't find MissionType: " + typeStr);
				continue;
			}

			var type = (MissionTypes)Enum.Parse(typeof(MissionTypes), typeStr);
			var missions = new List<Mission>();

			// Add throws if two groups share a type, and MissionsById.Add below throws on a
			// repeated Id.
			MissionsByType.Add((byte)type, missions);

			foreach (XmlNode missionNode in typeNode.ChildNodes)
			{
				var isAchievement = missionNode.GetAttribute("IA", false);
				var isWeekly = missionNode.GetAttribute("IW", false);

				// IA takes precedence over IW when both are set.
				var mission = MissionFactory.Create(type, isAchievement ? Missions.Achievement : (isWeekly ? Missions.Weekly : Missions.Normal));
				mission.LoadFromXml(missionNode);

				missions.Add(mission);
				MissionsById.Add(mission.Id, mission);

				if (mission.IsSession)
				{
					SessionMissions.Add(mission);
				}

				if (isAchievement)
				{
					Achievements.Add(mission as Achievement);
				}

				if (isWeekly)
				{
					WeeklyMissions.Add(mission as WeeklyMission);
				}

				// Keeps LastId above every loaded Id so that missions the factory creates later
				// get fresh Ids.
				if (mission.Id >= MissionFactory.LastId)
				{
					MissionFactory.LastId = mission.Id + 1;
				}
			}
		}

		// Sorted by Id through Mission's IComparable implementation.
		WeeklyMissions.Sort();
	}

	public static void MergeUserDataFromXml()
	{
		XmlHelper.Load(doc =>
		{
			var node = doc["R"];

			foreach (XmlNode missionNode in node.ChildNodes)
			{
				var id = missionNode.GetAttribute("I", 1);
				
				Mission mission;
				// Saved entries whose Id is not among the loaded definitions are ignored.
				if (MissionsById.TryGetValue(id, out mission))
				{
					mission.MergeUserDataFromXml(missionNode);
				}
			}
		}, "MissionData");

		Merged = true;
	}

	public static void SaveUserDataToXml()
	{
		if (Merged && MissionsById != null && MissionsById.Count > 0)
		{
            XmlHelper.Save(SaveUserDataToXmlImpl, "MissionData");
		}
	}

	private static void SaveUserDataToXmlImpl(XmlDocument doc)
	{
		var node = doc.AddElement("R");

		foreach (var item in MissionsById)
		{
			// Only missions reporting NeedToSaveUserData get an M element.
			if (item.Value.NeedToSaveUserData())
			{
				item.Value.SaveUserDataToXml(node.AddElement("M"));
			}
		}
	}

	public static void IncrementProgress(MissionTypes type, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
                missions[i].IncrementProgress(amount);
			}
		}
	}

	/// <summary>
	/// Typed overloads reach every mission of the type; each mission's own override decides whether
	/// the parameter is its target, and the base Mission ignores it.
	/// </summary>
	public static void IncrementProgress(MissionTypes type, int param, int amount)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(param, amount);            
            }
		}
	}

	public static void IncrementProgress(MissionTypes type, ThemeIds theme, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(theme, amount);            
            }
		}
	}

	public static void IncrementProgress(MissionTypes type, Items.Features feature, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(feature, amount);
			}
		}
	}

	public static void IncrementProgress(MissionTypes type, ResourceTypes resource, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(resource, amount);
			}
		}
	}

	public static void IncrementProgress(MissionTypes type, PowerupTypes powerup, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(powerup, amount);
			}
		}
	}

	public static void IncrementProgress(MissionTypes type, PlatformControllers platform, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].IncrementProgress(platform, amount);
			}
		}
	}

    // SetProgress

	public static void SetProgress(MissionTypes type, int amount)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				// On a plain mission SetProgress only raises progress, while on a WeeklyMission it
				// overwrites it.
				missions[i].SetProgress(amount);
			}
		}
	}

	public static void SetProgress(MissionTypes type, ThemeIds theme, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].SetProgress(theme, amount);
			}
		}
	}

	public static void SetProgress(MissionTypes type, Items.Features feature, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].SetProgress(feature, amount);
			}
		}
	}

	public static void SetProgress(MissionTypes type, ResourceTypes resource, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].SetProgress(resource, amount);
			}
		}
	}

	public static void SetProgress(MissionTypes type, PowerupTypes powerup, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].SetProgress(powerup, amount);
			}
		}
	}

	public static void SetProgress(MissionTypes type, PlatformControllers platform, int amount = 1)
	{
		List<Mission> missions;

		if (MissionsByType.TryGetValue((byte)type, out missions))
		{
			for (int i = 0; i < missions.Count; i++)
			{
				missions[i].SetProgress(platform, amount);
			}
		}
	}

	public static void Reset()
	{
		for (int i = 0; i < SessionMissions.Count; i++)
		{
			var mission = SessionMissions[i];

			// Completed session missions keep their progress, and only unfinished ones restart
			// through Reset.
			if (!mission.IsCompleted)
			{
				mission.Reset();
			}
		}
	}

	public static void ActivateWeeklyMission(int id, int progress, bool online)
    {
        if (ActiveWeeklyMission != null)
        {
            // Activating the current mission again just refreshes its progress and online flag.
            if (ActiveWeeklyMission.Id == id)
            {
                ActiveWeeklyMission.SetProgress(progress);
                ActiveWeeklyMission.onlineMission = online;
                return;
            }
            ActiveWeeklyMission.IsActive = false;
        }

		if (WeeklyMissions != null)
        {
			for (int i = 0; i < WeeklyMissions.Count; i++)
			{
				// The assignment inside the condition sets IsActive on each mission scanned, false
				// until the matching Id, where the loop stops.
				if (WeeklyMissions[i].IsActive = (WeeklyMissions[i].Id == id))
                {
					WeeklyMissions[i].SetProgress(progress);
                    WeeklyMissions[i].onlineMission = online;
                    ActiveWeeklyMission = WeeklyMissions[i];
                    break;
                }
			}
		}
	}
    public static void ReportProgresses()
    {
        if (ActiveWeeklyMission != null)
        {
            // The active weekly mission sends only if it changed since its last report.
            ActiveWeeklyMission.ReportProgress();
        }

        // Report Achievements
        if (Achievements != null)
        {
            for (int i = 0; i < Achievements.Count; i++)
            {
                // Achievements without progress are not reported.
                if (Achievements[i].Progress > 0)
                {
                    Achievements[i].ReportProgress();
                }
            }
        }
    }

    public static int GetCompletedAchievementCount()
    {
        var count = 0;

        if (Achievements != null)
        {
            for (int i = 0; i < Achievements.Count; i++)
            {
                var ach = Achievements[i];
                // Counts tiers ready to claim, meaning completed but not past the last reward;
                // this is the number the main menu badge shows.
                if (ach.IsCompleted && !ach.CompletedAll)
                {
                    count++;
                }
            }
        }

        return count;
    }
}
