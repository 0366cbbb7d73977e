namespace TilesHop
{
    /// <summary>
    /// What the scenes hand on to each other while the game runs.
    /// </summary>
    public class Session : Common.Singleton<Session>
    {
        /// <summary>
        /// -1 until a track is chosen.
        /// </summary>
        public int SelectedTrack = -1;
        public bool IsUserTrack;
        public bool AskForReviewCondition;
        public long LastKnownScore;
        public string LastKnownTrackName;
        public bool IsFirstLaunch;
        public float LastKnowSPB;
    }
}
