/*
 * Connects the Samsung in-app purchase SDK to the shared InAppPurchase base. Awake builds the
 * manager object, initializes the SDK and treats billing as available at once. OnEnable and
 * OnDisable attach and detach handlers for the manager's static events. These handlers turn item
 * info into product prices and descriptions, owned permanent items into purchases, and purchase
 * results into success or failure calls. InitStoreProductIDs maps the product enum onto the items
 * array by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseAndroidSamsung : InAppPurchase
{
    bool billingSupported = false;
    
    // Use this for initialization
    void Awake () 
    {
        // An IAPSamsungManager component is placed on a new GameObject before initIAP is called.
        GameObject obj = new GameObject("IAPSamsungManager");
        obj.AddComponent<IAPSamsungManager>();
        
        IAPSamsung.initIAP(
            "YOUR_SAMSUNG_ITEM_GROUP_ID",
            IAPSamsung.ActiveMode.Real, 
            true);
        IAPSamsung.showProgressDialog(true);
        // Set without waiting for any SDK reply, so CanMakePayments returns true from Awake
        // onward.
        billingSupported = true;
    }

    public static string[] items = new string[]{"000000062091","000000062092","000000062093","000000062094","000000062095","000000062095","000000062095","000000062095"};
    public void Purchase (string itemID)
    {
        IAPSamsung.purchaseProduct(itemID);
    }
    
    void OnEnable()
    {
        //Get (IAP Samsung SDK)  information callback (Sucess / Failure)
        IAPSamsungManager.retrieveItemInfoSuccessEvent += Manger_retrieveItemInfoSuccessEvent;
        IAPSamsungManager.retrieveItemInfoFailureEvent += Manger_retrieveItemInfoFailureEvent;

        //Get (IAP Samsung SDK) purchased items information callback (Sucess / Failure)
        IAPSamsungManager.retrievePurchasedItemInfoSuccessEvent += Manger_retrievePurchasedItemInfoSuccessEvent;
        IAPSamsungManager.retrievePurchasedItemInfoFailureEvent += Manger_retrievePurchasedItemInfoFailureEvent;

        //Purchase (IAP Samsung SDK) callback (Sucess / Failure)
        IAPSamsungManager.purchasedItemSuccessEvent += Manger_purchasedItemSuccessEvent;
        IAPSamsungManager.purchasedItemFailureEvent += Manger_purchasedItemFailureEvent;
    }
    void OnDisable()
    {
        IAPSamsungManager.retrieveItemInfoSuccessEvent -= Manger_retrieveItemInfoSuccessEvent;
        IAPSamsungManager.retrieveItemInfoFailureEvent -= Manger_retrieveItemInfoFailureEvent;

        //Get (IAP Samsung SDK) purchased items information callback (Sucess / Failure)
        IAPSamsungManager.retrievePurchasedItemInfoSuccessEvent -= Manger_retrievePurchasedItemInfoSuccessEvent;
        IAPSamsungManager.retrievePurchasedItemInfoFailureEvent -= Manger_retrievePurchasedItemInfoFailureEvent;

        //Purchase callback (Sucess / Failure)
        IAPSamsungManager.purchasedItemSuccessEvent -= Manger_purchasedItemSuccessEvent;
        IAPSamsungManager.purchasedItemFailureEvent -= Manger_purchasedItemFailureEvent;
    }

    void Manger_purchasedItemFailureEvent (string obj)
    {
        PurchaseFailed(obj);
    }

    void Manger_purchasedItemSuccessEvent (string obj)
    {
        PurchaseSuccessful(GetProductByStoreID(obj), ePurchaseType.Purchase);
    }

    void Manger_retrievePurchasedItemInfoFailureEvent (string obj)
    {
        Debug.Log("retrievePurchasedItemInfoFailureEvent: " + obj);
    }

    void Manger_retrievePurchasedItemInfoSuccessEvent (List<IAPSamsungItem> obj)
    {
        if (obj != null && obj.Count > 0)
        {
            for(int i = 0; i < obj.Count;i++)
            {
                InAppProduct product = GetProductByStoreID(obj[i].ProductID);

                // Only Permanent products from the owned list are reported, each as a normal
                // Purchase; consumables found there are ignored.
                if (product != null && product.productType == eProductType.Permanent)
                {
                    PurchaseSuccessful(product, ePurchaseType.Purchase);
                }
            }
        }
    }

    void Manger_retrieveItemInfoFailureEvent (string obj)
    {
        Debug.Log("retrieveItemInfoFailureEvent" + obj);
    }

    void Manger_retrieveItemInfoSuccessEvent (List<IAPSamsungItem> obj)
    {
        if (obj != null && obj.Count > 0)
        {                   
            for(int i = 0; i < obj.Count;i++)
            {
                InAppProduct product = GetProductByStoreID(obj[i].ProductID);
                // Ids that map to no known product are skipped; each matching product takes its
                // description and price from the SDK item.
                if (product != null)
                {
                    product.SetInAppProduct(obj[i].ProductID, string.Empty,-1,
                        obj[i].Description, string.Empty,string.Empty,string.Empty,obj[i].Price);
                }
            }
        }

        // Unlike the Google handler, Inited is set here even when the list is null or empty.
        Inited = true;
    }
    
    /// <summary>
    /// Each enum slot takes the items entry at the same index, so reordering items changes which
    /// store id each product uses.
    /// </summary>
    protected override void InitStoreProductIDs()
    {   
        productIDs[eProductIDs.FJ2_GEM_2X] = items[0];
        productIDs[eProductIDs.FJ2_GEM_PACK_1] = items[1];
        productIDs[eProductIDs.FJ2_GEM_PACK_2] = items[2];
        productIDs[eProductIDs.FJ2_GEM_PACK_3] = items[3];
        productIDs[eProductIDs.FJ2_GEM_PACK_4] = items[4];
        productIDs[eProductIDs.FJ2_GEM_PACK_5] = items[5];
        productIDs[eProductIDs.FJ2_GEM_PACK_6] = items[6];
        productIDs[eProductIDs.FJ2_COIN_2X] = items[7];
    }
    
    protected override void RequestProductData(string[] productIDs)
    {
        // The SDK call receives only the number of ids, not the ids themselves.
        IAPSamsung.requestProductData(productIDs.Length);
    }
    
    protected override bool CanMakePayments()
    {
        return billingSupported;
    }
    
    protected override void PurchaseStoreProduct(InAppProduct product)
    {
        Purchase(product.StoreID);
    }

    public override void RestoreTransactions()
    {
        // Restore asks for purchased items with the length of items as the count; the replies
        // arrive in the retrievePurchasedItemInfo handlers.
        IAPSamsung.requestPurchasedItems(items.Length);
    }
}
