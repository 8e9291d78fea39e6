/// <summary>
/// ChallangeModes
/// </summary>
public enum ChallangeModes : byte
{
    Endless = 0,
    Challange1,
    Challange2,
    Career,
    /// <summary>
    /// Max is 4, the count of modes before it; usable as an array size.
    /// </summary>
    Max
}
