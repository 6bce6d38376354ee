// Stand-in for Unity Ads (UnityEngine.Advertisements): Advertisement, ShowOptions, ShowResult; the result of a shown ad is set by the host.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static ShowResult NextResult = ShowResult.Finished;   // host hook: how the viewer leaves the next ad

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId, bool testMode = false) => isInitialized = true;

        // Ready once initialised while the network is reachable.
        public static bool IsReady(string zoneId = null) =>
            isInitialized && Application.internetReachability != NetworkReachability.NotReachable;

        public static void Show(string zoneId = null, ShowOptions options = null) =>
            options?.resultCallback?.Invoke(IsReady(zoneId) ? NextResult : ShowResult.Failed);
    }
}
