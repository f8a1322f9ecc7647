/*
 * Runs in-app purchases. Initialize fetches the offer list from the server, registers each offer
 * with Unity IAP, and OnInitialized indexes the store's products by store-specific id. Buy holds
 * the chosen offer and asks quark for permission, and quark's OnPaymentActivation event supplies a
 * payload that starts the store purchase. ProcessPurchase turns the receipt into a pending
 * transaction also written to PlayerPrefs. Update sends pending transactions to the server for
 * verification once model data has loaded. The stored copy is removed on success or on failure
 * code -1, and TryReleaseTransactions requeues it after a restart.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Lepton;
using CaltaTix.Legion.Market.Internal;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.Purchasing;
using SimpleJSON;

namespace CaltaTix.Legion.Market
{
    public class Billing : IStoreListener
    {
        /// <summary>
        /// The four keys hold a single stored transaction; only the receipt key decides whether a
        /// transaction counts as busy.
        /// </summary>
        private const string STORED_TRANSACTION_KEY = "stored_billing_transaction_k4h56t1qlk345lk3";
        private const string STORED_TRANSACTION_SIGNATURE_KEY = "stored_billing_transaction_signature_k4h56t1qlk345lk3";
        private const string STORED_TRANSACTION_ID_KEY = "stored_billing_transaction_id_k4h56t1qlk345lk3";
        private const string STORED_TRANSACTION_PAYLOAD_KEY = "stored_billing_transaction_payload_k4h56t1qlk345lk3";

        private QuarkAccess _quark;
        private LeptonAccess _lepton;
        private Model _model;
        /// <summary>
        /// Filled by ProcessPurchase and TryReleaseTransactions, and drained by Update.
        /// </summary>
        private readonly Stack<BillingTransaction> _pendingTransactions = new Stack<BillingTransaction>();

        private Dictionary<string, Product> _marketItems = new Dictionary<string, Product>();
        private Dictionary<string, IBillingMarketItem> _billingMarketItems = new Dictionary<string, IBillingMarketItem>();

        /// <summary>
        /// The offer waiting for quark's permission; non-null means a Buy is in progress.
        /// </summary>
        private InappOffer _offer;

        private IStoreController _storeController;
        private string _payload = string.Empty;

        /// <summary>
        /// These start as no-op delegates, so they can be invoked before any subscriber is
        /// attached.
        /// </summary>
        public Action<string> OnInappError = (reason) => { };
        public Action OnBeginMarketPurchaseVerification = () => { };
        public Action<string> OnInappSuccess = (offerId) => { };

        public Billing(QuarkAccess quark, LeptonAccess lepton, Model model)
        {
            _quark = quark;
            _lepton = lepton;
            _model = model;

            if (_quark == null)
                throw new ArgumentNullException("quark access");

            if (_lepton == null)
                throw new ArgumentNullException("lepton access");

            // Subscribed here and removed only in Dispose.
            _quark.OnPaymentActivation += OnPaymentPermitted;

            // An empty list keeps Offers.Count usable before the server list arrives.
            Offers = new List<InappOffer>(0);

            _marketItems = new Dictionary<string, Product>();
            _billingMarketItems = new Dictionary<string, IBillingMarketItem>();
        }

        public List<InappOffer> Offers { get; private set; }

        public void Initialize()
        {
            var shop = new RemoteShop(_lepton);
            shop.UpdateInapps(HandleInappListUpdated, HandleInappListFailed);
        }

        private void HandleInappListUpdated(List<InappOffer> offers)
        {
            Offers = offers;

            // Every offer is registered as Consumable under its InappId. UnityPurchasing then
            // calls OnInitialized or OnInitializeFailed on this object.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for (var i = 0; i < Offers.Count; i++)
            {
                var offer = Offers[i];
                builder.AddProduct(offer.InappId, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            Debug.Log("billing initialized");

            _storeController = controller;

            var products = _storeController.products.all;
            // Both maps are rebuilt from the store's products, keyed by store-specific id; a
            // duplicate id makes Add throw.
            _marketItems = new Dictionary<string, Product>();
            _billingMarketItems = new Dictionary<string, IBillingMarketItem>();
            for(var i = 0; i < products.Length; i++)
            {
                var product = products[i];
                var marketId = product.definition.storeSpecificId;
                _marketItems.Add(marketId, product);
                _billingMarketItems.Add(marketId, new UnityBillingItem(product));
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            OnInappError(error.ToString());
        }

        private void HandleInappListFailed(int code, string reason)
        {
            OnInappError("Unable to load inapps list. " + reason);
        }

        public void Buy(InappOffer offer)
        {
            CheckNotNull(offer, "offer");
            CheckInitialized();

            // Refused while a stored transaction awaits verification or an earlier Buy still waits
            // for quark's payload. The refusal goes to OnInappError rather than throwing.
            if (IsBusyTransactionExists() || _offer != null)
            {
                OnInappError("BUSY_TRANSACTION");
                return;
            }

            _offer = offer;
            _quark.RequestPaymentOperation();
        }

        private void CheckInitialized()
        {
            if (_storeController == null)
                throw new InvalidOperationException("Market is not initialized");

            // Throws only when both the offer list and the store's products are empty.
            if (Offers.Count == 0 && _marketItems.Count == 0)
                throw new InvalidOperationException("No market items");
        }

        private void CheckNotNull(object o, string parameterName)
        {
            if (o == null)
                throw new ArgumentNullException(parameterName);
        }

        private bool IsBusyTransactionExists()
        {
            return PlayerPrefs.HasKey(STORED_TRANSACTION_KEY);
        }

        private void OnPaymentPermitted(string payload)
        {
            // Clears the held offer before starting the store purchase, so a later Buy is not
            // refused as busy.
            if (_offer == null) 
                throw new InvalidOperationException("payload recieved but inapp was null");

            var offer = _offer;
            _offer = null;
            _payload = payload;
            _storeController.InitiatePurchase(offer.InappId, _payload);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseArgument)
        {
            CheckNotNull(purchaseArgument, "purchase event args");
            var purchasedProduct = purchaseArgument.purchasedProduct;

            // Looks up store data by the purchased product's id; an id not seen in OnInitialized
            // throws.
            var itemData = _billingMarketItems[purchasedProduct.GetMarketId()];
            
            var purchaseInfo = new UnityBillingPaymentResult(purchasedProduct);

            var id = purchaseInfo.MarketId;
            var reciept = purchaseInfo.Receipt;
            var receiptSignature = purchaseInfo.Signature;

            // Persisted before anything else, so the receipt survives a crash or restart.
            CreateNewTransaction(reciept, receiptSignature, id, purchaseInfo.Payload);

            var marketItem = _marketItems[id];

            // Micros divided by 10000 give hundredths of the currency unit: a 0.99 price is 990000
            // micros, sent as 99.
            LegionAnalytics.Transaction(id, itemData.PriceMicros / 10000, itemData.CurrencyCode, reciept, receiptSignature);

            OnBeginMarketPurchaseVerification();
            // Complete tells Unity IAP the purchase is finished. From here, the PlayerPrefs copy
            // and the pending stack carry it to verification.
            return PurchaseProcessingResult.Complete;
        }

        private void CreateNewTransaction(string reciept, string signature, string itemId, string payload)
        {
            var transaction = new BillingTransaction()
            {
                Reciept = reciept,
                Signature = signature,
                ItemId = itemId,
                Payload = payload,
            };

            _pendingTransactions.Push(transaction);
            PlayerPrefs.SetString(STORED_TRANSACTION_KEY, transaction.Reciept);
            PlayerPrefs.SetString(STORED_TRANSACTION_SIGNATURE_KEY, transaction.Signature);
            PlayerPrefs.SetString(STORED_TRANSACTION_ID_KEY, transaction.ItemId);
            PlayerPrefs.SetString(STORED_TRANSACTION_PAYLOAD_KEY, transaction.Payload);
            PlayerPrefs.Save();
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            if(p == PurchaseFailureReason.UserCancelled)
                return;

            // User cancellation is ignored silently; other reasons reach OnInappError with the
            // product id.
            OnInappError("Failed to purchase " + i.definition.storeSpecificId + ". Reason: " + p.ToString());
        }

        public void Update()
        {
            // Nothing is sent until the model has loaded, since the request includes the profile
            // id.
            if (!_model.IsDataLoadComplete)
                return;

            while (_pendingTransactions.Count > 0)
            {
                var pendingTransactionData = _pendingTransactions.Pop();
                var billingItem = _billingMarketItems[pendingTransactionData.ItemId];
                var shop = new RemoteShop(_lepton);
                // Each transaction is popped and sent once. A failure does not push it back, so
                // only the PlayerPrefs copy remains for TryReleaseTransactions.
                shop.PayGoogle(OnSuccess, InappVerificationFail, _model.Profile.Id, pendingTransactionData.Reciept, pendingTransactionData.Signature, pendingTransactionData.Payload, billingItem);
            }
        }

        private void OnSuccess()
        {
            // Read before the keys are deleted. The stored receipt is JSON whose productId field
            // is passed to OnInappSuccess.
            var transactionData = PlayerPrefs.GetString(STORED_TRANSACTION_KEY);
            ReleaseStoredTransaction();
            var parsed = JSON.Parse(transactionData);
            var offerId = (string)parsed["productId"];
            OnInappSuccess(offerId);
        }

        private void ReleaseStoredTransaction()
        {
            PlayerPrefs.DeleteKey(STORED_TRANSACTION_KEY);
            PlayerPrefs.DeleteKey(STORED_TRANSACTION_SIGNATURE_KEY);
            PlayerPrefs.DeleteKey(STORED_TRANSACTION_ID_KEY);
            PlayerPrefs.DeleteKey(STORED_TRANSACTION_PAYLOAD_KEY);
            PlayerPrefs.Save();
        }
        private void InappVerificationFail(int code, string message)
        {
            // Only code -1 discards the stored transaction; with any other code it stays and keeps
            // Buy busy until it is verified.
            if (code == -1)
            {
                ReleaseStoredTransaction();
            }

            OnInappError(message);
        }

        public IBillingMarketItem GetMarketData(InappOffer offer)
        {
            CheckNotNull(offer, "offer");
            var id = offer.InappId;
            // An unknown id throws rather than returning null.
            if (!_billingMarketItems.ContainsKey(id))
                throw new InvalidOperationException(string.Format("No id = {0} found if market data.", id));

            return _billingMarketItems[id];
        }

        /// <summary>
        /// Checks the store's products, not the server offer list.
        /// </summary>
        public bool HasMarketData(string inappId)
        {
            return _marketItems.ContainsKey(inappId);
        }

        public void TryReleaseTransactions()
        {
            // Rebuilds the pending transaction from the four stored keys so Update can send it
            // again.
            if (IsBusyTransactionExists())
            {
                var reciept = PlayerPrefs.GetString(STORED_TRANSACTION_KEY);
                var signature = PlayerPrefs.GetString(STORED_TRANSACTION_SIGNATURE_KEY);
                var marketId = PlayerPrefs.GetString(STORED_TRANSACTION_ID_KEY);
                var payload = PlayerPrefs.GetString(STORED_TRANSACTION_PAYLOAD_KEY);

                _pendingTransactions.Push(new BillingTransaction()
                {
                    Reciept = reciept,
                    Signature = signature,
                    ItemId = marketId,
                    Payload = payload,
                });
            }
        }

        public InappOffer FindSpecialOffer(int offerKey)
        {
            for (var i = 0; i < Offers.Count; i++)
            {
                var offer = Offers[i];
                // Matches only Offer-type entries whose Value equals the key, and throws when none
                // match.
                if (offer.Type == InappType.Offer && offer.Value == offerKey)
                    return offer;
            }

            throw new InvalidOperationException("Special offer with key " + offerKey + " not found.");
        }

        /// <summary>
        /// Gives currency per unit of price, using the offer of that type with the smallest Value.
        /// For example, Value 100 at price 0.99 gives about 101.01. If there is no offer of that
        /// type, GetMarketData's null check throws.
        /// </summary>
        public float GetCourseOf(InappType inappType)
        {
            var offer = FindFirstOfferOf(inappType);
            var item = GetMarketData(offer);
            var unityPrice = (float)item.Price;
            var currency = (float)offer.Value;

            var result = currency / unityPrice;
            return result;
        }

        /// <summary>
        /// Picks the offer of the type with the smallest Value. On ties the earlier offer wins, and
        /// the result is null when no offer has the type.
        /// </summary>
        public InappOffer FindFirstOfferOf(InappType type)
        {
            InappOffer result = null;
            var index = int.MaxValue;
            for (int i = 0; i < Offers.Count; i++)
            {
                var offer = Offers[i];
                if (offer.Type == type)
                {
                    if (offer.Value < index)
                    {
                        result = offer;
                        index = offer.Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unsubscribes from quark so its event no longer reaches this instance.
        /// </summary>
        public void Dispose()
        {
            _quark.OnPaymentActivation -= OnPaymentPermitted;
        }

        private struct BillingTransaction
        {
            public string ItemId;
            public string Reciept;
            public string Signature;
            public string Payload;
        }
    }

    public static class BillingExtensions
    {
        public static string GetPriceLabel(this IBillingMarketItem item)
        {
            // Converts micros to units shown with two decimals: 990000 micros in USD gives "USD
            // 0.99".
            var microsToUnits = item.PriceMicros / 1000000.0f;
            var currency = item.CurrencyCode;

            return currency + " " + microsToUnits.ToString("f2");
        }

        public static string GetMarketId(this Product product)
        {
            return product.definition.storeSpecificId;
        }
    }
}
