// AchievementPlatform: a milestone platform whose landing celebrates with the theme's effect for it (CelebEffectPlayer, stopped by the end screen).
using UnityEngine;

public class AchievementPlatform : NormalPlatform
{
    public static ParticleSystem CelebEffectPlayer { get; private set; }

    public AchievementPlatform() : base(PlatformControllers.Achievement)
    {
    }

    /// <summary>
    /// The celebration is the platform's destroy particle from the theme mapping, played once per
    /// platform.
    /// </summary>
    protected override void Landed(PlatformBase platform)
    {
        base.Landed(platform);

        if (platform.DestroyParticle)
            return;

        platform.SetDestroy();
        CelebEffectPlayer = platform.DestroyParticle;
        SoundPlayer.Play(SoundPlayer.eSoundCategory.joy);
    }
}
