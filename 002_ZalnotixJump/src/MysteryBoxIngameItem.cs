// Mystery box pickup: one more slot machine roll for the round (Froggy.SlotMachineCoins).
public sealed class MysteryBoxIngameItem : IngameItemBase
{
    const int MysteryBoxObjectId = 1085;

    public MysteryBoxIngameItem(U3DIngameItem u3dItem) : base(u3dItem, MysteryBoxObjectId)
    {
    }

    public override void PickedUp()
    {
        Froggy.SlotMachineCoins += 1;
        MissionSystem.IncrementProgress(MissionTypes.MysteryBox, 1);

        SoundPlayer.Play("itempick");

        AddPickUpParticle();
        U3DObject.Destroy();
    }
}
