// Stand-in for the Prime31 Google Play Game Services plugin: sign-in from ZALNOTIX_PLAYER, achievements and scores kept in memory, screens only logged.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class PlayGameServices
{
    static SignInSetting player;
    static readonly Dictionary<string, GPGAchievementMetadata> achievements = new Dictionary<string, GPGAchievementMetadata>();
    static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

    /// <summary>
    /// The flag is ignored here, so nothing changes what gets logged.
    /// </summary>
    public static void enableDebugLog(bool shouldEnable)
    {
    }

    public static void authenticate()
    {
        SignInSetting setting = SignInSetting.Read();
        PluginDispatcher.Post(() => {
            player = setting;
            if (setting != null)
                GPGManager.RaiseAuthenticationSucceeded(setting.Id);
            else
                GPGManager.RaiseAuthenticationFailed("No player is set in " + SignInSetting.Variable);
        });
    }

    public static void attemptSilentAuthentication()
    {
        authenticate();
    }

    public static bool isSignedIn()
    {
        return player != null;
    }

    public static GPGPlayerInfo getLocalPlayerInfo()
    {
        if (player == null)
            return null;
        return new GPGPlayerInfo { name = player.Name, avatarUrl = string.Empty, avatarUrlHiRes = string.Empty };
    }

    public static void reloadAchievementAndLeaderboardData()
    {
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        Achievement(achievementId).unlocked = true;
    }

    public static void incrementAchievement(string achievementId, int numSteps)
    {
        // The steps here are neither capped at a total nor ever unlock the achievement, whereas
        // Google Play stops counting at the total and then unlocks it.
        Achievement(achievementId).completedSteps += numSteps;
    }

    public static List<GPGAchievementMetadata> getAllAchievementMetadata()
    {
        return new List<GPGAchievementMetadata>(achievements.Values);
    }

    // The best score sent to each leaderboard is kept.
    public static void submitScore(string leaderboardId, long score)
    {
        long best;
        // A higher score always counts as better here, whereas a Google Play leaderboard can be
        // set so that lower scores rank first.
        if (!scores.TryGetValue(leaderboardId, out best) || score > best)
            scores[leaderboardId] = score;
    }

    public static void showAchievements()
    {
        Debug.Log("Google Play achievements screen not shown");
    }

    public static void showLeaderboards()
    {
        Debug.Log("Google Play leaderboards screen not shown");
    }

    static GPGAchievementMetadata Achievement(string achievementId)
    {
        GPGAchievementMetadata metadata;
        if (!achievements.TryGetValue(achievementId, out metadata))
            achievements[achievementId] = metadata = new GPGAchievementMetadata { achievementId = achievementId };
        return metadata;
    }
}

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<string> authenticationFailedEvent;

    internal static void RaiseAuthenticationSucceeded(string playerId)
    {
        if (authenticationSucceededEvent != null)
            authenticationSucceededEvent(playerId);
    }

    internal static void RaiseAuthenticationFailed(string error)
    {
        if (authenticationFailedEvent != null)
            authenticationFailedEvent(error);
    }
}

public class GPGAchievementMetadata
{
    public string achievementId;
    public int completedSteps;
    public bool unlocked;
}

public class GPGPlayerInfo
{
    public string name;
    public string avatarUrl;
    public string avatarUrlHiRes;
}
