/*
 * Builds a string dictionary of parameters per call and passes it to FlurryAndroid.logEvent. A
 * tracked event is logged under its category's enum name, with the action, label and value as
 * parameters. Every screen view is logged under the single event name "View", with the view's enum
 * name as its parameter.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's screen views and tracked events; each one is handed to the Flurry plugin.
/// </summary>
public static class GA_Froggy
{
    public enum Category
    {
        Clothing,
        IAP,
        Puzzle,
        Slotmachine,
        WordGame
    }

    public enum Action
    {
        Buy,
        Completed,
        Gems,
        HaveAll,
        Jackpot,
        RestoreTransactions,
        Spin,
        WordComplete,
        WordRequest
    }

    public enum View
    {
        About,
        Achievements,
        ClothesMenu,
        Credits,
        GalaxyMapMenu,
        HowToPlay,
        IAP_ChallengeTickets,
        IAP_Coins,
        IAP_Gems,
        Languages,
        MainMenu,
        OptionsMenu,
        Shop,
        VoiceMakerMenu,
        WeeklyMission,
        WeeklyTournament
    }

    public static void TrackEvent(Category category, Action action, string label, long value = 0)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["action"] = action.ToString();
        parameters["label"] = label;
        // The invariant culture keeps the number's text the same whatever the device's locale.
        parameters["value"] = value.ToString(CultureInfo.InvariantCulture);
        // Events of one category share an event name and differ only in their parameters.
        FlurryAndroid.logEvent(category.ToString(), parameters);
    }

    public static void TrackView(View view)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["view"] = view.ToString();
        FlurryAndroid.logEvent("View", parameters);
    }
}
