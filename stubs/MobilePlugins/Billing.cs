// Stand-in for the store plug-ins: the cross-platform in-app billing (UM_InAppPurchaseManager, with
// the products of StubAccounts.store) and the iOS restore (IOSInAppPurchaseManager). Nobody pays
// here: a purchase ends without success and a restore fails. Only a test's own call to
// UM_InAppPurchaseManager.PayNextPurchase() makes the next purchase paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UM_InAppProduct
{
    public string id;
    public bool IsConsumable = true;
    public string Title;
    public string Description;
    public string LocalizedPrice;
    public string IOSId;
    public string AndroidId;
    public string WP8Id;
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
    public string receipt = "";
    public string signature = "";

    public override string ToString()
    {
        return "UM_PurchaseResult " + (product == null ? "" : product.id) + (isSuccess ? " paid" : " not paid");
    }
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction = delegate { };
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction = delegate { };

    static bool payNext;
    static int paidCount;

    public bool IsInited { get; private set; }

    /// <summary>Makes the next purchase (one only) paid. For tests; nothing else calls it.</summary>
    public static void PayNextPurchase()
    {
        payNext = true;
    }

    /// <summary>The store's products, from the settings.</summary>
    public List<UM_InAppProduct> InAppProducts
    {
        get
        {
            return StubAccounts.store.products.Select(p => new UM_InAppProduct
            {
                id = p.id,
                Title = p.title,
                Description = p.description,
                LocalizedPrice = p.localizedPrice,
                IOSId = p.id,
                AndroidId = p.id,
                WP8Id = p.id
            }).ToList();
        }
    }

    public void Init()
    {
        IsInited = true;
        Debug.Log("[billing] connected");
        OnBillingConnectFinishedAction(new UM_BillingConnectionResult { isSuccess = true });
    }

    public void Purchase(string productId)
    {
        UM_InAppProduct product = InAppProducts.FirstOrDefault(p => p.id == productId) ?? new UM_InAppProduct { id = productId };
        var result = new UM_PurchaseResult { product = product };
        if (IsInited && payNext && product.Title != null)
        {
            paidCount++;
            result.isSuccess = true;
            result.receipt = "{\"orderId\":\"GPA.0000-" + paidCount.ToString("D4") + "\",\"productId\":\"" + productId + "\",\"purchaseState\":0}";
            result.signature = Convert.ToBase64String(Encoding.UTF8.GetBytes("signed:" + productId + ":" + paidCount));
        }
        payNext = false;
        Debug.Log("[billing] purchase of " + productId + (result.isSuccess ? " paid" : " not paid"));
        OnPurchaseFlowFinishedAction(result);
    }
}

public enum IOSTransactionErrorCode
{
    SKErrorUnknown
}

public class IOSStoreKitRestoreResult
{
    public bool IsSucceeded;
    public IOSTransactionErrorCode TransactionErrorCode;

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }

    public override string ToString()
    {
        return "IOSStoreKitRestoreResult " + (IsSucceeded ? "succeeded" : "failed: " + TransactionErrorCode);
    }
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete = delegate { };

    /// <summary>Nothing was ever paid here, so there is nothing to restore: it fails.</summary>
    public void RestorePurchases()
    {
        Debug.Log("[app store] restore: nothing to restore");
        OnRestoreComplete(new IOSStoreKitRestoreResult { IsSucceeded = false, TransactionErrorCode = IOSTransactionErrorCode.SKErrorUnknown });
    }
}
