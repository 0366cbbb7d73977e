using Common;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// Colours the scene (the main camera's background): the hue moves from StartH to EndH across
    /// the track's beats, dimmed while the hero is off the perfect line.
    /// </summary>
    public class ColorController : MonoBehaviour
    {
        public float Saturation = 0.6f;
        public float PerfectValue = 0.9f;
        public float DimValue = 0.5f;

        public bool IsPerfect;

        private float startH;
        private float endH;

        public void Init(float startH, float endH)
        {
            this.startH = startH;
            this.endH = endH;
        }

        private void Update()
        {
            DataGameSession session = InstanceBox.Get<DataGameSession>();
            float hue = Mathf.Lerp(startH, endH, Tools.Percent01(session.CompleteBeatCount, session.BeatCount)) / 360f;
            Camera.main.backgroundColor = Color.HSVToRGB(hue, Saturation, IsPerfect ? PerfectValue : DimValue);
        }
    }
}
