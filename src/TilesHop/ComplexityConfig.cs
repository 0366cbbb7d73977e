/*
 * An asset holding the settings for each complexity level. GetSettingsBy walks the list in order
 * and returns the first entry whose Complexity matches, or null when no entry matches.
 */
using Malee;
using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    [CreateAssetMenu(fileName = "ComplexityConfig", menuName = "Data/ComplexityConfig")]
    public class ComplexityConfig : ScriptableObject
    {
        public List<ComplexitySettings> Complexities;

        public ComplexitySettings GetSettingsBy(Complexity complexity)
        {
            foreach (ComplexitySettings complexitySetting in Complexities)
            {
                if (complexitySetting.Complexity == complexity)
                {
                    return complexitySetting;
                }
            }
            return null;
        }
    }
}
