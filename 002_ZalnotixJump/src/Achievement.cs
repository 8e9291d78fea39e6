/*
 * Tracks a five-tier achievement. Progress accumulates without a cap, and reaching the current
 * tier's Goal triggers OnCompleted. ClaimReward then pays gems and moves Goal to the next tier.
 * ReportProgress mirrors the state to Google Play Games: it sends a percentage for the current
 * tier and unlocks each lower tier, using IDs that GetID looks up by mission Id and level.
 */
using System.Xml;
using UnityEngine;

public class Achievement : Mission
{
	/// <summary>
	/// Gems paid for each tier, indexed by CurrentLevel; the five entries match the five Goals.
	/// </summary>
	public static readonly ProtectedInt[] Rewards = { (ProtectedInt)2, (ProtectedInt)5, (ProtectedInt)10, (ProtectedInt)20, (ProtectedInt)50};

	public ProtectedInt CurrentLevel { get; set; }
	public ProtectedInt[] Goals { get; set; }
	public bool CompletedAll { get; private set; }

	public Achievement()
	{
		Goals = new ProtectedInt[5];
	}

	public override void IncrementProgress(int amount)
	{
		// Unlike Mission.IncrementProgress, Progress is not capped here, so any excess still
		// counts once ClaimReward raises Goal.
		Progress += (ProtectedInt)amount;

		var oldIsCompleted = IsCompleted;
		IsCompleted = Progress >= Goal;

		if (!oldIsCompleted && IsCompleted)
		{
			OnCompleted();
		}

        ReportProgress();
	}

	protected override void OnCompleted()
	{
		base.OnCompleted();

        MenuManager.RunAction<MainMenu>(Screens.MainMenu, (menu) => menu.SetAchievementsBadge(MissionSystem.GetCompletedAchievementCount()));

        ReportProgress(GetID(),100);

        FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.AchievementCompleted);
    }

	public void ClaimReward()
	{
		if (!IsCompleted || CompletedAll)
		{
			return;
		}

		// For example, claiming at CurrentLevel 2 adds 10 gems, then Goal becomes Goals[3] and
		// IsCompleted is recomputed against it.
		Froggy.Gems += Rewards[CurrentLevel];

		if (CurrentLevel < 4)
		{
			CurrentLevel += 1;
			Goal = Goals[CurrentLevel];
			IsCompleted = Progress >= Goal;
            ReportProgress();
		}
		else
		{
			// Tier 4 is the last, so after its reward no further claims are paid and the
			// achievement drops out of GetCompletedAchievementCount.
			CompletedAll = true;
		}

		MenuManager.RunAction<MainMenu>(Screens.MainMenu, (m) => m.SetAchievementsBadge(MissionSystem.GetCompletedAchievementCount()));
	}

	public override void Reset()
	{
		Progress = 0;
		CurrentLevel = 0;
		Goal = Goals[CurrentLevel];
		IsCompleted = false;
		CompletedAll = false;
	}
	
	public void ReportProgress()
	{
        if(Gamelogic.Instance && Gamelogic.Instance.GameState == eGameState.Start )
        {
            // Percent of the current tier: Progress 15 of Goal 20 gives 75, and Clamp01 holds it
            // at 100 when Progress exceeds Goal.
            ReportProgress(GetID(),Mathf.Clamp01((float)Progress / (float)Goal) * 100);

            if (CurrentLevel > 0)
            {
                for (int level = CurrentLevel - 1; level >= 0; level--)
                {
                    ReportProgress(GetID(level), 100);
                }
            }
        }
	}

	public override void SaveToXml(XmlNode node)
	{
		base.SaveToXml(node);
		node.AddAttribute("IA", true);

		for (int i = 0; i < Goals.Length; i++)
		{
			node.AddAttribute("GLS" + i, (int)Goals[i]);
		}
	}

	public override void LoadFromXml(XmlNode node)
	{
		base.LoadFromXml(node);

		for (int i = 0; i < Goals.Length; i++)
		{
			Goals[i] = node.GetAttribute("GLS" + i, 0);
		}

		Goal = Goals[CurrentLevel];
	}

	public override void SaveUserDataToXml(XmlNode node)
	{
		base.SaveUserDataToXml(node);
		node.AddAttribute("CL", (int)CurrentLevel);
		node.AddAttribute("CA", CompletedAll);
	}

	public override void MergeUserDataFromXml(XmlNode node)
	{
		Progress = node.GetAttribute("P", 0);
		// A saved tier outside 0..4 is clamped, so 9 becomes 4 and Goals[CurrentLevel] stays in
		// range; unlike the base, Progress is not capped at Goal.
		CurrentLevel = Mathf.Clamp(node.GetAttribute("CL", 0), 0, Goals.Length - 1);
		CompletedAll = node.GetAttribute("CA", false);

		Goal = Goals[CurrentLevel];
		IsCompleted = Progress >= Goal;
	}

	//GoogleAPI
    public void ReportProgress(string ID, float progress)
    {
        UpdateManager.StartNewCoroutine(() =>
        {
            if (PlayGameServices.isSignedIn())
            {
                // A full 100 unlocks the achievement; any other value tops up the Play Games step
                // count by the difference between Progress and the steps already recorded there,
                // not by the percentage.
                if (progress == 100)
                {
                    PlayGameServices.unlockAchievement(ID, true);
                }
                else
                {
                    int completedSteps = 0;
                    var allMetadata = PlayGameServices.getAllAchievementMetadata();

                    if (allMetadata != null)
                    {
                        foreach (GPGAchievementMetadata metadata in allMetadata)
                        {
                            if (metadata.achievementId == ID)
                            {
                                completedSteps = metadata.completedSteps;
                                break;
                            }
                        }
                    }

                    PlayGameServices.incrementAchievement(ID, Progress.Value - completedSteps);
                }
            }
        });
    }
	// Get Id - Level
	public string GetID(int level = -1)
	{
		var id = string.Empty;

        if (level < 0)
        {
            level = CurrentLevel;
        }

        // Ids from 20 upward map to table rows, so Id 22 at level 1 reads row 2, column 1; pairs
        // outside the table give an empty string.
        int index = Id - 20;
        if (index >= 0 && index <= PublisherInfo.AchievementIDs.GetUpperBound(0) && level >= 0 && level <= PublisherInfo.AchievementIDs.GetUpperBound(1))
        {
            id = PublisherInfo.AchievementIDs[index, level];
        }

		return id;
	}
}
