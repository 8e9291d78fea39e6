/*
 * Keeps a persisted play counter and a one-time reward flag in PlayerPrefs, and exposes the
 * component through a static Instance that Awake sets.
 */
using UnityEngine;

public class DataCollectionPlayhaven : MonoBehaviour
{
    public static DataCollectionPlayhaven Instance { get; private set; }

    private int playCount;
    public bool GotReward { get; private set; }

    private void Awake()
    {
        Instance = this;
        playCount = PlayerPrefs.GetInt("dc_playcount", 0);
        GotReward = PlayerPrefs.GetInt("dc_gotReward", 0) == 1;
    }

    public void RegisterNewGame()
    {
        // A stored count of -1 stops counting; nothing in this class writes -1 itself.
        if (playCount != -1)
        {
            playCount++;
            PlayerPrefs.SetInt("dc_playcount", playCount);
        }
    }

    public void ShowPopupIfNeeded()
    {
	}

    public void ShowPopup()
    {
    }

    private void OnPlayHavenRewardGiven(UpsightReward reward)
    {
        // The first reward of any kind sets and persists the flag, but only a reward named "gem"
        // adds its quantity to Froggy.Gems. Every later reward is ignored.
        if (!GotReward)
        {
            GotReward = true;
            PlayerPrefs.SetInt("dc_gotReward", 1);

            if (reward.name == "gem")
            {
                Froggy.Gems += reward.quantity;
                Froggy.Save();
            }
        }
    }
}
