// OneTouchPlatform: bears one jump and then vanishes like a breaking platform.
public class OneTouchPlatform : BreakingPlatform
{
    public OneTouchPlatform() : base(PlatformControllers.OneTouch)
    {
    }

    protected override eGoals Goal
    {
        get { return eGoals.JumpOnOneTouchPlatform; }
    }
}
