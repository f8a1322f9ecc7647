// Stand-in for the Unity engine: UnityEngine.Advertisements, Unity Ads where an ad is always ready and each ad shown finishes at once.
//
// Test hook: Advertisement.StandInAdAvailable (default true). Only a test sets it false: then no ad
// is ready (IsReady is false) and an ad shown anyway answers ShowResult.Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool _isInitialized;

        /// <summary>Whether an ad is available; only tests set it (see the file's top).</summary>
        public static bool StandInAdAvailable = true;

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Ads finish as soon as they are shown, so none is ever showing.
        /// </summary>
        public static bool isShowing
        {
            get { return false; }
        }

        public static void Initialize(string gameId, bool testMode)
        {
            _isInitialized = true;
        }

        public static bool IsReady()
        {
            return StandInAdAvailable;
        }

        /// <summary>
        /// The ad plays to its end at once: resultCallback gets ShowResult.Finished (Failed when no ad is available).
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Advertisement] ad shown: " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(StandInAdAvailable ? ShowResult.Finished : ShowResult.Failed);
            }
        }
    }
}
