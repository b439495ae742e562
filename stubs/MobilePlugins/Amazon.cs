// Stand-in for the Amazon plug-in: GameCircle (SA_AmazonGameCircleManager: sign-in of the one local
// player of StubAccounts.amazon, leaderboards, achievements, overlays) and Amazon billing
// (SA_AmazonBillingManager: user data, products, purchases and their receipts). Each event is
// raised at once in answer to its call (nothing asks for the achievement and leaderboard lists).
// The Amazon store names each bundle of StubAccounts.store with a leading 0 ("0099coinbundle").
// Purchases end unpaid unless a test calls SA_AmazonBillingManager.PayNextPurchase() first.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GC_Player
{
    public string Alias;
}

public class GC_Achievement
{
    public string Identifier;
    public string Description;
    public int PointValue;
    public long DateUnlocked;
}

public class GC_Leaderboard
{
    public string Identifier;
    public string Title;
    public string Description;
    public string ImageUrl;
}

public class AmazonProductTemplate { }

public class SA_AmazonReceipt
{
    public string Sku;
    public string ProductType;
    public string ReceiptId;
    public long PurchaseDate;
    public long CancelDate;
}

public class AMN_Result
{
    public bool isSuccess;
}

public class AMN_InitializeResult : AMN_Result { }

public class AMN_RequestPlayerDataResult : AMN_Result
{
    public GC_Player Player;
}

public class AMN_RequestAchievementsResult : AMN_Result
{
    public List<GC_Achievement> AchievementList = new List<GC_Achievement>();
}

public class AMN_UpdateAchievementResult : AMN_Result { }

public class AMN_RequestLeaderboardsResult : AMN_Result
{
    public List<GC_Leaderboard> LeaderboardsList = new List<GC_Leaderboard>();
}

public class AMN_SubmitLeaderboardResult : AMN_Result { }

public class AMN_BillingResponse
{
    public string RequestId;
    public string Status;
    public string UserId;
    public string Marketplace;
}

public class AMN_GetUserDataResponse : AMN_BillingResponse { }

public class AMN_GetProductDataResponse : AMN_BillingResponse { }

public class AMN_GetPurchaseProductsUpdateResponse : AMN_BillingResponse
{
    public bool HasMore;
}

public class AMN_PurchaseResponse : AMN_BillingResponse
{
    public bool isSuccess;
    public string ReceiptId;
    public long CancelDate;
    public long PurchaseDatee;
    public string Sku;
    public string ProductType;
}

public static class AMN_PlayerData
{
    /// <summary>The SKUs the Amazon store sells.</summary>
    public static List<string> GetAvailableSKUs()
    {
        return StubAccounts.store.products.Select(p => "0" + p.id).ToList();
    }
}

public class SA_AmazonGameCircleManager : AMN_Singleton<SA_AmazonGameCircleManager>
{
    public event Action<AMN_InitializeResult> OnInitializeResult = delegate { };
    public event Action<AMN_RequestPlayerDataResult> OnRequestPlayerDataReceived = delegate { };
    public event Action<AMN_RequestAchievementsResult> OnRequestAchievementsReceived = delegate { };
    public event Action<AMN_UpdateAchievementResult> OnUpdateAchievementReceived = delegate { };
    public event Action<AMN_RequestLeaderboardsResult> OnRequestLeaderboardsReceived = delegate { };
    public event Action<AMN_SubmitLeaderboardResult> OnSubmitLeaderboardReceived = delegate { };

    /// <summary>Every score submitted while signed in: leaderboard id and score.</summary>
    public readonly List<KeyValuePair<string, long>> submittedScores = new List<KeyValuePair<string, long>>();

    /// <summary>Achievement id to its progress (100 is unlocked), as updated while signed in.</summary>
    public readonly Dictionary<string, float> achievementProgress = new Dictionary<string, float>();

    public bool IsInitialized { get; private set; }
    public GC_Player Player { get; private set; }

    public void Connect()
    {
        IsInitialized = true;
        Debug.Log("[gamecircle] initialized");
        OnInitializeResult(new AMN_InitializeResult { isSuccess = true });
    }

    public void Disconnect()
    {
        IsInitialized = false;
        Player = null;
        Debug.Log("[gamecircle] signed out");
    }

    public void RetrieveLocalPlayer()
    {
        if (IsInitialized) Player = new GC_Player { Alias = StubAccounts.amazon.alias };
        OnRequestPlayerDataReceived(new AMN_RequestPlayerDataResult { isSuccess = IsInitialized, Player = Player });
    }

