using System;
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Sends the game's design, error, resource and business events to the analytics service, and
/// remembers the product whose purchase is being validated.
/// </summary>
public static class AnalyticsEvents
{
    private const string CURRENCY = "USD";
    private const string COINS = "Coins";

    /// <summary>
    /// Raised by a store purchase with its amount, platform, receipt and signature, to be validated.
    /// </summary>
    public static Action<int, string, string, string> BusinessAction = (int ammount, string platform, string receipt, string signature) => { };

    public static string ProductPurchased { get; private set; } = string.Empty;

    public static void SetProductPurchased(string productId)
    {
        ProductPurchased = productId;
    }

    public static void DesignEvent(string eventId)
    {
        GameAnalytics.NewDesignEvent(eventId);
    }

    public static void ErrorEvent(string message)
    {
        GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, message);
    }

    public static void ResourceEventSource(string itemId, int ammount)
    {
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, COINS, ammount, COINS, itemId);
    }

    /// <summary>
    /// A store purchase: recorded, remembered until it is consumed, and handed on for validation.
    /// </summary>
    public static void BusinessEvent(UM_PurchaseResult result, int ammount, string itemType, string itemId)
    {
        SetProductPurchased(result.product.id);
        GameAnalytics.NewBusinessEvent(CURRENCY, ammount, itemType, itemId, result.product.id);

        BusinessAction(ammount, Application.platform.ToString(), result.receipt, result.signature);
    }

    /// <summary>
    /// An Amazon purchase, already consumed: only recorded.
    /// </summary>
    public static void BusinessEvent(string sku, int ammount, string itemType, string itemId)
    {
        GameAnalytics.NewBusinessEvent(CURRENCY, ammount, itemType, itemId, sku);
    }
}
