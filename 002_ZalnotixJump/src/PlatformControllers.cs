/// <summary>
/// PlatformControllers
/// </summary>
public enum PlatformControllers : byte
{
    /// <summary>
    /// Values count up from Normal = 0; Max is 14, one past WormholeExit, equal to the number of
    /// controllers.
    /// </summary>
    Normal = 0x00
    ,Jumper
    ,PowerJumper
    ,Lowering
    ,Breaking
    ,OneTouch
    ,Debris
    ,Spike
    ,Wormhole
    ,ItemHolder
    ,Achievement
    ,Start
    ,Blink
    ,WormholeExit
    ,Max
}
