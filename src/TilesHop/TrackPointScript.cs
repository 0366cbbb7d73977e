/*
 * Holds the label that the spawner writes progress percentages into.
 */
using TMPro;
using UnityEngine;

namespace TilesHop
{
    public class TrackPointScript : MonoBehaviour
    {
        public TextMeshProUGUI Text;
    }
}
