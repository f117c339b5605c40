/*
 * Plays rewarded video ads from Unity Ads or Chartboost and raises RewardGranted when a view
 * completes. Awake initializes Unity Ads, requests a Chartboost cache and subscribes to Chartboost
 * events, which OnDestroy removes. Chartboost readiness lives in a flag set by the cache callback,
 * while Unity readiness is queried on each call. When both networks are ready, PlayRewardedVideo
 * alternates between them with a counter.
 */
using System;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;

public class RewardedAdPlayer : MonoBehaviour
{
    public event Action RewardGranted;

    [ContextMenu("grant reward")]
    public void DebugGrantReward()
    {
        // Takes the same path as a finished Unity ad, so subscribers receive a reward without any
        // ad playing.
        HandleUnityShowResult(ShowResult.Finished);
    }

    [ContextMenu("force ad ready")]
    public void DebugReady()
    {
        m_ChartboostReady = true;
    }
    
    
    /// <summary>
    /// Advances only on plays made when neither single-network branch applies; even values pick
    /// Unity, odd values pick Chartboost.
    /// </summary>
    private int m_Counter;
    private bool m_ChartboostReady;

    public string UnityAdsID = "YOUR_UNITY_ADS_GAME_ID";
    private void Awake()
    {
        InitializeUnityAds();
        Chartboost.cacheRewardedVideo(CBLocation.Default);
        Chartboost.didCacheRewardedVideo += OnChartboostRewardedVideoCached;
        Chartboost.didCompleteRewardedVideo += HandleChartboostAdComplete;
    }

    private void OnDestroy()
    {
        Chartboost.didCacheRewardedVideo -= OnChartboostRewardedVideoCached;
        Chartboost.didCompleteRewardedVideo -= HandleChartboostAdComplete;
    }

    private void InitializeUnityAds()
    {
        if (Advertisement.isInitialized || !Advertisement.isSupported)
            return;

        Advertisement.Initialize(UnityAdsID);
    }
    
    void OnChartboostRewardedVideoCached(CBLocation location)
    {
        m_ChartboostReady = true;
    }

    public bool IsAdReady()
    {
        return IsUnityAdReady() || m_ChartboostReady;
    }

    public void PlayRewardedVideo()
    {
        Debug.Log("playing rewarded video");
        // When neither network is ready, both checks fail and control still reaches the
        // alternation below.
        if (!IsUnityAdReady()&& m_ChartboostReady)
        {
            PlayChartboostAd();
            return;
        }
        if (IsUnityAdReady() && !m_ChartboostReady)
        {
            PlayUnityAd();
            return;
        }
        
        if (m_Counter % 2 == 0)
        {
            PlayUnityAd();
        }
        else
        {
            PlayChartboostAd();
        }
        m_Counter++;
    }
    
    private void PlayChartboostAd()
    {
        Chartboost.showRewardedVideo(CBLocation.Default);
        // Cleared at show time; only the cache callback or the debug menu set it back to true.
        m_ChartboostReady = false;
    }

    private void PlayUnityAd()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleUnityShowResult;
        Advertisement.Show("rewardedVideoZone", options);
    }

    private void HandleUnityShowResult(ShowResult result)
    {
        // Skipped or failed Unity views grant nothing.
        if (result != ShowResult.Finished)
            return;

        if (RewardGranted == null)
            return;

        RewardGranted();
    }

    private void HandleChartboostAdComplete(CBLocation location, int reward)
    {
        // The reward amount passed by Chartboost is ignored; any completion raises the event.
        if (RewardGranted == null)
            return;

        RewardGranted();
    }
    
    private static bool IsUnityAdReady()
    {
        return Advertisement.IsReady("rewardedVideoZone");
    }
}
