/*
 * Interstitial handle that starts Ready; its first Show asks the IronSource agent to display the
 * placement and moves it to Showing, and later calls return false.
 */
namespace MelriLor.Advertising
{
    public class IronSourceInterstitial : Interstitial
    {
        public IronSourceInterstitial(string placementId)
        {
            PlacementId = placementId;
            State = AdState.Ready;
        }

        public override bool Show()
        {
            if (State == AdState.Ready)
            {
                IronSource.Agent.showInterstitial(PlacementId);
                State = AdState.Showing;
                return true;
            }
            return false;
        }
    }
}
