// Challenge ticket pickup: one ticket added to the player's challenge tickets.
public sealed class ChallengeTicketIngameItem : IngameItemBase
{
    const int TicketObjectId = 5199;

    public ChallengeTicketIngameItem(U3DIngameItem u3dItem) : base(u3dItem, TicketObjectId)
    {
    }

    public override void PickedUp()
    {
        Froggy.ChallangeTickets += 1;
        MissionSystem.IncrementProgress(MissionTypes.Collect, ResourceTypes.ChallangeTicket, 1);

        SoundPlayer.Play("itempick");

        AddPickUpParticle();
        U3DObject.Destroy();
    }
}
