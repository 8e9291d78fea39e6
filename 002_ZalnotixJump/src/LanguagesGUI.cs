// Language screen: one row per Localizer language; a tap switches and saves the language and re-reads the labels.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguagesGUI : MonoBehaviour
{
    public Action OnClose;

    public UIScrollList sL_Languages;
    public GameObject pLiLanguage;
    public UIButton btn_Close;
    public SpriteText lbl_Title;

    /// <summary>
    /// Native names in Localizer.Locals order, so each language reads in its own tongue.
    /// </summary>
    private static readonly string[] names = { "ENGLISH", "FRANÇAIS", "ITALIANO", "DEUTSCH", "ESPAÑOL", "PORTUGUÊS", "MAGYAR" };

    private List<UIButton> lButtons = new List<UIButton>();

    private void Awake()
    {
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
        GuiManagerExtra.OnBackPressed = Close;

        foreach (Localizer.Locals lang in Enum.GetValues(typeof(Localizer.Locals)))
        {
            GameObject item = Instantiate(pLiLanguage) as GameObject;
            sL_Languages.AddItem(item);
            UIButton btn = item.GetComponent<LiOption>().GetComponent<UIButton>();
            btn.Text = names[(int)lang];
            btn.Data = lang;
            btn.SetInputDelegate(OnBtn_LanguageInput);
            lButtons.Add(btn);
        }
    }

    private void Start()
    {
        Localize();
    }

    /// <summary>
    /// Re-reads the labels in the current language; the row of the current language is disabled.
    /// </summary>
    private void Localize()
    {
        lbl_Title.Text = "LANGUAGE".Localize();
        foreach (UIButton btn in lButtons)
        {
            btn.SetControlState((Localizer.Locals)btn.Data == Localizer.Current ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL);
        }
    }

    private void Close()
    {
        Destroy(gameObject);
        GuiManagerExtra.OnBackPressed = null;
        if (OnClose != null)
            OnClose();
    }

    private void OnBtn_LanguageInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        // The setter saves the choice and reloads the table only when it differs.
        Localizer.Current = (Localizer.Locals)ptr.targetObj.Data;
        Localize();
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
