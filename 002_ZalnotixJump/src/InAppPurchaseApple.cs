/*
 * Subclass of InAppPurchase with no members; it inherits every hook unchanged.
 */
using UnityEngine;

public class InAppPurchaseApple : InAppPurchase
{
}
