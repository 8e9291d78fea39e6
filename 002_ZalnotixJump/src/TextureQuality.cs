/// <summary>
/// TextureQuality
/// </summary>
public enum TextureQuality : byte
{
    /// <summary>
    /// High is zero, so an unset TextureQuality field selects high quality.
    /// </summary>
    High = 0x00
    ,Mid
}
