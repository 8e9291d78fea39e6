// Stand-in for the Prime31 Google Play billing plugin: billing is supported, products answer a plain price, and every purchase is unpaid unless a test allows one.
using System;
using System.Collections.Generic;
using Prime31;

public static class GoogleIAB
{
    public const string Price = "$0.99";

    static bool allowOnePurchase;
    static readonly List<string> owned = new List<string>();

    // Only a test calls this: the next purchase succeeds, once.
    public static void AllowOnePurchaseForTest()
    {
        allowOnePurchase = true;
    }

    /// <summary>
    /// The public key is ignored and billing is always reported as supported here, whereas the real
    /// plugin can raise billingNotSupportedEvent instead.
    /// </summary>
    public static void init(string publicKey)
    {
        PluginDispatcher.Post(GoogleIABManager.RaiseBillingSupported);
    }

    // Answers every asked sku, with the purchases owned (bought and not consumed).
    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> purchases = owned.ConvertAll(sku => new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
            skuInfos.Add(new GoogleSkuInfo { productId = sku, price = Price, description = sku });
        PluginDispatcher.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
    }

    public static void purchaseProduct(string sku)
    {
        if (!allowOnePurchase)
        {
            // Unless a test has allowed one purchase, every purchase fails here with "unpaid"; the
            // real plugin opens the store's purchase flow.
            PluginDispatcher.Post(() => GoogleIABManager.RaisePurchaseFailed("unpaid"));
            return;
        }
        allowOnePurchase = false;
        // An sku that is already owned can be added a second time here, whereas Google Play
        // refuses to buy an item that is owned and not yet consumed.
        owned.Add(sku);
        PluginDispatcher.Post(() => GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased }));
    }

    // Only a product bought and not yet consumed can be consumed.
    public static void consumeProduct(string sku)
    {
        if (owned.Remove(sku))
            PluginDispatcher.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased }));
        else
            PluginDispatcher.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("not owned: " + sku));
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
            billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null)
            queryInventorySucceededEvent(purchases, skus);
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        if (purchaseSucceededEvent != null)
            purchaseSucceededEvent(purchase);
    }

    internal static void RaisePurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null)
            purchaseFailedEvent(error);
    }

    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
            consumePurchaseSucceededEvent(purchase);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
            consumePurchaseFailedEvent(error);
    }
}

public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased
    }

    public string productId;
    public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
    public string description;
}
