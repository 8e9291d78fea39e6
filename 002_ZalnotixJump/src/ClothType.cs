/// <summary>
/// ClothType
/// </summary>
public enum ClothType : byte
{
    Head = 0x00,
    Eye,
    Body,
    Legs,
    Foot,
    Back,
    Hand,
    /// <summary>
    /// Max is 7, the number of clothing slots, fit for array length or loops.
    /// </summary>
    Max
}
