/*
 * An asset listing the game's skins in order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    [CreateAssetMenu(fileName = "SkinPack", menuName = "Data/SkinPack")]
    public class SkinPack : ScriptableObject
    {
        public List<Skin> skins;
    }
}
