/*
 * Holds the text and optional star object of one post-game result row.
 */
using TMPro;
using UnityEngine;

namespace TilesHop
{
    public class UIResultItem : MonoBehaviour
    {
        public TextMeshProUGUI TextResult;
        public GameObject StarGO;
    }
}
