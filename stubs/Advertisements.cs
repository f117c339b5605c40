// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad network here; a shown
// video always plays to its end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed, Skipped, Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId) => isInitialized = true;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Unity Ads video " + placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
