/// <summary>
/// DeviceType
/// </summary>
public enum DeviceType : byte
{
    /// <summary>
    /// Tablet is zero, so an unset DeviceType field reads as Tablet.
    /// </summary>
    Tablet = 0x00
    ,Phone
}
