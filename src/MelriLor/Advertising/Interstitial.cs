using System;

namespace MelriLor.Advertising
{
    /// <summary>
    /// A full-screen ad for one placement. The provider sets its state from the SDK's callbacks:
    /// Ready until shown, Showing while on screen, then Finished, or Invalid when showing failed.
    /// </summary>
    public abstract class Interstitial
    {
        public enum AdState
        {
            Ready,
            Showing,
            Finished,
            Invalid
        }

        public event Action<Interstitial> Clicked;

        public string PlacementId { get; protected set; }
        public AdState State { get; set; }

        /// <summary>
        /// Returns whether the ad was sent to the screen.
        /// </summary>
        public abstract bool Show();

        public void OnClicked()
        {
            if (Clicked != null)
            {
                Clicked(this);
            }
        }
    }
}
