/*
 * Logs analytics events through the Flurry Android plugin, each one under the text name of a
 * CustomEvents member or under a fixed name. A bare event is sent with an empty parameter
 * dictionary. The parameterized event carries a single entry keyed by its ParamType name. Every
 * value is turned into text in invariant culture before logging, and TransactionInUSD sends price
 * and quantity under its own event name.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's analytics events; each one is handed to the Flurry plugin.
/// </summary>
public static class FroggyAnalitics
{
    /// <summary>
    /// The member names are the logged event names, so renaming one changes what is reported.
    /// </summary>
    public enum CustomEvents
    {
        AchievementCompleted,
        BUTTON8,
        BUTTON9,
        BUTTON10,
        BUTTON11,
        BUTTON12,
        BUTTON14,
        BuyForCoin,
        BuyForGem,
        CHANGE_LANG,
        CL_GemRushIn,
        ClassicPurchase,
        FB_LOGIN,
        FirstStart,
        Gem_Purchase_IAP1,
        Gem_Purchase_IAP2,
        Gem_Purchase_IAP3,
        Gem_Purchase_IAP4,
        Gem_Purchase_IAP5,
        Gem_Purchase_IAP6,
        HOW_TO_PLAY,
        MainMenuFromMission,
        MapFromMission,
        NextDay,
        RestartMission,
        SOCIAL_INVITE_BUTTON,
        SOUND_OPTIONS,
        Shop_Coin_Boost_Buy_IAP,
        Shop_Coin_Purchased_Premium,
        Shop_Gem_Boost_Purchase_IAP,
        Shop_Item_Purchased_Premium,
        Shop_Purchase_Cancel,
        Shop_Ticket_Purchased_Premium,
        WT_InviteFriends,
        WeeklyMissionCompleted,
        WeeklyPril,
        WordGameDailyMemoryCompleted,
        ce_jackpot_isle,
        ce_slotmachine,
        tutorial_end
    }

    public enum ParamType
    {
        ACTION,
        Coin,
        Gem,
        PurchaseStatus,
        Type_Int
    }

    public static void CustomEvent(CustomEvents customEvent)
    {
        FlurryAndroid.logEvent(customEvent.ToString(), new Dictionary<string, string>());
    }

    /// <summary>
    /// The value is a string or a game number (ProtectedInt); it is logged as its text.
    /// </summary>
    public static void CustomEvent(CustomEvents customEvent, ParamType paramType, object value)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Invariant culture writes a number such as 1.5 with a dot whatever the device locale is;
        // a null value becomes an empty string.
        parameters[paramType.ToString()] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
        FlurryAndroid.logEvent(customEvent.ToString(), parameters);
    }

    public static void TransactionInUSD(float price, int quantity)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // A price of 0.99 is sent as "0.99" on any locale.
        parameters["price"] = price.ToString(CultureInfo.InvariantCulture);
        parameters["quantity"] = quantity.ToString(CultureInfo.InvariantCulture);
        FlurryAndroid.logEvent("TransactionInUSD", parameters);
    }
}
