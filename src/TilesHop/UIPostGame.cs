/*
 * Plays the results sequence each time the post-game panel is enabled. OnEnable hides every panel,
 * shows the current score, then schedules staggered timers that reveal the completion, perfect and
 * orbs rows and finally the buttons. Each row that meets its condition flashes a bonus and, a
 * moment later, adds it to session.Score and refreshes the text.
 */
using Common;
using TMPro;
using Common.Games;
using UnityEngine;

namespace TilesHop
{
    public class UIPostGame : MonoBehaviour
    {
        public TextMeshProUGUI TextScore;
        public TextMeshProUGUI TextBonusScore;

        [Space(15)]
        public float DelayStart = 0.5f;
        public float DelayBetween = 0.8f;

        public UIResultItem ItemComplete;
        public UIResultItem ItemPerfect;
        public UIResultItem ItemBonusStar;
        public UIResultItem ItemOrbs;
        public GameObject PanelButtons;

        private DataGameSession session;
        private GameSettings settings;

        private void OnEnable()
        {
            DisablePanels();

            session = InstanceBox.Get<DataGameSession>();
            settings = InstanceBox.Get<GameSettings>();

            UpdateScore();

            // With the default DelayStart 0.5 and DelayBetween 0.8, the steps fire at 0.5, 1.3,
            // 2.1, 2.9 and 3.7 seconds.
            Tools.StartTimer(this, DelayStart + 0 * DelayBetween, () =>
            {
                int complete = Tools.Percent(session.CompleteBeatCount, session.BeatCount);
                // A star and StarScore are awarded only for exactly 100 percent completion.
                SetResultItem(ItemComplete, complete + "%", settings.StarScore, complete == 100);
            });

            Tools.StartTimer(this, DelayStart + 1 * DelayBetween, () =>
            {
                int perfect = Tools.Percent(session.PerfectBeatCount, session.BeatCount);
                SetResultItem(ItemPerfect, perfect + "%", settings.StarScore, perfect >= settings.PerfectStarPercentCondition);
            });

            Tools.StartTimer(this, DelayStart + 2 * DelayBetween, () =>
            {
            });

            Tools.StartTimer(this, DelayStart + 3 * DelayBetween, () =>
            {
                int orbsCount = session.CollectedOrbsCount;
                // Each collected orb is worth BallScore, e.g. 7 orbs with BallScore 10 give 70;
                // zero orbs show the row without a bonus.
                long orbsBonusScore = orbsCount * settings.BallScore;
                SetResultItem(ItemOrbs, orbsCount.ToString(), orbsBonusScore, orbsCount > 0);
            });

            Tools.StartTimer(this, DelayStart + 4 * DelayBetween, () =>
            {
                // Shows a GoogleAds interstitial just before the buttons appear.
                ShowRateUsOrAds();

                PanelButtons.SetActive(true);
            });
        }

        /// <summary>
        /// Shows the row at once; if isComplete, its star appears DelayBetween/3 later (about 0.27
        /// s by default) and the bonus is added.
        /// </summary>
        private void SetResultItem(UIResultItem item, string value, long bonusScore, bool isComplete)
        {
            item.TextResult.text = value;
            if (item.StarGO != null && isComplete)
            {
                Tools.StartTimer(this, DelayBetween / 3f, () =>
                {
                    item.StarGO.SetActive(true);
                });
            }

            item.gameObject.SetActive(true);

            if (isComplete)
                AddBonusScore(bonusScore);
        }

        private void AddBonusScore(long bonusScore)
        {
            TextBonusScore.text = "+" + bonusScore;
            TextBonusScore.gameObject.SetActive(true);

            // The score changes only when this fires, DelayBetween/2 later, so the bonus label
            // stays visible for that time before being folded into the total.
            Tools.StartTimer(this, DelayBetween / 2f, () => 
            {
                TextBonusScore.gameObject.SetActive(false);
                session.Score += bonusScore;
                UpdateScore();
            });
        }

        private void ShowRateUsOrAds()
        {
            Debug.Log("ShowRateUsOrAds");
            MonoSingleton<GoogleAds>.Instance.ShowInterstitial();
        }

        private void UpdateScore()
        {
            long score = session.Score;
            TextScore.text = score + "";
        }

        private void DisablePanels()
        {
            TextBonusScore.gameObject.SetActive(false);
            ItemComplete.gameObject.SetActive(false);
            ItemPerfect.gameObject.SetActive(false);
            ItemBonusStar.gameObject.SetActive(false);
            ItemOrbs.gameObject.SetActive(false);
            PanelButtons.SetActive(false);
        }
    }
}
