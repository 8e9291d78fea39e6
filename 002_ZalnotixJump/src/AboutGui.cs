// About screen: a title, the about text and a close button.
using System;
using UnityEngine;

public class AboutGui : MonoBehaviour
{
    public Action OnClose;

    public UIButton btn_Close;
    public SpriteText lbl_Title;
    public SpriteText lbl_Info;

    private void Awake()
    {
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
        // The back key closes the screen the same way as the button does; Close sets the handler
        // back to null.
        GuiManagerExtra.OnBackPressed = Close;
    }

    private void Start()
    {
        lbl_Title.Text = "ABOUT".Localize();
        lbl_Info.Text = "ABOUT_DESC".Localize();
    }

    private void Close()
    {
        // Unity destroys the object at the end of the frame, so the lines after this still run and
        // OnClose is still called.
        Destroy(gameObject);
        GuiManagerExtra.OnBackPressed = null;
        if (OnClose != null)
            OnClose();
    }

    private void OnBtn_CloseInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            Close();
        }
    }
}
