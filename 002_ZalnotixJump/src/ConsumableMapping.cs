/// <summary>
/// This enum holds the bought and stored item_ids of items that are burnt on application
/// </summary>
public enum ConsumableMapping
{
    /// <summary>
    /// Values are set explicitly, so reordering members keeps each item id unchanged.
    /// </summary>
    HeadStart = 117 ,
    HyperHeadStart = 118 ,
    AutoRocket = 119 ,
    DoubleCoins = 120 ,
    RubyHighScores = 121
}