    public void SubmitLeaderBoardProgress(string leaderboardId, long score)
    {
        if (IsInitialized) submittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
        Debug.Log("[gamecircle] score " + score + " to " + leaderboardId + (IsInitialized ? "" : ": not signed in"));
        OnSubmitLeaderboardReceived(new AMN_SubmitLeaderboardResult { isSuccess = IsInitialized });
    }

    public void UpdateAchievementProgress(string achievementId, float progress)
    {
        if (IsInitialized) achievementProgress[achievementId] = progress;
        Debug.Log("[gamecircle] achievement " + achievementId + " at " + progress + (IsInitialized ? "" : ": not signed in"));
        OnUpdateAchievementReceived(new AMN_UpdateAchievementResult { isSuccess = IsInitialized });
    }

    public void ShowLeaderboardsOverlay()
    {
        // Only logs: no overlay opens and no event follows, while the GameCircle call shows the
        // leaderboards UI.
        Debug.Log("[gamecircle] leaderboards shown");
    }

    public void ShowAchievementsOverlay()
    {
        // Likewise only logs, where GameCircle opens the achievements overlay.
        Debug.Log("[gamecircle] achievements shown");
    }
}

public class SA_AmazonBillingManager : AMN_Singleton<SA_AmazonBillingManager>
{
    public event Action<AMN_GetUserDataResponse> OnGetUserDataReceived = delegate { };
    public event Action<AMN_PurchaseResponse> OnPurchaseProductReceived = delegate { };
    public event Action<AMN_GetProductDataResponse> OnGetProductDataReceived = delegate { };
    public event Action<AMN_GetPurchaseProductsUpdateResponse> OnGetPurchaseProductsUpdatesReceived = delegate { };

    public Dictionary<string, AmazonProductTemplate> availableItems = new Dictionary<string, AmazonProductTemplate>();
    public List<string> unavailableSkus = new List<string>();

    /// <summary>The receipts of the paid purchases, oldest first.</summary>
    public List<SA_AmazonReceipt> listReceipts = new List<SA_AmazonReceipt>();

    static bool payNext;
    int requestCount;

    /// <summary>Makes the next purchase (one only) paid. For tests; nothing else calls it.</summary>
    public static void PayNextPurchase()
    {
        payNext = true;
    }

    string UserId
    {
        get { return "amzn1.account." + StubAccounts.amazon.alias; }
    }

    string NextRequestId()
    {
        requestCount++;
        return "amzn-request-" + requestCount;
    }

    public void GetUserData()
    {
        // Marketplace is always US, and UserId is built from the stub alias, while Amazon answers
        // with the signed-in user's own id and marketplace.
        OnGetUserDataReceived(new AMN_GetUserDataResponse { RequestId = NextRequestId(), Status = "SUCCESSFUL", UserId = UserId, Marketplace = "US" });
    }

    public void GetProductUpdates()
    {
        // Reports no receipts and HasMore false every time, and leaves listReceipts as it is,
        // while Amazon's purchase updates return the user's past receipts and page through them
        // with HasMore.
        OnGetPurchaseProductsUpdatesReceived(new AMN_GetPurchaseProductsUpdateResponse { RequestId = NextRequestId(), Status = "SUCCESSFUL", UserId = UserId, Marketplace = "US", HasMore = false });
    }

    public void Purchase(string sku)
    {
        // A purchase that is not paid ends with Status FAILED, and so does one of an unknown SKU,
        // which Amazon reports as INVALID_SKU.
        var result = new AMN_PurchaseResponse { RequestId = NextRequestId(), Sku = sku, Status = "FAILED" };
        if (payNext && AMN_PlayerData.GetAvailableSKUs().Contains(sku))
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // ProductType is fixed at CONSUMABLE for every SKU, while Amazon reports each SKU's
            // own type: consumable, entitled or subscription.
            var receipt = new SA_AmazonReceipt { Sku = sku, ProductType = "CONSUMABLE", ReceiptId = "amzn-receipt-" + (listReceipts.Count + 1), PurchaseDate = now };
            listReceipts.Add(receipt);
            result.isSuccess = true;
            result.Status = "SUCCESSFUL";
            result.UserId = UserId;
            result.Marketplace = "US";
            result.ReceiptId = receipt.ReceiptId;
            result.PurchaseDatee = now;
            result.ProductType = receipt.ProductType;
        }
        payNext = false;
        Debug.Log("[amazon billing] purchase of " + sku + (result.isSuccess ? " paid" : " not paid"));
        OnPurchaseProductReceived(result);
    }
}
