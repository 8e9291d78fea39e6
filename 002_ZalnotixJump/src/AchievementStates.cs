/// <summary>
/// AchievementStates
/// </summary>
public enum AchievementStates : byte
{
    /// <summary>
    /// Byte-backed, so values must stay within 0 to 255; None is zero, the default.
    /// </summary>
    None = 0x00,
    FirstJump,
    SecoundJump
}
