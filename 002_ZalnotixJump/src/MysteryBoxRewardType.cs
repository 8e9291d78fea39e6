/// <summary>
/// MysteryBoxRewardType
/// </summary>
public enum MysteryBoxRewardType : byte
{
    /// <summary>
    /// Byte values count up one per member, from Coin = 0 to NoReward = 12.
    /// </summary>
    Coin = 0x00
    ,Gem
    ,Puzzle
    ,Resource
    ,WordGameComplete
    ,WordGameNewWord
    ,ChallangeTicket
    ,HeadStart
    ,HyperHeadStart
    ,AutoRocket
    ,DoubleCoins
    ,Jackpot
    ,NoReward
}
