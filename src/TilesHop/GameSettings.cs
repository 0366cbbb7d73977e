/*
 * A central settings asset, grouped by BoxGroup: which content pack and skins ship, jump and
 * platform tuning, perfect-line audio, scoring, save path, frame rate and ad unit ids. GetContent
 * picks the free or paid pack from isFreeVersion and, when asked to initialise, writes each
 * track's position into its Index.
 */
using NaughtyAttributes;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// Global game settings that contains constant values and configs with packs of content, etc
    /// </summary>
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Data/GameSettings")]
    public class GameSettings : ScriptableObject
    {
        /// <summary>
        /// GetContent returns FreeVersionPack when this is true and PaidVersionPack otherwise. When
        /// it is false, StartSceneController skips the GDPR check and goes straight to the next
        /// scene.
        /// </summary>
        [BoxGroup("Content")]
        public bool isFreeVersion;

        [BoxGroup("Content")]
        public SkinPack SkinPack;

        [BoxGroup("Content")]
        public ContentPack FreeVersionPack;

        [BoxGroup("Content")]
        public ContentPack PaidVersionPack;

        [BoxGroup("Move")]
        public AnimationCurve JumpCurve;

        [BoxGroup("Move")]
        public float MaxXAmplitude = 3.1f;
       
        [BoxGroup("Move")]
        public float TubeFlyHeight = 1.5f;

        /// <summary>
        /// The complexity table; its GetSettingsBy returns null for a level that has no entry.
        /// </summary>
        [BoxGroup("Platforms")]
        public ComplexityConfig Complexities;

        [BoxGroup("Platforms")]
        public float PlatformSize = 3;

        [BoxGroup("Platforms")]
        public float PlatformAmplitude = 2.5f;

        [BoxGroup("Platforms")]
        public float AppearPlatformStep = 0.3f;

        [BoxGroup("Platforms")]
        public float OrbsChance = 0.05f;

        [BoxGroup("Other")]
        public bool IsForceEnglish;

        [BoxGroup("Perfect Line Settings")]
        public float PerfectFadeInSpeed = 1f;

        [BoxGroup("Perfect Line Settings")]
        public float PerfectFadeOutSpeed = -0.5f;

        [BoxGroup("Perfect Line Settings")]
        public int MultiplierStep = 5;

        [BoxGroup("Perfect Line Settings")]
        public float PerfectLineMaxVolume = 0.9f;

        [BoxGroup("Perfect Line Settings")]
        public int PerfectStarPercentCondition = 97;
        
        [BoxGroup("Perfect Line Lowpass Settings")]
        public float PerfectLowpassMin = 400f;

        [BoxGroup("Perfect Line Lowpass Settings")]
        public float PerfectLowpassMax = 22000f;

        [BoxGroup("Perfect Line Lowpass Settings")]
        public float PerfectLowpassInSpeed = 4000f;

        [BoxGroup("Perfect Line Lowpass Settings")]
        public float PerfectLowpassOutSpeed = -5000f;

        [BoxGroup("Sсore Settings")]
        public int StarScore = 5000;
        
        [BoxGroup("Sсore Settings")]
        public int BallScore = 500;
        
        /// <summary>
        /// The save path that StartSceneController passes to DataSaver.Load and Save when it
        /// upgrades saves.
        /// </summary>
        [BoxGroup("Other")]
        public string PathSaves = "/game_data_v3";    
        [BoxGroup("Other")]
        public string FilebrowserTopDir = "/storage";   
        /// <summary>
        /// StartSceneController.Awake applies this to Application.targetFrameRate.
        /// </summary>
        [BoxGroup("Other")]
        public int TargetFrameRate = 120;

        [BoxGroup("Other")]
        public float VolumeBell = 0.7f;

        /// <summary>
        /// reference https://developers.google.com/admob/android/test-ads?authuser=1#debug_mode
        /// true will request a Tag For Child Directed Treatment so that your request returns ads appropriate for children. 
        /// </summary>
        [BoxGroup("AdMob Common")]
        public bool IsAdMobDebug = true;

        /// <summary>
        /// Timeout value between request and showing interstitial ads on scene load event
        /// </summary>
        [BoxGroup("AdMob Common")]
        public float TimeBetweenInterstitials = 30f;
        
        [BoxGroup("AdMob Android")]
        public string AdMobAndroidAppId = "YOUR_ADMOB_APP_ID";

        [BoxGroup("AdMob Android")]
        public string AdMobAndroidInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

        [BoxGroup("AdMob Android")]
        public string AdMobAndroidInterstitialIdTest = "ca-app-pub-3940256099942544/1033173712";

        [BoxGroup("AdMob Android")]
        public string AdMobAndroidRewardedId = "YOUR_ADMOB_REWARDED_ID";

        [BoxGroup("AdMob Android")]
        public string AdMobAndroidRewardedIdTest = "ca-app-pub-3940256099942544/5224354917";

        [BoxGroup("AdMob iOS")]
        public string AdMobIOSAppId = "YOUR_ADMOB_APP_ID";

        [BoxGroup("AdMob iOS")]
        public string AdMobIOSInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

        [BoxGroup("AdMob iOS")]
        public string AdMobIOSInterstitialIdTest = "YOUR_ADMOB_INTERSTITIAL_ID";

        [BoxGroup("AdMob iOS")]
        public string AdMobIOSRewardedId = "YOUR_ADMOB_REWARDED_ID";

        [BoxGroup("AdMob iOS")]
        public string AdMobIOSRewardedIdTest = "YOUR_ADMOB_REWARDED_ID";
        
        /// <summary>
        /// With isInit true, this rewrites every track's Index to its position in TrackPack, e.g.
        /// the third track gets Index 2, so Index agrees with ContentPack.GetByIndex. Without it,
        /// the pack is returned as it is. TrackData entries are objects held by the asset, so the
        /// new Index values stay for later callers.
        /// </summary>
        public ContentPack GetContent(bool isInit = false)
        {
            ContentPack content = isFreeVersion ? FreeVersionPack : PaidVersionPack;
            if (isInit)
            {
                for (int i = 0; i < content.TrackPack.Count; i++)
                {
                    content.TrackPack[i].Index = i;
                }
            }
            return content;
        }
    }
}
