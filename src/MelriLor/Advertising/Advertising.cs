using UnityEngine;
using MelriLor.Core;

namespace MelriLor.Advertising
{
    /// <summary>
    /// The game's entry point to ads. It lives on the managers prefab beside its provider
    /// (IronSourceProvider), starts the provider's session when it starts, ends it while the app
    /// is paused or quitting, and starts it again on resume. The static calls go to the provider.
    /// </summary>
    public class Advertising : Singleton<Advertising>
    {
        private AdvertisingProvider m_provider;
        private bool m_started = false;
        private bool m_sessionRunning = false;

        /// <summary>
        /// The provider on this object; looked up on first use, so the static calls work before
        /// Start has run.
        /// </summary>
        private AdvertisingProvider Provider
        {
            get
            {
                if (m_provider == null)
                {
                    m_provider = GetComponent<AdvertisingProvider>();
                    if (m_provider == null)
                    {
                        Log.Error("Advertising: no AdvertisingProvider on {0}", gameObject.name);
                    }
                }
                return m_provider;
            }
        }

        void Start()
        {
            m_started = true;
            StartSession();
        }

        void OnApplicationPause(bool paused)
        {
            // A resume before Start is left to Start.
            if (paused)
            {
                EndSession();
            }
            else if (m_started)
            {
                StartSession();
            }
        }

        void OnApplicationQuit()
        {
            EndSession();
        }

        private void StartSession()
        {
            if (!m_sessionRunning && Provider != null)
            {
                m_sessionRunning = true;
                Provider.StartSession();
            }
        }

        private void EndSession()
        {
            if (m_sessionRunning && Provider != null)
            {
                m_sessionRunning = false;
                Provider.EndSession();
            }
        }

        public static CacheAdResponse CacheInterstitial(string placementId = null)
        {
            AdvertisingProvider provider = Instance.Provider;
            return provider != null ? provider.CacheInterstitial(placementId) : CacheAdResponse.NotSupported;
        }

        public static Banner LoadBanner(Banner.AdPosition position, Banner.AdSize size, string placementId)
        {
            AdvertisingProvider provider = Instance.Provider;
            return provider != null ? provider.LoadBanner(position, size, placementId) : null;
        }

        public static Banner GetExistingBanner()
        {
            AdvertisingProvider provider = Instance.Provider;
            return provider != null ? provider.GetExistingBanner() : null;
        }

        public static Interstitial GetInterstitial(string placementId)
        {
            AdvertisingProvider provider = Instance.Provider;
            return provider != null ? provider.GetInterstitial(placementId) : null;
        }
    }
}
