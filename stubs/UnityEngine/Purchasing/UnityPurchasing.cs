// Stand-in for the Unity engine: UnityEngine.Purchasing.UnityPurchasing, initialization succeeds at once with the configured products.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers listener.OnInitialized at once with a StandInStore controller selling the
        /// builder's products.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStore(listener, builder.Definitions);
            listener.OnInitialized(controller, controller);
        }
    }
}
