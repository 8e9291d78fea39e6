// DiedPowerup: the death fall; the character hops a little and drops through the platforms until the round ends.
using UnityEngine;

public class DiedPowerup : MonoBehaviour
{
    void Awake()
    {
        Froggy.SetupFastFroggy();
        Froggy.UseGravity = true;
        Froggy.Velocity = Vector3.up * Mathf.Sqrt(Froggy.GetJumpHeight(JumpModes.Small, 0) * 2.0f * -Physics.gravity.y);
        SoundPlayer.Play(SoundPlayer.eSoundCategory.hit);
    }

    public void Destroy()
    {
        Object.Destroy(gameObject);
    }
}
