// Stand-in for Unity Ads' UnityEngine.Advertisements (ads service not rebuilt): there is never an ad
// to show. IsReady is always false and Show answers Failed at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized => true;
        public static bool isShowing => false;

        public static bool IsReady() => false;
        public static bool IsReady(string placementId) => false;

        public static void Show() => Show(null, null);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Ads stand-in: no ad to show" + (placementId != null ? " for " + placementId : ""));
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
