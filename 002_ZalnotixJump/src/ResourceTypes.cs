/// <summary>
///  ResourceTypes
/// </summary>
public enum ResourceTypes
{
    /// <summary>
    /// Coin is zero, so an unset ResourceTypes field reads as Coin.
    /// </summary>
    Coin = 0x00
    ,Ruby
    ,Gem
    ,ThemeResource
    ,Powerup
    ,ChallangeTicket
}
