// JumperPlatform: a springy platform giving a middle jump, counted for the jumper goal.
public class JumperPlatform : NormalPlatform
{
    public JumperPlatform() : base(PlatformControllers.Jumper)
    {
    }

    protected override JumpModes Mode
    {
        get { return JumpModes.Middle; }
    }

    protected override void Landed(PlatformBase platform)
    {
        base.Landed(platform);
        Gamelogic.Instance.CheckEvent(eGoals.JumpOnJumperPlatform, 1);
    }
}
