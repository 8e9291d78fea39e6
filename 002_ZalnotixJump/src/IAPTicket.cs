// Challenge ticket store panel: the ticket packs as IAPField rows, beside IAPCoin.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fills a scroll list with one IAPField row per ticket pack in Awake, then runs OnCeated in Start,
/// so OnCeated sees the filled list.
/// </summary>
public class IAPTicket : MainMenuPanelCommon
{
    public UIScrollList sL_Products;

    public GameObject pIAPField;

    private void Awake()
    {
        Set(InAppPurchase.Instance.GetTicketPacks());
    }

    private void Start()
    {
        if (OnCeated != null)
            OnCeated();
    }

    public void Set(List<InAppProduct> lProducts)
    {
        sL_Products.ClearList(true);

        if (lProducts != null)
        {
            foreach (var item in lProducts)
            {
                GameObject go = Instantiate(pIAPField) as GameObject;
                sL_Products.AddItem(go);

                IAPField iapField = go.GetComponent<IAPField>();
                iapField.gameObject.SetActive(true);
                // A null callback means a purchase from this row never rebuilds the ticket list.
                iapField.SetData(item, null);
            }
        }

        if (sL_Products.Count > 0)
            sL_Products.ScrollPosition = 0;
    }
}
