/// <summary>
/// Jump modes
/// </summary>
public enum JumpModes : byte
{
    /// <summary>
    /// Byte-backed and zero-based; Small is the value of an unset field.
    /// </summary>
    Small = 0x00,
    Normal,
    Middle,
    Big,
    Start,
    Shielded
}
