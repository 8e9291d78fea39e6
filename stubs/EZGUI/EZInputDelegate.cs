// Stand-in for EZ GUI's EZInputDelegate: the input callback of a control.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
