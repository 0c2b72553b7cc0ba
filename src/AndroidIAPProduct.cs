/*
 * Wraps a Google Play SKU record from the Prime31 billing library so callers can read its product
 * id and formatted price through the IIAPProduct interface.
 */
using Prime31;

public class AndroidIAPProduct : IIAPProduct {

    private GoogleSkuInfo skuInfo;
    public AndroidIAPProduct(GoogleSkuInfo skuInfo)
    {
        this.skuInfo = skuInfo;
    }

    public string GetProductId()
    {
        return skuInfo.productId;
    }
    public string GetFormattedPrice()
    {
        return skuInfo.price;
    }
}
