using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Google in-app billing through Prime31. Init and RestorePurchases both query the inventory;
/// its answer is read by which of the two asked.
/// </summary>
public class AndroidInAppPurchaseHandler : IInAppPurchaseHandler
{
    private bool initialized = false;
    private bool purchaseSupported = false;
    private bool restoring = false;

    private string[] productsId;
    private List<IIAPProduct> products;

    private Action onInitSuccess;
    private Action onInitFail;
    private Action<IIAPPurchasedProduct> onPurchasedProductReceived;

    private Action restoreSuccessCallback;
    private Action restoreFailCallback;
    private Action<string> purchaseSuccessCallback;
    private Action purchaseFailCallback;

    public void AddListeners()
    {
        GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    public void RemoveListeners()
    {
        GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
    }

    public void Init(string[] productsId, Action onInitSuccess, Action onInitFail, Action<IIAPPurchasedProduct> onPurchasedProductReceived)
    {
        this.productsId = productsId;
        this.onInitSuccess = onInitSuccess;
        this.onInitFail = onInitFail;
        this.onPurchasedProductReceived = onPurchasedProductReceived;

        GoogleIAB.init();
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    public bool IsPurchaseSupported()
    {
        return purchaseSupported;
    }

    public void Buy(string productId, int quantity, Action<string> successCallback, Action failCallback)
    {
        purchaseSuccessCallback = successCallback;
        purchaseFailCallback = failCallback;

        GoogleIAB.purchaseProduct(productId);
    }

    public void Buy(string productId, string payload, Action<string> successCallback, Action failCallback)
    {
        Buy(productId, 1, successCallback, failCallback);
    }

    public void RestorePurchases(Action restoreSuccessCallback, Action restoreFailCallback, Action<string> purchaseSuccessCallback, Action purchaseFailCallback)
    {
        this.restoreSuccessCallback = restoreSuccessCallback;
        this.restoreFailCallback = restoreFailCallback;
        this.purchaseSuccessCallback = purchaseSuccessCallback;
        this.purchaseFailCallback = purchaseFailCallback;
        restoring = true;

        GoogleIAB.queryInventory(productsId);
    }

    public List<IIAPProduct> GetProducts()
    {
        return products;
    }

    #region BILLING_EVENTS
    private void OnBillingSupported()
    {
        purchaseSupported = true;
        GoogleIAB.queryInventory(productsId);
    }

    private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (restoring)
        {
            restoring = false;
            OnRestoreInventoryReceived(purchases);
            return;
        }

        products = new List<IIAPProduct>();
        for (int i = 0; i < skus.Count; i++)
        {
            products.Add(new AndroidIAPProduct(skus[i]));
        }

        for (int i = 0; i < purchases.Count; i++)
        {
            if (onPurchasedProductReceived != null)
                onPurchasedProductReceived(new AndroidIAPPurchasedProduct(purchases[i]));
        }

        initialized = true;
        if (onInitSuccess != null)
            onInitSuccess();
    }

    private void OnRestoreInventoryReceived(List<GooglePurchase> purchases)
    {
        bool restored = false;
        for (int i = 0; i < purchases.Count; i++)
        {
            if (purchases[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                restored = true;
                purchaseSuccessCallback(purchases[i].productId);
            }
        }

        // Nothing owned counts as a failed purchase, so the caller can tell the user.
        if (!restored)
            purchaseFailCallback();

        if (restoreSuccessCallback != null)
            restoreSuccessCallback();
    }

    private void OnQueryInventoryFailed(string error)
    {
        Debug.LogWarning("[AndroidInAppPurchaseHandler]: {OnQueryInventoryFailed} Falha ao consultar o inventario: " + error);
        if (restoring)
        {
            restoring = false;
            if (restoreFailCallback != null)
                restoreFailCallback();
        }
        else if (onInitFail != null)
        {
            onInitFail();
        }
    }

    private void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseSuccessCallback(purchase.productId);
    }

    private void OnPurchaseFailed(string error)
    {
        Debug.LogWarning("[AndroidInAppPurchaseHandler]: {OnPurchaseFailed} Compra nao efetuada: " + error);
        purchaseFailCallback();
    }
    #endregion
}
