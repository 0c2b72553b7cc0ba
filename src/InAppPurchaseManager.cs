/*
 * Drives in-app purchases for a single premium product through a static handler. The component
 * starts the handler in Start and attaches or detaches its listeners with OnEnable and OnDisable.
 * The handler reports owned products into a static list, which IsPremiumPurchased scans. Caller
 * callbacks are parked in static fields until the handler answers. A premium success sets the
 * local flag and notifies the server before the caller's callback runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InAppPurchaseManager : MonoBehaviour {

    public const string PREMIUM_VERSION_PRODUCT_ID = "premium_version";

    /// <summary>
    /// The product ids handed to the handler at Init. Only the premium id is listed.
    /// </summary>
    private static string[] productsId = { PREMIUM_VERSION_PRODUCT_ID };

    /// <summary>
    /// Filled by OnPurchasedProductReceived. Entries are only appended here and never cleared.
    /// </summary>
    private static List<IIAPPurchasedProduct> purchasedProducts = new List<IIAPPurchasedProduct>();

    /// <summary>
    /// The handler is fixed to the Android implementation when the type is first used.
    /// </summary>
    private static IInAppPurchaseHandler purchaseHandler = new AndroidInAppPurchaseHandler();

    /// <summary>
    /// These hold one pending purchase at a time. A second Buy or Restore before the handler
    /// answers overwrites the first caller's callbacks.
    /// </summary>
    private static Action purchaseSuccessCallback;
    private static Action purchaseFailCallback;

    private void Start() {
        Init();
    }

    private void OnEnable()
    {
        purchaseHandler.AddListeners();
    }
    private void OnDisable()
    {
        purchaseHandler.RemoveListeners();
    }

    /// <summary>
    /// The IsInitialized guard lets Start and explicit calls coexist without initialising twice.
    /// </summary>
    public static void Init() {
        if (!purchaseHandler.IsInitialized()) {
            purchaseHandler.Init(productsId, OnInitSuccess, OnInitFail, OnPurchasedProductReceived);
        } else {
            Debug.LogWarning("[InAppPurchaseManager]: {Init} API ja havia sido inicializada.");
        }
    }
    
    /// <summary>
    /// The caller's parameterless callbacks are wrapped. The handler reports a productId to
    /// OnPurchaseSuccess, which applies the unlock and then calls the caller.
    /// </summary>
    public static void BuyPremiumVersion(Action purchaseSuccessCallback, Action purchaseFailCallback)
    {
        InAppPurchaseManager.purchaseSuccessCallback = purchaseSuccessCallback;
        InAppPurchaseManager.purchaseFailCallback = purchaseFailCallback;
        Buy(PREMIUM_VERSION_PRODUCT_ID, 1, OnPurchaseSuccess, OnPurchaseFail);
    }

    public static void RestorePurchases(Action restoreSuccessCallback, Action restoreFailCallback, Action purchaseSuccessCallback, Action purchaseFailCallback)
    {
        InAppPurchaseManager.purchaseSuccessCallback = purchaseSuccessCallback;
        InAppPurchaseManager.purchaseFailCallback = purchaseFailCallback;
        // The restore-level callbacks go straight to the handler. Each restored product comes back
        // through OnPurchaseSuccess or OnPurchaseFail.
        purchaseHandler.RestorePurchases(restoreSuccessCallback, restoreFailCallback, OnPurchaseSuccess, OnPurchaseFail);
    }

    public static bool IsPurchaseSupported()
    {
        return purchaseHandler.IsPurchaseSupported();
    }

    /// <summary>
    /// Returns false whenever purchasing is unsupported, even if the list has entries. Otherwise it
    /// needs an entry that is purchased and carries the premium id.
    /// </summary>
    public static bool IsPremiumPurchased()
    {
        if (IsPurchaseSupported())
        {
            for (int i = 0; i < purchasedProducts.Count; i++)
            {
                IIAPPurchasedProduct purchasedProduct = purchasedProducts[i];
                if (purchasedProduct.IsPurchased() && purchasedProduct.GetProductId() == PREMIUM_VERSION_PRODUCT_ID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Applies an unlock for a known id without involving the handler or any stored callback.
    /// </summary>
    public static void RestorePurchaseLocally(string productId)
    {
        switch (productId)
        {
            case PREMIUM_VERSION_PRODUCT_ID:
                OnPremiumPurchased();
                break;
            default:
                Debug.LogWarning("[InAppPurchaseManager]: {RestorePurchaseLocally} Tentando restaurar compra dep roduto desconhecido (productId: " + productId + ").");
                break;
        }
    }

    /// <summary>
    /// Searches linearly for an exact id match. It returns null, with a warning, when nothing
    /// matches or the handler has no product list.
    /// </summary>
    public static IIAPProduct GetProductById(string productId)
    {
        List<IIAPProduct> products = purchaseHandler.GetProducts();
        if (products != null)
        {
            int length = products.Count;
            for (int i = 0; i < length; i++)
            {
                IIAPProduct product = products[i];
                if (product.GetProductId() == productId)
                {
                    return product;
                }
            }
            Debug.LogWarning("[InAppPurchaseManager]: {GetProductById} Nenhum produto encontrado com a id " + productId + ". Total de produtos existentes: " + length);
        } else
        {
            Debug.LogWarning("[InAppPurchaseManager]: {GetProductById} Lista de productos está vazia.");
        }
        return null;
    }

    private static void Buy(String productId, int quantity, Action<string> successCallback, Action failCallback)
    {
        purchaseHandler.Buy(productId, quantity, successCallback, failCallback);
    }

    private static void Buy(String productId, String payload, Action<string> successCallback, Action failCallback)
    {
        purchaseHandler.Buy(productId, payload, successCallback, failCallback);
    }

    private static void OnInitSuccess() {
        Debug.Log("[InAppPurchaseManager]: {OnInitSuccess} API inicializada com sucesso");
    }

    private static void OnInitFail() {
        Debug.LogError("[InAppPurchaseManager]: {OnInitFail} Ocorreu um erro ao tentar inicializar a API de compra.");
	}

    private static void OnPurchasedProductReceived(IIAPPurchasedProduct product)
    {
        purchasedProducts.Add(product);
    }
    
    /// <summary>
    /// The unlock is applied before the caller's callback, so the callback already sees premium
    /// state. The callback is then cleared, so it runs at most once.
    /// </summary>
    private static void OnPurchaseSuccess(string productId)
    {
        switch(productId)
        {
            case PREMIUM_VERSION_PRODUCT_ID:
                OnPremiumPurchased();
                break;
            default:
                Debug.LogWarning("[InAppPurchaseManager]: {OnPurchaseSuccess} Efetuada compra de produto desconhecido (productId: " + productId  + ").");
                break;
        }

        if(purchaseSuccessCallback != null)
        {
            purchaseSuccessCallback();
            purchaseSuccessCallback = null;
        }
    }
    
    /// <summary>
    /// Only the fail callback is cleared here. The stored success callback stays until the next Buy
    /// or Restore replaces it.
    /// </summary>
    private static void OnPurchaseFail()
    {
        if(purchaseFailCallback != null)
        {
            purchaseFailCallback();
            purchaseFailCallback = null;
        }
    }

    /// <summary>
    /// Records premium both locally and on the server.
    /// </summary>
    private static void OnPremiumPurchased()
    {
        ApplicationManager.SetPremium(true);
        ServerRequester.SaveAsPremium();
    }
}
