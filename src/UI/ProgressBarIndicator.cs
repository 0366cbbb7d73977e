/*
 * Places an indicator along a bar according to a 0..1 value.
 */
using UnityEngine;

namespace UI
{
    public class ProgressBarIndicator : MonoBehaviour
    {
        public RectTransform ProgressIndicator;

        private RectTransform body;

        public float Value
        {
            set
            {
                if (body == null)
                    body = GetComponent<RectTransform>();

                // Out-of-range values are clamped; e.g. a 400-wide body and 0.25 put the indicator
                // at x = 100.
                value = Mathf.Clamp01(value);
                Vector2 position = ProgressIndicator.anchoredPosition;
                position.x = body.rect.width * value;
                ProgressIndicator.anchoredPosition = position;
            }
        }
    }
}
