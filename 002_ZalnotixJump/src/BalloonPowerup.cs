// BalloonPowerup: floats the character slowly upward for its time, then gives gravity back.
using UnityEngine;

public class BalloonPowerup : MonoBehaviour
{
    const float Speed = 400f;

    float timeLeft;

    /// <summary>
    /// Froggy only calls ResetTime on a balloon that is already flying, so a new one starts its
    /// time here.
    /// </summary>
    void Awake()
    {
        ResetTime();
    }

    public void ResetTime()
    {
        timeLeft = FroggyItems.GetValue(Items.Features.BalloonUpgrade);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;

        if (timeLeft <= 0)
            Destroy();
        else
            Froggy.Velocity = Vector3.up * Speed;
    }

    public void Destroy()
    {
        Froggy.UseGravity = true;
        Object.Destroy(gameObject);
    }
}
