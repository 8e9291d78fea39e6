/*
 * Defines the base mission, which keeps Progress toward Goal, reads its definition and user
 * progress from XML, and raises OnCompleted once when Progress first reaches Goal. A factory
 * alongside it picks the subclass for a mission kind. The typed IncrementProgress and SetProgress
 * overloads do nothing here. Subclasses override the overload matching their parameter and forward
 * to the int version only when the parameter is their own, so callers can send any event to every
 * mission of a type. Missions compare by Id.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class Mission : IComparable, IComparable<Mission>, IComparer<Mission>
{
	public int Id { get; set; }
	public MissionTypes Type { get; set; }
	public string Description { get; set; }
	public bool IsCompleted { get; set; }
	public bool IsSession { get; set; }

	public ProtectedInt Progress { get; set; }
	public ProtectedInt Goal { get; set; }

	public bool IsAchievement { get; protected set; }
	public bool IsWeekly { get; protected set; }
    public int LocaleDescIdx { get; set; }

	public virtual void SaveToXml(XmlNode node)
	{
		node.AddAttribute("I", Id, 1);
		node.AddAttribute("D", Description);
		node.AddAttribute("IS", IsSession);
		node.AddAttribute("G", (int)Goal);
	}

	public virtual void LoadFromXml(XmlNode node)
	{	
		Id = node.GetAttribute("I", 1);
		Description = node.GetAttribute("D");
		IsSession = node.GetAttribute("IS", false);
		Goal = node.GetAttribute("G", 0);
	}

	public virtual void MergeUserDataFromXml(XmlNode node)
	{
		// Saved progress above the current Goal is cut down to Goal before completion is derived.
		Progress = Math.Min(node.GetAttribute("P", 0), Goal);
		IsCompleted = Progress >= Goal;
	}

	public virtual void SaveUserDataToXml(XmlNode node)
	{
		node.AddAttribute("I", Id, 1);
		node.AddAttribute("P", (int)Progress);
	}

	public virtual bool NeedToSaveUserData()
	{
		// Missions with zero progress are left out of the saved user data.
		return Progress != 0;
	}

	public virtual string GetDescription()
	{
		return string.Format(Description.Localize(), Goal);
	}

	public virtual void Reset()
	{
		Progress = 0;
	}

	public void IncrementProgress()
	{
		IncrementProgress(1);
	}

	public virtual void IncrementProgress(int amount)
	{
		// Progress is capped at Goal: with Progress 8 and Goal 10, an amount of 5 adds only 2,
		// ending at 10.
		Progress += Progress + amount > Goal ? Goal - Progress : amount;

		var oldIsCompleted = IsCompleted;
		IsCompleted = Progress >= Goal;
       
		// OnCompleted fires only on the change to completed, not on later increments.
		if (!oldIsCompleted && IsCompleted)
		{
			OnCompleted();
		}
	}

	public virtual void IncrementProgress(int param, int amount)
	{
	}

	public virtual void IncrementProgress(ThemeIds param, int amount)
	{
	}

	public virtual void IncrementProgress(Items.Features param, int amount)
	{
	}

	public virtual void IncrementProgress(ResourceTypes param, int amount)
	{
	}

	public virtual void IncrementProgress(PowerupTypes param, int amount)
	{
	}

	public virtual void IncrementProgress(PlatformControllers param, int amount)
	{
	}

	public virtual void SetProgress(int progress)
	{
		// Only moves forward, and goes through IncrementProgress so the cap and the completion
		// event apply; setting 7 from Progress 3 increments by 4, while setting 2 does nothing.
		if (Progress < progress)
		{
			IncrementProgress(progress - Progress);
		}
	}

	public virtual void SetProgress(ThemeIds param, int amount)
	{
	}

	public virtual void SetProgress(Items.Features param, int amount)
	{
	}

	public virtual void SetProgress(ResourceTypes param, int amount)
	{
	}

	public virtual void SetProgress(PowerupTypes param, int amount)
	{
	}

	public virtual void SetProgress(PlatformControllers param, int amount)
	{
	}

	protected virtual void OnCompleted() { }

	public int CompareTo(Mission other)
	{
		// Orders by Id, so Id 3 against Id 7 gives -4.
		return Id - other.Id;
	}

	public int Compare(Mission x, Mission y)
	{
		return x.CompareTo(y);
	}

	public int CompareTo(object obj)
	{
		var other = obj as Mission;
		if (other == null)
		{
			// This mission sorts before any object that is not a Mission.
			return -1;
		}

		return CompareTo(other);
	}
}

public static class MissionFactory
{
	/// <summary>
	/// Next Id to hand out; MissionSystem.LoadImpl raises it past every loaded Id.
	/// </summary>
	internal static int LastId = 1;

	public static Mission Create(MissionTypes type, Missions missionType)
	{
		Mission mission = null;

		switch (missionType)
		{
			case Missions.Normal:
				switch (type)
				{
					case MissionTypes.PlayOnTheme:
						mission = new MissionOnTheme();
						break;
					case MissionTypes.Collect:
						mission = new CollectMission();
						break;
					case MissionTypes.CollectThemeResource:
						mission = new MissionOnTheme();
						break;
					case MissionTypes.ReachHeightOnTheme:
						mission = new MissionOnTheme();
						break;
					case MissionTypes.Collection:
						mission = new MissionOnTheme();
						break;
					case MissionTypes.CollectPowerup:
						mission = new CollectPowerupMission();
						break;
                    case MissionTypes.JumpOnPlatform:
                        mission = new JumpOnPlatformMission();
                        break;
                    case MissionTypes.FeatureValue:
                        mission = new FeatureValueMission();
                        break;
                    default:
						mission = new Mission();
						break;
				}
				break;
			case Missions.Achievement:
				switch (type)
				{
                    case MissionTypes.JumpOnPlatform:
                        mission = new JumpOnPlatformAchievement();
                        break;
                    case MissionTypes.ConsumeItem:
                        mission = new ConsumeItemAchievement();
                        break;
                    default:
                        mission = new Achievement();
						break;
				}
				break;
			case Missions.Weekly:
				switch (type)
				{
					case MissionTypes.Collect:
						mission = new WeeklyMission();
						break;
					default:
						mission = new WeeklyMission();
						break;
				}
				break;
		}

		mission.Id = LastId++;
		mission.Type = type;

		return mission;
	}
}
