/// <summary>
/// ShieldDirection
/// </summary>
public enum ShieldDirection : byte
{
    /// <summary>
    /// Down is zero, so an unset ShieldDirection field points down.
    /// </summary>
    Down = 0x00
    ,Up
}
