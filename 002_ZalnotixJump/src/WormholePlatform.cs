// WormholePlatform: landing on it throws the character into the wormhole (Gamelogic.toWormhole); passing it by counts as avoiding it.
public class WormholePlatform : NormalPlatform
{
    public WormholePlatform() : base(PlatformControllers.Wormhole)
    {
    }

    protected override JumpModes Mode
    {
        get { return JumpModes.Big; }
    }

    /// <summary>
    /// Inside a wormhole, or on the way into one, it is a plain big jump; Gamelogic does the
    /// switch and counts the use.
    /// </summary>
    protected override void Landed(PlatformBase platform)
    {
        if (!Gamelogic.IsInWormhole)
            Gamelogic.toWormhole = true;

        base.Landed(platform);
    }

    public override void OnInvisible(PlatformBase platform)
    {
        if (!Gamelogic.IsInWormhole && !Gamelogic.toWormhole && !Froggy.Died && platform.Trans.position.y < Froggy.Position.y)
            MissionSystem.IncrementProgress(MissionTypes.WormholeAvoid, 1);

        base.OnInvisible(platform);
    }
}
