using UnityEngine;
using UnityEngine.SceneManagement;

namespace TilesHop
{
    public class StartSceneController : MonoBehaviour
    {
        public GameObject LoadingScreen;
        public GameObject DialogGDPR;

        public string NextSceneName = "MenuScene";

        private string PREFS_KEY_IS_FIRST_LAUNCH = "PREFS_KEY_IS_FIRST_LAUNCH";

        private void Awake()
        {
            Input.multiTouchEnabled = false;
            LoadingScreen.SetActive(true);
            DialogGDPR.SetActive(false);
            Application.targetFrameRate = Common.InstanceBox.Get<GameSettings>().TargetFrameRate;
        }

        private void Start()
        {
            UpgradeSaves();

#if UNITY_ANDROID || UNITY_IOS // APPSFLYER
            InitAppsFlyer();
#endif

            Evvezo.CrossPromotion.InHouseCrossPromotionHelper.Instance.Initialize();

            GameSettings gameSettings = Common.InstanceBox.Get<GameSettings>();
            if (!gameSettings.isFreeVersion)
            {
                NextScene();
                return;
            }
            Common.MonoSingleton<GoogleAds>.Instance.CheckGDPR(isShowGDPRDialog =>
            {
                DialogGDPR.SetActive(isShowGDPRDialog);
                if (!isShowGDPRDialog)
                {
                    Common.MonoSingleton<GoogleAds>.Instance.RequestRewardBasedVideo();
                    NextScene();
                }
            }, 5);
        }

        public void OnClickResultGDPR(bool isAccept)
        {
            Common.MonoSingleton<GoogleAds>.Instance.OnClickGDPRResult(isAccept);
            NextScene();
        }
        
        private void NextScene()
        {
            LoadingScreen.SetActive(true);
            DialogGDPR.SetActive(false);
            SceneManager.LoadScene(NextSceneName);
        }

        private bool IsFirstLaunch()
        {
            if (PlayerPrefs.HasKey(PREFS_KEY_IS_FIRST_LAUNCH))
            {
                return false;
            }
            PlayerPrefs.SetInt(PREFS_KEY_IS_FIRST_LAUNCH, 1);
            Session.Instance.IsFirstLaunch = true;
            return true;
        }

        /// <summary>
        /// Call this method once for migration from old save models to new models.
        /// </summary>
        private void UpgradeSaves()
        {
            GameSettings gameSettings = Common.InstanceBox.Get<GameSettings>();
			DataSave saveData = Common.Singleton<Common.DataSaver>.Instance.Load<DataSave>(gameSettings.PathSaves);

            if (saveData.ContentTracks == null || saveData.ContentTracks.Count == 0)
            {
                //no need to update save
                return;
            }
            
            //check upgrade by player pref key
            if (PlayerPrefs.HasKey("is_upgrade_saves_complete"))
            {
                return;
            }

            //mark items as complete if stars > 0
            foreach (ContentTrackSave save in saveData.ContentTracks)
            {
                save.IsLevelComplete = save.StarsCount >= 1; 
            }

            Common.Singleton<Common.DataSaver>.Instance.Save(gameSettings.PathSaves, saveData);
            PlayerPrefs.SetInt("is_upgrade_saves_complete", 1);
        }

        private void InitAppsFlyer()
        {
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("com.example.rhythmhop");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
        }

        public void AppsFlyerTrackerCallbacks()
        {
            Debug.Log("AppsFlyerTrackerCallbacks");
        }
    }
}
