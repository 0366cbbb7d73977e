/*
 * Saves a PNG screenshot into Application.persistentDataPath whenever Space is pressed, naming it
 * from Prefix and the current Time.time.
 */
using UnityEngine;

namespace TilesHop
{
    public class ScreenShootMaker:MonoBehaviour
    {
        public string Prefix = "Screen_";
        public int Counter = 1;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ScreenCapture.CaptureScreenshot(Application.persistentDataPath + "/" + Prefix + Time.time + ".png");
                ++Counter;
            }
        }
    }
}
