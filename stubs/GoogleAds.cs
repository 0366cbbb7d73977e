// Stand-in for the ad network (consent dialog, rewarded video, interstitial), which is not
// rebuilt: a rewarded video is ready once requested and "shows" by logging and rewarding at once;
// the consent answer is kept in PlayerPrefs.
using System;
using UnityEngine;

namespace TilesHop
{
    public class GoogleAds : Common.MonoSingleton<GoogleAds>
    {
        private const string PrefsKeyConsent = "GoogleAds.Consent";

        private bool isRewardedVideoLoaded;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Answers true, show the dialog, while no consent answer is stored.
        /// </summary>
        public void CheckGDPR(Action<bool> showDialog, int timeout)
        {
            showDialog(!PlayerPrefs.HasKey(PrefsKeyConsent));
        }

        public void OnClickGDPRResult(bool isAccept)
        {
            PlayerPrefs.SetInt(PrefsKeyConsent, isAccept ? 1 : 0);
            RequestRewardBasedVideo();
        }

        public void RequestRewardBasedVideo()
        {
            isRewardedVideoLoaded = true;
        }

        public bool IsLoadedRewardedVideo()
        {
            return isRewardedVideoLoaded;
        }

        public void ShowRewardedBasedVideo(Action onReward)
        {
            Debug.Log("Rewarded video shows");
            isRewardedVideoLoaded = false;
            onReward();
            RequestRewardBasedVideo();
        }

        public void ShowInterstitial()
        {
            Debug.Log("Interstitial shows");
        }
    }
}
