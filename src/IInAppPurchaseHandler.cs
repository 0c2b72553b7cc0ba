using System;
using System.Collections.Generic;

/// <summary>
/// A store's in-app billing, as InAppPurchaseManager uses it.
/// </summary>
public interface IInAppPurchaseHandler
{
    void AddListeners();
    void RemoveListeners();
    void Init(string[] productsId, Action onInitSuccess, Action onInitFail, Action<IIAPPurchasedProduct> onPurchasedProductReceived);
    bool IsInitialized();
    bool IsPurchaseSupported();
    void Buy(string productId, int quantity, Action<string> successCallback, Action failCallback);
    void Buy(string productId, string payload, Action<string> successCallback, Action failCallback);
    void RestorePurchases(Action restoreSuccessCallback, Action restoreFailCallback, Action<string> purchaseSuccessCallback, Action purchaseFailCallback);
    List<IIAPProduct> GetProducts();
}
