// Stand-in for EZ GUI's IUIObject: what the game and the host reach through any control.
using UnityEngine;

public interface IUIObject
{
    GameObject gameObject { get; }
    object Data { get; set; }
    bool controlIsEnabled { get; set; }
    void OnInput(ref POINTER_INFO ptr);
}
