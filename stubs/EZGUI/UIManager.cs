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
        Deliver(control, evt, Vector3.zero);
    }

    // Host: the pointer moved by delta (screen pixels) since it was pressed on the control.
    public void Deliver(IUIObject control, POINTER_INFO.INPUT_EVENT evt, Vector3 delta)
    {
        // A hidden control (its object inactive in the hierarchy) takes no input.
        if (!control.gameObject.activeInHierarchy)
            return;
        POINTER_INFO ptr = new POINTER_INFO();
        ptr.evt = evt;
        ptr.targetObj = control;
        ptr.origPos = control.gameObject.transform.position;
        ptr.devicePos = ptr.origPos + delta;
        ptr.inputDelta = delta;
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

    // Host: a drag on the control (PRESS, DRAG by delta, RELEASE there), e.g. pulling a lever.
    public void Drag(IUIObject control, Vector3 delta)
    {
        Deliver(control, POINTER_INFO.INPUT_EVENT.PRESS);
        Deliver(control, POINTER_INFO.INPUT_EVENT.DRAG, delta);
        Deliver(control, POINTER_INFO.INPUT_EVENT.RELEASE, delta);
    }
}
