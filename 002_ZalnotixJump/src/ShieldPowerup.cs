// ShieldPowerup: the short shield burst shown when a shield is used up, facing up against debris and down against spikes.
using UnityEngine;

public class ShieldPowerup : MonoBehaviour
{
    const float Duration = 1f;

    public ShieldDirection Direction { get; set; }

    void Start()
    {
        transform.localRotation = Quaternion.AngleAxis(Direction == ShieldDirection.Up ? 0 : 180, Vector3.forward);
        Object.Destroy(gameObject, Duration);
    }
}
