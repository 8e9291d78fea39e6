/*
 * Rocket pickup: when Froggy.AddRocket succeeds it counts mission progress, plays a sound and
 * flies the item to the HUD rocket counter. Otherwise it shows the no-pickup effect and destroys
 * the item with ForceDestroy.
 */
using UnityEngine;

public sealed class RocketIngameItem : IngameItemBase
{
    public RocketIngameItem(U3DIngameItem u3dItem) : base(u3dItem, 1080)
    {

    }
    
    public override void PickedUp()
    {
        if (Froggy.AddRocket())
        {
            MissionSystem.IncrementProgress(MissionTypes.CollectPowerup, PowerupTypes.Rocket, 1);
            MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.Powerup, 1);
            
            SoundPlayer.Play("pick_rocket");

            AddPickUpParticle();
            U3DObject.StartPickupAnimation(() => GuiManagerExtra.ortoCam.transform.position + IngameHud.Instance.RocketsPos);
        }
        else
        {
            AddNoPickUpParticle();
            U3DObject.Destroy(ForceDestroy);
        }
    }
}
