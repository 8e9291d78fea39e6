// LoweringPlatform: a platform that sinks a step under each landing.
using System.Collections;
using UnityEngine;

public class LoweringPlatform : NormalPlatform
{
    const float LowerStep = 40f;
    const float LowerTime = 0.25f;

    public LoweringPlatform() : base(PlatformControllers.Lowering)
    {
    }

    protected override void Landed(PlatformBase platform)
    {
        base.Landed(platform);
        // The coroutine runs on the landed platform, and every landing starts another, so quick
        // repeated landings overlap.
        platform.StartCoroutine(Lower(platform));
    }

    IEnumerator Lower(PlatformBase platform)
    {
        // Each frame moves a share of LowerStep equal to its deltaTime over LowerTime, capped at
        // the time left. With deltaTime 0.1 the steps are 16, 16 and 8, totalling 40. The loop
        // stops early once the platform is recycled.
        for (float t = 0; t < LowerTime && !platform.Recicled; t += Time.deltaTime)
        {
            platform.Trans.position += Vector3.down * (LowerStep * Mathf.Min(Time.deltaTime, LowerTime - t) / LowerTime);
            yield return null;
        }
    }
}
