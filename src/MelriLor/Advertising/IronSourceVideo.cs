/*
 * Rewarded video handle whose Show starts playback once from Ready, marking Showing before the SDK
 * call.
 */
namespace MelriLor.Advertising
{
    public class IronSourceVideo : Video
    {
        public override AdState State
        {
            get
            {
                // A Shown video counts as Finished unless its reward state is NotUserApproved; the
                // provider's close callback sets Shown.
                if (base.State == AdState.Shown && RewardUserState != RewardState.NotUserApproved)
                {
                    return AdState.Finished;
                }
                else
                {
                    return base.State;
                }
            }
            set
            {
                base.State = value;
            }
        }

        public override bool Show()
        {
            if (State == AdState.Ready)
            {
                State = AdState.Showing;
                IronSource.Agent.showRewardedVideo(PlacementId);
                return true;
            }
            return false;
        }
    }
}
