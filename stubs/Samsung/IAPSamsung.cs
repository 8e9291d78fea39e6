// Stand-in for the Samsung in-app purchase plugin: the game's items answer a plain price, nothing is owned, and every purchase is unpaid unless a test allows one.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public static class IAPSamsung
{
    public enum ActiveMode
    {
        Real
    }

    public const string Price = "$0.99";

    // The item ids the game sells.
    static readonly string[] itemIds = { "000000062091", "000000062092", "000000062093", "000000062094", "000000062095" };
    static bool allowOnePurchase;

    // Only a test calls this: the next purchase succeeds, once.
    public static void AllowOnePurchaseForTest()
    {
        allowOnePurchase = true;
    }

    /// <summary>
    /// All arguments are ignored here and no initialization event is raised.
    /// </summary>
    public static void initIAP(string itemGroupId, ActiveMode mode, bool showSuccessDialog)
    {
    }

    public static void showProgressDialog(bool show)
    {
    }

    public static void requestProductData(int count)
    {
        List<IAPSamsungItem> items = new List<IAPSamsungItem>();
        for (int i = 0; i < itemIds.Length && i < count; i++)
            items.Add(new IAPSamsungItem { ProductID = itemIds[i], Price = Price, Description = itemIds[i] });
        PluginDispatcher.Post(() => IAPSamsungManager.RaiseRetrieveItemInfoSuccess(items));
    }

    public static void requestPurchasedItems(int count)
    {
        // The list is always empty here, even after a purchase has succeeded.
        PluginDispatcher.Post(() => IAPSamsungManager.RaiseRetrievePurchasedItemInfoSuccess(new List<IAPSamsungItem>()));
    }

    public static void purchaseProduct(string itemId)
    {
        bool paid = allowOnePurchase;
        allowOnePurchase = false;
        PluginDispatcher.Post(() => IAPSamsungManager.RaisePurchasedItem(paid, itemId));
    }
}

public class IAPSamsungManager : MonoBehaviour
{
    public static event Action<List<IAPSamsungItem>> retrieveItemInfoSuccessEvent;
    public static event Action<string> retrieveItemInfoFailureEvent;
    public static event Action<List<IAPSamsungItem>> retrievePurchasedItemInfoSuccessEvent;
    public static event Action<string> retrievePurchasedItemInfoFailureEvent;
    public static event Action<string> purchasedItemSuccessEvent;
    public static event Action<string> purchasedItemFailureEvent;

    internal static void RaiseRetrieveItemInfoSuccess(List<IAPSamsungItem> items)
    {
        if (retrieveItemInfoSuccessEvent != null)
            retrieveItemInfoSuccessEvent(items);
    }

    internal static void RaiseRetrievePurchasedItemInfoSuccess(List<IAPSamsungItem> items)
    {
        if (retrievePurchasedItemInfoSuccessEvent != null)
            retrievePurchasedItemInfoSuccessEvent(items);
    }

    internal static void RaisePurchasedItem(bool paid, string itemId)
    {
        if (paid && purchasedItemSuccessEvent != null)
            purchasedItemSuccessEvent(itemId);
        else if (!paid && purchasedItemFailureEvent != null)
            purchasedItemFailureEvent("unpaid");
    }
}

public class IAPSamsungItem
{
    public string ProductID;
    public string Price;
    public string Description;
}
