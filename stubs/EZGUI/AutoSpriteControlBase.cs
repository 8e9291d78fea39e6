// Stand-in for EZ GUI's AutoSpriteControlBase: a control with text, data, enabled flag, input and value-changed delegates.
public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    private string text = string.Empty;
    private bool isEnabled = true;
    private EZInputDelegate inputDelegate;
    private EZInputDelegate addedInputDelegates;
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
    public void AddInputDelegate(EZInputDelegate del) { addedInputDelegates += del; }
    public void RemoveInputDelegate(EZInputDelegate del) { addedInputDelegates -= del; }
    public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates = del; }
    public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegates += del; }

    public virtual void OnInput(ref POINTER_INFO ptr)
    {
        if (!controlIsEnabled)
            return;
        ptr.targetObj = this;
        if (inputDelegate != null)
            inputDelegate(ref ptr);
        if (addedInputDelegates != null)
            addedInputDelegates(ref ptr);
    }

    protected void ValueChanged()
    {
        if (changeDelegates != null)
            changeDelegates(this);
    }
}
