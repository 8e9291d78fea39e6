// Stand-in for EZ GUI's UISlider: a 0..1 Value moved by code or by dragging across its width; reports every change.
using UnityEngine;

public class UISlider : AutoSpriteControlBase
{
    public float defaultValue;
    private float value;
    private UIScrollKnob knob;

    public float Value
    {
        get { return value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (this.value == v)
                return;
            this.value = v;
            ValueChanged();
        }
    }

    public UIScrollKnob GetKnob()
    {
        if (knob == null)
        {
            GameObject go = new GameObject("Knob");
            go.transform.parent = transform;
            knob = go.AddComponent<UIScrollKnob>();
        }
        return knob;
    }

    public override void OnInput(ref POINTER_INFO ptr)
    {
        if (controlIsEnabled && ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG && width > 0f)
            Value += ptr.inputDelta.x / width;
        base.OnInput(ref ptr);
    }
}
