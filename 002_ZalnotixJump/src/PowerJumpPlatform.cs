// PowerJumpPlatform: a power jumper giving a big jump, counted for the jumper goal.
public class PowerJumpPlatform : NormalPlatform
{
    public PowerJumpPlatform() : base(PlatformControllers.PowerJumper)
    {
    }

    protected override JumpModes Mode
    {
        get { return JumpModes.Big; }
    }

    protected override void Landed(PlatformBase platform)
    {
        base.Landed(platform);
        Gamelogic.Instance.CheckEvent(eGoals.JumpOnJumperPlatform, 1);
    }
}
