// Stand-in for EZ GUI's UIRadioBtn: a boolean control toggled by a tap; reports every change of Value.
public class UIRadioBtn : AutoSpriteControlBase
{
    private bool value;

    public bool Value
    {
        get { return value; }
        set
        {
            if (this.value == value)
                return;
            this.value = value;
            ValueChanged();
        }
    }

    public override void OnInput(ref POINTER_INFO ptr)
    {
        if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            Value = !Value;
        base.OnInput(ref ptr);
    }
}
