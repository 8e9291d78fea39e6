// Stand-in for EZ GUI's UIButton: a control whose control state follows its enabled flag.
public class UIButton : AutoSpriteControlBase
{
    public enum CONTROL_STATE
    {
        NORMAL,
        DISABLED
    }

    private CONTROL_STATE state;

    public CONTROL_STATE controlState
    {
        get { return state; }
    }

    public override bool controlIsEnabled
    {
        get { return base.controlIsEnabled; }
        set
        {
            base.controlIsEnabled = value;
            state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
        }
    }

    public void SetControlState(CONTROL_STATE s)
    {
        state = s;
        base.controlIsEnabled = s != CONTROL_STATE.DISABLED;
    }
}
