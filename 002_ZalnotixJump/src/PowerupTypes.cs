/// <summary>
/// PowerupTypes
/// </summary>
public enum PowerupTypes
{
    /// <summary>
    /// Same order as in IngameItemTypes but different values: Rocket is 0 here, 3 there.
    /// </summary>
    Rocket = 0x00
    ,CoinMagnet
    ,Shield
    ,Balloon
    ,Parachute
    ,Net
}
