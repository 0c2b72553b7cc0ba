/// <summary>
/// Another name for a purchase the store reports; see IIAPPurchasedProduct.
/// </summary>
public interface IInAppPurchaseProduct : IIAPPurchasedProduct
{
}
