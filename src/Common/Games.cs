/*
 * Payloads of two signals, one asking for a timed toast message and one for a rewarded video, plus
 * the kinds of reward that video can give.
 */
namespace Common.Games
{
    public struct SignalShowToast
    {
        public string Message;
        public float DurationSeconds;
    }

    public struct SignalShowRewardedVideo
    {
        public int TrackIndex;
        public RewardType RewardType;
    }

    /// <summary>
    /// What a rewarded video gives.
    /// </summary>
    public enum RewardType
    {
        TRACK
    }
}
