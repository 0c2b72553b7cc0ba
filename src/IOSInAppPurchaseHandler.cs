/*
 * Implements the purchase-handler interface with members that take no action. Both status flags
 * stay false, GetProducts returns null and no callback is ever invoked. The shorter Init and the
 * payload Buy forward to the fuller overloads.
 */
using System.Collections.Generic;
using System;

public class IOSInAppPurchaseHandler : IInAppPurchaseHandler {

    private bool initialized = false;
    private bool purchaseSupported = false;

    private string[] productsId;

    public IOSInAppPurchaseHandler() {}

	public void AddListeners()
    {

    }

    public void RemoveListeners()
    {

    }

    public void Init(string[] productsId, Action onInitSuccess, Action onInitFail)
    {
        // Forwards with no purchased-product callback, so no owned products are reported.
        Init(productsId, onInitSuccess, onInitFail, null);
    }
    public void Init(string[] productsId, Action onInitSuccess, Action onInitFail, Action<IIAPPurchasedProduct> onPurchasedProductReceived)
    {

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
    }

    /// <summary>
    /// The payload is not passed on. The call becomes a quantity-1 purchase.
    /// </summary>
    public void Buy(string productId, string payload, Action<string> successCallback, Action failCallback)
    {
        Buy(productId, 1, successCallback, failCallback);
    }

    public void RestorePurchases(Action restoreSuccessCallback, Action restoreFailCallback, Action<string> purchaseSuccessCallback, Action purchaseFailCallback)
    {
    }

    public List<IIAPProduct> GetProducts()
    {
        return null;
    }
}
