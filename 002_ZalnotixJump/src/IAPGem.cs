// Gem store panel: the gem packs as IAPField rows, beside IAPCoin.
using UnityEngine;
using System.Collections.Generic;

public class IAPGem : MainMenuPanelCommon
{
    public UIScrollList sL_Products;

    public GameObject pIAPField;

    private void Awake()
    {
        Set(InAppPurchase.Instance.GetGemPacks());
    }

    private void Start()
    {
        if (OnCeated != null)
            OnCeated();
    }

    public void OnPurchaseSuccessful(InAppProduct product)
    {
        // Only a Gem2x purchase rebuilds the list, since it drops the boost from it.
        if (product.Type == eRewardType.Gem2x)
            Set(InAppPurchase.Instance.GetGemPacks());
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
                iapField.SetData(item, OnPurchaseSuccessful);
            }
        }

        if (sL_Products.Count > 0)
            sL_Products.ScrollPosition = 0;
    }
}
