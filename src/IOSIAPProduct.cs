/// <summary>
/// Gives an IIAPProduct whose id and price are both always null.
/// </summary>
public class IOSIAPProduct : IIAPProduct {

	public string GetProductId()
    {
        return null;
    }

    public string GetFormattedPrice()
    {
        return null;
    }
}
