/*
 * Adapts a Google Play purchase record to IInAppPurchaseProduct, exposing its product id and
 * whether its state is Purchased.
 */
using Prime31;

public class AndroidInAppPurchaseProduct : IInAppPurchaseProduct {

    private GooglePurchase purchase;

    public AndroidInAppPurchaseProduct(GooglePurchase purchase)
    {
        this.purchase = purchase;
    }

    public string GetProductId()
    {
        return purchase.productId;
    }
    /// <summary>
    /// Any other purchase state reads as not purchased.
    /// </summary>
    public bool IsPurchased()
    {
        return purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased;
    }
}
