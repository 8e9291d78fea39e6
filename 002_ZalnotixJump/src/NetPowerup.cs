// NetPowerup: a net across the track at the bottom of the view that catches the falling character once with a big jump, for its time; with NetMajorUpgrade its collider also collects items.
using UnityEngine;

public class NetPowerup : MonoBehaviour
{
    const float Width = 2000f;
    const float Height = 40f;
    const float Depth = 10000f;

    public Collider Collider { get; private set; }

    float timeLeft;

    void Awake()
    {
        BoxCollider coll = gameObject.AddComponent<BoxCollider>();
        coll.isTrigger = true;
        coll.size = new Vector3(Width, Height, Depth);
        Collider = coll;
    }

    /// <summary>
    /// The net leaves the character's body and stays at the bottom edge of the view.
    /// </summary>
    void Start()
    {
        transform.parent = null;
        Follow();
    }

    public void ResetTime()
    {
        timeLeft = FroggyItems.GetValue(Items.Features.NetUpgrade);
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        Follow();

        if (!Froggy.Died && Froggy.Velocity.y < 0 && Froggy.Position.y < transform.position.y)
        {
            Froggy.Jump(JumpModes.Big);
            timeLeft = 0;
        }

        if (timeLeft <= 0)
            Object.Destroy(gameObject);
    }

    void Follow()
    {
        Camera cam = Gamelogic.Instance.IngameCamera;
        transform.position = new Vector3(0, cam.transform.position.y - cam.orthographicSize, 0);
    }
}
