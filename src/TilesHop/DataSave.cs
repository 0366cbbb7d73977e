using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace TilesHop
{
    /// <summary>
    /// Base track state that have field for use by local tracks or google play leaderboard etc
    /// </summary>
    [System.Serializable]
    public class TrackSave
    {
        public int Index;    

        public bool IsLevelComplete;
       
        public int StarsCount;
      
        public long Score;
    }

    [System.Serializable]
    public class ContentTrackSave: TrackSave
    {  
        /// <summary>
        /// Keeps old saves readable: data stored under IsAdsOpened loads into IsOpened.
        /// </summary>
        [FormerlySerializedAs("IsAdsOpened")]
        public bool IsOpened;
    }
    
    [System.Serializable]
    public class UserTrackSave : TrackSave
    {       
        public int BPM;
        
        public string AudioFilePath;
    }

	[System.Serializable]
	public class DataSave
	{
        public TrackSave LastPlayedTrackSave;

        /// <summary>
        // Set current skin index into ContentPack asset
        /// </summary>
        public int SkinIndex = 0;

        /// <summary>
        /// Integer currency orbs that user can buy anything in game.
        /// </summary>
        public int Orbs = 0;
       

        /// <summary>
        /// Index number to skin
        /// </summary>
        public List<int> PurchasedSkins = new List<int>();

        /// <summary>
        /// used for serialize ContentPack asset
        /// </summary>
		[FormerlySerializedAs("Items")]
		public List<ContentTrackSave> ContentTracks;

		/// <summary>
		/// ContentTracks has no initializer and can be null after loading; the getters below create
		/// it on demand.
		/// </summary>
		public List<UserTrackSave> UserTracks = new List<UserTrackSave>();

        /// <summary>
        /// Sum users score from all tracks in game
        /// </summary>
		public long TotalScore
		{
			// Adds up content tracks only and leaves user tracks out.
			get
			{
				if (ContentTracks == null)
					ContentTracks = new List<ContentTrackSave>();

				long result = 0;
				foreach (TrackSave item in ContentTracks)
				{
					result += item.Score;
				}
				return result;
			}
		}

        /// <summary>
        /// Add to save data user new track that has added by user via file browser functional
        /// </summary>
		public int AddUserTrackSave(string filename, int bpm)
		{
			// The new index is the current count, e.g. three stored tracks give index 3, which
			// stays unique only while no entries are removed.
			int id = UserTracks.Count;
            Debug.Log("user track index : " + id);
			UserTrackSave item = new UserTrackSave()
			{
				Index = id,
				AudioFilePath = filename,
				BPM = bpm
			};
			UserTracks.Add(item);

			return item.Index;
		}

        /// <summary>
        /// Return save states by user track index
        /// </summary>
		public UserTrackSave GetUserTrackSave(int index)
		{
			if (UserTracks == null)
				UserTracks = new List<UserTrackSave>();

			foreach (UserTrackSave item in UserTracks)
			{
				if (item.Index == index)
					return item;
			}

			// Unlike GetContentTrackSave, a missing user track is an error and is not created.
			throw new System.IndexOutOfRangeException("not found user track with index " + index);
		}


        /// <summary>
        /// You can get track states by track index that defined in ContentPack asset
        /// uses for veryfy what track was playing before and opened state for some of them
        /// </summary>
		public ContentTrackSave GetContentTrackSave(int index)
		{
			if (ContentTracks == null)
				ContentTracks = new List<ContentTrackSave>();

			foreach (ContentTrackSave item in ContentTracks)
			{
				if (item.Index == index)
					return item;
			}

			// A missing content track save is created, added and returned, so this call also grows
			// the save data.
			ContentTrackSave newItemSave = new ContentTrackSave() { Index = index };
			ContentTracks.Add(newItemSave);
			return newItemSave;
		}
	}
}
