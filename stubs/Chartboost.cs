// Stand-in for the Chartboost ad service (ChartboostSDK): no ad network here; a cached video is
// reported on the next frame, and a shown one plays to its end, then the next one is cached.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation();
    }

    public static class Chartboost
    {
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void cacheRewardedVideo(CBLocation location) =>
            Host.s_NextFrame.Add(() => didCacheRewardedVideo?.Invoke(location));

        public static void showRewardedVideo(CBLocation location)
        {
            Console.WriteLine("Chartboost video");
            didCompleteRewardedVideo?.Invoke(location, 0);
            cacheRewardedVideo(location);
        }
    }
}
