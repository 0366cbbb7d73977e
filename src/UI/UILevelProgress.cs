/*
 * Keeps the in-game progress bar and stars in step with the session's beats, starting from the
 * session state and then updating on each SignalLevelProgression.
 */
using Common;
using Homebrew;
using TilesHop;
using UnityEngine;

namespace UI
{
    public class UILevelProgress : ReceiverMonoBehavior
        , 
        IReceive<SignalLevelProgression> //Обновляется при конце каждого бита
    {
        public ProgressBarIndicator ProgressBar;
        public GameObject[] ActiveStars;
        public GameObject EndlessModeMessage;

        private void Start()
        {
            DataGameSession session = InstanceBox.Get<DataGameSession>();
            UpdateState(session.CompleteBeatCount, session.BeatCount);
        }

        private void UpdateState(int counter, int count)
        {
            float progress = Tools.Percent01(counter, count);
            ProgressBar.Value = progress;


            // Holds while counter is at most count; e.g. with 30 beats, counter 30 still shows the
            // bar with all three stars, while 31 hides it and shows the endless-mode message.
            if (counter < count + 1)
            {
                ProgressBar.gameObject.SetActive(true);
                EndlessModeMessage.SetActive(false);

                ActiveStars[0].SetActive(progress >= 1f / 3f);
                ActiveStars[1].SetActive(progress >= 2f / 3f);
                ActiveStars[2].SetActive(progress >= 1);
            }
            else
            {
                ProgressBar.gameObject.SetActive(false);
                EndlessModeMessage.SetActive(true);
            }
        }

        public void HandleSignal(SignalLevelProgression arg)
        {
            UpdateState(arg.BeatCounter, arg.BeatCount);
        }
    }
}
