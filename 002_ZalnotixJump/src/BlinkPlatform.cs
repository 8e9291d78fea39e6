// BlinkPlatform: a platform that is there for its blink time, then gone for as long, over and over; it only bears the character while shown.
using UnityEngine;

public class BlinkPlatform : NormalPlatform
{
    public BlinkPlatform() : base(PlatformControllers.Blink)
    {
    }

    public override void Initialize(PlatformBase platform)
    {
        base.Initialize(platform);
        platform.NeedUpdate = true;
    }

    /// <summary>
    /// The platform's own blink time wins over the theme's shared one. All blink platforms share
    /// the clock, so a row of them blinks together.
    /// </summary>
    public override void Update(PlatformBase platform, float currentTime, float dTime)
    {
        float blinkTime = platform.blinkTime > 0 ? platform.blinkTime : ThemeStore.Shared.BlinkTime;
        bool shown = blinkTime <= 0 || (int)(currentTime / blinkTime) % 2 == 0;

        platform.Collider.enabled = shown;
        platform.LinkedObject.SkeletonImpl.Root.Trans.localScale = shown ? Vector3.one : Vector3.zero;
    }
}
