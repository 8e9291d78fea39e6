// EnhanceCharacterJoint: keeps a ragdoll bone on its joint anchor while physics drives it, so the joint cannot stretch apart.
using UnityEngine;

public class EnhanceCharacterJoint : MonoBehaviour
{
    Vector3 anchor;
    Rigidbody body;

    void Awake()
    {
        anchor = transform.localPosition;
        body = GetComponent<Rigidbody>();
    }

    void LateUpdate()
    {
        if (body && !body.isKinematic)
            transform.localPosition = anchor;
    }
}
