namespace TilesHop
{
    /// <summary>
    /// An orb was collected.
    /// </summary>
    public struct SignalCollectable
    {
    }

    /// <summary>
    /// The first touch after loading or a second chance.
    /// </summary>
    public struct SignalStartGame
    {
    }

    public struct SignalPerfectLine
    {
        public bool IsPerfect;
        public int Multiplier;
    }

    public struct SignalOnTube
    {
    }

    public struct SignalAddScore
    {
        public long Score;
        public bool IsChangedMultiplier;
    }

    public struct SignalGame
    {
        public GameState State;
    }

    public struct SignalTrackLoaded
    {
    }

    public struct SignalLevelProgression
    {
        public int BeatCounter;
        public int BeatCount;
    }

    public struct SignalOnTrackPlay
    {
        public int TrackIndex;
        public bool IsUserTrack;
    }

    public struct SignalOnTrackPause
    {
        public int TrackIndex;
        public bool IsUserTrack;
    }

    public struct SignalOnTrackClicked
    {
        public int TrackIndex;
        public bool IsUserTrack;
    }

    public struct SignalOnTracklistUpdate
    {
    }

    /// <summary>
    /// The file chosen in the file browser.
    /// </summary>
    public struct SignalUserTrackSelectResponse
    {
        public string filename;
    }
}
