// Stand-in for the Unity engine: UnityEngine.Purchasing's listener and controller interfaces, and the answers they carry.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable,
        UserCancelled
    }

    /// <summary>
    /// Only Complete exists in this stub; Unity's enum also has Pending, for purchases the app
    /// confirms later.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId, string payload);
    }

    public interface IExtensionProvider
    {
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
