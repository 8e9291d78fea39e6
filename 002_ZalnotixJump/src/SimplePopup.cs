// Consumable offer popup: shows one helper item with its price and buys it with coins or gems.
using System;
using UnityEngine;

public class SimplePopup : MonoBehaviour
{
    public Action OnBought;

    public UIButton btn_Buy;
    public UIButton btn_Close;

    public SpriteText lbl_Name;
    public SpriteText lbl_Desc;

    public PackedSprite pS_Pic;

    private Consumable cons;

    private Action lastBackAction;

    private void Awake()
    {
        btn_Buy.SetInputDelegate(OnBtn_BuyInput);
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
    }

    /// <summary>
    /// Opens the popup for the consumable; the price is in coins when it has one, otherwise in gems.
    /// </summary>
    public void Set(Consumable c)
    {
        cons = c;
        gameObject.SetActive(true);

        lbl_Name.Text = cons.LocalizedName.ToUpper();
        lbl_Desc.Text = cons.LocalizedDesc;
        if (cons.PriceCoins > 0)
            btn_Buy.Text = '\u0084' + cons.PriceCoins.ToString();
        else
            btn_Buy.Text = '\u0085' + cons.PriceGems.ToString();
        pS_Pic.SetThumbnail(cons.LinkedObjectId);

        lastBackAction = GuiManagerExtra.OnBackPressed;
        GuiManagerExtra.OnBackPressed = Close;
    }

    private void Close()
    {
        GuiManagerExtra.OnBackPressed = lastBackAction;
        gameObject.SetActive(false);
    }

    private void OnBtn_BuyInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        Froggy.TryToBuyItem(cons, () =>
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.buy);
            Close();
            if (OnBought != null)
                OnBought();
        }, btn_Buy);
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
