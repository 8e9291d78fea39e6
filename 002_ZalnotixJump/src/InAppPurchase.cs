/*
 * Base store component. Instance lazily creates a persistent GameObject with a
 * PurchaseAndroidGoogle component, builds the local product catalogue and asks the store for data
 * on the real-money ids. Subclasses override the virtual hooks and report results through
 * PurchaseSuccessful, PurchaseFailed, PurchaseCancelled and
 * ProductPurchaseAwaitingConfirmationEvent. These methods grant rewards, save, raise the public
 * delegates and send analytics. Gem-priced products bypass the store: PurchaseLocalProduct spends
 * gems and grants coins or tickets directly. When Inited first turns true, discounts are
 * recalculated from the prices the products then hold.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#region Class implementation

public class InAppPurchase : MonoBehaviour
{
    #region Parameters

    public delegate void dOnPurchaseAwaitingConfirmation();

    public delegate void dOnPurchaseCancelled();

    public delegate void dOnPurchaseFailed();

    public delegate void dOnPurchaseSuccessful(InAppProduct product);

    #endregion Parameters

    #region Variables

    protected Dictionary<eProductIDs, InAppProduct> products;

    private bool inited;

    /// <summary>
    /// Set at the end of every PurchaseSuccessful call, restores included.
    /// </summary>
    public bool purchasedAnyItem;

    /// <summary>
    /// Starts at the lowest float, so the first request always passes the two-second throttle in
    /// InitStore.
    /// </summary>
    private float lastProductDataRequestTime = float.MinValue;

    /// <summary>
    /// Filled by the InAppProduct constructor for each real-money product, and sent as the id list
    /// in RequestProductData.
    /// </summary>
    public static List<string> paydProductIDs = new List<string>();

    #endregion Variables

    #region Delegates

    public dOnPurchaseSuccessful OnPurchaseSuccessful;

    public dOnPurchaseCancelled OnPurchaseCancelled;

    public dOnPurchaseFailed OnPurchaseFailed;

    public dOnPurchaseAwaitingConfirmation OnPurchaseAwaitingConfirmation;

    #endregion Delegates

    #region Virtual Part

    /// <summary>
    /// Gets a value indicating whether this <see cref="InAppPurchase"/> is inited.
    /// </summary>
    /// <value><c>true</c> if inited; otherwise, <c>false</c>.</value>
    public bool Inited
    {
        get
        {
            return inited;
        }

        protected set
        {
            // Discounts are recalculated only on a change from false to true, not when setting
            // true again or setting false.
            if (!inited && value)
            {
                CalculateDiscount();
            }

            inited = value;
        }
    }

    /// <summary>
    /// Initializes the store product I ds.
    /// </summary>
    protected virtual void InitStoreProductIDs()
    {
    }

    /// <summary>
    /// Requests the product data.
    /// </summary>
    /// <param name="productIDs">Product I ds.</param>
    protected virtual void RequestProductData(string[] productIDs)
    {
    }

    /// <summary>
    /// Determines whether this instance can make payments.
    /// </summary>
    /// <returns><c>true</c> if this instance can make payments; otherwise, <c>false</c>.</returns>
    protected virtual bool CanMakePayments()
    {
        return true;
    }

    /// <summary>
    /// Purchases the store product.
    /// </summary>
    /// <param name="product">Product.</param>
    protected virtual void PurchaseStoreProduct(InAppProduct product)
    {
    }

    /// <summary>
    /// Restores the transactions.
    /// </summary>
    public virtual void RestoreTransactions()
    {
    }

    #endregion Virtual Part

    #region Parameters

    /// <summary>
    /// Filled with the enum names in InitLocalData. InitStoreProductIDs runs right after, before
    /// CreateProduct reads the entries, so an override can change them.
    /// </summary>
    protected static Dictionary<eProductIDs, string> productIDs = new Dictionary<eProductIDs, string>();
    #endregion Parameters

    #region Singleton

    private static InAppPurchase instance;

    public static InAppPurchase Instance
    {
        get
        {
            // Instance is required for the first time, we create it
            if (instance == null)
            {
                var obj = new GameObject("StoreKit");
                instance = obj.AddComponent<PurchaseAndroidGoogle>();
                DontDestroyOnLoad(obj);

                // A new instance already has inited false, so this assignment does not trigger
                // CalculateDiscount.
                instance.Inited = false;
                instance.InitStore();
            }
            // Return the instance
            return instance;
        }
    }

    /// <summary>
    /// Init purchase instance.
    /// </summary>
    public static InAppPurchase Init()
    {
        return Instance;
    }

    /// <summary>
    /// Checks the store inited.
    /// </summary>
    /// <returns><c>true</c>, if store inited was checked, <c>false</c> otherwise.</returns>
    public static bool CheckStoreInited()
    {
        // Each call retries InitStore, which is still subject to the offline check and the
        // two-second throttle.
        if (!Instance.Inited)
        {
            Instance.InitStore();
        }

        return Instance.Inited;
    }

    #endregion Singleton

    #region Methods

    private void InitStore()
    {
        if (Inited)
        {
            return;
        }

        // The catalogue is built only once, on the first InitStore call.
        if (products == null)
        {
            InitLocalData();
        }

        // No request is sent offline or within two seconds of the previous one. For example, a
        // request at 10.0s blocks a call at 11.5s, because 12.0 >= 11.5.
        if (Application.internetReachability == NetworkReachability.NotReachable ||
            lastProductDataRequestTime + 2.0f >= Time.realtimeSinceStartup)
        {
            return;
        }

        lastProductDataRequestTime = Time.realtimeSinceStartup;
        RequestProductData(paydProductIDs.ToArray());
    }

    private void InitLocalData()
    {
        foreach (var eProduct in (eProductIDs[])System.Enum.GetValues(typeof(eProductIDs)))
        {
            productIDs.Add(eProduct, eProduct.ToString());
        }

        InitStoreProductIDs();

        if (products == null)
        {
            products = new Dictionary<eProductIDs, InAppProduct>();
        }

        foreach (var eProduct in (eProductIDs[])System.Enum.GetValues(typeof(eProductIDs)))
        {
            CreateProduct(eProduct);
        }

        // At this point the products still hold the local default prices, so these discounts rest
        // on them until Inited turns true.
        CalculateDiscount();
    }

    private void CreateProduct(eProductIDs id)
    {
        // Arguments are enum id, store id, default amount, reward type, currency, price and icon
        // id. An id without a case is logged and gets no product.
        switch (id)
        {
            case eProductIDs.FJ2_GEM_2X:
                products.Add(id, new InAppProduct(id, productIDs[id], 1, eRewardType.Gem2x, eCurrencyType.RealMoney, 1.99f, 4983));
                break;

            case eProductIDs.FJ2_GEM_PACK_1:
                products.Add(id, new InAppProduct(id, productIDs[id], 150, eRewardType.Gem, eCurrencyType.RealMoney, 0.99f, 4744));
                break;

            case eProductIDs.FJ2_GEM_PACK_2:
                products.Add(id, new InAppProduct(id, productIDs[id], 350, eRewardType.Gem, eCurrencyType.RealMoney, 1.99f, 4747));
                break;

            case eProductIDs.FJ2_GEM_PACK_3:
                products.Add(id, new InAppProduct(id, productIDs[id], 1000, eRewardType.Gem, eCurrencyType.RealMoney, 4.99f, 4750));
                break;

            case eProductIDs.FJ2_GEM_PACK_4:
                products.Add(id, new InAppProduct(id, productIDs[id], 2500, eRewardType.Gem, eCurrencyType.RealMoney, 9.99f, 4753));
                break;

            case eProductIDs.FJ2_GEM_PACK_5:
                products.Add(id, new InAppProduct(id, productIDs[id], 6000, eRewardType.Gem, eCurrencyType.RealMoney, 16.99f, 4756));
                break;

            case eProductIDs.FJ2_GEM_PACK_6:
                products.Add(id, new InAppProduct(id, productIDs[id], 15000, eRewardType.Gem, eCurrencyType.RealMoney, 24.99f, 4977));
                break;

            case eProductIDs.FJ2_COIN_2X:
                products.Add(id, new InAppProduct(id, productIDs[id], 1, eRewardType.Coin2x, eCurrencyType.RealMoney, 0.99f, 4987));
                break;

            case eProductIDs.FJ2_COIN_PACK_1:
                products.Add(id, new InAppProduct(id, productIDs[id], 5000, eRewardType.Coin, eCurrencyType.Gem, 100.0f, 4728));
                break;

            case eProductIDs.FJ2_COIN_PACK_2:
                products.Add(id, new InAppProduct(id, productIDs[id], 20000, eRewardType.Coin, eCurrencyType.Gem, 350.0f, 4732));
                break;

            case eProductIDs.FJ2_COIN_PACK_3:
                products.Add(id, new InAppProduct(id, productIDs[id], 50000, eRewardType.Coin, eCurrencyType.Gem, 800.0f, 4735));
                break;

            case eProductIDs.FJ2_COIN_PACK_4:
                products.Add(id, new InAppProduct(id, productIDs[id], 100000, eRewardType.Coin, eCurrencyType.Gem, 1500.0f, 4738));
                break;

            case eProductIDs.FJ2_TICKET_PACK_1:
                products.Add(id, new InAppProduct(id, productIDs[id], 3, eRewardType.Ticket, eCurrencyType.Gem, 20.0f, 5176));
                break;

            case eProductIDs.FJ2_TICKET_PACK_2:
                products.Add(id, new InAppProduct(id, productIDs[id], 10, eRewardType.Ticket, eCurrencyType.Gem, 50.0f, 5180));
                break;

            case eProductIDs.FJ2_TICKET_PACK_3:
                products.Add(id, new InAppProduct(id, productIDs[id], 25, eRewardType.Ticket, eCurrencyType.Gem, 100.0f, 5183));
                break;

            case eProductIDs.FJ2_TICKET_PACK_4:
                products.Add(id, new InAppProduct(id, productIDs[id], 50, eRewardType.Ticket, eCurrencyType.Gem, 150.0f, 5186));
                break;

            case eProductIDs.FJ2_TICKET_PACK_5:
                products.Add(id, new InAppProduct(id, productIDs[id], 120, eRewardType.Ticket, eCurrencyType.Gem, 300.0f, 5189));
                break;

            default:
                UnityEngine.Debug.LogError("IAP Unknown Item: " + id);
                break;
        }
    }

    /// <summary>
    /// Gets the iap by store id.
    /// </summary>
    /// <returns>The iap by store id.</returns>
    /// <param name="storeID">Store id.</param>
    public InAppProduct GetProductByStoreID(string storeID)
    {
        // Linear search that returns the first product with this store id, or null when none
        // matches.
        InAppProduct product = null;
        foreach (var p in products.Values)
        {
            if (p.StoreID == storeID)
            {
                product = p;
                break;
            }
        }

        return product;
    }

    /// <summary>
    /// Returns the first product met while iterating products.Keys with the given type and an
    /// amount of at least value, not a minimum computed over Value. A value of 0 matches any pack
    /// of the type, which is how CalculateDiscount picks its base packs.
    /// </summary>
    public InAppProduct GetSmallestProduct(int value, eRewardType type)
    {
        InAppProduct product = null;
        if (products == null)
        {
            Init();
        }

        foreach (var p in products.Keys)
        {
            if (products[p].Type == type && products[p].Value >= value)
            {
                product = products[p];
                break;
            }
        }

        return product;
    }

    public InAppProduct GetSmallestCoinPack(int value)
    {
        return GetSmallestProduct(value, eRewardType.Coin);
    }

    public InAppProduct GetSmallestGemPack(int value)
    {
        // When payments are unavailable, no gem pack is offered.
        return !CanMakePayments() ? null : GetSmallestProduct(value, eRewardType.Gem);
    }

    /// <summary>
    /// Gets the coin packs.
    /// </summary>
    /// <returns>The coin packs.</returns>
    public List<InAppProduct> GetCoinPacks()
    {
        var coinPacks = new List<InAppProduct>();
        foreach (var p in products.Values)
        {
            // The coin doubler is listed only while the player does not yet own the DoubleCoins
            // feature.
            if (p.Type == eRewardType.Coin || (p.Type == eRewardType.Coin2x && !FroggyItems.HasFeature(Items.Features.DoubleCoins)))
            {
                coinPacks.Add(p);
            }
        }

        return coinPacks;
    }

    /// <summary>
    /// Gets the ticket packs.
    /// </summary>
    /// <returns>The ticket packs.</returns>
    public List<InAppProduct> GetTicketPacks()
    {
        var coinPacks = new List<InAppProduct>();
        foreach (var p in products.Values)
        {
            if (p.Type == eRewardType.Ticket)
            {
                coinPacks.Add(p);
            }
        }

        return coinPacks;
    }

    /// <summary>
    /// Gets the gem packs.
    /// </summary>
    /// <returns>The gem packs.</returns>
    public List<InAppProduct> GetGemPacks()
    {
        if (!Inited)
        {
            Init();
        }

        var gemPacks = new List<InAppProduct>();
        foreach (var p in products.Values)
        {
            if (p.Type == eRewardType.Gem || (p.Type == eRewardType.Gem2x && !FroggyItems.HasFeature(Items.Features.DoubleGems)))
            {
                gemPacks.Add(p);
            }
        }

        return gemPacks;
    }

    /// <summary>
    /// Purchases the product.
    /// </summary>
    /// <param name="productID">Product I d.</param>
    public bool PurchaseProduct(eProductIDs productID)
    {
        // An id missing from the catalogue returns false without starting any purchase.
        return products.ContainsKey(productID) && PurchaseProduct(products[productID]);
    }

    /// <summary>
    /// Purchases the product.
    /// </summary>
    /// <param name="product">Product.</param>
    public bool PurchaseProduct(InAppProduct product)
    {
        if (product == null)
        {
            return false;
        }

        if (product.CurrencyType == eCurrencyType.RealMoney)
        {
            if (!CanMakePayments())
            {
                return true;
            }

            // The store result arrives later through the protected callbacks, so true here means
            // only that the purchase was started.
            PurchaseStoreProduct(product);
            PopupManager.Instance.ThrowWaitPopup(10f);
        }
        else
        {
            // Gem-priced products complete immediately, and their success or failure is returned
            // to the caller.
            return PurchaseLocalProduct(product);
        }

        return true;
    }

    /// <summary>
    /// Purchases the local product.
    /// </summary>
    /// <param name="product">Product ID.</param>
    private bool PurchaseLocalProduct(InAppProduct product)
    {
        switch (product.Type)
        {
            case eRewardType.Coin:
                // With too few gems nothing is granted and false is returned, so the caller can
                // offer a gem pack.
                if (Froggy.Gems >= (int)product.GemPrice)
                {
                    Froggy.Coins += (int)product.Value;
                    Froggy.Gems -= (int)product.GemPrice;
                }
                else
                    return false;

                break;

            case eRewardType.Ticket:
                if (Froggy.Gems >= (int)product.GemPrice)
                {
                    Froggy.ChallangeTickets += (int)product.Value;
                    Froggy.Gems -= (int)product.GemPrice;
                }
                else
                    return false;

                break;
        }

        // The grant is saved before OnPurchaseSuccessful listeners run.
        Froggy.Save();

        if (OnPurchaseSuccessful != null)
        {
            OnPurchaseSuccessful(product);
        }

        switch (product.Type)
        {
            case eRewardType.Coin:
                // The analytics value is the gem price paid, not the coin amount received.
                FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Coin_Purchased_Premium, FroggyAnalitics.ParamType.Coin, product.GemPrice.Value.ToString());
                break;

            case eRewardType.Ticket:
                FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Ticket_Purchased_Premium, FroggyAnalitics.ParamType.Coin, product.GemPrice.Value.ToString());
                break;
        }

        return true;
    }

    /// <summary>
    /// Calculates the discount.
    /// </summary>
    private void CalculateDiscount()
    {
        // Each reward type's base unit price comes from the first pack GetSmallestProduct finds
        // for it. Example: if the base is 5000 coins for 100 gems (0.02 per coin), then 20000 for
        // 350 gives discount 12.5 and gratis 2500, rounded to 2000. Doublers are skipped.
        var BaseCoinPrice = GetSmallestProduct(0, eRewardType.Coin).GetUnitPrice();
        var BaseGemPrice = GetSmallestProduct(0, eRewardType.Gem).GetUnitPrice();
        var BaseTicketPrice = GetSmallestProduct(0, eRewardType.Ticket).GetUnitPrice();

        foreach (var p in products.Values)
        {
            switch (p.Type)
            {
                case eRewardType.Coin:
                    p.SetDiscount(BaseCoinPrice);
                    break;

                case eRewardType.Gem:
                    p.SetDiscount(BaseGemPrice);
                    break;

                case eRewardType.Ticket:
                    p.SetDiscount(BaseTicketPrice);
                    break;
            }
        }

        Debug.Log("IAP Discount Calculated");
    }

    /// <summary>
    /// Events the product purchased successful.
    /// </summary>
    /// <param name="product">Product.</param>
    protected void PurchaseSuccessful(InAppProduct product, ePurchaseType purchaseType = ePurchaseType.Purchase)
    {
        // Grants the reward for a store-confirmed product. Doublers are bought as items by id
        // through TryToBuyItem. Gem packs add their Value. Coin and ticket packs are gem-priced
        // and granted in PurchaseLocalProduct instead.
        switch (product.Type)
        {
            case eRewardType.Coin2x:
                Froggy.TryToBuyItem(ItemStore.FindItem(243), null, null);
                break;

            case eRewardType.Gem2x:
                Froggy.TryToBuyItem(ItemStore.FindItem(244), null, null);
                break;

            case eRewardType.Gem:
                Froggy.Gems += (int)product.Value;
                break;
        }

        Froggy.Save();
        Gamelogic.SetIngamePurchaseDone();
        // A restore still grants and saves the reward but skips the delegate, the USD transaction
        // and the per-product events. The premium-item event and purchasedAnyItem still follow.
        if (purchaseType != ePurchaseType.Restore)
        {
            if (OnPurchaseSuccessful != null)
            {
                OnPurchaseSuccessful(product);
            }

            FroggyAnalitics.TransactionInUSD(product.USDPrice, 1);

            switch (product.ID)
            {
                case eProductIDs.FJ2_COIN_2X:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Coin_Boost_Buy_IAP, FroggyAnalitics.ParamType.Gem, product.USDPrice.ToString());
                    break;

                case eProductIDs.FJ2_GEM_2X:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Gem_Boost_Purchase_IAP);
                    break;

                case eProductIDs.FJ2_GEM_PACK_1:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP1);
                    break;

                case eProductIDs.FJ2_GEM_PACK_2:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP2);
                    break;

                case eProductIDs.FJ2_GEM_PACK_3:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP3);
                    break;

                case eProductIDs.FJ2_GEM_PACK_4:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP4);
                    break;

                case eProductIDs.FJ2_GEM_PACK_5:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP5);
                    break;

                case eProductIDs.FJ2_GEM_PACK_6:
                    FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Gem_Purchase_IAP6);
                    break;
            }
        }

        FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Item_Purchased_Premium);
        purchasedAnyItem = true;
    }

    /// <summary>
    /// debugs the purchase successful.
    /// </summary>
    /// <returns>The purchase successful.</returns>
    /// <param name="product">Product.</param>
    private IEnumerator debugPurchaseSuccessful(InAppProduct product)
    {
        // Waits one frame and then only raises OnPurchaseSuccessful, granting nothing.
        yield return 0;

        if (OnPurchaseSuccessful != null)
        {
            OnPurchaseSuccessful(product);
        }
    }

    /// <summary>
    /// Events the purchase product failed.
    /// </summary>
    /// <param name="error">Error.</param>
    protected void PurchaseFailed(string error)
    {
        // The error text is not passed on to listeners.
        if (OnPurchaseFailed != null)
        {
            OnPurchaseFailed();
        }
    }

    /// <summary>
    /// Events the purchase product cancelled.
    /// </summary>
    /// <param name="error">Error.</param>
    protected void PurchaseCancelled(string error)
    {
        if (OnPurchaseCancelled != null)
        {
            OnPurchaseCancelled();
        }

        // A cancellation is also reported to analytics, unlike a failure.
        FroggyAnalitics.CustomEvent(FroggyAnalitics.CustomEvents.Shop_Purchase_Cancel);
    }

    /// <summary>
    /// Events the product purchase awaiting confirmation event.
    /// </summary>
    /// <param name="product">Product.</param>
    protected void ProductPurchaseAwaitingConfirmationEvent(InAppProduct product)
    {
        if (OnPurchaseAwaitingConfirmation != null)
        {
            OnPurchaseAwaitingConfirmation();
        }

        UnityEngine.Debug.Log("IAP productPurchaseAwaitingConfirmationEvent: " + product);
    }

    #endregion Methods
}

#endregion Class implementation
