// Voice maker screen: only its frame (title and close); IsOpen is true while it exists.
using System;
using UnityEngine;

public class VoiceMakerGui : MonoBehaviour
{
    public static bool IsOpen;

    public Action OnClose;

    public UIButton btn_Close;
    public SpriteText lbl_Title;

    private void Awake()
    {
        IsOpen = true;
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
        GuiManagerExtra.OnBackPressed = Close;
    }

    private void Start()
    {
        lbl_Title.Text = "VOICEMAKER".Localize();
    }

    private void OnDestroy()
    {
        IsOpen = false;
    }

    private void Close()
    {
        IsOpen = false;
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
