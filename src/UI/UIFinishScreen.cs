/*
 * Shows the finish screen's stars and collected orbs, and lets the player watch a rewarded video
 * to credit the session's orbs a second time.
 */
using Common;
using Common.Games;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIFinishScreen : MonoBehaviour
    {
        public GameObject[] Stars;
        public TextMeshProUGUI TextOrbs;
        public GameObject PanelDoubleOrbs;

        private TilesHop.DataGameSession session;
        private TilesHop.GameSettings settings;
        private void OnEnable()
        {
            session = InstanceBox.Get<TilesHop.DataGameSession>();
            settings = InstanceBox.Get<TilesHop.GameSettings>();

            SetProgress(session.CompleteBeatCount, session.BeatCount);
            PanelDoubleOrbs.SetActive(session.CollectedOrbsCount > 0);
            SetOrbs(session.CollectedOrbsCount);
        }

        public void SetProgress(int count, int from)
        {
            float percent = Tools.Percent(count, from) / 100f;
            // Stars light at one third, two thirds and full completion; e.g. 50 of 100 beats gives
            // 0.5 and one star.
            Stars[0].SetActive(percent >= 1f/3f);
            Stars[1].SetActive(percent >= 2f/3f);
            Stars[2].SetActive(percent >= 1f);
        }

        public void SetOrbs(int orbs)
        {
            TextOrbs.text = "+" + orbs;
        }

        public void OnClickDoubleOrbs()
        {
            MonoSingleton<TilesHop.GoogleAds>.Instance.ShowRewardedBasedVideo(() => DoubleOrbs());
        }

        /// <summary>
        /// Loads the save fresh, adds the session's orb count once more and saves, then doubles the
        /// shown count; e.g. 5 orbs adds 5 and shows +10. Adding before doubling keeps the saved
        /// gain equal to the original count.
        /// </summary>
        private void DoubleOrbs()
        {
            DataSaver ds = Singleton<DataSaver>.Instance;
            TilesHop.DataSave dataSave = ds.Load<TilesHop.DataSave>(settings.PathSaves);
            dataSave.Orbs += session.CollectedOrbsCount;
            ds.Save(settings.PathSaves, dataSave);
            PanelDoubleOrbs.SetActive(false);
            session.CollectedOrbsCount *= 2;
            SetOrbs(session.CollectedOrbsCount);
        }
    }
}
