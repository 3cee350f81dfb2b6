/*
 * Drives IronSourceProvider through its calls and advances simulated time with Frames, then checks
 * the ad states and events that come back on later frames. Each test gets a new GameObject with
 * Advertising and the provider. Four ad units are written into the provider's private setting
 * before any frame runs, and half a second of frames sets the session up.
 * Application.internetReachability is static and shared, so the constructor and Dispose both put
 * it back online, and an offline test changes it for its own run only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MelriLor.Advertising;
using UnityEngine;
using Xunit;

/// <summary>IronSourceProvider's banner, interstitial and video states and its credits parsing, run in this
/// process on the engine stand-in and the ironSource stand-in (results arrive through IronSourceEvents).</summary>
public class AdvertisingRulesTests : IDisposable
{
    readonly GameObject _object;
    readonly IronSourceProvider _provider;

    public AdvertisingRulesTests()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        _object = new GameObject("Advertising");
        _object.AddComponent<Advertising>();
        _provider = _object.AddComponent<IronSourceProvider>();
        // The field is private and set by name, so if it is renamed GetField returns null and
        // SetValue throws here; it has to be in place before the first frame.
        typeof(IronSourceProvider).GetField("m_adFormatsToInitialise", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(_provider, new[] { IronSourceProvider.AdUnit.Interstitial, IronSourceProvider.AdUnit.RewardedVideo,
                IronSourceProvider.AdUnit.OfferWall, IronSourceProvider.AdUnit.Banner });
        Frames(0.5f); // Advertising.Start starts the session: init, then availability
    }

    public void Dispose()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityEngine.Object.DestroyImmediate(_object);
    }

    static void Frames(float seconds)
    {
        // Thirty frames per simulated second, cut down to an int: 0.5f runs 15 frames, 1f runs 30
        // and 3f runs 90, while anything under 1/30 s runs none.
        for (int i = 0; i < (int)(seconds * 30); i++) Engine.RunFrame();
    }

    [Fact]
    public void ABannerLoadsThenShowsAndIsKeptUntilDestroyed()
    {
        Banner banner = _provider.LoadBanner(Banner.AdPosition.Bottom, Banner.AdSize.Size_320x50, null);
        Assert.Equal(Banner.AdState.Loading, banner.State);
        // While a banner exists, a second LoadBanner returns that same object, even with another
        // position and size.
        Assert.Same(banner, _provider.LoadBanner(Banner.AdPosition.Top, Banner.AdSize.Size_300x250, null));
        Frames(0.5f);
        Assert.Equal(Banner.AdState.Showing, banner.State);
        banner.Destroy();
        Assert.Equal(Banner.AdState.Invalid, banner.State);
        Assert.Null(_provider.GetExistingBanner());
    }

    [Fact]
    public void ABannerDestroyedWhileLoadingGoesOnceLoaded()
    {
        Banner banner = _provider.LoadBanner(Banner.AdPosition.Bottom, Banner.AdSize.Size_320x50, null);
        banner.Destroy();
        // Destroy on a loading banner leaves it Loading until the load ends, and then it goes to
        // Invalid and the slot is cleared.
        Assert.Equal(Banner.AdState.Loading, banner.State);
        Frames(0.5f);
        Assert.Equal(Banner.AdState.Invalid, banner.State);
        Assert.Null(_provider.GetExistingBanner());
    }

    [Fact]
    public void OfflineABannerFailsAndTheSlotIsFreed()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Banner banner = _provider.LoadBanner(Banner.AdPosition.Bottom, Banner.AdSize.Size_320x50, null);
        Frames(0.5f);
        Assert.Equal(Banner.AdState.Invalid, banner.State);
        Assert.Equal("No internet connection", banner.Error);
        Assert.Null(_provider.GetExistingBanner());
    }

    [Fact]
    public void AnInterstitialIsCachedShownOnceAndFinished()
    {
        Assert.Null(_provider.GetInterstitial("DefaultInterstitial"));
        // The first call sends, and a second call before any frame sees the request pending; 15
        // frames later the ad is loaded under the default placement name.
        Assert.Equal(CacheAdResponse.SendingRequest, _provider.CacheInterstitial(null));
        Assert.Equal(CacheAdResponse.RequestStillInProgress, _provider.CacheInterstitial(null));
        Frames(0.5f);
        Assert.Equal(CacheAdResponse.AdAlreadyCached, _provider.CacheInterstitial(null));
        Interstitial interstitial = _provider.GetInterstitial("DefaultInterstitial");
        Assert.Equal(Interstitial.AdState.Ready, interstitial.State);
        Assert.True(interstitial.Show());
        Assert.False(interstitial.Show());
        Frames(1f);
        Assert.Equal(Interstitial.AdState.Showing, interstitial.State);
        // While the ad is showing, caching still reports it as cached, so no new request goes out
        // until it is Finished.
        Assert.Equal(CacheAdResponse.AdAlreadyCached, _provider.CacheInterstitial(null));
        Frames(2f);
        Assert.Equal(Interstitial.AdState.Finished, interstitial.State);
        Assert.Equal(CacheAdResponse.SendingRequest, _provider.CacheInterstitial(null));
    }

    [Fact]
    public void OfflineAnInterstitialFailsToLoadAndCanBeAskedForAgain()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal(CacheAdResponse.SendingRequest, _provider.CacheInterstitial(null));
        Frames(0.5f);
        Assert.Null(_provider.GetInterstitial("DefaultInterstitial"));
        // A failed load leaves nothing cached and nothing pending, so the next call sends again.
        Assert.Equal(CacheAdResponse.SendingRequest, _provider.CacheInterstitial(null));
    }

    [Fact]
    public void ARewardedVideoIsShownRewardedAndFinished()
    {
        var rewards = new List<string>();
        _provider.RewardedVideoRewarded += (placement, name, amount) => rewards.Add(placement + " " + name + " " + amount);
        Assert.True(_provider.IsVideoAvailable("Main"));
        Video video = _provider.GetVideo("Main");
        // Placement lookup ignores case, so both spellings give the same Video.
        Assert.Same(video, _provider.GetVideo("main"));
        Assert.True(video.Show());
        Assert.Equal(Video.AdState.Showing, video.State);
        Frames(3f);
        // The handler gets placement, reward name and amount, joined here with spaces, and exactly
        // one reward comes within 90 frames.
        Assert.Equal(new[] { "Main Virtual Item 1" }, rewards);
        Assert.Equal(Video.AdState.Finished, video.State);
    }

    [Fact]
    public void AClosedVideoWithoutARewardReadsShown()
    {
        // Built directly, with no provider or frames, to test the state steps alone.
        var video = new IronSourceVideo { PlacementId = "Main", State = Video.AdState.Shown };
        Assert.Equal(Video.AdState.Shown, video.State);
        video.Skipped(false);
        Assert.Equal(Video.AdState.Finished, video.State);
    }

    [Fact]
    public void TheOfferwallOpensClosesAndReportsNoCredits()
    {
        var seen = new List<string>();
        _provider.OfferwallOpened += () => seen.Add("opened");
        _provider.OfferwallClosed += () => seen.Add("closed");
        _provider.OfferwallAdCredited += (credits, total) => seen.Add("credits " + credits + " " + total);
        Assert.True(_provider.IsOfferwallAvailable());
        Assert.True(_provider.ShowOfferwall());
        Frames(3f);
        _provider.LoadOfferCredits();
        Frames(0.5f);
        // Opened and closed both arrive within the 3 seconds of frames, and LoadOfferCredits then
        // reports zero credits and zero total.
        Assert.Equal(new[] { "opened", "closed", "credits 0 0" }, seen);
    }

    [Fact]
    public void CreditsAreParsedFromStringsAndAnythingElseIsZero()
    {
        var seen = new List<string>();
        _provider.OfferwallAdCredited += (credits, total) => seen.Add(credits + " " + total);
        // The handler is private, so it is invoked by reflection with a dictionary as its only
        // argument.
        MethodInfo credited = typeof(IronSourceProvider).GetMethod("OnOfferwallAdCredited", BindingFlags.Instance | BindingFlags.NonPublic);
        credited.Invoke(_provider, new object[] { new Dictionary<string, object> { { "credits", "5" }, { "totalCredits", "120" } } });
        // The int 5 counts as 0 because only strings are parsed, and "lots" does not parse, so
        // this call reports 0 and 0.
        credited.Invoke(_provider, new object[] { new Dictionary<string, object> { { "credits", 5 }, { "totalCredits", "lots" } } });
        // Missing keys give 0 too, with no exception, since an exception would surface from
        // Invoke.
        credited.Invoke(_provider, new object[] { new Dictionary<string, object>() });
        Assert.Equal(new[] { "5 120", "0 0", "0 0" }, seen);
    }
}
