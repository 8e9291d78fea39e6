// Gem store overlay: a gem pack page and a free gems page, switched by tabs; OnBack runs when it closes.
using System;
using UnityEngine;

/// <summary>
/// Shows a store overlay with two pages, gem packs and free gems, and SetSection keeps exactly one
/// of them active and titles it; the tab buttons call SetSection. The pack list is built on the
/// first switch to the gem page, and is rebuilt after a Gem2x purchase through the callback each
/// row receives. Back is reached by the back button or by the device back handler installed in
/// Awake; it destroys the overlay and then runs OnBack.
/// </summary>
public class IAPGui : MonoBehaviour
{
    public enum eSections
    {
        gems,
        freegems
    }

    public Action OnBack;

    public UIButton btn_Back;
    public UIButton btn_Gems;
    public UIButton btn_FreeGems;
    public SpriteText lbl_Title;
    public SpriteText lbl_FreeGems;
    public GameObject aGems;
    public GameObject aFreeGems;
    public UIScrollList sL_Products;
    public GameObject pIAPField;

    private void Awake()
    {
        btn_Back.SetInputDelegate(OnBtn_BackInput);
        btn_Gems.SetInputDelegate(OnBtn_GemsInput);
        btn_FreeGems.SetInputDelegate(OnBtn_FreeGemsInput);
        // Takes over the global back handler, so the device back key closes the overlay the same
        // way btn_Back does.
        GuiManagerExtra.OnBackPressed = Back;
    }

    private void Start()
    {
        btn_Gems.Text = "IAP_GEMS".Localize();
        btn_FreeGems.Text = "FREEGEMS".Localize();
        lbl_FreeGems.Text = "FREEGEMS_DESC".Localize();
    }

    public void SetSection(eSections section)
    {
        aGems.SetActive(section == eSections.gems);
        aFreeGems.SetActive(section == eSections.freegems);
        lbl_Title.Text = (section == eSections.gems ? "IAP_GEMS" : "FREEGEMS").Localize();

        // The packs are listed the first time the gem page shows.
        if (section == eSections.gems && sL_Products.Count == 0)
            FillGems();
    }

    private void FillGems()
    {
        // The list is cleared before rows are added, so a refill after a purchase replaces the
        // rows instead of adding duplicates.
        sL_Products.ClearList(true);
        foreach (InAppProduct product in InAppPurchase.Instance.GetGemPacks())
        {
            GameObject go = Instantiate(pIAPField) as GameObject;
            sL_Products.AddItem(go);
            IAPField field = go.GetComponent<IAPField>();
            field.gameObject.SetActive(true);
            field.SetData(product, OnPurchaseSuccessful);
        }
        // The scroll position is reset only when at least one row was added.
        if (sL_Products.Count > 0)
            sL_Products.ScrollPosition = 0;
    }

    private void OnPurchaseSuccessful(InAppProduct product)
    {
        // The doubler leaves the list once owned.
        if (product.Type == eRewardType.Gem2x)
            FillGems();
    }

    private void Back()
    {
        // Unity destroys the object at the end of the frame, so OnBack below still runs on this
        // instance.
        Destroy(gameObject);
        if (OnBack != null)
            OnBack();
    }

    private void OnBtn_BackInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            Back();
        }
    }

    private void OnBtn_GemsInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            SetSection(eSections.gems);
        }
    }

    private void OnBtn_FreeGemsInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);
            SetSection(eSections.freegems);
        }
    }
}
