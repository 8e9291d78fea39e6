// Stand-in for EZ GUI's UIListItemContainer: a list item holding its index and data.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
    public int Index { get; set; }
    public object Data { get; set; }
    public bool controlIsEnabled { get; set; } = true;

    public virtual void OnInput(ref POINTER_INFO ptr)
    {
    }
}
