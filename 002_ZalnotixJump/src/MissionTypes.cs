/// <summary>
/// MissionTypes
/// </summary>
public enum MissionTypes : byte
{
    /// <summary>
    /// Byte values count up from Play = 0, so each member's value is its position in the list,
    /// ending with Max = 30 just after PlayMinTenThousand; inserting a member shifts every later
    /// value.
    /// </summary>
    Play = 0x00
    ,PlayOnTheme
    ,Collect
    ,CollectThemeResource
    ,ReachScore
    ,ReachScoreOnTheme
    ,ReachHeight
    ,ReachHeightOnTheme
    ,Collection
    ,UpgradeFroggy
    ,UseRocket
    ,UseAutoRocket
    ,UseShield
    ,CollectPowerup
    ,MysteryBox
    ,WormholeUsed
    ,WormholeAvoid
    ,Wordgame
    ,JumpOnPlatform
    ,JumpOnMovingPlatform
    ,DebrisNearMiss
    ,FeatureValue
    ,MaximizeFroggyUpgrade
    ,MaximizePowerUpgrade
    ,ConsumeItem
    ,SuperMysteryBox
    ,BuyCostume
    ,WordgameLetter
    ,WeeklyMission
    ,PlayMinTenThousand
    ,Max
}
