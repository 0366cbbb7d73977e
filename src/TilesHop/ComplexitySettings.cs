using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// A immutable data class used for define chances of hazards on platform or creation of additional platform type object
    /// In this class you have 1 hazard per 1 platform settings
    /// Complexity property also are key enum to set current complexity
    /// </summary>
    [System.Serializable]
    public class ComplexitySettings
    {
        /// <summary>
        /// Key that ComplexityConfig.GetSettingsBy matches on.
        /// </summary>
        public Complexity Complexity;
        
        public Vector3 PlatformScale;
        
        [Space]
        public float LongDarkChance;
        
        public float MovePlatformChance;
        
        public float FakePlatformChance;

        /// <summary>
        /// Batcher platforms have a constrainst - 5 platforms all something funky on them. It is 1 batch size.
        /// </summary>
        [Space]
        public int BatchSize;

        /// <summary>
        /// Is chance of spawnning a batch of platforms that you should cross perpendicular to the direction of movement (jumping to the side two platforms)
        /// </summary>
        public float CrossPlatformBatchChance;

        /// <summary>
        /// Is chance of spawning a batch of platforms that you have to cross by extra big jump (hoping to the first platform right away)
        /// </summary>
        public float LongDarkPlatformBatchChance;

        /// <summary>
        /// Is chance of spawning a batch of platforms of moving inside the batch in different directions.
        /// </summary>
        public float MovePlatformBatchChance;

        /// <summary>
        /// Is chance of spawnning a batch of platforms of moving inside the batch in different directions.
        /// </summary>
        public float FakePlatformBatchChance;
    }
}
