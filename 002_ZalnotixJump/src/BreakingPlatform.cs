// BreakingPlatform: gives one normal jump, then breaks (BreakStates Jumping, then breaking) and goes back to the pool.
using System.Collections;
using UnityEngine;

public class BreakingPlatform : NormalPlatform
{
    const float JumpingTime = 0.1f;
    const float BreakingTime = 1f;

    public BreakingPlatform() : this(PlatformControllers.Breaking)
    {
    }

    protected BreakingPlatform(PlatformControllers type) : base(type)
    {
    }

    protected virtual eGoals Goal
    {
        get { return eGoals.JumpOnBreakingPlatform; }
    }

    protected override void Landed(PlatformBase platform)
    {
        if (platform.BreakState != BreakStates.None)
            return;

        base.Landed(platform);
        Gamelogic.Instance.CheckEvent(Goal, 1);
        Break(platform);
    }

    /// <summary>
    /// Also used when a rocket or a shield smashes a platform.
    /// </summary>
    internal static void Break(PlatformBase platform)
    {
        platform.BreakState = BreakStates.Jumping;
        platform.Collider.enabled = false;
        Gamelogic.Instance.CheckEvent(eGoals.BreakAnyPlatform, 1);
        platform.StartCoroutine(Breaking(platform));
    }

    /// <summary>
    /// A platform recycled meanwhile has its BreakState reset, so a reused one is left alone.
    /// </summary>
    static IEnumerator Breaking(PlatformBase platform)
    {
        yield return new WaitForSeconds(JumpingTime);

        if (platform.BreakState != BreakStates.Jumping)
            yield break;

        platform.BreakState = BreakStates.breaking;
        platform.SetDestroy();

        yield return new WaitForSeconds(BreakingTime);

        if (platform.BreakState == BreakStates.breaking)
            platform.DestroyPlatform();
    }
}
