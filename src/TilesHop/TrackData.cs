using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// A immutable class for define track conditions and settings
    /// </summary>
    [System.Serializable]
    public class TrackData
    {
        public string Name;

        public bool MostPlayed;

        [Space(15)]
        public int Index;

        public int BPM;

        public Price Price;

        [Space(5)]
        public AudioClip MainThemClip;

        /// <summary>
        /// Main theme map format is bit point mask: [Position-Point] example of track:
        /// 5(Position)-3(Duration):5(Position+duration)-3(Duration):35(Position+duration)-3(Duration)...
        /// </summary>
        public string MainThemeMapString;

        /// <summary>
        /// Access to data item of selected complexity if yo need for example MovePlatformChance you can get it by this Complexity[complexity].MovePlatformChance
        /// </summary>
        public List<Complexity> Complexity;


        [Space(5)]
        public int StartH = 320;
        public int EndH = 50;

    }
}
