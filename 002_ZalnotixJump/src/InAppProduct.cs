/*
 * Describes one store product: its reward type and amount, currency, price and display strings.
 * The constructor fills local defaults. A real-money product gets a dollar price and adds its
 * store id to InAppPurchase.paydProductIDs, while a gem-priced product gets GemPrice instead.
 * SetInAppProduct later replaces the price text with data from the store. SetDiscount compares
 * this product's unit price with a base unit price; the resulting gratis count switches
 * Description to its bonus wording.
 */
using System;

public class InAppProduct
{
    /// <summary>
    /// Both are set only by SetDiscount. gratis is the rounded number of extra units compared with
    /// the base pack.
    /// </summary>
    private float discount;
    private float gratis;

    public InAppProduct(eProductIDs id, string storeID, int value, eRewardType type, eCurrencyType currencyType, float price, int iconId = 0)
    {
        ID = id;
        StoreID = storeID;
        Type = type;
        // The amount is read from SecurePlayerPrefs under the enum name, with the given value as
        // fallback. A store-reported gem amount saved by SetInAppProduct therefore survives
        // restarts.
        Value = SecurePlayerPrefs.GetInt(ID.ToString(), value);
        CurrencyType = currencyType;

        if (CurrencyType == eCurrencyType.RealMoney)
        {
            // This list is the set of ids that InitStore requests store data for.
            InAppPurchase.paydProductIDs.Add(storeID);

            CurrencyCode = "USD";
            CurrencySymbol = "$".CurrencyFontFix();

            FormattedPrice = CurrencySymbol + price;
            GemPrice = 0;
        }

        if (CurrencyType == eCurrencyType.Gem)
        {
            GemPrice = (int) price;

            CurrencyCode = "GEM";
            CurrencySymbol = '\u0085'.ToString();

            FormattedPrice = '\u0085' + GemPrice.ToString();
        }

        USDPrice = (currencyType == eCurrencyType.RealMoney) ? price : 0;
        // A zero price gives an empty string. GetUnitPrice then fails to parse it and returns 0,
        // which SetDiscount treats as nothing to compare.
        PriceString = Math.Abs(price - 0.0f) == 0 ? string.Empty : price.ToString();

        // Doublers are permanent and packs are consumable. Any other reward type keeps the default
        // productType.
        switch (Type)
        {
            case eRewardType.Coin:
                productType = eProductType.Consumable;
                break;

            case eRewardType.Coin2x:
                productType = eProductType.Permanent;
                break;

            case eRewardType.Gem:
                productType = eProductType.Consumable;
                break;

            case eRewardType.Gem2x:
                productType = eProductType.Permanent;
                break;

            case eRewardType.Ticket:
                productType = eProductType.Consumable;
                break;
        }

        IconId = iconId;
    }

    public eProductIDs ID { get; private set; }

    public string StoreID { get; private set; }

    public eRewardType Type { get; private set; }

    public ProtectedInt Value { get; private set; }

    public eProductType productType { get; private set; }

    public float USDPrice { get; private set; }

    public string PriceString { get; private set; }

    public string CurrencySymbol { get; private set; }

    public string CurrencyCode { get; private set; }

    public string FormattedPrice { get; private set; }

    public eCurrencyType CurrencyType { get; private set; }

    public ProtectedInt GemPrice { get; private set; }

    public int IconId { get; private set; }

    public string Title
    {
        get
        {
            switch (Type)
            {
                case eRewardType.Coin:
                    return "BUY_COINS".LocalizeFormatted((string)Value);

                case eRewardType.Coin2x:
                    return "DOUBLE_COINS".Localize();

                case eRewardType.Gem:
                    return "BUY_GEMS".LocalizeFormatted((string)Value);

                case eRewardType.Gem2x:
                    return "DOUBLE_GEMS".Localize();

                case eRewardType.Ticket:
                    return "BUY_TICKETS".LocalizeFormatted((string)Value);

                default:
                    return string.Empty;
            }
        }
    }

    public string Description
    {
        get
        {
            switch (Type)
            {
                case eRewardType.Coin:
                    // When SetDiscount found at least one extra unit, the bonus wording with the
                    // gratis count is shown instead of the plain amount.
                    return gratis > 0 ? "BUY_COINS_DESC2".LocalizeFormatted(gratis.ToString()) : "BUY_COINS_DESC".LocalizeFormatted((string)Value);

                case eRewardType.Coin2x:
                    return "DOUBLE_COINS_DESC".Localize().ToUpper();

                case eRewardType.Gem:
                    return gratis > 0 ? "BUY_GEMS_DESC2".LocalizeFormatted(gratis.ToString()) : "BUY_GEMS_DESC".LocalizeFormatted((string)Value);

                case eRewardType.Gem2x:
                    return "DOUBLE_GEMS_DESC".Localize().ToUpper();

                case eRewardType.Ticket:
                    return gratis > 0 ? "BUY_TICKETS_DESC2".LocalizeFormatted(gratis.ToString()) : "BUY_TICKETS_DESC".LocalizeFormatted((string)Value);

                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Price per unit of Value. For example, "0.99" for 150 gems gives 0.0066. Unparsable or empty
    /// price text yields 0.
    /// </summary>
    public float GetUnitPrice()
    {
        var unitPrice = 0.0f;
        var price = 0.0f;

        if (float.TryParse(PriceString, out price))
        {
            unitPrice = price / Value;
        }

        return unitPrice;
    }

    /// <summary>
    /// Example with a base unit of 0.0066 (150 for 0.99) and this pack at 350 for 1.99: the unit
    /// price is 0.005686 and discount = 100 - 86.15 = 13.85. gratis = 350 - 301.5 = 48.5, which
    /// rounds down to 40.
    /// </summary>
    public void SetDiscount(float basePrice)
    {
        if (basePrice == 0.0f)
        {
            return;
        }

        var unitPrice = GetUnitPrice();
        if (unitPrice != 0.0f)
        {
            discount = 100f - (unitPrice / (basePrice / 100.0f));
            // Savings under one percent count as none.
            if (discount < 1.0f)
            {
                discount = 0;
            }

            gratis = Value - ((unitPrice * Value) / basePrice);
            // Rounds down to the leading digit's magnitude: 2487 becomes 2000, 348 becomes 300 and
            // 48 becomes 40.
            if (gratis > 1000)
            {
                gratis = (int)(gratis / 1000) * 1000;
            }
            else if (gratis > 100)
            {
                gratis = (int)(gratis / 100) * 100;
            }
            else if (gratis > 10)
            {
                gratis = (int)(gratis / 10) * 10;
            }
            else
            {
                gratis = (int)gratis;
            }
        }
    }

    public void SetInAppProduct(string productID, string title, int value, string description, string price, string currencySymbol, string currencyCode, string formattedPrice)
    {
        // Store data for another id is logged and ignored.
        if (StoreID != productID)
        {
            UnityEngine.Debug.LogError(string.Format("Wrong ProductID! ({0}-{1})", StoreID, productID));
            return;
        }

        // Only gem products accept a store-reported amount, and only a positive one, which is
        // persisted for the next launch.
        if (Type == eRewardType.Gem && value > 0)
        {
            Value = value;
            SecurePlayerPrefs.SetInt(ID.ToString(), value);
        }

        PriceString = price;
        CurrencySymbol = currencySymbol.CurrencyFontFix();
        CurrencyCode = currencyCode;
        FormattedPrice = formattedPrice.CurrencyFontFix();
        // From here on the product counts as real-money, with price text taken as given by the
        // store.
        CurrencyType = eCurrencyType.RealMoney;
    }
}
