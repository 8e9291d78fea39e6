// ParachutePowerup: caps the character's falling speed for its time.
using UnityEngine;

public class ParachutePowerup : MonoBehaviour
{
    const float MaxFallSpeed = 300f;

    float timeLeft;

    /// <summary>
    /// The time in seconds comes from the ParachuteUpgrade feature. A later call restarts the full
    /// time.
    /// </summary>
    public void ResetTime()
    {
        timeLeft = FroggyItems.GetValue(Items.Features.ParachuteUpgrade);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;

        // Only a fall faster than 300 is clamped to -300, keeping x and z; upward motion is
        // untouched. In the frame the time runs out the object is destroyed without clamping.
        if (timeLeft <= 0)
            Object.Destroy(gameObject);
        else if (Froggy.Velocity.y < -MaxFallSpeed)
            Froggy.Velocity = new Vector3(Froggy.Velocity.x, -MaxFallSpeed, Froggy.Velocity.z);
    }
}
