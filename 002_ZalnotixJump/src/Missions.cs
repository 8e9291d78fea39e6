/// <summary>
/// Missions
/// </summary>
public enum Missions
{
    /// <summary>
    /// Normal is zero, so an unset Missions field reads as a normal mission.
    /// </summary>
    Normal = 0x00
    ,Achievement
    ,Weekly
}
