/// <summary>
/// A product the store sells.
/// </summary>
public interface IIAPProduct
{
    string GetProductId();
    string GetFormattedPrice();
}
