using System;

namespace MelriLor.Advertising
{
    /// <summary>
    /// A banner ad a provider has loaded or is loading. The provider's subclass moves it between
    /// states and raises its events.
    /// </summary>
    public abstract class Banner
    {
        public enum AdPosition
        {
            Top,
            Bottom
        }

        public enum AdSize
        {
            Size_320x50,
            Size_320x90,
            Size_300x250
        }

        public enum AdState
        {
            Loading,
            Showing,
            Invalid
        }

        public event Action<Banner> Shown;
        public event Action<Banner> FailedToShow;
        public event Action<Banner> Destroyed;
        public event Action<Banner> Clicked;

        protected Banner(AdPosition position, AdSize size)
        {
            Position = position;
            Size = size;
        }

        public AdPosition Position { get; private set; }
        public AdSize Size { get; private set; }
        public AdState State { get; protected set; }

        /// <summary>
        /// The provider's description of the last failure; null while there has been none.
        /// </summary>
        public string Error { get; protected set; }

        public abstract void Show();
        public abstract void Hide();
        public abstract void Destroy();

        public void OnClicked()
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }

        protected void InvokeShown()
        {
            if (Shown != null)
            {
                Shown(this);
            }
        }

        protected void InvokeFailedToShow()
        {
            if (FailedToShow != null)
            {
                FailedToShow(this);
            }
        }

        protected void InvokeDestroyed()
        {
            if (Destroyed != null)
            {
                Destroyed(this);
            }
        }
    }
}
