/// <summary>
/// PassiveTypes
/// </summary>
public enum PassiveTypes : byte
{
    /// <summary>
    /// Max is 2, the count of passive upgrade kinds before it.
    /// </summary>
    PowerUpgrade = 0x00
    ,FroggyUpgrade
    ,Max
}
