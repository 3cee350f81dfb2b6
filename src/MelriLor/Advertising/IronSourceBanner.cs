/*
 * Banner handle for the IronSource provider, which can only load and destroy banners. It starts
 * Loading, and the provider's SDK callbacks move it on through the Set methods. A destroy asked
 * for while still loading is deferred: SetDestroyOnShow marks it, and SetLoaded then destroys it
 * through the owner.
 */
using System.Collections.Generic;

namespace MelriLor.Advertising
{
    public class IronSourceBanner : Banner
    {
        /// <summary>
        /// LoadBanner indexes this map, so only these three sizes can be loaded; any other size
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<AdSize, IronSourceBannerSize> IRONSOURCE_SIZES = new Dictionary<AdSize, IronSourceBannerSize>()
        {
            { AdSize.Size_320x50, IronSourceBannerSize.BANNER },
            { AdSize.Size_320x90, IronSourceBannerSize.LARGE_BANNER },
            { AdSize.Size_300x250, IronSourceBannerSize.RECTANGLE_BANNER }
        };

        private IronSourceProvider m_owner;

        public IronSourceBanner(AdPosition position, AdSize size, IronSourceProvider owner) : base(position, size)
        {
            DestroyPending = false;
            State = AdState.Loading;
            m_owner = owner;
        }

        public bool DestroyPending { get; private set; }

        public void SetLoaded()
        {
            State = AdState.Showing;
            InvokeShown();

            if(DestroyPending)
            {
                Destroy();
            }
        }

        public void SetLoadFailed(IronSourceError error)
        {
            State = AdState.Invalid;
            Error = error.getDescription();
            InvokeFailedToShow();
        }

        public void SetDestroyed()
        {
            State = AdState.Invalid;
            InvokeDestroyed();
        }

        public void SetDestroyOnShow()
        {
            DestroyPending = true;
        }

        public override void Destroy()
        {
            // The owner decides whether to destroy now or defer while loading.
            m_owner.DestroyBanner();
        }

        public override void Hide()
        {
            Core.Log.Error("Do not call HIDE. IronSource supports loading & destroying banners only.");
        }

        public override void Show()
        {
            Core.Log.Error("Do not call SHOW. IronSource supports loading & destroying banners only.");
        }
    }
}
