// Coin pickup: a coin (or a ruby worth more) added to the player's coins, doubled by the DoubleCoins feature, flying to the HUD's coin counter.
public sealed class CoinIngameItem : IngameItemBase
{
    const int CoinObjectId = 829;
    const int RubyObjectId = 830;
    const int RubyValue = 5;

    readonly bool ruby;

    public CoinIngameItem(U3DIngameItem u3dItem, bool ruby) : base(u3dItem, ruby ? RubyObjectId : CoinObjectId)
    {
        this.ruby = ruby;
    }

    public override void PickedUp()
    {
        // DoubleCoins is a multiplier that starts at 1.
        int value = (ruby ? RubyValue : 1) * (int)FroggyItems.GetValue(Items.Features.DoubleCoins);

        Froggy.Coins += value;
        MissionSystem.IncrementProgress(MissionTypes.Collect, ruby ? ResourceTypes.Ruby : ResourceTypes.Coin, value);

        SoundPlayer.Play("pick_coin_01");

        AddPickUpParticle();
        U3DObject.StartPickupAnimation(() => GuiManagerExtra.ortoCam.transform.position + IngameHud.Instance.CoinsPos);
    }
}
