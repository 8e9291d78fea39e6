// Gem pickup: gems added to the player's gems, doubled by the DoubleGems feature, flying to the HUD's gem counter.
public sealed class GemIngameItem : IngameItemBase
{
    const int GemObjectId = 832;

    public GemIngameItem(U3DIngameItem u3dItem) : base(u3dItem, GemObjectId)
    {
    }

    public override void PickedUp()
    {
        int value = (int)FroggyItems.GetValue(Items.Features.DoubleGems);

        Froggy.Gems += value;
        MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.Gem, value);
        MenuManager.RunAction<IngameHud>(Screens.IngameHUD, hud => hud.SetGems(Froggy.Gems));

        SoundPlayer.Play("pick_gem");

        AddPickUpParticle();
        U3DObject.StartPickupAnimation(() => GuiManagerExtra.ortoCam.transform.position + IngameHud.Instance.GemsPos);
    }
}
