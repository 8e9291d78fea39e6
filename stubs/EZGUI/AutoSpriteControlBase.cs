// Stand-in for EZ GUI's AutoSpriteControlBase: a control with text, data, enabled flag, input and value-changed delegates.
// As in EZ GUI, Set/Add/RemoveInputDelegate share one delegate; one added while a tap is handled gets the next tap.
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    private string text = string.Empty;
    private bool isEnabled = true;
    private EZInputDelegate inputDelegate;
    private EZValueChangedDelegate changeDelegates;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public object Data { get; set; }

    public virtual bool controlIsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
    public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
    public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }
    public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates = del; }
    public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates += del; }

    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (!controlIsEnabled)
            return;
        ptr.targetObj = this;
        if (inputDelegate != null)
            inputDelegate(ref ptr);
    }

    protected void ValueChanged()
    {
        if (changeDelegates != null)
            changeDelegates(this);
    }
}
