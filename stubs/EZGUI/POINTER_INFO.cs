// Stand-in for EZ GUI's POINTER_INFO: the pointer event handed to input delegates and pointer listeners.
using UnityEngine;

public struct POINTER_INFO
{
    public enum INPUT_EVENT
    {
        NO_CHANGE,
        PRESS,
        RELEASE,
        TAP,
        MOVE,
        MOVE_OFF,
        RELEASE_OFF,
        DRAG
    }

    public INPUT_EVENT evt;
    public Vector3 devicePos;
    public Vector3 origPos;
    public Vector3 inputDelta;
    public IUIObject targetObj;
}
