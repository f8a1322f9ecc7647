/*
 * Adapts Unity IAP products. UnityBillingPaymentResult unpacks a product's receipt into the pieces
 * server verification needs. UnityBillingItem exposes a product's price and currency through
 * IBillingMarketItem.
 */
using CaltaTix.Legion.Market;
using UnityEngine.Purchasing;
using SimpleJSON;
using System;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.Market.Internal
{
    public class BillingUtils
    {
    }

    public class UnityBillingPaymentResult
    {
        private Product _product;
        private JSONNode _recieptParsed;
		private JSONNode _recieptPayload;
		private string _receiptOriginal;
		private JSONNode _recieptJson;

        /// <summary>
        /// Parses only the outer receipt; the inner payload, its json and the original receipt
        /// string stay unset.
        /// </summary>
        public UnityBillingPaymentResult(Product product, string reciept)
        {
            _product = product;
            _recieptParsed = JSONNode.Parse(reciept);
        }

        public UnityBillingPaymentResult(Product product)
        {
            if (!product.hasReceipt)
                throw new InvalidOperationException("product has no reciept.");

            _product = product;

            // The receipt is nested: its Payload field is a JSON string holding a signature and a
            // json string. That json string is kept as Receipt and parsed again to read
            // developerPayload.
            var json = product.receipt;
            _recieptParsed = JSONNode.Parse(json);
            var payload = _recieptParsed["Payload"].Value;
            _recieptPayload = JSONNode.Parse(payload);

            _receiptOriginal = _recieptPayload["json"].Value;
            _recieptJson = JSONNode.Parse(_receiptOriginal);
        }

        public string MarketId { get { return _product.definition.storeSpecificId; } }
        public string Receipt { get { return _receiptOriginal; } }
        public string Payload { get { return _recieptJson["developerPayload"].Value; } }
        public string Signature { get { return (string)_recieptPayload["signature"]; } }
        public string OrderId { get { return (string)_recieptPayload["orderId"]; } }
    }

    public class UnityBillingItem : IBillingMarketItem
    {
        private Product _product;
        public UnityBillingItem(Product product)
        {
            _product = product;
        }

        /// <summary>
        /// Price times one million, truncated: 0.99 gives 990000.
        /// </summary>
        public long PriceMicros { get { return (long)(_product.metadata.localizedPrice * 1000 * 1000); } }
        public string CurrencyCode { get { return _product.metadata.isoCurrencyCode; } }
        public string MarketId { get { return _product.definition.storeSpecificId; } }
        public decimal Price { get { return _product.metadata.localizedPrice; } }
    }
}
