// Stand-in for the ironSource SDK's Unity plug-in (not the real SDK): the agent. A plain ad service
// with no network: what is loaded becomes available LoadDelay real seconds later, what is shown
// opens, stays on screen ShowDuration real seconds and closes. Loads and shows fail while
// Application.internetReachability is NotReachable, and a unit not passed to init cannot be loaded.
// Results come back through IronSourceEvents' static events, delivered by the IronSourceEvents
// component's Update. It prints what the player would see ("[ads] ...").
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simulates the ad agent with one shared set of per-unit flags. Init resets those flags and the
/// unit list that every later load checks. Each load, show and credit request answers later through
/// callbacks posted to IronSourceEvents, never through a return value.
/// </summary>
public class IronSource
{
    private const float LoadDelay = 0.1f;
    private const float ShowDuration = 2f;
    private const string RewardName = "Virtual Item";
    private const int RewardAmount = 1;

    private static IronSource s_agent;

    public static IronSource Agent
    {
        get
        {
            if (s_agent == null)
            {
                s_agent = new IronSource();
            }
            return s_agent;
        }
    }

    /// <summary>
    /// Returns a fixed string in this stub, unlike the real SDK, which returns its plugin version
    /// number.
    /// </summary>
    public static string pluginVersion()
    {
        return "stand-in";
    }

    private readonly HashSet<string> m_adUnits = new HashSet<string>();
    private bool m_initialised = false;
    private bool m_paused = false;

    internal bool TracksNetworkState { get; private set; }
    internal string DynamicUserId { get; private set; }

    // A load or destroy bumps the request number, so a pending load result for an older request is
    // dropped.
    private int m_bannerRequest = 0;
    private bool m_bannerShowing = false;

    private bool m_interstitialLoading = false;
    private bool m_interstitialReady = false;

    private bool m_rewardedVideoAvailable = false;
    private bool m_offerwallAvailable = false;

    /// <summary>
    /// Starts the SDK with the given ad units. A later init starts it again with the new units.
    /// Rewarded video and offerwall report their availability soon after.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        m_initialised = true;
        m_adUnits.Clear();
        m_adUnits.UnionWith(adUnits);
        m_bannerRequest++;
        m_bannerShowing = false;
        m_interstitialLoading = false;
        m_interstitialReady = false;
        m_rewardedVideoAvailable = false;
        m_offerwallAvailable = false;
        Debug.Log("[ads] ironSource " + pluginVersion() + " initialised (" + string.Join(", ", adUnits) + ")");

