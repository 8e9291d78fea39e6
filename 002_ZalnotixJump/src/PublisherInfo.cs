// PublisherInfo: ad locations, store ids and the ad-network open flag. Ids are placeholders like the other SDK keys.
public static class PublisherInfo
{
    public const string chartboostMainMenu = "Main Menu";
    public const string chartboostEndlessResults = "Endless Results";
    public const string chartboostStarmap = "Starmap";
    public const string chartboostSagaResults = "Saga Results";

    public const string JACKPOT_ID = "YOUR_JACKPOT_LEADERBOARD_ID";

    private const int AchievementCount = 20;
    private const int AchievementLevels = 5;

    /// <summary>
    /// Play Games achievement id by [achievement id - 20, level].
    /// </summary>
    public static readonly string[,] AchievementIDs = CreateAchievementIDs();

    /// <summary>
    /// Set once the ad network's app-open request has succeeded.
    /// </summary>
    public static bool PlayHavenOpened;

    private static string[,] CreateAchievementIDs()
    {
        var ids = new string[AchievementCount, AchievementLevels];
        for (int i = 0; i < AchievementCount; i++)
        {
            for (int level = 0; level < AchievementLevels; level++)
                ids[i, level] = "YOUR_ACHIEVEMENT_ID_" + i + "_" + level;
        }
        return ids;
    }
}
