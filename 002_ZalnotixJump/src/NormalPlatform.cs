// NormalPlatform: a plain platform that bounces the falling character with a normal jump; the simple bouncing platforms build on it.
using UnityEngine;

public class NormalPlatform : PlatformController
{
    public NormalPlatform() : this(PlatformControllers.Normal)
    {
    }

    protected NormalPlatform(PlatformControllers type) : base(Froggy.CurrentTheme.PlatformObjectMapping[(int)type])
    {
    }

    protected virtual JumpModes Mode
    {
        get { return JumpModes.Normal; }
    }

    public override void OnFroggyEnter(PlatformBase platform, Collider col)
    {
        if (CanLand(col))
            Landed(platform);
    }

    /// <summary>
    /// The trigger may start while the character still rises through the platform, so the
    /// landing is also caught while it stays inside.
    /// </summary>
    public override void OnFroggyStay(PlatformBase platform, Collider col)
    {
        OnFroggyEnter(platform, col);
    }

    /// <summary>
    /// Only the feet collider lands, only while falling, and never under a rocket, a balloon or
    /// after death.
    /// </summary>
    protected static bool CanLand(Collider col)
    {
        return col == Froggy.PlatformCollider && Froggy.Velocity.y <= 0 && !Froggy.HasActivePowerup;
    }

    protected virtual void Landed(PlatformBase platform)
    {
        Jump(platform, Mode, true, 0);
    }

    /// <summary>
    /// The theme's jump sound for this platform type replaces the mode's own sound when set.
    /// </summary>
    protected override void Jump(PlatformBase platform, JumpModes mode, bool playSound, float offset)
    {
        base.Jump(platform, mode, playSound, offset);

        Froggy.Jump(mode, offset, playSound, Froggy.CurrentTheme.PlatformJumpSoundMapping[(int)platform.ControllerType]);
    }
}
