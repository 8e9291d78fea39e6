// Stand-in for EZ GUI's UIManager: the one pointer hub; the host delivers pointer events to controls through it.
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    private static UIManager s_instance;
    private Action<POINTER_INFO> ptrListeners;

    public static UIManager instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("UIManager");
                s_instance = go.AddComponent<UIManager>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    public void AddMouseTouchPtrListener(Action<POINTER_INFO> del) { ptrListeners += del; }
    public void RemoveMouseTouchPtrListener(Action<POINTER_INFO> del) { ptrListeners -= del; }

    // Host: sends one pointer event to the listeners, then to the control.
    public void Deliver(IUIObject control, POINTER_INFO.INPUT_EVENT evt)
    {
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.targetObj = control;
        ptr.devicePos = ptr.origPos = control.gameObject.transform.position;
        if (ptrListeners != null)
            ptrListeners(ptr);
        control.OnInput(ref ptr);
    }

    // Host: a full tap (PRESS, RELEASE, TAP) on the control.
    public void Tap(IUIObject control)
    {
        Deliver(control, POINTER_INFO.INPUT_EVENT.PRESS);
        Deliver(control, POINTER_INFO.INPUT_EVENT.RELEASE);
        Deliver(control, POINTER_INFO.INPUT_EVENT.TAP);
    }
}
