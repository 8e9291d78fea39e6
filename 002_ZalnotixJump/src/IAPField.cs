// Store list row: one product's title, description, price and picture, bought through PopupManager.BuyProduct.
using System;
using UnityEngine;

public class IAPField : MonoBehaviour
{
    public UIButton btn_Buy;
    public SpriteText lbl_Title;
    public SpriteText lbl_Desc;
    public PackedSprite pS_Pic;

    private InAppProduct product;
    private Action<InAppProduct> onPurchased;

    private void Awake()
    {
        btn_Buy.SetInputDelegate(OnBtn_BuyInput);
    }

    /// <summary>
    /// onPurchased runs with the product once its purchase succeeded and the success popup is closed.
    /// </summary>
    public void SetData(InAppProduct product, Action<InAppProduct> onPurchased)
    {
        this.product = product;
        this.onPurchased = onPurchased;

        lbl_Title.Text = product.Title;
        lbl_Desc.Text = product.Description;
        // Gem-priced packs show the gem glyph and price, store packs the store's formatted price.
        if (product.CurrencyType == eCurrencyType.Gem)
            btn_Buy.Text = '\u0085' + product.GemPrice.ToString();
        else
            btn_Buy.Text = product.FormattedPrice;
        pS_Pic.SetThumbnail(product.IconId);
    }

    private void OnBtn_BuyInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
            return;

        SoundPlayer.Play(SoundPlayer.eGUISound.tap);
        InAppProduct prod = product;
        Action<InAppProduct> done = onPurchased;
        PopupManager.Instance.BuyProduct(prod, prod.Description, () =>
        {
            if (done != null)
                done(prod);
        }, null, null);
    }
}
