/*
 * Tests menu behaviour on the stub scene: the rate-us panel against play counts, the rewarded-ad
 * player choosing between networks, tier buttons locked by the saved level, and the shop preview
 * adding and removing its shown copy. Each test starts with Fresh.Start because several assertions
 * read the captured console output. StartWithPlayCount resets the scene but not PlayerPrefs, so
 * what one RateUs remembers carries into the next one built.
 */
using System.Linq;
using MalbersAnimations.Selector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    static RateUs StartWithPlayCount(int playCount)
    {
        Host.Reset();
        CharacterPlacement.PlayCount = playCount;
        return Scene.RateUs();
    }

    [Fact]
    public void RateUsShowsAtItsTargetLaterPostponesThenRetiresRateRetires()
    {
        Fresh.Start();
        Assert.False(StartWithPlayCount(4).RateUsPanel.activeSelf);
        var rateUs = StartWithPlayCount(5);
        Assert.True(rateUs.RateUsPanel.activeSelf);
        rateUs.OnLaterClicked();
        Assert.False(rateUs.RateUsPanel.activeSelf);
        Assert.False(StartWithPlayCount(9).RateUsPanel.activeSelf);
        // Later is pressed a second time at the postponed target. After that the panel stays
        // hidden even at 1000 plays.
        StartWithPlayCount(10).OnLaterClicked();
        Assert.False(StartWithPlayCount(1000).RateUsPanel.activeSelf);

        // DebugClear sets PlayCount back to 0 and forgets the earlier answers, so the panel shows
        // again at 5.
        rateUs.DebugClear();
        Assert.Equal(0, CharacterPlacement.PlayCount);
        rateUs = StartWithPlayCount(5);
        Assert.True(rateUs.RateUsPanel.activeSelf);
        rateUs.OnRateUsClicked();
        Assert.False(rateUs.RateUsPanel.activeSelf);
        Assert.Contains("OpenURL market://details?id=" + Application.identifier, Fresh.Output.ToString());
        Assert.False(StartWithPlayCount(1000).RateUsPanel.activeSelf);
    }

    [Fact]
    public void RewardedAdsPlayOneReadyNetworkOrTakeTurnsAndRewardOnceAVideo()
    {
        Fresh.Start();
        var player = new GameObject("Ads").AddComponent<RewardedAdPlayer>();
        int rewards = 0;
        player.RewardGranted += () => rewards++;
        Assert.True(player.IsAdReady());

        // Chartboost is cached only on the next frame, so Unity Ads plays alone first.
        player.PlayRewardedVideo();
        Host.Frame(0.02f);
        // Once Chartboost is ready, the three plays take turns starting from Unity Ads, giving the
        // order checked below.
        for (int i = 0; i < 3; i++) player.PlayRewardedVideo();
        var videos = Fresh.Output.ToString().Split('\n').Where(l => l.StartsWith("Unity Ads") || l.StartsWith("Chartboost")).Select(l => l.Split(' ')[0]);
        Assert.Equal(new[] { "Unity", "Unity", "Chartboost", "Unity" }, videos);
        Assert.Equal(4, rewards);

        player.DebugGrantReward();
        Assert.Equal(5, rewards);
        Object.Destroy(player.gameObject);
        Host.Frame(0.02f);
        // With the player destroyed, a Chartboost video no longer adds a reward.
        ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
        Assert.Equal(5, rewards);
    }

    [Fact]
    public void TierButtonsShowTheirTierAndTheLevelLocksLaterTiers()
    {
        Fresh.Start();
        PlayerPrefs.SetInt("__level", 12);
        var selectTier = Scene.TierSelect();
        var selector = selectTier.GetComponent<SelectorManager>();
        Host.Frame(0.02f);
        Assert.Equal(selectTier.Tiers[0], selector.ItemsRoot);
        // At level 12 only the second button is clickable: the first belongs to the tier already
        // shown, and the last two read Not available.
        Assert.Equal(new[] { false, true, false, false }, selectTier.Buttons.Select(b => b.interactable));
        Assert.Equal(new[] { "Tier 1", "Tier 2", "Not available", "Not available" }, selectTier.Buttons.Select(b => b.GetComponentInChildren<Text>().text));
        Assert.Equal(16, selectTier.Buttons[3].GetComponentInChildren<Text>().fontSize);

        selectTier.Buttons[1].onClick.Invoke();
        Assert.Equal(selectTier.Tiers[1], selector.ItemsRoot);
        Assert.Equal(selectTier.Tiers[1].transform.GetChild(0), selector.Items.Single());
    }

    [Fact]
    public void ShopPreviewShowsTheItemWhileEnabled()
    {
        Fresh.Start();
        var preview = Scene.ShopPreview(Scene.Item("rex", Scene.UnitPrefab("Rex", "Knight", 100f, 20f).gameObject));
        preview.gameObject.SetActive(true);
        var shown = preview.transform.GetChild(0);
        Assert.Equal("Rex(Clone)", shown.name);
        Assert.Equal(preview.InstanceLocalPosition, shown.localPosition);
        // The shown copy faces −z, turned away from the preview's own forward.
        Assert.Equal(new Vector3(0, 0, -1), shown.forward);

        preview.gameObject.SetActive(false);
        // Disabling the preview removes the copy. After one frame it is gone from the children and
        // compares equal to null.
        Host.Frame(0.02f);
        Assert.Equal(0, preview.transform.childCount);
        Assert.False(shown);
    }
}
