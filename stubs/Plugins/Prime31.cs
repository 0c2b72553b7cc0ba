// Stand-in for the Prime31 Google in-app billing plugin. Billing is supported; the inventory lists
// the asked products with a price and no purchase, and every purchase fails. Only a test's own
// call (SetForTest, internal to this assembly and the tests) can own a product or let purchases
// succeed.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded
        }

        public string productId;
        public GooglePurchaseState purchaseState;
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
    }

    public static class GoogleIAB
    {
        /// <summary>
        /// Every product gets this fixed price, whereas the real plugin reports each product's own
        /// price from Google Play.
        /// </summary>
        private const string PRICE = "R$ 4,99";

        private static bool initialized;
        private static bool purchasesSucceed;
        private static readonly List<string> ownedProducts = new List<string>();

        public static void init()
        {
            initialized = true;
            // The event fires inside this call, whereas the real plugin raises its events later,
            // once Google Play answers.
            GoogleIABManager.billingSupportedEvent?.Invoke();
        }

        public static void queryInventory(string[] skus)
        {
            if (!initialized)
            {
                GoogleIABManager.queryInventoryFailedEvent?.Invoke("Billing nao inicializado.");
                return;
            }

            List<GooglePurchase> purchases = new List<GooglePurchase>();
            List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                skuInfos.Add(new GoogleSkuInfo { productId = sku, price = PRICE });
                if (ownedProducts.Contains(sku))
                    purchases.Add(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
            }
            GoogleIABManager.queryInventorySucceededEvent?.Invoke(purchases, skuInfos);
        }

        public static void purchaseProduct(string sku)
        {
            if (!initialized || !purchasesSucceed)
            {
                GoogleIABManager.purchaseFailedEvent?.Invoke("Compra nao efetuada.");
                return;
            }

            ownedProducts.Add(sku);
            GoogleIABManager.purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased });
        }

        internal static void SetForTest(bool purchasesSucceed, params string[] ownedProducts)
        {
            GoogleIAB.purchasesSucceed = purchasesSucceed;
            GoogleIAB.ownedProducts.Clear();
            GoogleIAB.ownedProducts.AddRange(ownedProducts);
        }
    }

    /// <summary>
    /// The plugin's results arrive through these events.
    /// </summary>
    public static class GoogleIABManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> purchaseFailedEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
    }
}
