// SpikePlatform: landing on the spikes kills the character unless a shield is used up, which gives a shielded jump instead.
public class SpikePlatform : NormalPlatform
{
    public SpikePlatform() : base(PlatformControllers.Spike)
    {
    }

    protected override void Landed(PlatformBase platform)
    {
        if (Froggy.UseShield(platform))
        {
            MissionSystem.IncrementProgress(MissionTypes.UseShield, 1);
            Jump(platform, JumpModes.Shielded, true, 0);
        }
        else
        {
            Froggy.Die();
        }
    }
}
