using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// A zone of a tile, on a child of the tile's object.
    /// </summary>
    public class DataTile : MonoBehaviour
    {
        public ZoneType Type;
    }
}
