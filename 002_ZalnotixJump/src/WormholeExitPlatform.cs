// WormholeExitPlatform: landing on it inside the wormhole brings the character back out (clears Gamelogic.IsInWormhole) with a big jump.
public class WormholeExitPlatform : NormalPlatform
{
    public WormholeExitPlatform() : base(PlatformControllers.WormholeExit)
    {
    }

    protected override JumpModes Mode
    {
        get { return JumpModes.Big; }
    }

    protected override void Landed(PlatformBase platform)
    {
        Gamelogic.IsInWormhole = false;

        base.Landed(platform);
    }
}
