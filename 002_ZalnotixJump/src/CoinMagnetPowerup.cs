// CoinMagnetPowerup: for its time, pulls the coins in range toward the character.
using UnityEngine;

public class CoinMagnetPowerup : MonoBehaviour
{
    const float Range = 500f;

    /// <summary>
    /// Update counts this down, so ResetTime must set it before the first frame; starting at 0, the
    /// magnet would end at once.
    /// </summary>
    float timeLeft;
    ParticleSystem particle;

    void Start()
    {
        particle = ParticlePool.Pop(ParticleTypes.Magnet, 0, ThemeStore.Shared.MagnetPowerupParticle);

        if (particle)
        {
            // Parented at the local origin, the effect follows the character for as long as the
            // magnet lasts.
            particle.transform.parent = transform;
            particle.transform.localPosition = Vector3.zero;
            particle.Play(true);
        }
    }

    public void ResetTime()
    {
        timeLeft = FroggyItems.GetValue(Items.Features.MagnetUpgrade);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;

        if (timeLeft <= 0)
        {
            Object.Destroy(gameObject);
            return;
        }

        Vector3 pos = Froggy.Position;

        foreach (U3DIngameItem item in FindObjectsOfType(typeof(U3DIngameItem)))
        {
            // Only coins and rubies that are not yet recycled and are closer than Range are
            // pulled; each one is magneted again every frame while it stays in range.
            if ((item.ItemType == IngameItemTypes.Coin || item.ItemType == IngameItemTypes.Ruby) && !item.Recicled &&
                Vector3.Distance(item.Trans.position, pos) < Range)
                item.SetMagneted();
        }
    }

    void OnDestroy()
    {
        if (particle)
            ParticlePool.Push(ParticleTypes.Magnet, 0, particle);
    }
}
