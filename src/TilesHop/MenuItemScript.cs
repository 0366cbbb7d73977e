/*
 * Drives one row of the track menu. UpdateState reads a track's TrackData and TrackSave, picks the
 * background and button sprites for user, most-played or standard tracks, then enables one of the
 * opened, ads-locked, orbs-locked or progress-locked layouts. The click handlers don't change the
 * game directly: they send play, pause, select, rewarded-video and toast signals through
 * ProcessingSignals.Default, and OnClickBuy spends orbs and saves. While enabled, the row is
 * registered as a signal receiver, so play and pause signals from any row switch its play icon and
 * animator.
 */
using Common;
using Common.Games;
using DG.Tweening;
using Homebrew;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TilesHop
{
    public class MenuItemScript : MonoBehaviour
        , IReceive<SignalOnTrackPlay>
        , IReceive<SignalOnTrackPause>
    {

        /// <summary>
        /// Together with IsUserTrack, identifies this row in the play, pause and click signals and
        /// in the matching done by HandleSignal.
        /// </summary>
        public int TrackIndex;
        private bool IsUserTrack;
        private string UserTrackFilename;

        [Header("Base")]
        public TextMeshProUGUI TextName;
        public List<Image> RightButtons; 
        public Image PlayButtonCenter; 
        public Image OrbsButtonCenter; 
        public Image AdsButtonCenter; 

        [Header("Background")]
        public GameObject BackStandart;
        public GameObject backMostPlayed;
        [Header("Button Sprites")]
        public Sprite ButtonStandart;
        public Sprite ButtonMostPlayed;
        public Sprite ButtonUserTrack;

        [Header("Button Sprites Play")]
        public Sprite ButtonStandartCenter;
        public Sprite ButtonMostPlayedCenter;
        public Sprite ButtonUserTrackCenter;

        [Header("Button Sprites Orbs")]
        public Sprite ButtonStandartCenterOrbs;
        public Sprite ButtonMostPlayedCenterOrbs;
        public Sprite ButtonUserTrackCenterOrbs;

        [Header("Button Sprites Ads")]
        public Sprite ButtonStandartCenterAds;
        public Sprite ButtonMostPlayedCenterAds;
        public Sprite ButtonUserTrackCenterAds;

        [Header("Opened Track")]
        public GameObject LayoutOpenedTrack;
        public GameObject[] Stars;
        public TextMeshProUGUI TextScore;

        [Header("Locked Track")]
        public GameObject LayoutOrbsLockedTrack;
        public GameObject LayoutProgressLockedTrack;
        public TextMeshProUGUI TextRequire;

        [Header("Ads Locked Track")]
        public GameObject LayoutAdsLockedTrack;

        public GameObject IconPlay;
        public GameObject IconPause;
        public GameObject ButtonPlayBase;
        public GameObject ButtonPlayUserTrack;




        public Animator animator;
        public Animator iconOrbsAnimator;

        private bool isPlaying;

        private GameSettings settings;
        /// <summary>
        /// Set only in UpdateState's locked-content branch; OnClickBuy reads it, so buying works
        /// only on a row whose last UpdateState went through that branch.
        /// </summary>
        private TrackData trackData;
        private TrackSave trackSave;



        /// <summary>
        /// Paired with removal in OnDisable, so a disabled row stops reacting to play and pause
        /// signals.
        /// </summary>
        private void OnEnable()
        {
            ProcessingSignals.Default.Add(this);
        }

        private void OnDisable()
        {
            ProcessingSignals.Default.Remove(this);
        }

        public void UpdateState(TrackData data, TrackSave save)
        {
            TrackIndex = data.Index;
            // Splits a name around " - " onto two lines, e.g. "A - B" becomes "A" over "B".
            TextName.text = data.Name.Replace(" - ", "\n");
            trackSave = save;

            BackStandart.SetActive(!data.MostPlayed);
            backMostPlayed.SetActive(data.MostPlayed);
            IsUserTrack = save is UserTrackSave;

            RightButtons.ForEach(button =>
            {
                if (IsUserTrack) button.sprite = ButtonUserTrack;
                else button.sprite = data.MostPlayed ? ButtonMostPlayed : ButtonStandart;
            });

            if (IsUserTrack)
            {
                PlayButtonCenter.sprite = ButtonUserTrackCenter;
                OrbsButtonCenter.sprite = ButtonUserTrackCenterOrbs;
                AdsButtonCenter.sprite = ButtonUserTrackCenterAds;
            }
            else
            { 
                PlayButtonCenter.sprite = data.MostPlayed ? ButtonMostPlayedCenter : ButtonStandartCenter;
                OrbsButtonCenter.sprite = data.MostPlayed ? ButtonMostPlayedCenterOrbs : ButtonStandartCenterOrbs;
                AdsButtonCenter.sprite = data.MostPlayed ? ButtonMostPlayedCenterAds : ButtonStandartCenterAds;
            }

            IsUserTrack = save is UserTrackSave;
            if(IsUserTrack)
            {
                UserTrackFilename = (save as UserTrackSave).AudioFilePath;
            }
            SetPlayButtonColor(IsUserTrack);

            // Every layout is switched off first so a reused row keeps nothing from its previous
            // state; the branches below then enable at most one.
            DisableOtherLayouts();

            ContentTrackSave contentSave = save as ContentTrackSave;

            // Any save that is not a ContentTrackSave, such as a UserTrackSave, is shown as
            // opened.
            if (contentSave == null)
            {
                ShowOpenedTrack(save);
                return;
            }

            if (contentSave.IsOpened)
            {
                ShowOpenedTrack(save);
            }
            else
            {
                // Stored in the field because IsPreviousSimpleTrackComplete reads it, so it must
                // be assigned before that call.
                settings = InstanceBox.Get<GameSettings>();
                trackData = settings.GetContent(false).TrackPack[contentSave.Index];

                // A price of zero or less means the track is free and is shown opened even if not
                // yet marked opened.
                if (trackData.Price.Value <= 0)
                {
                    ShowOpenedTrack(save);
                    return;
                }

                bool isPreviousComplete = IsPreviousSimpleTrackComplete(trackData.Index, InstanceBox.Get<DataSave>());

                // A price type not listed here leaves every layout off.
                switch (trackData.Price.PriceType)
                {
                    case Price.Type.ADS:
                        LayoutAdsLockedTrack.SetActive(true);
                        break;
                    case Price.Type.ORBS:
                        LayoutOrbsLockedTrack.SetActive(true);
                        TextRequire.text = trackData.Price.Value + string.Empty;
                        break;
                    case Price.Type.SCORE: //If prev. track closed
                        if (isPreviousComplete)
                            ShowOpenedTrack(save);
                        else
                            LayoutProgressLockedTrack.SetActive(true);
                        break;
                }
            }
        }

        public void SetPlayButtonColor(bool IsUserTrack)
        {
            ButtonPlayBase.SetActive(!IsUserTrack);
            ButtonPlayUserTrack.SetActive(IsUserTrack);
        }

        /// <summary>
        /// Walks back from the track before currentIndex to the nearest SCORE-priced track and
        /// returns whether that level is complete, skipping tracks with other price types. Returns
        /// true for index 0 or when no earlier SCORE track exists. Example: if track 0 is SCORE and
        /// complete and track 1 is ORBS, checking index 2 skips 1 and returns true from 0. Relies
        /// on the settings field and on ContentTracks being indexed by position.
        /// </summary>
        public bool IsPreviousSimpleTrackComplete(int currentIndex, DataSave dataSave)
        {
            if (currentIndex == 0)
                return true;

            for (int i = currentIndex - 1; i >= 0; i--)
            {
                ContentTrackSave track = dataSave.ContentTracks[i];
                Price trackPrice = settings.GetContent(false).TrackPack[track.Index].Price;

                if(trackPrice.PriceType == Price.Type.SCORE)
                {
                    if (track.IsLevelComplete)
                        return true;
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Called by the signal handlers; sets the icons and fires the "disco" or "stopDisco"
        /// animator trigger.
        /// </summary>
        public void SetIsPlaying(bool isPlaying)
        {
            this.isPlaying = isPlaying;
            IconPause.SetActive(isPlaying);
            IconPlay.SetActive(!isPlaying);

            animator.SetTrigger(isPlaying ? "disco" : "stopDisco");
        }

        /// <summary>
        /// Only sends a request based on the current isPlaying; the icons change when a play or
        /// pause signal reaches HandleSignal.
        /// </summary>
        public void OnClickPlayPauseMusic()
        {
            if (isPlaying)
            {
                ProcessingSignals.Default.Send(new SignalOnTrackPause
                {
                    TrackIndex = TrackIndex,
                    IsUserTrack = IsUserTrack
                });
            }
            else
            {
                ProcessingSignals.Default.Send(new SignalOnTrackPlay
                {
                    TrackIndex = TrackIndex,
                    IsUserTrack = IsUserTrack
                });
            }
        }

        public void OnClickPlay()
        {
            ProcessingSignals.Default.Send(new SignalOnTrackClicked
            {
                TrackIndex = TrackIndex,
                IsUserTrack = IsUserTrack
            });
        }

        public void OnClickWatchAds()
        {
            ProcessingSignals.Default.Send(new SignalShowRewardedVideo
            {
                TrackIndex = TrackIndex,
                RewardType = RewardType.TRACK
            });
        }

        public void SendToastSignal(string message)
        {
            ProcessingSignals.Default.Send(new SignalShowToast
            {
                Message = message,
                DurationSeconds = 2.5f
            });
        }

        /// <summary>
        /// The check allows spending every orb: with 100 orbs and a price of 100 the track opens
        /// and 0 remain. On success the track is marked opened, the save is written to
        /// settings.PathSaves and a SignalOnTracklistUpdate is sent; otherwise nothing is spent,
        /// the orbs icon plays "inavailable" and a 2.5 s toast appears.
        /// </summary>
        public void OnClickBuy()
        {
            DataSave data = InstanceBox.Get<DataSave>();
            settings = InstanceBox.Get<GameSettings>();

            if (trackData.Price.Value <= data.Orbs)
            {
                data.Orbs -= trackData.Price.Value;
                // Uses trackData.Index as the position in ContentTracks, as
                // IsPreviousSimpleTrackComplete also does.
                data.ContentTracks[trackData.Index].IsOpened = true;

                Common.Singleton<DataSaver>.Instance.Save(settings.PathSaves, data);
                ProcessingSignals.Default.Send<SignalOnTracklistUpdate>();
            }
            else
            {
                iconOrbsAnimator.SetTrigger("inavailable");
                ProcessingSignals.Default.Send(new SignalShowToast
                {
                    Message = "Not enough ORBS",
                    DurationSeconds = 2.5f
                });
            }
        }

        private void DisableOtherLayouts()
        {
            LayoutOrbsLockedTrack.SetActive(false);
            LayoutProgressLockedTrack.SetActive(false);
            LayoutOpenedTrack.SetActive(false);
            LayoutAdsLockedTrack.SetActive(false);
        }

        /// <summary>
        /// Switches on the first StarsCount stars, so Stars must hold at least that many entries.
        /// </summary>
        private void ShowOpenedTrack(TrackSave save)
        {
            LayoutOpenedTrack.SetActive(true);
            for (int i = 0; i < save.StarsCount; i++)
                Stars[i].SetActive(true);

            TextScore.text = save.Score.ToString();
        }

        /// <summary>
        /// The matching row shows playing and every other registered row shows stopped, so only one
        /// row looks active.
        /// </summary>
        public void HandleSignal(SignalOnTrackPlay signal)
        {
            if (IsUserTrack == signal.IsUserTrack && signal.TrackIndex == TrackIndex)
                SetIsPlaying(true);
            else
                SetIsPlaying(false);
        }

        /// <summary>
        /// Only the matching row stops; pause signals for other tracks are ignored.
        /// </summary>
        public void HandleSignal(SignalOnTrackPause signal)
        {
            if (IsUserTrack == signal.IsUserTrack && signal.TrackIndex == TrackIndex)
                SetIsPlaying(false);
        }
    }
}
