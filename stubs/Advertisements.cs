// Stand-in for the Unity Ads service (UnityEngine.Advertisements): nothing is fetched or shown;
// an ad is printed and reported at once with the result that the host sets (watched to the end by default).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        public static ShowResult result = ShowResult.Finished; // the host's: how the next ads end
        public static bool isShowing => false;

        public static void Initialize(string gameId) => initialized = true;

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log($"Ad shown: {placementId} ({result})");
            options.resultCallback?.Invoke(result);
        }
    }
}
