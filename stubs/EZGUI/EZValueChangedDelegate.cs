// Stand-in for EZ GUI's EZValueChangedDelegate: called when a control's value changes.
public delegate void EZValueChangedDelegate(IUIObject obj);
