// Stand-in for EZ GUI's UIScrollKnob: the knob of a UISlider.
public class UIScrollKnob : UIButton
{
}