        if (m_adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO))
        {
            IronSourceEvents.Post(LoadDelay, () =>
            {
                m_rewardedVideoAvailable = IsOnline();
                IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(m_rewardedVideoAvailable);
            });
        }
        if (m_adUnits.Contains(IronSourceAdUnits.OFFERWALL))
        {
            IronSourceEvents.Post(LoadDelay, () =>
            {
                m_offerwallAvailable = IsOnline();
                IronSourceEvents.RaiseOfferwallAvailable(m_offerwallAvailable);
            });
        }
    }

    public void onApplicationPause(bool isPaused)
    {
        if (m_paused != isPaused)
        {
            m_paused = isPaused;
            Debug.Log(isPaused ? "[ads] session ended" : "[ads] session started");
        }
    }

    /// <summary>
    /// This stub only records the flag and nothing reacts to connectivity changes, unlike the real
    /// SDK, which updates ad availability as the network comes and goes when tracking is on.
    /// </summary>
    public void shouldTrackNetworkState(bool track)
    {
        TracksNetworkState = track;
    }

    public void setDynamicUserId(string dynamicUserId)
    {
        DynamicUserId = dynamicUserId;
    }

    // Banner

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        loadBanner(size, position, null);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position, string placementName)
    {
        int request = ++m_bannerRequest;
        IronSourceError error = LoadError(IronSourceAdUnits.BANNER);
        IronSourceEvents.Post(LoadDelay, () =>
        {
            if (request != m_bannerRequest)
            {
                return;
            }
            if (error != null)
            {
                IronSourceEvents.RaiseBannerAdLoadFailed(error);
                return;
            }
            m_bannerShowing = true;
            Debug.Log("[ads] banner shown (" + PositionName(position) + ", " + SizeName(size)
                + (string.IsNullOrEmpty(placementName) ? "" : ", " + placementName) + ")");
            IronSourceEvents.RaiseBannerAdLoaded();
        });
    }

    public void destroyBanner()
    {
        m_bannerRequest++;
        if (m_bannerShowing)
        {
            m_bannerShowing = false;
            Debug.Log("[ads] banner removed");
        }
    }

    /// <summary>
    /// Always false in this stub, as are the interstitial and rewarded video checks. The real SDK
    /// reports whether the placement has reached its capping or pacing limit.
    /// </summary>
    public bool isBannerPlacementCapped(string placementName)
    {
        return false;
    }

    // Interstitial

    public void loadInterstitial()
    {
        IronSourceError error = LoadError(IronSourceAdUnits.INTERSTITIAL);
        if (error == null && m_interstitialLoading)
        {
            return;
        }
        m_interstitialLoading = error == null;
        IronSourceEvents.Post(LoadDelay, () =>
        {
            if (error != null)
            {
                IronSourceEvents.RaiseInterstitialAdLoadFailed(error);
                return;
            }
            m_interstitialLoading = false;
            m_interstitialReady = true;
            IronSourceEvents.RaiseInterstitialAdReady();
        });
    }

    public bool isInterstitialPlacementCapped(string placementName)
    {
        return false;
    }

    public void showInterstitial(string placementName)
    {
        if (!m_interstitialReady)
        {
            IronSourceEvents.Post(0f, () => IronSourceEvents.RaiseInterstitialAdShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        m_interstitialReady = false;
        Debug.Log("[ads] interstitial shown (" + placementName + ")");
        IronSourceEvents.Post(0f, () =>
        {
            IronSourceEvents.RaiseInterstitialAdOpened();
            IronSourceEvents.RaiseInterstitialAdShowSucceeded();
        });
        IronSourceEvents.Post(ShowDuration, () =>
        {
            Debug.Log("[ads] interstitial closed");
            IronSourceEvents.RaiseInterstitialAdClosed();
        });
    }

    // Rewarded video

    public void showRewardedVideo(string placementName)
    {
        if (!m_rewardedVideoAvailable || !IsOnline())
        {
            IronSourceError error = IsOnline() ? new IronSourceError(509, "No ads to show") : NoInternet();
            IronSourceEvents.Post(0f, () => IronSourceEvents.RaiseRewardedVideoAdShowFailed(error));
            return;
        }
        Debug.Log("[ads] rewarded video shown (" + placementName + ")");
        IronSourceEvents.Post(ShowDuration, () =>
        {
            Debug.Log("[ads] rewarded video closed (" + RewardAmount + " " + RewardName + ")");
            IronSourceEvents.RaiseRewardedVideoAdRewarded(new IronSourcePlacement(placementName, RewardName, RewardAmount));
            IronSourceEvents.RaiseRewardedVideoAdClosed();
        });
    }

    public bool isRewardedVideoPlacementCapped(string placementName)
    {
        return false;
    }

    // Offerwall

    public bool isOfferwallAvailable()
    {
        return m_offerwallAvailable;
    }

    public void showOfferwall()
    {
        showOfferwall(null);
    }

    public void showOfferwall(string placementName)
    {
        if (!m_offerwallAvailable || !IsOnline())
        {
            IronSourceError error = IsOnline() ? new IronSourceError(509, "No offers to show") : NoInternet();
            IronSourceEvents.Post(0f, () => IronSourceEvents.RaiseOfferwallShowFailed(error));
            return;
        }
        Debug.Log("[ads] offerwall shown" + (string.IsNullOrEmpty(placementName) ? "" : " (" + placementName + ")"));
        IronSourceEvents.Post(0f, () => IronSourceEvents.RaiseOfferwallOpened());
        IronSourceEvents.Post(ShowDuration, () =>
        {
            Debug.Log("[ads] offerwall closed");
            IronSourceEvents.RaiseOfferwallClosed();
        });
    }

    /// <summary>
    /// Reports the credits earned since the last call and the total, as strings; nothing is ever
    /// completed here, so both are 0. Only with client-side callbacks (IronSourceConfig).
    /// </summary>
    public void getOfferwallCredits()
    {
        if (!IronSourceConfig.Instance.ClientSideCallbacks)
        {
            return;
        }
        Dictionary<string, object> credits = new Dictionary<string, object>()
        {
            { "credits", "0" },
            { "totalCredits", "0" },
            { "totalCreditsFlag", "false" }
        };
        IronSourceEvents.Post(LoadDelay, () => IronSourceEvents.RaiseOfferwallAdCredited(credits));
    }

    private static bool IsOnline()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    private static IronSourceError NoInternet()
    {
        return new IronSourceError(520, "No internet connection");
    }

    /// <summary>
    /// Why a load of this unit fails now, or null when it can load.
    /// </summary>
    private IronSourceError LoadError(string adUnit)
    {
        if (!m_initialised || !m_adUnits.Contains(adUnit))
        {
            return new IronSourceError(508, adUnit + " not initialised");
        }
        if (!IsOnline())
        {
            return NoInternet();
        }
        return null;
    }

    private static string PositionName(IronSourceBannerPosition position)
    {
        return position == IronSourceBannerPosition.TOP ? "top" : "bottom";
    }

    private static string SizeName(IronSourceBannerSize size)
    {
        switch (size)
        {
            case IronSourceBannerSize.LARGE_BANNER:
                return "320x90";
            case IronSourceBannerSize.RECTANGLE_BANNER:
                return "300x250";
            default:
                return "320x50";
        }
    }
}
