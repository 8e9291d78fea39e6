/*
 * Drives Google Play in-app billing through the GoogleIAB plugin and feeds the results into the
 * shared InAppPurchase base. Awake starts billing setup, and OnEnable and OnDisable attach and
 * detach the handlers for the plugin's static events. billingSupportedEvent is the hub: it marks
 * billing as available, queries the inventory of androidItems and replays any purchase that
 * Purchase had to park while billing was not ready. Inventory results fill in product prices and
 * descriptions and report owned items, with RequestRestore choosing between restore and start
 * reporting. The fields are state shared between these callbacks, so the expected order is init,
 * then billing-supported, then purchase or query.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PurchaseAndroidGoogle : InAppPurchase
{
    /// <summary>
    /// Set only by the billing callbacks; it gates direct purchases, inventory queries and
    /// CanMakePayments.
    /// </summary>
    bool billingSupported = false;
    /// <summary>
    /// Set by RestoreTransactions and cleared after any inventory result, so non-consumables found
    /// in that one result are reported as restores.
    /// </summary>
    bool RequestRestore = false;
    bool purchaseStarted = false;
    /// <summary>
    /// Limits the retry after a billing-not-supported reply to one extra init per parked purchase.
    /// </summary>
    bool initCalledInPurchase = false;
    string purchaseItemId = string.Empty;
    float lastPurchaseTime = -1;
    
    void Awake() 
    {
        Debug.Log("IAP purchaseandroid awake");
        GoogleIAB.init(publicKey);
        if(Debug.isDebugBuild) 
            Debug.Log("IAP GoogleIAB.init " + publicKey);
    }
    
    void OnEnable()
    {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += GoogleIABManager_billingNotSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += GoogleIABManager_consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= GoogleIABManager_billingNotSupportedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= GoogleIABManager_queryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= GoogleIABManager_consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= GoogleIABManager_consumePurchaseFailedEvent;
    }
    
    #region Purchase
    public void Purchase(string itemId)
    {
        Debug.Log("IAP Purchase " + itemId + " billing supported: " + billingSupported);
        if (billingSupported)
        {
            GoogleIAB.purchaseProduct(itemId);
        }
        else
        {
            // Only one purchase is parked at a time: a second request within 15 seconds is
            // dropped, and an older one is replaced. Example: park at Time.time 10 and call again
            // at 20, and it is ignored (10 < 15); call at 26 instead, and the new item takes over
            // (16 > 15).
            if (purchaseStarted)
            {
                if (Time.time - lastPurchaseTime > 15)
                    purchaseStarted = false;
                else return;
            }
            
            purchaseStarted = true;
            lastPurchaseTime = Time.time;
            purchaseItemId = itemId;  
            // Resetting this gives each parked purchase its own single re-init retry in the
            // not-supported handler.
            initCalledInPurchase = false;
        }
    }
    
    void billingSupportedEvent()
    {
        Debug.Log("IAP google billingSupportedEvent");
        
        billingSupported = true;
        GoogleIAB.queryInventory(androidItems);
        if(Debug.isDebugBuild) 
        {
            for (int i = 0; i < androidItems.Length; i ++)
                Debug.Log("IAP RequestProductData for " + androidItems[i]);
        }
        
        // Replays the purchase parked by Purchase once billing comes up.
        if (purchaseStarted)
        {
            GoogleIAB.purchaseProduct(purchaseItemId);
            purchaseStarted = false;
        }
    }
    
    void GoogleIABManager_billingNotSupportedEvent (string obj)
    {
        Debug.Log("IAP google billing not supported");
        billingSupported = false;
        // With a purchase waiting, the first not-supported reply triggers one more init. A second
        // reply drops the parked purchase and reports failure with the plugin's message.
        if (purchaseStarted)
        {
            if (!initCalledInPurchase)
            {
                initCalledInPurchase = true;
                GoogleIAB.init(publicKey);
            }
            else
            {
                purchaseStarted = false;
                PurchaseFailed(obj);
            }
        }
    }
    
    void purchaseSignatureVerifiedEvent (string signedData, string signature)
    {
        Debug.Log("IAP solvevo purchaseSignatureVerifiedEvent. signedData: " + signedData + ", signature: " + signature);
    }
    
    void purchaseSucceededEvent (GooglePurchase purchase)
    {
        Debug.Log("IAP solvevo purchaseSucceededEvent: " + purchase.productId);
        
        InAppProduct product = GetProductByStoreID(purchase.productId);
        if (product != null) 
        {
            // Success is reported before consuming, and a throw from consumeProduct is only
            // logged, so the grant stands even if consuming fails.
            PurchaseSuccessful(product, ePurchaseType.Purchase);
            try {
                if (product.productType == eProductType.Consumable)
                    GoogleIAB.consumeProduct(purchase.productId); 
            } catch (System.Exception ex) {
                Debug.LogException(ex);
            }
        }
        else
        {
            Debug.LogError("IAP Invalid productId: " + purchase.productId);
        }
    }

    void purchaseFailedEvent(string err)
    {
        Debug.Log("IAP solvevo purchaseFailedEvent: " + err);
        
        PurchaseFailed(err);
    }

    void GoogleIABManager_queryInventorySucceededEvent (List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
    {
        Debug.Log(string.Format("IAP queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", arg1 != null ? arg1.Count : 0, arg2 != null ? arg2.Count : 0));
        
        InAppProduct product;
        // Product metadata is filled only until the first non-empty SKU list arrives; an empty
        // reply leaves Inited false so a later query can try again.
        if (!Inited && arg2 != null)
        {
            for (int i = 0; i < arg2.Count; i ++)
            {
                Debug.Log("IAP Product " + arg2[i].productId);
                product = GetProductByStoreID(arg2[i].productId);
                if (product != null)
                {
                    product.SetInAppProduct(arg2[i].productId, string.Empty, -1, arg2[i].description, string.Empty, string.Empty, string.Empty, arg2[i].price);
                }
            }
            
            if (arg2.Count > 0)
                Inited = true;
        }
        
        if (arg1 != null)
        {   
            for (int i = 0; i < arg1.Count; i ++)
            {
                product = GetProductByStoreID(arg1[i].productId);
        
                // Owned consumables are granted as Start and consumed right away. Owned
                // non-consumables count as Restore only when RestoreTransactions asked for this
                // query.
                if (product != null && arg1[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                {
                    if (product.productType == eProductType.Consumable)
                    {
                        PurchaseSuccessful(product, ePurchaseType.Start);
                        GoogleIAB.consumeProduct(arg1[i].productId); 
                    }
                    else 
                        PurchaseSuccessful(product, RequestRestore ? ePurchaseType.Restore : ePurchaseType.Start);
                }
            }
        }

        // Cleared on every result so that a later routine query does not report restores.
        RequestRestore = false;
    }

    void GoogleIABManager_queryInventoryFailedEvent (string error)
    {
        RequestRestore = false;
        Debug.Log("IAP queryInventoryFailedEvent: " + error);
    }

    void GoogleIABManager_consumePurchaseFailedEvent (string obj)
    {
    }

    void GoogleIABManager_consumePurchaseSucceededEvent (GooglePurchase obj)
    {
    }
    #endregion

    /// <summary>
    /// Order matters: InitStoreProductIDs maps the product enum to these entries by index.
    /// </summary>
    public static string[] androidItems = new string[]{
        "com.elrira.froggyjump2.doublegems",
        "com.elrira.froggyjump2.gempack1",
        "com.elrira.froggyjump2.gempack2",
        "com.elrira.froggyjump2.gempack3",
        "com.elrira.froggyjump2.gempack4",
        "com.elrira.froggyjump2.gempack5",
        "com.elrira.froggyjump2.gempack6",
        "com.elrira.froggyjump2.doublecoins"};
    
    public const string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    
    protected override void InitStoreProductIDs()
    {
        productIDs[eProductIDs.FJ2_GEM_2X] = androidItems[0];
        productIDs[eProductIDs.FJ2_GEM_PACK_1] = androidItems[1];
        productIDs[eProductIDs.FJ2_GEM_PACK_2] = androidItems[2];
        productIDs[eProductIDs.FJ2_GEM_PACK_3] = androidItems[3];
        productIDs[eProductIDs.FJ2_GEM_PACK_4] = androidItems[4];
        productIDs[eProductIDs.FJ2_GEM_PACK_5] = androidItems[5];
        productIDs[eProductIDs.FJ2_GEM_PACK_6] = androidItems[6];
        productIDs[eProductIDs.FJ2_COIN_2X] = androidItems[7];
    }
    
    protected override void RequestProductData(string[] productIDs)
    {
        // Before billing is supported this does nothing; billingSupportedEvent queries
        // androidItems itself once billing is ready.
        if (!billingSupported)
            return;
        
        GoogleIAB.queryInventory(productIDs);
        if(Debug.isDebugBuild) 
        {
            for (int i = 0; i < productIDs.Length; i ++)
                Debug.Log("IAP RequestProductData for " + productIDs[i]);
        }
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
        // Without billing, the restore waits for init: billingSupportedEvent then queries the
        // inventory while RequestRestore is still set.
        RequestRestore = true;
        if (billingSupported)
            GoogleIAB.queryInventory(androidItems);
        else
            GoogleIAB.init(publicKey);
    }
}
