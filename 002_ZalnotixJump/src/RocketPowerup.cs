// RocketPowerup: carries the character straight up at rocket speed for its time (or to dest's height for a head start or save-me), collecting items on the way, then falls back to a normal jump.
using UnityEngine;

public class RocketPowerup : MonoBehaviour
{
    const float Speed = 1667f;
    const float PickupRadius = 100f;
    const int RocketType = 0;

    public RocketStates State { get; private set; }
    public Vector3? dest;
    public Collider Collider { get; private set; }

    float timeLeft;
    FJObjectImpl rocketObj;
    ParticleSystem workParticle;
    string workSound;

    /// <summary>
    /// The rocket's own trigger picks up items, like the character's item collider.
    /// </summary>
    void Awake()
    {
        State = RocketStates.Off;
        gameObject.layer = LayerMask.NameToLayer("FroggyItemCollider");

        SphereCollider coll = gameObject.AddComponent<SphereCollider>();
        coll.isTrigger = true;
        coll.radius = PickupRadius;
        Collider = coll;
    }

    /// <summary>
    /// Starts the rocket or gives a running one its full time again; the RocketUpgrade feature is
    /// the time in seconds. With dest set it rises to that point's height instead, the steering keeping the side.
    /// </summary>
    public void ResetTime()
    {
        timeLeft = FroggyItems.GetValue(Items.Features.RocketUpgrade);

        if (State == RocketStates.Off)
            StartWorking();

        State = dest.HasValue ? RocketStates.TargetSeek : RocketStates.Carry;
        Froggy.SetupFastFroggy();
        Froggy.UseGravity = false;
    }

    void StartWorking()
    {
        ThemeSharedSettings shared = ThemeStore.Shared;

        if (shared.RocketObjectMapping[RocketType] != 0)
        {
            rocketObj = new FJObjectImpl(shared.RocketObjectMapping[RocketType]);
            rocketObj.SkeletonImpl.Root.Trans.parent = transform;
            rocketObj.SkeletonImpl.Root.Trans.localPosition = Vector3.zero;
        }

        workParticle = ParticlePool.Pop(ParticleTypes.RocketWork, RocketType, shared.RocketWorkingParticles[RocketType]);
        if (workParticle)
        {
            workParticle.transform.parent = transform;
            workParticle.transform.localPosition = Vector3.zero;
            workParticle.Play(true);
        }

        if (!string.IsNullOrEmpty(shared.RocketStartSound[RocketType]))
            SoundPlayer.Play(shared.RocketStartSound[RocketType]);

        workSound = shared.RocketWorkingSounds[RocketType];
        if (!string.IsNullOrEmpty(workSound))
            SoundPlayer.Play(workSound, true);
    }

    void Update()
    {
        if (State == RocketStates.TargetSeek)
        {
            Vector3 toDest = dest.Value - Froggy.Position;

            if (toDest.y <= 0)
                End();
            else
                Froggy.Velocity = Vector3.up * Speed;
        }
        else if (State == RocketStates.Carry)
        {
            timeLeft -= Time.deltaTime;

            if (timeLeft <= 0)
                End();
            else
                Froggy.Velocity = Vector3.up * Speed;
        }
    }

    void End()
    {
        State = RocketStates.Off;
        Froggy.RemoveRocket();
        Froggy.StopFastFroggy();
        Froggy.UseGravity = true;
        Froggy.Jump(JumpModes.Normal);

        if (!string.IsNullOrEmpty(ThemeStore.Shared.RocketEndSounds[RocketType]))
            SoundPlayer.Play(ThemeStore.Shared.RocketEndSounds[RocketType]);

        Object.Destroy(gameObject);
    }

    void OnDestroy()
    {
        if ((object)Froggy.Rocket == this)
            Froggy.RemoveRocket();

        if (workParticle)
            ParticlePool.Push(ParticleTypes.RocketWork, RocketType, workParticle);

        if (!string.IsNullOrEmpty(workSound))
            SoundPlayer.Stop(workSound);

        if (rocketObj != null)
            rocketObj.Destroy();
    }
}
