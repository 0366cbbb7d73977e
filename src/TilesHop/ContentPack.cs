/*
 * An asset holding the playable tracks, with a plain Tracks list and a reorderable TrackPack.
 */
using Malee;
using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    [System.Serializable]
    public class ReorderableTracks : ReorderableArray<TrackData>
    { }

    [CreateAssetMenu(fileName = "ContentPack", menuName = "Data/ContentPack")]
    public class ContentPack : ScriptableObject
    {
        public List<TrackData> Tracks;

        [Reorderable]
        public ReorderableTracks TrackPack;
        
        /// <summary>
        /// The index is a position in TrackPack, not in Tracks. GameSettings.GetContent can set
        /// each track's Index to match that position.
        /// </summary>
        public TrackData GetByIndex(int trackIndex)
        {
            return TrackPack[trackIndex];
        }
    }
}
