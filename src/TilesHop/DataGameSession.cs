/*
 * An asset holding one play session's running counters: score, multiplier, beat counts and
 * collected orbs.
 */
using UnityEngine;

namespace TilesHop
{
    [CreateAssetMenu(fileName = "DataGameSession", menuName = "Data/DataGameSession")]
    public class DataGameSession : ScriptableObject
    {
        public long Score;
        public int Multiplier;


        public int BeatCount;
        public int CompleteBeatCount;
        public int PerfectBeatCount;

        public int CollectedOrbsCount;

        /// <summary>
        /// Resets every counter to zero, except Multiplier, which restarts at 1.
        /// </summary>
        public void Clear()
        {
            Score = 0;
            Multiplier = 1;
            BeatCount = 0;
            CompleteBeatCount = 0;
            PerfectBeatCount = 0;
            CollectedOrbsCount = 0;
        }
    }
}
