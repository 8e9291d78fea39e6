/// <summary>
/// ParticleTypes
/// </summary>
public enum ParticleTypes : byte
{
    /// <summary>
    /// Byte values count up from 0, ending with Magnet at 7.
    /// </summary>
    PlatformPremanent = 0x00
    ,PlatformJump
    ,PlatformDestroy
    ,ItemPickup
    ,RocketWork
    ,RocketDestroy
    ,Wormhole
    ,Magnet
}
