using System;
using UnityEngine;

namespace MelriLor.Advertising
{
    /// <summary>
    /// An ad network behind Advertising. It sits on the same object as Advertising, which starts
    /// and ends its session.
    /// </summary>
    public abstract class AdvertisingProvider : MonoBehaviour
    {
        public abstract void StartSession();
        public abstract void EndSession();
        public abstract string GetVersion();

        /// <summary>
        /// Returns the banner loading or showing for this request; null when none could be made.
        /// </summary>
        public abstract Banner LoadBanner(Banner.AdPosition position, Banner.AdSize size, string placementId);
        public abstract Banner GetExistingBanner();

        public abstract CacheAdResponse CacheInterstitial(string placementId);
        public abstract bool IsInterstitialReady(string placementId);

        /// <summary>
        /// Returns a Ready interstitial for the placement, or null when none is cached.
        /// </summary>
        public abstract Interstitial GetInterstitial(string placementId);

        public abstract bool CanRequestVideos();
        public abstract CacheAdResponse CacheVideo(string placementId);

        /// <summary>
        /// Returns a Ready video for the placement, or null when none is available.
        /// </summary>
        public abstract Video GetVideo(string placementId);
        public abstract bool IsVideoAvailable(string placementId);

        public abstract bool ShowOfferwall(string placementId = null);
        public abstract void LoadOfferCredits();
        public abstract bool IsOfferwallAvailable();

        public abstract void SetUserId(string userId);

        public abstract event Action InterstitialReady;
        public abstract event Action VideoReady;
        /// <summary>
        /// Placement name, reward name, reward amount.
        /// </summary>
        public abstract event Action<string, string, int> RewardedVideoRewarded;
        public abstract event Action OfferwallOpened;
        public abstract event Action OfferwallClosed;
        /// <summary>
        /// Credits earned, total credits.
        /// </summary>
        public abstract event Action<int, int> OfferwallAdCredited;
    }
}
