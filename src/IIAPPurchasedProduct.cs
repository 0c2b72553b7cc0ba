/// <summary>
/// A purchase the store reports.
/// </summary>
public interface IIAPPurchasedProduct
{
    string GetProductId();
    bool IsPurchased();
}
