/*
 * Shield pickup that mirrors the rocket one. When AddShield succeeds it records progress, plays
 * pick_shield and animates the item toward the HUD shield counter. When AddShield returns false it
 * plays the no-pickup effect and destroys the item.
 */
using UnityEngine;

public sealed class ShieldIngameItem : IngameItemBase
{
    public ShieldIngameItem(U3DIngameItem u3dItem) : base(u3dItem, 1107)
    {

    }

    public override void PickedUp()
    {
        // The shield pickup counts toward the CollectPowerup missions as the Shield power-up
        // type.
        if (Froggy.AddShield())
        {
            MissionSystem.IncrementProgress(MissionTypes.CollectPowerup, PowerupTypes.Shield, 1);
            MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.Powerup, 1);
            
            SoundPlayer.Play("pick_shield");
            
            AddPickUpParticle();
            U3DObject.StartPickupAnimation(() => GuiManagerExtra.ortoCam.transform.position + IngameHud.Instance.ShieldsPos);
        }
        else
        {
            AddNoPickUpParticle();
            U3DObject.Destroy(ForceDestroy);
        }
    }
}
