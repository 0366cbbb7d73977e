/*
 * A component that tags a spawned object with its kind and its end position.
 */
using UnityEngine;

namespace TilesHop
{
    public class DataSpawnanble : MonoBehaviour
    {
        public Spawnanble Type;
        public Vector3 EndPosition;

    }

}
