/*
 * Adapts a Google Play purchase record to IIAPPurchasedProduct, exposing its product id and
 * whether its state is Purchased.
 */
using Prime31;

public class AndroidIAPPurchasedProduct : IIAPPurchasedProduct {
    private GooglePurchase purchase;

    public AndroidIAPPurchasedProduct(GooglePurchase purchase)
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
