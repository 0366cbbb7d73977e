namespace TilesHop
{
    /// <summary>
    /// Keys of ComplexityConfig: how hard the tiles of a track part are.
    /// </summary>
    public enum Complexity
    {
        EASY,
        MEDIUM,
        HARD
    }

    /// <summary>
    /// The kind of the platform batch being spawned.
    /// </summary>
    public enum BatchType
    {
        NONE,
        CROSS,
        MOVE,
        FAKE,
        LONG_DARK
    }

    /// <summary>
    /// What a spawned object is.
    /// </summary>
    public enum Spawnanble
    {
        PLATFORM,
        FAKE_PLATFORM,
        ORB,
        TUBE
    }

    /// <summary>
    /// The zone of a tile that the hero lands on.
    /// </summary>
    public enum ZoneType
    {
        SIMPLE,
        PERFECT,
        FAKE
    }

    public enum GameState
    {
        PLAY,
        GAMEOVER
    }
}
