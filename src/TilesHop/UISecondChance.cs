/*
 * Runs the second-chance prompt: StartThinking restarts a countdown fill and controls when the
 * cancel button appears, while the two click handlers send SignalSecondChance with a continue or
 * cancel code.
 */
using Common;
using Common.Games;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI.MonoBehaviours;
using Homebrew;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TilesHop
{
    public class UISecondChance : MonoBehaviour
    {
        public float ThinkingTime = 30f;

        public Image TimerImage;
        public GameObject ButtonCancel;

        private bool isCancel;

        private DataGameSession session;
        private GameSettings settings;

        private Tween fillAmountTween;

        private void OnEnable()
        {
            session = InstanceBox.Get<DataGameSession>();
            settings = InstanceBox.Get<GameSettings>();
        }

        public void OnClickContinue()
        {
            MonoSingleton<GoogleAds>.Instance.ShowRewardedBasedVideo(() =>
            {
                // Continue is sent only from the callback given to ShowRewardedBasedVideo.
                ProcessingSignals.Default.Send(new SignalSecondChance(SignalSecondChance.CODE_CONTINUE));
            });
        }

        public void OnClickCancel()
        {
            // Blocks a second cancel signal until StartThinking resets the flag.
            if (isCancel)
                return;

            isCancel = true;
            ProcessingSignals.Default.Send(new SignalSecondChance(SignalSecondChance.CODE_CANCEL));
        }

        public void StartThinking()
        {
            ButtonCancel.SetActive(false);
            // The cancel button shows at once only for a fully complete level; otherwise it
            // appears after half of ThinkingTime, 15 s by default.
            float progress = Tools.Percent(session.CompleteBeatCount, session.BeatCount) / 100f;
            if (progress >= 1f)
                ButtonCancel.SetActive(true);

            // Keeps two fills from running after a restart.
            if (fillAmountTween != null)
                fillAmountTween.Kill();

            // Image.fillAmount is clamped to 0..1, so this starts the fill full.
            TimerImage.fillAmount = 360f;
            isCancel = false;

            fillAmountTween = TimerImage.DOFillAmount(0, ThinkingTime);
            Tools.StartTimer(this, ThinkingTime / 2f, () =>
            {
                ButtonCancel.SetActive(true);
            });
        }
    }
}
