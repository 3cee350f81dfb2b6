using System.Collections;
using UnityEngine;
using MelriLor.Core;
using MelriLor.Advertising;
using MelriLor.CrossPromo;

/// <summary>
/// Keeps a banner on screen when the cross-promo is not showing, and runs full-screen ads with the
/// cross-promo paused. Only one of its coroutines is meant to run at a time, because each entry
/// point stops all the others first.
/// </summary>
public class AdvertisingManager : Singleton<AdvertisingManager>
{
    /// <summary>
    /// Tells the cross-promo callback whether a banner or interstitial sequence is already running,
    /// so it does not start a second one.
    /// </summary>
    private enum ProcessingState
    {
        None,
        ShowBanners,
        ShowInterstitials
    }

    [SerializeField]
    private float m_timeToWaitBeforeFirstRequests = 5f;
    [SerializeField]
    private float m_timeToWaitBetweenRequests = 3f;

    private ProcessingState m_processingState = ProcessingState.None;

    public void Start()
    {
        // Start waiting for banners to appear
        StartCoroutine(AttemptGetBanners(true));

        CrossPromo.Instance.OnCrossPromoShowingChanged += OnCrossPromoShowingChanged;
    }

    /// <summary>
    /// A banner is destroyed when the cross-promo appears. When the cross-promo hides, banner
    /// requests restart only when no sequence is running, which leaves an interstitial sequence
    /// free to finish by itself.
    /// </summary>
    private void OnCrossPromoShowingChanged(bool showing)
    {
        if (MelriLor.Advertising.Advertising.GetExistingBanner() != null && showing == true)
        {
            Banner existingBanner = MelriLor.Advertising.Advertising.GetExistingBanner();
            if (existingBanner != null)
            {
                existingBanner.Destroy();
            }
        }
        else if (showing == false && m_processingState == ProcessingState.None)
        {
            StopAllCoroutines();
            StartCoroutine(AttemptGetBanners(false));
        }
    }

    public void ShowInterstitial()
    {
        // This stops any pending banner loop so it cannot load a banner over the interstitial.
        StopAllCoroutines();
        StartCoroutine(ShowInterstitialCoroutine());
    }

    /// <summary>
    /// Sets the state to ShowBanners straight away, so a cross-promo change during the waits does
    /// not start a duplicate loop. The state goes back to None only once a banner is actually
    /// showing.
    /// </summary>
    private IEnumerator AttemptGetBanners(bool waitBeforeFirstRequest)
    {
        m_processingState = ProcessingState.ShowBanners;
        if (waitBeforeFirstRequest == true)
        {
            // Uses realtime waits so the delays still run while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(m_timeToWaitBeforeFirstRequests);
        }

        //Wait until we get internet
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return new WaitForSecondsRealtime(m_timeToWaitBetweenRequests);
        }

        while (true)
        {
            //Cache an interstitial so we can show it when the player dies
            MelriLor.Advertising.Advertising.CacheInterstitial(null);

            //Wait until we're ready to show a banner
            yield return new WaitWhile(() => CrossPromo.Instance.IsShowing);

            //Try to load a banner.  The first parameter is the position of the banner in the view.  The second is what size banner we want.  Third must be left null
            Banner banner = MelriLor.Advertising.Advertising.LoadBanner(Banner.AdPosition.Bottom, Banner.AdSize.Size_320x50, null);

            // A banner that is still loading counts as a failure here. The loop asks again after
            // m_timeToWaitBetweenRequests, with no limit on the number of tries.
            if (banner != null && banner.State == Banner.AdState.Showing)
            {
                Log.Debug("Showing Banner!");
                m_processingState = ProcessingState.None;
                yield break;
            }
            else
            {
                yield return new WaitForSecondsRealtime(m_timeToWaitBetweenRequests);
            }
        }
    }

    private IEnumerator ShowInterstitialCoroutine()
    {
        // While the state is ShowInterstitials, cross-promo hide events do not restart the banner
        // loop.
        m_processingState = ProcessingState.ShowInterstitials;

        Banner banner = MelriLor.Advertising.Advertising.GetExistingBanner();
        // A banner that is still loading is left in place here.
        if (banner != null && banner.State != Banner.AdState.Loading)
        {
            banner.Destroy();
        }

        //Get our already cached interstitial
        Interstitial interstitial = MelriLor.Advertising.Advertising.GetInterstitial("DefaultInterstitial");

        //Pause cross promo in prep for an interstitial
        CrossPromo.Instance.Pause();

        // When no cached interstitial is ready, the sequence skips the ad and goes straight on to
        // resume the cross-promo and restore banners.
        if (interstitial != null && interstitial.State == Interstitial.AdState.Ready)
        {
            //Show the interstitial
            interstitial.Show();

            //Wait until the interstitial is no longer on screen
            yield return new WaitUntil(() => interstitial.State != Interstitial.AdState.Showing);
        }

        Log.Debug("Ad no longer showing!");

        //We're back, let's continue and try to show a banner ad at the bounds the view
        CrossPromo.Instance.Resume();

        //Wait until we're ready to show a banner
        yield return new WaitWhile(() => CrossPromo.Instance.IsShowing);
        // The state is cleared before the banner calls. AttemptGetBanners then sets ShowBanners
        // again and retries if this direct load does not end up showing.
        m_processingState = ProcessingState.None;
        banner = MelriLor.Advertising.Advertising.LoadBanner(Banner.AdPosition.Bottom, Banner.AdSize.Size_320x50, null);

        StartCoroutine(AttemptGetBanners(false));
    }
}
