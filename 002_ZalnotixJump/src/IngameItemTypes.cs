/// <summary>
/// IngameItemTypes
/// </summary>
public enum IngameItemTypes : byte
{
    Coin = 0x00,
    Ruby,
    Gem,
    Rocket,
    CoinMagnet,
    Shield,
    Balloon,
    Parachute,
    Net,
    MsyteryBox,
    Resource,
    CollectionItem,
    WordGameCharacter,
    ChallengeTicket,
    Die,
    /// <summary>
    /// Max is 15, one past Die, so it equals the number of item types before it.
    /// </summary>
    Max
}
