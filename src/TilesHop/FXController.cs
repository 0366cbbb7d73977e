using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// Switches the hero's effects: moving or flying, and the perfect effect while the multiplier
    /// is above 1.
    /// </summary>
    public class FXController : MonoBehaviour
    {
        public GameObject MoveFX;
        public GameObject FlyFX;
        public GameObject PerfectFX;

        public int PerfectFactor
        {
            set { PerfectFX.SetActive(value > 1); }
        }

        public void SetMove()
        {
            MoveFX.SetActive(true);
            FlyFX.SetActive(false);
        }

        public void SetFly()
        {
            MoveFX.SetActive(false);
            FlyFX.SetActive(true);
        }
    }
}
