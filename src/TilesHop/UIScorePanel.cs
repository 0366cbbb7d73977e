/*
 * Shows the running score and multiplier, giving each change a short scale pulse.
 */
using Common.Games;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI.MonoBehaviours;
using TMPro;
using UnityEngine;

namespace TilesHop
{
    public class UIScorePanel : MonoBehaviour
    {
        [Space(15)]
        public TextMeshProUGUI TextScore;
        public TextMeshProUGUI TextMultiplier;

        public Vector3 AddScoreScale = new Vector3(1.2f, 1.2f, 1.2f);
        public Vector3 ChangeMultiplierScale = new Vector3(1.5f, 1.5f, 1.5f);
        public float ScaleDuration = 1f;

        private void Awake()
        {
            ClearState();
        }

        public void UpdateScore(long score)
        {
            TextScore.text = score.ToString();

            IncrementScale(TextScore.rectTransform, AddScoreScale);
        }

        /// <summary>
        /// A multiplier of 1 clears the label and plays no pulse.
        /// </summary>
        public void UpdateMultiplier(int multiplier)
        {
            if (multiplier == 1)
            {
                TextMultiplier.text = string.Empty;
                return;
            }

            TextMultiplier.text = "x" + multiplier;

            IncrementScale(TextMultiplier.rectTransform, ChangeMultiplierScale);
        }

        /// <summary>
        /// Also run from Awake, so both labels start empty.
        /// </summary>
        public void ClearState()
        {
            TextScore.text = string.Empty;
            TextMultiplier.text = string.Empty;
        }

        /// <summary>
        /// Grows to the given scale, then back to one, each over half of ScaleDuration; with the
        /// defaults, 1.2 over 0.5 s, then 1 over 0.5 s.
        /// </summary>
        private void IncrementScale(RectTransform t, Vector3 scale)
        {
            DOTween.Sequence()
                .Append(t.DOScale(scale, ScaleDuration * 0.5f))
                .Append(t.DOScale(Vector3.one, ScaleDuration * 0.5f));
        }
    }
}
