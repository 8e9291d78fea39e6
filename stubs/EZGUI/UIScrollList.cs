// Stand-in for EZ GUI's UIScrollList: an ordered list of items with scroll position, snapping and input delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
    public delegate void ItemSnapFinishedDelegate(IUIListObject item);

    /// <summary>
    /// isOverscrollAllowed and viewableArea are kept but read by nothing in this stub, whereas EZ
    /// GUI clips the items to viewableArea and lets a drag pull the list past its ends when
    /// overscroll is allowed.
    /// </summary>
    public bool isOverscrollAllowed = true;
    public Vector2 viewableArea;
    private readonly List<IUIListObject> items = new List<IUIListObject>();
    private bool isEnabled = true;
    private EZInputDelegate inputDelegate;
    private EZInputDelegate addedInputDelegates;
    private ItemSnapFinishedDelegate snapFinishedDelegates;

    public object Data { get; set; }
    public float ScrollPosition { get; set; }
    public IUIListObject SnappedItem { get; private set; }

    public bool controlIsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }

    public int Count
    {
        get { return items.Count; }
    }

    // Nothing is laid out, so each item counts as one unit of content.
    public float ContentExtents
    {
        get { return items.Count; }
    }

    public void AddItem(GameObject itemGO)
    {
        AddItem(itemGO.GetComponent(typeof(IUIListObject)) as IUIListObject);
    }

    public void AddItem(IUIListObject item)
    {
        InsertItem(item, items.Count);
    }

    public void InsertItem(IUIListObject item, int position)
    {
        items.Insert(Mathf.Min(position, items.Count), item);
        item.gameObject.transform.parent = transform;
        Renumber();
    }

    public void RemoveItem(int index, bool doDestroy)
    {
        IUIListObject item = items[index];
        items.RemoveAt(index);
        Renumber();
        if (doDestroy)
            Destroy(item.gameObject);
    }

    public void RemoveItem(IUIListObject item, bool doDestroy)
    {
        int index = items.IndexOf(item);
        if (index >= 0)
            RemoveItem(index, doDestroy);
    }

    public void ClearList(bool destroy)
    {
        if (destroy)
            foreach (IUIListObject item in items)
                Destroy(item.gameObject);
        items.Clear();
    }

    public IUIListObject GetItem(int index)
    {
        return items[index];
    }

    public void ScrollToItem(int index, float scrollTime)
    {
        if (index >= 0 && index < items.Count)
            ScrollToItem(items[index], scrollTime);
    }

    // The scroll is immediate: the snap-finished delegates run before this returns.
    public void ScrollToItem(IUIListObject item, float scrollTime)
    {
        SnappedItem = item;
        ScrollPosition = items.Count > 1 ? item.Index / (float)(items.Count - 1) : 0f;
        if (snapFinishedDelegates != null)
            snapFinishedDelegates(item);
    }

    public void AddItemSnapFinishedDelegate(ItemSnapFinishedDelegate del) { snapFinishedDelegates += del; }

    // Nothing is drawn, so selection has no visible effect.
    public void SetSelectedItem(int index)
    {
    }

    public void ScrollListTo(float pos) { ScrollPosition = pos; }

    public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }
    public void AddInputDelegate(EZInputDelegate del) { addedInputDelegates += del; }
    public void RemoveInputDelegate(EZInputDelegate del) { addedInputDelegates -= del; }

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

    private void Renumber()
    {
        for (int i = 0; i < items.Count; i++)
            items[i].Index = i;
    }
}
