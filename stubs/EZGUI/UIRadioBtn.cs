// Stand-in for EZ GUI's UIRadioBtn: a boolean control set true by a tap, which sets the other radio buttons of its group (those under the same parent) false; reports every change of Value.
using UnityEngine;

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
            if (value && transform.parent != null)
                foreach (Transform t in transform.parent)
                {
                    UIRadioBtn other = t.GetComponent<UIRadioBtn>();
                    if (other != null && other != this)
                        other.Value = false;
                }
            ValueChanged();
        }
    }

    public override void OnInput(ref POINTER_INFO ptr)
    {
        if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
            Value = true;
        base.OnInput(ref ptr);
    }
}
