/*
 * Drives one consumable's button: its thumbnail, its owned count or price, and a background state
 * of active, pick or buy. Set must run first, because OnDestroy, the helper-deactivated handler
 * and SetStateInfos all read cons. The thumbnail comes from an atlas that may load later, in which
 * case OnLoaded is subscribed and unsubscribes itself once applied. A tap only forwards the id and
 * this object's SetStateInfos to OnConstap, so the subscriber decides what happens.
 */
using System;


using UnityEngine;
using ZalnotixJump;

public class ConsumableActivator : MonoBehaviour
{
    /// <summary>
    /// The handler gets the consumable id and a callback that refreshes this button's label and
    /// background.
    /// </summary>
    public delegate void dOnConsTap(int consId, Action SetStateInfos);
    public dOnConsTap OnConstap;

    public UIButton btn_Cons;

    public PackedSprite pS_Pic;
    public PackedSprite pS_Bgr;
    public SpriteText lbl_Info;
    
    private Consumable cons;

    void Awake()
    {
        btn_Cons.SetInputDelegate(OnBtn_ConsInput);

        // Static event; the matching unsubscribe in OnDestroy stops destroyed buttons from being
        // called.
        FroggyItems.OnHelperDeactivated += FroggyItems_OnHelperDeactivated;
    }

    void OnDestroy()
    {
        FroggyItems.OnHelperDeactivated -= FroggyItems_OnHelperDeactivated;
        if (cons.LinkedObjectId > 0)
        {
            // Drops a pending atlas subscription in case the atlas never loaded while this button
            // lived.
            FJObject obj = ObjectStore.Objects[cons.LinkedObjectId];
            if (obj.Thumbnail != null)
            {
                ObjectStore.Atlases[obj.Thumbnail.AtlasId].OnLoaded -= OnLoaded;
            }
        }
    }

    void FroggyItems_OnHelperDeactivated(int id)
    {
        // Refreshes only when the deactivated helper is this button's consumable.
        if (id == cons.Id)
        {
            SetStateInfos();
        }
    }

    public void Set(Consumable c)
    {
        this.cons = c;

        // An id of 0 or below means no linked object, so no thumbnail is loaded.
        if (cons.LinkedObjectId > 0)
        {
            FJObject obj = ObjectStore.Objects[cons.LinkedObjectId];
            if (obj.Thumbnail != null && ObjectStore.Atlases[obj.Thumbnail.AtlasId].Material != null)
            {
                if (ObjectStore.Atlases[obj.Thumbnail.AtlasId].IsLoaded)
                {
                    OnLoaded(ObjectStore.Atlases[obj.Thumbnail.AtlasId]);
                }
                else
                {
                    ObjectStore.Atlases[obj.Thumbnail.AtlasId].OnLoaded += OnLoaded;
                }
            }
        }

        SetStateInfos();
    }

    void OnLoaded(FJAtlas atlas)
    {
        // Unsubscribes first so a later load event does not set the picture again.
        atlas.OnLoaded -= OnLoaded;

        FJObject obj = ObjectStore.Objects[cons.LinkedObjectId];
        pS_Pic.SetMaterial(atlas.Material);
        pS_Pic.SetUVs(obj.Thumbnail.UV);
    }

    public void SetStateInfos()
    {
        if (FroggyItems.Consumables != null && FroggyItems.Consumables.ContainsKey(cons.Id) && FroggyItems.Consumables[cons.Id] > 0)
        {
            // Three owned shows "3X"; the price appears only when none are owned.
            lbl_Info.Text = FroggyItems.Consumables[cons.Id] + "X";
        }
        else
        {
            // Currency symbols are drawn by casting these enum values to characters, the GUI
            // font's glyph codes.
            char currency = cons.PriceCoins > 0 ? (char)SoundPlayer.eGUISound.coin : (char)SoundPlayer.eGUISound.gemUI;
            // The coin price is used when it is above zero; otherwise the gem price is shown.
            int price = cons.PriceCoins > 0 ? cons.PriceCoins : cons.PriceGems;
            lbl_Info.Text = currency + price.ToString();
        }

        if (FroggyItems.CanConsume(cons.Id))
        {
            if (FroggyItems.IsActive(cons.Id))
            {
                pS_Bgr.SetState((int)FroggyItems.MachtBgrState.active);
            }
            else
            {
                pS_Bgr.SetState((int)FroggyItems.MachtBgrState.pick);
            }
        }
        else
        {
            pS_Bgr.SetState((int)FroggyItems.MachtBgrState.buy);
        }
    }

    private void OnBtn_ConsInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.TAP:
                // Passing SetStateInfos lets the handler refresh this button after an activation
                // or a purchase.
                if(OnConstap != null)
                    OnConstap(cons.Id, SetStateInfos);
                break;
        }
    }
}
