// Info popup: a message with a success or failure picture and one button that closes it.
using System;
using UnityEngine;

public class InfoPopup : PopupCommon
{
    public UIButton btn_Ok;

    public SpriteText lbl_Info;

    public PackedSprite pS_SuccessFrog;

    public PackedSprite pS_FailFrog;

    private Action lastBackAction;

    private void Awake()
    {
        btn_Ok.SetInputDelegate(OnBtn_OkInput);
    }

    private void Start()
    {
        // Deferred like the other popups, so the handler saved is the one active after the opening frame.
        UpdateManager.StartNewCoroutine(delegate
        {
            lastBackAction = GuiManagerExtra.OnBackPressed;
            GuiManagerExtra.OnBackPressed = Ok;
        }, -1f);
    }

    private void OnDestroy()
    {
        if (InputEaterHandler.Instance.Actual != null)
            InputEaterHandler.Instance.ParentDies(transform);
        GuiManagerExtra.OnBackPressed = lastBackAction;
    }

    /// <summary>
    /// isSuccess picks the picture: the happy frog after a purchase, the failing one otherwise.
    /// </summary>
    public void SetInfo(string info, bool isSuccess)
    {
        lbl_Info.Text = info;
        pS_SuccessFrog.gameObject.SetActive(isSuccess);
        pS_FailFrog.gameObject.SetActive(!isSuccess);

        bool alreadyHasEater = InputEaterHandler.Instance.Actual != null;
        InputEater eater = InputEaterHandler.Instance.RequestInputEaterBgr(transform);
        if (!alreadyHasEater)
        {
            eater.SetColor(new Color(0, 0, 0, 0));
            eater.FadeIn(0.85f, 0.15f);
        }
    }

    public void SetBtnLbl(string lbl)
    {
        btn_Ok.Text = lbl.Localize();
    }

    private void OnBtn_OkInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            Ok();
        }
    }

    /// <summary>
    /// Every caller's OnOk closes the popup itself; without one the popup closes directly.
    /// </summary>
    private void Ok()
    {
        GuiManagerExtra.OnBackPressed = lastBackAction;
        if (OnOk != null)
            OnOk();
        else
            PopupManager.Instance.ClosePopup();
    }
}
