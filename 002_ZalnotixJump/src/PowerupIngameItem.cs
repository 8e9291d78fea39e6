// Powerup pickups (coin magnet, balloon, parachute, net) and the deadly pickup: each starts its powerup on the character at once.
public sealed class PowerupIngameItem : IngameItemBase
{
    readonly IngameItemTypes type;

    public PowerupIngameItem(U3DIngameItem u3dItem, IngameItemTypes type) : base(u3dItem, GetObjectId(type))
    {
        this.type = type;
    }

    /// <summary>
    /// Each pickup type has its own object id. Every other type, the deadly pickup included, shares
    /// the default id.
    /// </summary>
    static int GetObjectId(IngameItemTypes type)
    {
        switch (type)
        {
        case IngameItemTypes.CoinMagnet: return 1081;
        case IngameItemTypes.Balloon: return 1082;
        case IngameItemTypes.Parachute: return 1083;
        case IngameItemTypes.Net: return 1084;
        default: return 1087;
        }
    }

    public override void PickedUp()
    {
        PowerupTypes powerup;
        bool used;

        switch (type)
        {
        case IngameItemTypes.CoinMagnet:
            powerup = PowerupTypes.CoinMagnet;
            used = Froggy.UseCoinMagnet();
            break;
        case IngameItemTypes.Balloon:
            powerup = PowerupTypes.Balloon;
            used = Froggy.UseBalloon();
            break;
        case IngameItemTypes.Parachute:
            powerup = PowerupTypes.Parachute;
            used = Froggy.UseParachute();
            break;
        case IngameItemTypes.Net:
            powerup = PowerupTypes.Net;
            used = Froggy.UseNetPowerup();
            break;
        // The deadly pickup kills the character and removes the item, with no mission progress,
        // sound or particle.
        default:
            Froggy.Die();
            U3DObject.Destroy();
            return;
        }

        // The result of the Use call decides the outcome. An accepted powerup counts for both the
        // per-powerup mission and the powerup collect mission and plays the pickup effects. A
        // refused one shows the no-pickup particle and is destroyed with ForceDestroy.
        if (used)
        {
            MissionSystem.IncrementProgress(MissionTypes.CollectPowerup, powerup, 1);
            MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.Powerup, 1);
            SoundPlayer.Play("itempick");
            AddPickUpParticle();
            U3DObject.Destroy();
        }
        else
        {
            AddNoPickUpParticle();
            U3DObject.Destroy(ForceDestroy);
        }
    }
}
