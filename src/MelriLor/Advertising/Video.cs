namespace MelriLor.Advertising
{
    /// <summary>
    /// A rewarded video for one placement. Ready until shown, Showing while on screen, Shown once
    /// closed; a subclass may read a closed, rewarded video as Finished. Invalid when it can no
    /// longer be shown.
    /// </summary>
    public abstract class Video
    {
        public enum AdState
        {
            Ready,
            Showing,
            Shown,
            Finished,
            Invalid
        }

        /// <summary>
        /// Whether the user earned the reward. A video starts as NotUserApproved; Skipped(false)
        /// approves it.
        /// </summary>
        public enum RewardState
        {
            NotUserApproved,
            UserApproved
        }

        public string PlacementId { get; set; }
        public virtual AdState State { get; set; }
        public RewardState RewardUserState { get; private set; }

        /// <summary>
        /// Records whether the user skipped the video (no reward) or watched it (reward earned).
        /// </summary>
        public void Skipped(bool skipped)
        {
            RewardUserState = skipped ? RewardState.NotUserApproved : RewardState.UserApproved;
        }

        /// <summary>
        /// Returns whether the video was sent to the screen.
        /// </summary>
        public abstract bool Show();
    }
}
