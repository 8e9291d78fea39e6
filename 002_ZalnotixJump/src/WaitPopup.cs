// Wait popup: a dimmed "please wait" overlay shown while the store works, gone after its lifetime.
using System;
using UnityEngine;

public class WaitPopup : PopupCommon
{
    public SpriteText lbl_Wait;

    private Action lastBackAction;

    private void Awake()
    {
        // The back key does nothing while the store is busy.
        lastBackAction = GuiManagerExtra.OnBackPressed;
        GuiManagerExtra.OnBackPressed = GuiManagerExtra.DoNothing;
    }

    private void OnDestroy()
    {
        if (InputEaterHandler.Instance.Actual != null)
            InputEaterHandler.Instance.ParentDies(transform);
        GuiManagerExtra.OnBackPressed = lastBackAction;
    }

    /// <summary>
    /// The popup removes itself after lifetime seconds unless a result popup replaced it first.
    /// </summary>
    public void Set(float lifetime)
    {
        lbl_Wait.Text = "PLEASEWAIT".Localize();

        bool alreadyHasEater = InputEaterHandler.Instance.Actual != null;
        InputEater eater = InputEaterHandler.Instance.RequestInputEaterBgr(transform);
        if (!alreadyHasEater)
        {
            eater.SetColor(new Color(0, 0, 0, 0));
            eater.FadeIn(0.85f, 0.15f);
        }

        Invoke("Close", lifetime);
    }

    private void Close()
    {
        Destroy(gameObject);
    }
}
