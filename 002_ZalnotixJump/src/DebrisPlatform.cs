// DebrisPlatform: falling debris that kills the character on contact unless a rocket smashes it or a shield is used up; a close pass counts as a near miss.
using UnityEngine;

public class DebrisPlatform : PlatformController
{
    const float NearMissDistance = 150f;

    class DebrisData : Data
    {
        /// <summary>
        /// Set once the piece has fallen below the character, so a near miss counts only once per
        /// piece.
        /// </summary>
        public bool Passed;
    }

    /// <summary>
    /// Takes the Debris entry of the theme's platform mapping, so Froggy.CurrentTheme must be set
    /// when the controller is built.
    /// </summary>
    public DebrisPlatform() : base(Froggy.CurrentTheme.PlatformObjectMapping[(int)PlatformControllers.Debris])
    {
    }

    public override void Initialize(PlatformBase platform)
    {
        base.Initialize(platform);
        platform.NeedUpdate = true;
    }

    public override void PoppedOutFromStore(PlatformBase platform)
    {
        // A piece taken from the store starts with no data, so Passed is false again for its new
        // fall.
        platform.Data = null;
    }

    public override void Update(PlatformBase platform, float currentTime, float dTime)
    {
        // The splash warms the pool up before there is a character to fall past.
        if (platform.BreakState != BreakStates.None || Froggy.FroggyObj == null)
            return;

        platform.Trans.position += Vector3.up * (Gamelogic.IsInWormhole ? ThemeStore.Shared.DebrisWormHoleFallSpeed : ThemeStore.Shared.DebrisNormalFallSpeed) * dTime;
        IngameHud.SetDebrisPos(platform.Trans.position);

        DebrisData data = platform.GetOrCreateData<DebrisData>();
        Vector3 froggyPos = Froggy.Position;

        if (!data.Passed && platform.Trans.position.y < froggyPos.y)
        {
            data.Passed = true;

            // Example: debris at x 100 passing a character at x 220 is 120 apart, under 150, so it
            // counts as a near miss.
            if (!Froggy.Died && Mathf.Abs(platform.Trans.position.x - froggyPos.x) < NearMissDistance)
                MissionSystem.IncrementProgress(MissionTypes.DebrisNearMiss, 1);
        }
    }

    public override void OnFroggyEnter(PlatformBase platform, Collider col)
    {
        if (platform.BreakState != BreakStates.None || Froggy.Died)
            return;

        if (col != Froggy.PlatformCollider && col != Froggy.ItemCollider)
            return;

        // Break sets BreakState, so the guard above stops any later contact with the same piece; a
        // rocket smashes it without spending a shield.
        if (Froggy.Rocket)
        {
            BreakingPlatform.Break(platform);
        }
        else if (Froggy.UseShield(platform))
        {
            MissionSystem.IncrementProgress(MissionTypes.UseShield, 1);
            SoundPlayer.Play("use_shield");
            BreakingPlatform.Break(platform);
        }
        else
        {
            Froggy.Die();
        }
    }

    public override void OnFroggyStay(PlatformBase platform, Collider col)
    {
        // Stay repeats the checks on each physics step, so a contact that was ignored when it
        // began can still kill or break later.
        OnFroggyEnter(platform, col);
    }
}
