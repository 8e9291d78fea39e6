// JumpMotionBlur: blurs the character's clothes while it shoots upward fast and removes the blur when it slows down.
using UnityEngine;

public class JumpMotionBlur : MonoBehaviour
{
    const float MinSpeed = 1500f;

    bool blurred;

    void Update()
    {
        bool fast = Froggy.Velocity.y > MinSpeed;

        if (fast == blurred || Froggy.FroggyObj == null)
            return;

        blurred = fast;

        if (fast)
            Froggy.SetClothingBlur(Froggy.MotionBlurTypes.Jump);
        else
            Froggy.RemoveBlur(Froggy.FroggyObj);
    }
}
