// Stand-in for the Unity engine: the store behind UnityEngine.Purchasing, where every purchase answers unpaid unless a test says otherwise.
//
// Test hook: StandInStore.NextPurchaseResult (default Unpaid). Unpaid: InitiatePurchase answers
// IStoreListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined). Paid (set only
// by a test's own code; the program never sets it): the next purchase answers
// IStoreListener.ProcessPurchase with the product holding a Google Play style receipt
// ({"Store","TransactionID","Payload":"{json, signature}"}; the inner json carries orderId,
// productId, purchaseTime, purchaseState, developerPayload and purchaseToken; the signature is
// empty), after which the hook falls back to Unpaid. Every product costs 0.01 USD.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Purchasing
{
    public enum StandInPurchaseResult
    {
        Unpaid,
        Paid
    }

    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// The answer to the next purchase; Paid is spent by one purchase.
        /// </summary>
        public static StandInPurchaseResult NextPurchaseResult = StandInPurchaseResult.Unpaid;

        private static int _orderNumber;

        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            _listener = listener;
            var products = new Product[definitions.Count];
            for (int i = 0; i < definitions.Count; i++)
            {
                products[i] = new Product(definitions[i], new ProductMetadata("$0.01", definitions[i].id, string.Empty, "USD", 0.01m));
            }
            _products = new ProductCollection(products);
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product product = _products.WithID(productId);
            if (product == null)
            {
                Debug.Log("[StandInStore] purchase of " + productId + ": no such product");
                _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
                return;
            }

            StandInPurchaseResult result = NextPurchaseResult;
            NextPurchaseResult = StandInPurchaseResult.Unpaid;
            Debug.Log("[StandInStore] purchase of " + productId + ": " + result);
            if (result != StandInPurchaseResult.Paid)
            {
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            _orderNumber++;
            string token = "local-purchase-" + _orderNumber;
            long purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string json = "{\"orderId\":" + Quote("local." + _orderNumber)
                + ",\"packageName\":" + Quote("local")
                + ",\"productId\":" + Quote(product.definition.storeSpecificId)
                + ",\"purchaseTime\":" + purchaseTime
                + ",\"purchaseState\":0"
                + ",\"developerPayload\":" + Quote(payload ?? string.Empty)
                + ",\"purchaseToken\":" + Quote(token) + "}";
            string googlePayload = "{\"json\":" + Quote(json) + ",\"signature\":\"\"}";
            product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(token) + ",\"Payload\":" + Quote(googlePayload) + "}";
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private static string Quote(string text)
        {
            var result = new StringBuilder(text.Length + 2);
            result.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"':
                        result.Append("\\\"");
                        break;
                    case '\\':
                        result.Append("\\\\");
                        break;
                    case '\n':
                        result.Append("\\n");
                        break;
                    case '\r':
                        result.Append("\\r");
                        break;
                    case '\t':
                        result.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            result.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            result.Append(c);
                        }
                        break;
                }
            }
            result.Append('"');
            return result.ToString();
        }
    }
}
