/// <summary>
/// Store subclass of InAppPurchase that declares no members of its own, so it keeps every base
/// behavior.
/// </summary>
public class PurchaseAndroidAmazon : InAppPurchase
{
    
}
