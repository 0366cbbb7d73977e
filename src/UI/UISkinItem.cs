/*
 * Holds the button, selection markers and icon of one skin entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UISkinItem : MonoBehaviour
    {
        public Button Button;
        public GameObject Selector;
        public GameObject EquippedSelector;
        public Image Icon;
    }
}
