/*
 * Advertising provider backed by the IronSource SDK. StartSession initialises the SDK once and
 * subscribes handlers to the static IronSourceEvents callbacks, and from then on those handlers
 * keep the provider's state current: the interstitial request state, rewarded video and offerwall
 * availability, and the single current banner. The public Cache, Is and Get methods read that
 * state and hand out IronSourceInterstitial, IronSourceVideo and IronSourceBanner handles, which
 * the same callbacks later mark finished, invalid or destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Advertising
{
    public class IronSourceProvider : AdvertisingProvider
    {
        /// <summary>
        /// Ad formats that can be chosen in the inspector; m_adUnitMappings turns each one into the
        /// SDK's unit name.
        /// </summary>
        public enum AdUnit
        {
            Interstitial,
            RewardedVideo,
            OfferWall,
            Banner
        }

        [SerializeField] private string m_appKey = string.Empty;
        /// <summary>
        /// Formats passed to init, only rewarded video by default. CacheInterstitial answers
        /// NotSupported unless Interstitial is listed, and OfferWall turns on client-side
        /// callbacks.
        /// </summary>
        [SerializeField] private AdUnit[] m_adFormatsToInitialise = new AdUnit[]
        {
            AdUnit.RewardedVideo
        };


        /// <summary>
        /// Set before any init work, so a second StartSession neither re-inits nor subscribes the
        /// handlers again, which would make each callback fire twice.
        /// </summary>
        private bool m_initialised = false;

        /// <summary>
        /// Provider's view of the one SDK interstitial: NoAdRequested, then Requesting after
        /// loadInterstitial, Ready on the ready callback, Showing once opened, and back to
        /// NoAdRequested on close or failure.
        /// </summary>
        private InterstitialRequestState m_interstitialstate = InterstitialRequestState.NoAdRequested;

        /// <summary>
        /// Null until the first availability callback; IsVideoAvailable treats null like false.
        /// </summary>
        private bool? m_videoAvailable = null;
        private bool m_offerwallAvailable = false;

        /// <summary>
        /// A rewarded show error with one of these codes invalidates every tracked video, not only
        /// the one showing.
        /// </summary>
        private HashSet<int> m_errorCodesForVideoInvalidation = new HashSet<int>()
        {
            509,
            520
        };

        private readonly Dictionary<AdUnit, string> m_adUnitMappings = new Dictionary<AdUnit, string>()
        {
            { AdUnit.Interstitial, IronSourceAdUnits.INTERSTITIAL },
            { AdUnit.OfferWall, IronSourceAdUnits.OFFERWALL },
            { AdUnit.RewardedVideo, IronSourceAdUnits.REWARDED_VIDEO },
            { AdUnit.Banner, IronSourceAdUnits.BANNER }
        };

        /// <summary>
        /// One handle per placement; the case-insensitive comparer matches the OrdinalIgnoreCase
        /// check in OnRewardedVideoRewarded.
        /// </summary>
        private Dictionary<string, IronSourceVideo> m_activeVideos;
        /// <summary>
        /// At most one interstitial handle, dropped on close or show failure so the next
        /// GetInterstitial builds a new one.
        /// </summary>
        private IronSourceInterstitial m_cachedInterstitial;
        /// <summary>
        /// Null when no banner is loading or showing; cleared on destroy and on load failure.
        /// </summary>
        private IronSourceBanner m_currentBanner;

        private enum InterstitialRequestState
        {
            NoAdRequested,
            Requesting,
            Ready,
            Showing
        }

        public IronSourceProvider()
        {
            m_activeVideos = new Dictionary<string, IronSourceVideo>(System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Init must come before the resume call; EndSession sends the matching pause.
        /// </summary>
        public override void StartSession()
        {
            InitialiseIfNecessary();
            IronSource.Agent.onApplicationPause(false);
        }

        public override void EndSession()
        {
            IronSource.Agent.onApplicationPause(true);
        }

        public override string GetVersion()
        {
            return IronSource.pluginVersion();
        }

        /// <summary>
        /// Only one banner exists at a time: while one exists it is returned unchanged, whatever
        /// position and size were asked for. An empty placement skips the cap check and loads the
        /// default placement, and a capped placement creates nothing and returns null. The handle
        /// is built before loadBanner so the load callbacks find it.
        /// </summary>
        public override Banner LoadBanner(Banner.AdPosition position, Banner.AdSize size, string placementId)
        {
            if (m_currentBanner == null)
            {
                if (string.IsNullOrEmpty(placementId) || !IronSource.Agent.isBannerPlacementCapped(placementId))
                {
                    m_currentBanner = new IronSourceBanner(position, size, this);
                    if(string.IsNullOrEmpty(placementId))
                    {
                        IronSource.Agent.loadBanner(IronSourceBanner.IRONSOURCE_SIZES[size], (position == Banner.AdPosition.Bottom) ? IronSourceBannerPosition.BOTTOM : IronSourceBannerPosition.TOP);
                    }
                    else
                    {
                        IronSource.Agent.loadBanner(IronSourceBanner.IRONSOURCE_SIZES[size], (position == Banner.AdPosition.Bottom) ? IronSourceBannerPosition.BOTTOM : IronSourceBannerPosition.TOP, placementId);
                    }
                }
            }
            return m_currentBanner;
        }

        public override Banner GetExistingBanner()
        {
            return m_currentBanner;
        }

        /// <summary>
        /// While the banner is still Loading, the SDK banner is left alone; the handle is marked,
        /// and SetLoaded calls back here once it is Showing. Otherwise the SDK banner is destroyed,
        /// the handle is told, and the slot is freed.
        /// </summary>
        public void DestroyBanner()
        {
            if (m_currentBanner != null)
            {
                if (m_currentBanner.State != Banner.AdState.Loading)
                {
                    IronSource.Agent.destroyBanner();
                    if (m_currentBanner != null)
                    {
                        m_currentBanner.SetDestroyed();
                    }
                    m_currentBanner = null;
                }
                else
                {
                    m_currentBanner.SetDestroyOnShow();
                }
            }
        }

        /// <summary>
        /// Checks run in order. Ready for this placement or already showing gives AdAlreadyCached,
        /// Interstitial not configured gives NotSupported, and idle sends loadInterstitial.
        /// Anything else is RequestStillInProgress, including a Ready ad whose placement is capped.
        /// </summary>
        public override CacheAdResponse CacheInterstitial(string placementId)
        {
            if (IsInterstitialReady(placementId) || m_interstitialstate == InterstitialRequestState.Showing)
            {
                return CacheAdResponse.AdAlreadyCached;
            }

            if (Array.IndexOf(m_adFormatsToInitialise, AdUnit.Interstitial) < 0)
            {
                return CacheAdResponse.NotSupported;
            }

            if (m_interstitialstate == InterstitialRequestState.NoAdRequested)
            {
                IronSource.Agent.loadInterstitial();
                m_interstitialstate = InterstitialRequestState.Requesting;
                return CacheAdResponse.SendingRequest;
            }

            return CacheAdResponse.RequestStillInProgress;
        }

        public override bool IsInterstitialReady(string placementId)
        {
            return m_interstitialstate == InterstitialRequestState.Ready && !IronSource.Agent.isInterstitialPlacementCapped(placementId);
        }

        /// <summary>
        /// Returns the cached handle while it is still Ready and builds one if none exists. It
        /// returns null when the cached handle has moved past Ready or the ad is not ready.
        /// </summary>
        public override Interstitial GetInterstitial(string placementId)
        {
            if (IsInterstitialReady(placementId))
            {
                if(m_cachedInterstitial != null && m_cachedInterstitial.State == Interstitial.AdState.Ready)
                {
                    return m_cachedInterstitial;
                }
                else if(m_cachedInterstitial == null)
                {
                    m_cachedInterstitial = new IronSourceInterstitial(placementId);
                    return m_cachedInterstitial;
                }
            }
            return null;

        }

        public override bool CanRequestVideos()
        {
            return true;
        }

        /// <summary>
        /// No load call is made here; availability changes only through
        /// OnRewardedVideoAvaliabilityChange, so this just reports AdAlreadyCached or
        /// RequestStillInProgress.
        /// </summary>
        public override CacheAdResponse CacheVideo(string placementId)
        {
            if (IsVideoAvailable(placementId))
            {
                return CacheAdResponse.AdAlreadyCached;
            }

            return CacheAdResponse.RequestStillInProgress;
        }

        /// <summary>
        /// A tracked Ready handle for the placement is reused. Otherwise, if the SDK reports a
        /// video, a new Ready handle replaces any old entry; for example, a Shown handle for a
        /// placement is swapped for a fresh one. Without availability the result is null.
        /// </summary>
        public override Video GetVideo(string placementId)
        {
            IronSourceVideo video = null;
            if (m_activeVideos.TryGetValue(placementId, out video))
            {
                if (video.State == Video.AdState.Ready)
                {
                    return video;
                }
            }

            if (IsVideoAvailable(placementId))
            {
                IronSourceVideo newVideo = new IronSourceVideo()
                {
                    State = Video.AdState.Ready,
                    PlacementId = placementId
                };
                m_activeVideos[placementId] = newVideo;    // need to signal OnClosed to expire the ad
                return newVideo;
            }
            return null;
        }

        public override bool IsVideoAvailable(string placementId)
        {
            return m_videoAvailable.HasValue && m_videoAvailable.Value && !IronSource.Agent.isRewardedVideoPlacementCapped(placementId);
        }

        /// <summary>
        /// Returns availability as queried after the show attempt, not whether the show call was
        /// made.
        /// </summary>
        public override bool ShowOfferwall(string placementId = null)
        {
            if (IronSource.Agent.isOfferwallAvailable())
            {
                if (string.IsNullOrEmpty(placementId))
                {
                    IronSource.Agent.showOfferwall();
                }
                else
                {
                    IronSource.Agent.showOfferwall(placementId);
                }
            }

            return IronSource.Agent.isOfferwallAvailable();
        }

        public override void LoadOfferCredits()
        {
            IronSource.Agent.getOfferwallCredits();
        }

        public override bool IsOfferwallAvailable()
        {
            // Cached from OnOfferwallAvailabilityChanged, unlike ShowOfferwall, which asks the SDK
            // directly.
            return m_offerwallAvailable;
        }

        public override void SetUserId(string userId)
        {
            IronSource.Agent.setDynamicUserId(userId);
        }

        /// <summary>
        /// Raised from the SDK handlers below, each checked for subscribers first.
        /// </summary>
        public override event Action InterstitialReady;
        public override event Action VideoReady;
        public override event Action<string, string, int> RewardedVideoRewarded;
        public override event Action OfferwallOpened;
        public override event Action OfferwallClosed;
        public override event Action<int, int> OfferwallAdCredited;

        /// <summary>
        /// Makes sure a scene IronSourceEvents object exists, creating one under the Advertising
        /// singleton if needed, then initialises the SDK with the configured units and subscribes
        /// every handler.
        /// </summary>
        private void InitialiseIfNecessary()
        {
            if (!m_initialised)
            {
                m_initialised = true;
                IronSourceEvents events = FindObjectOfType<IronSourceEvents>();
                if (events == null)
                {
                    GameObject IronSourceObject = new UnityEngine.GameObject("IronSourceEvents", typeof(IronSourceEvents));
                    IronSourceObject.transform.SetParent(Core.Singleton<Advertising>.Instance.transform);
                }

                string[] adUnits = BuildAdUnitsArray();
                // Applied before init, and only when OfferWall is configured.
                if(Array.Exists(m_adFormatsToInitialise, af => af == IronSourceProvider.AdUnit.OfferWall))
                {
                    IronSourceConfig.Instance.setClientSideCallbacks(true);
                }
                IronSource.Agent.init(m_appKey, adUnits);
                IronSource.Agent.shouldTrackNetworkState(true);

                //Add Rewarded Video Events
                IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += OnRewardedVideoAvaliabilityChange;
                IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoShowError;
                IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
                IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoClosed;

                //Add Interstitial Events
                IronSourceEvents.onInterstitialAdClickedEvent += OnInterstitialClicked;
                IronSourceEvents.onInterstitialAdLoadFailedEvent += OnInterstitialLoadFailed;
                IronSourceEvents.onInterstitialAdReadyEvent += OnInterstitialReady;
                IronSourceEvents.onInterstitialAdOpenedEvent += OnInterstitialOpened;
                IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
                IronSourceEvents.onInterstitialAdShowFailedEvent += OnInterstitialShowFailed;
                IronSourceEvents.onInterstitialAdShowSucceededEvent += OnInterstitialShowSucceeded;

                // Add Banner Events
                IronSourceEvents.onBannerAdLoadedEvent += OnBannerLoaded;
                IronSourceEvents.onBannerAdLoadFailedEvent += OnBannerLoadFailed;
                IronSourceEvents.onBannerAdClickedEvent += OnBannerClicked;

                // Add Offerwall Events
                IronSourceEvents.onOfferwallAdCreditedEvent += OnOfferwallAdCredited;
                IronSourceEvents.onOfferwallAvailableEvent += OnOfferwallAvailabilityChanged;
                IronSourceEvents.onOfferwallClosedEvent += OnOfferwallClosed;
                IronSourceEvents.onOfferwallOpenedEvent += OnOfferwallOpened;
                IronSourceEvents.onOfferwallShowFailedEvent += OnOfferwallShowFailed;
            }
        }

        /// <summary>
        /// The set drops repeated units: listing RewardedVideo twice plus Banner yields two names.
        /// </summary>
        private string[] BuildAdUnitsArray()
        {
            HashSet<string> listAdUnits = new HashSet<string>(Array.ConvertAll(m_adFormatsToInitialise, au => m_adUnitMappings[au]));

            string[] results = new string[listAdUnits.Count];
            listAdUnits.CopyTo(results);
            return results;
        }

        /// <summary>
        /// Show success and open both mark Showing, so CacheInterstitial reports AdAlreadyCached
        /// until close or failure.
        /// </summary>
        private void OnInterstitialShowSucceeded()
        {
            m_interstitialstate = InterstitialRequestState.Showing;
        }

        /// <summary>
        /// Back to NoAdRequested so the next CacheInterstitial sends a new request; the handed-out
        /// handle is marked Invalid and released.
        /// </summary>
        private void OnInterstitialShowFailed(IronSourceError obj)
        {
            m_interstitialstate = InterstitialRequestState.NoAdRequested;
            if (m_cachedInterstitial != null)
            {
                m_cachedInterstitial.State = Interstitial.AdState.Invalid;
                m_cachedInterstitial = null;
            }
        }

        /// <summary>
        /// Same reset as a show failure, but the handle ends Finished.
        /// </summary>
        private void OnInterstitialClosed()
        {
            m_interstitialstate = InterstitialRequestState.NoAdRequested;
            if (m_cachedInterstitial != null)
            {
                m_cachedInterstitial.State = Interstitial.AdState.Finished;
                m_cachedInterstitial = null;
            }
        }

        private void OnInterstitialOpened()
        {
            m_interstitialstate = InterstitialRequestState.Showing;
        }

        private void OnInterstitialReady()
        {
            m_interstitialstate = InterstitialRequestState.Ready;

            if (InterstitialReady != null)
            {
                InterstitialReady();
            }
        }

        /// <summary>
        /// Returning to NoAdRequested lets the next CacheInterstitial retry.
        /// </summary>
        private void OnInterstitialLoadFailed(IronSourceError obj)
        {
            m_interstitialstate = InterstitialRequestState.NoAdRequested;
        }

        private void OnInterstitialClicked()
        {
            if (m_cachedInterstitial != null)
            {
                m_cachedInterstitial.OnClicked();
            }
        }

        /// <summary>
        /// Every video still Showing becomes Shown; IronSourceVideo then reports Finished depending
        /// on its reward state.
        /// </summary>
        private void OnRewardedVideoClosed()
        {
            foreach (var kv in m_activeVideos)
            {
                IronSourceVideo video = kv.Value;
                if (video.State == Video.AdState.Showing)
                {
                    video.State = Video.AdState.Shown;
                }
            }
        }

        /// <summary>
        /// Each tracked video whose placement matches, ignoring case and state, gets Skipped(false)
        /// before listeners receive the placement, reward name and amount.
        /// </summary>
        private void OnRewardedVideoRewarded(IronSourcePlacement placementDetails)
        {
            foreach (var kv in m_activeVideos)
            {
                IronSourceVideo video = kv.Value;
                if (video.PlacementId.Equals(placementDetails.getPlacementName(), StringComparison.OrdinalIgnoreCase))
                {
                    video.Skipped(false);
                }
            }

            if (RewardedVideoRewarded != null)
            {
                RewardedVideoRewarded(placementDetails.getPlacementName(), placementDetails.getRewardName(), placementDetails.getRewardAmount());
            }
        }

        /// <summary>
        /// Keys are collected first because a Dictionary cannot be changed while it is enumerated.
        /// A listed error code removes all videos, and any other code removes only those Showing.
        /// </summary>
        private void OnRewardedVideoShowError(IronSourceError error)
        {
            List<string> keysToRemove = new List<string>();
            bool errorInvalidation = m_errorCodesForVideoInvalidation.Contains(error.getErrorCode());
            foreach (var kv in m_activeVideos)
            {
                IronSourceVideo video = kv.Value;
                if (errorInvalidation || video.State == Video.AdState.Showing)
                {
                    video.State = Video.AdState.Invalid;
                    keysToRemove.Add(kv.Key);
                }
            }

            keysToRemove.ForEach((key) =>
            {
                m_activeVideos.Remove(key);
            });
        }

        /// <summary>
        /// Losing availability invalidates and drops only Ready handles, leaving a Showing one to
        /// finish; regaining it raises VideoReady.
        /// </summary>
        private void OnRewardedVideoAvaliabilityChange(bool available)
        {
            m_videoAvailable = available;

            if (!available)
            {
                List<string> keysToRemove = new List<string>();
                foreach (var kv in m_activeVideos)
                {
                    if (kv.Value.State == Video.AdState.Ready)
                    {
                        kv.Value.State = Video.AdState.Invalid;
                        keysToRemove.Add(kv.Key);
                    }
                }
                keysToRemove.ForEach((key) =>
                {
                    m_activeVideos.Remove(key);
                });
            }

            if (available && VideoReady != null)
            {
                VideoReady();
            }
        }

        /// <summary>
        /// SetLoaded may destroy the banner straight away if a destroy was deferred.
        /// </summary>
        private void OnBannerLoaded()
        {
            if (m_currentBanner != null)
            {
                m_currentBanner.SetLoaded();
            }
        }

        private void OnBannerLoadFailed(IronSourceError error)
        {
            if(m_currentBanner != null)
            {
                m_currentBanner.SetLoadFailed(error);
            }
            // Cleared so the next LoadBanner starts a new banner.
            m_currentBanner = null;
        }

        private void OnBannerClicked()
        {
            if(m_currentBanner != null)
            {
                m_currentBanner.OnClicked();
            }
        }

        /// <summary>
        /// Parses only when someone listens. Values must be strings, and a missing or unparsable
        /// one stays 0, so credits "5" with no total gives (5, 0).
        /// </summary>
        void OnOfferwallAdCredited(Dictionary<string, object> creditDict)
        {
            if (OfferwallAdCredited != null)
            {
                int amount = 0;
                int total = 0;
                object value;
                if (creditDict.TryGetValue("credits", out value) && value is string)
                {
                    int.TryParse(value as string, out amount);
                }

                if (creditDict.TryGetValue("totalCredits", out value) && value is string)
                {
                    int.TryParse(value as string, out total);
                }

                OfferwallAdCredited(amount, total);
            }
        }

        void OnOfferwallOpened()
        {
            if (OfferwallOpened != null)
            {
                OfferwallOpened();
            }
        }

        void OnOfferwallClosed()
        {
            if (OfferwallClosed != null)
            {
                OfferwallClosed();
            }
        }

        void OnOfferwallShowFailed(IronSourceError error)
        {
            // Raises OfferwallClosed so listeners waiting for the offerwall to close are released
            // just as after a normal close.
            OnOfferwallClosed();
            Core.Log.Error("IS: Offerwall failed to show - {0}: {1}", error.getCode(), error.getDescription());
        }

        private void OnOfferwallAvailabilityChanged(bool available)
        {
            m_offerwallAvailable = available;
        }
    }
}
