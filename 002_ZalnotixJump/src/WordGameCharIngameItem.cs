// WordGameCharIngameItem: a letter of the daily word game, given to WordGame when picked and flying to the HUD's word.
public sealed class WordGameCharIngameItem : IngameItemBase
{
    const int LetterObjectId = 1086;

    readonly char value;

    /// <summary>
    /// The letter object shows the letter through the state of the same name, when it has one.
    /// </summary>
    public WordGameCharIngameItem(U3DIngameItem u3dItem, char value) : base(u3dItem, LetterObjectId)
    {
        this.value = value;
        ForceDestroy = true;

        string state = char.ToUpperInvariant(value).ToString();
        if (LinkedObject.HasState(state))
            LinkedObject.SetState(state);
    }

    public override void PickedUp()
    {
        PickState state = WordGame.PickChar(value);

        if (state == PickState.Picked || state == PickState.PickedAndCompleted)
        {
            MissionSystem.IncrementProgress(MissionTypes.WordgameLetter, 1);
            SoundPlayer.Play("itempick");

            AddPickUpParticle();
            U3DObject.StartPickupAnimation(() => GuiManagerExtra.ortoCam.transform.position + IngameHud.Instance.WordsPos);
        }
        else
        {
            AddNoPickUpParticle();
            U3DObject.Destroy(ForceDestroy);
        }
    }
}
