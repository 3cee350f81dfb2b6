// Stand-in for the ironSource SDK's Unity plug-in (not the real SDK): the component through which
// the SDK's callbacks reach the game. The stand-in agent (IronSource.cs) posts each callback here
// with a delay in real seconds; this component's Update delivers those that are due, in the order
// they were posted, by raising the static events, as the real plug-in does with the native side's
// messages. Without an IronSourceEvents component in the scene nothing is delivered.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceEvents : MonoBehaviour
{
    // Rewarded video
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    // Interstitial
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    // No one can tap an ad here, so the clicked events are never raised.
#pragma warning disable 0067
    public static event Action onInterstitialAdClickedEvent;
#pragma warning restore 0067
    public static event Action onInterstitialAdClosedEvent;

    // Banner
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
#pragma warning disable 0067
    public static event Action onBannerAdClickedEvent;
#pragma warning restore 0067

    // Offerwall
    public static event Action<bool> onOfferwallAvailableEvent;
    public static event Action onOfferwallOpenedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static event Action onOfferwallClosedEvent;

    private class Pending
    {
        public float due;
        public Action callback;
    }

    private static readonly List<Pending> s_pending = new List<Pending>();

    /// <summary>
    /// Queues a callback for the first Update at least delay real seconds from now.
    /// </summary>
    internal static void Post(float delay, Action callback)
    {
        s_pending.Add(new Pending { due = Time.realtimeSinceStartup + delay, callback = callback });
    }

    void Update()
    {
        float now = Time.realtimeSinceStartup;
        // Callbacks posted while delivering wait for a later frame.
        List<Pending> due = s_pending.FindAll(p => p.due <= now);
        foreach (Pending p in due)
        {
            s_pending.Remove(p);
            p.callback();
        }
    }

    void OnDestroy()
    {
        s_pending.Clear();
    }

    internal static void RaiseRewardedVideoAvailabilityChanged(bool available) { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(available); }
    internal static void RaiseRewardedVideoAdShowFailed(IronSourceError error) { if (onRewardedVideoAdShowFailedEvent != null) onRewardedVideoAdShowFailedEvent(error); }
    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement) { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement); }
    internal static void RaiseRewardedVideoAdClosed() { if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent(); }

    internal static void RaiseInterstitialAdReady() { if (onInterstitialAdReadyEvent != null) onInterstitialAdReadyEvent(); }
    internal static void RaiseInterstitialAdLoadFailed(IronSourceError error) { if (onInterstitialAdLoadFailedEvent != null) onInterstitialAdLoadFailedEvent(error); }
    internal static void RaiseInterstitialAdOpened() { if (onInterstitialAdOpenedEvent != null) onInterstitialAdOpenedEvent(); }
    internal static void RaiseInterstitialAdShowSucceeded() { if (onInterstitialAdShowSucceededEvent != null) onInterstitialAdShowSucceededEvent(); }
    internal static void RaiseInterstitialAdShowFailed(IronSourceError error) { if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(error); }
    internal static void RaiseInterstitialAdClosed() { if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent(); }

    internal static void RaiseBannerAdLoaded() { if (onBannerAdLoadedEvent != null) onBannerAdLoadedEvent(); }
    internal static void RaiseBannerAdLoadFailed(IronSourceError error) { if (onBannerAdLoadFailedEvent != null) onBannerAdLoadFailedEvent(error); }

    internal static void RaiseOfferwallAvailable(bool available) { if (onOfferwallAvailableEvent != null) onOfferwallAvailableEvent(available); }
    internal static void RaiseOfferwallOpened() { if (onOfferwallOpenedEvent != null) onOfferwallOpenedEvent(); }
    internal static void RaiseOfferwallShowFailed(IronSourceError error) { if (onOfferwallShowFailedEvent != null) onOfferwallShowFailedEvent(error); }
    internal static void RaiseOfferwallAdCredited(Dictionary<string, object> credits) { if (onOfferwallAdCreditedEvent != null) onOfferwallAdCreditedEvent(credits); }
    internal static void RaiseOfferwallClosed() { if (onOfferwallClosedEvent != null) onOfferwallClosedEvent(); }
}
