/*
 * Shows the menu's track list, with content tracks first and user tracks after them. The list is
 * rebuilt from scratch on a list signal, after a rewarded video opens a track, and after a chosen
 * file is added. Signals arrive through ProcessingSignals.Default only while the menu is enabled,
 * and handlers that read settings or dataSave rely on Start having loaded them. User audio loads
 * from disk in the LoadClip coroutine, so those handlers return before the clip arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.Games;
using Homebrew;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Your.Namespace.Here19May15034559971.Lists;

namespace TilesHop
{
    /// <summary>
    /// The menu: lists the edition's tracks and the user's own, plays their previews, opens
    /// locked tracks by video, shows toasts, and adds the files chosen in the file browser.
    /// </summary>
    public partial class MenuController : MonoBehaviour
        , IReceive<SignalOnTracklistUpdate>
        , IReceive<SignalOnTrackClicked>
        , IReceive<SignalOnTrackPlay>
        , IReceive<SignalOnTrackPause>
        , IReceive<SignalShowRewardedVideo>
        , IReceive<SignalShowToast>
        , IReceive<SignalUserTrackSelectResponse>
    {
        public string GameSceneName = "GameScene";

        public Transform ItemsParent;
        public MenuItemScript ItemPrefab;
        public AudioSource PreviewSource;

        [Header("Toast")]
        public GameObject Toast;
        public TextMeshProUGUI TextToast;

        [Header("File Browser")]
        public GameObject FileBrowser;
        public BasicListAdapter FileBrowserList;

        private GameSettings settings;
        private DataSave dataSave;
        /// <summary>
        /// Rows made by this controller, kept so that each rebuild can destroy the old ones before
        /// adding the new ones.
        /// </summary>
        private readonly List<MenuItemScript> items = new List<MenuItemScript>();
        /// <summary>
        /// Numbers each toast; a toast's timer hides the panel only if no later toast has been
        /// shown since.
        /// </summary>
        private int toastCounter;

        private void OnEnable()
        {
            ProcessingSignals.Default.Add(this);
        }

        private void OnDisable()
        {
            ProcessingSignals.Default.Remove(this);
        }

        private void Start()
        {
            settings = InstanceBox.Get<GameSettings>();
            dataSave = Singleton<DataSaver>.Instance.Load<DataSave>(settings.PathSaves);
            InstanceBox.Add(dataSave);

            Toast.SetActive(false);
            FileBrowser.SetActive(false);
            UpdateTrackList();
        }

        private void UpdateTrackList()
        {
            foreach (MenuItemScript item in items)
                Destroy(item.gameObject);
            items.Clear();

            ContentPack content = settings.GetContent(true);
            for (int i = 0; i < content.TrackPack.Count; i++)
            {
                // A content track's save is found by its TrackData.Index, not by its position i,
                // which only names the row.
                AddItem("Track" + i, content.TrackPack[i], dataSave.GetContentTrackSave(content.TrackPack[i].Index));
            }

            foreach (UserTrackSave save in dataSave.UserTracks)
            {
                AddItem("UserTrack" + save.Index, MakeUserTrackData(save), save);
            }
        }

        private void AddItem(string name, TrackData data, TrackSave save)
        {
            MenuItemScript item = Instantiate(ItemPrefab, ItemsParent);
            item.gameObject.name = name;
            item.UpdateState(data, save);
            items.Add(item);
        }

        /// <summary>
        /// A user track has no drawn map, so its map string is empty; its name comes from the file
        /// path and its BPM from the save.
        /// </summary>
        private static TrackData MakeUserTrackData(UserTrackSave save)
        {
            return new TrackData
            {
                Index = save.Index,
                Name = Tools.GetFileName(save.AudioFilePath),
                BPM = save.BPM,
                MainThemeMapString = string.Empty,
                StartH = 320,
                EndH = 300
            };
        }

        private void SaveData()
        {
            Singleton<DataSaver>.Instance.Save(settings.PathSaves, dataSave);
        }

        public void OnClickAddTrack()
        {
            FileBrowser.SetActive(true);
            FileBrowserList.CurrentPath = settings.FilebrowserTopDir;
        }

        private IEnumerator LoadClip(string path, System.Action<AudioClip> callback)
        {
            using (var www = new WWW("file://" + path))
            {
                yield return www;
                callback(www.GetAudioClip());
            }
        }

        #region Signal Handlers

        public void HandleSignal(SignalOnTracklistUpdate arg)
        {
            UpdateTrackList();
        }

        public void HandleSignal(SignalOnTrackClicked arg)
        {
            PreviewSource.Stop();
            Session.Instance.SelectedTrack = arg.TrackIndex;
            Session.Instance.IsUserTrack = arg.IsUserTrack;
            SceneManager.LoadScene(GameSceneName);
        }

        public void HandleSignal(SignalOnTrackPlay arg)
        {
            PreviewSource.Stop();
            // The old preview is stopped first; a user track's clip arrives frames later, while a
            // content clip is already held by settings and plays at once.
            if (arg.IsUserTrack)
            {
                StartCoroutine(LoadClip(dataSave.GetUserTrackSave(arg.TrackIndex).AudioFilePath, clip =>
                {
                    PreviewSource.clip = clip;
                    PreviewSource.Play();
                }));
            }
            else
            {
                PreviewSource.clip = settings.GetContent().GetByIndex(arg.TrackIndex).MainThemClip;
                PreviewSource.Play();
            }
        }

        public void HandleSignal(SignalOnTrackPause arg)
        {
            PreviewSource.Stop();
        }

        public void HandleSignal(SignalShowRewardedVideo arg)
        {
            if (arg.RewardType != RewardType.TRACK)
                return;

            // When the reward comes, the track is marked opened and written to disk, and the list
            // is rebuilt so its row shows it open.
            MonoSingleton<GoogleAds>.Instance.ShowRewardedBasedVideo(() =>
            {
                dataSave.GetContentTrackSave(arg.TrackIndex).IsOpened = true;
                SaveData();
                UpdateTrackList();
            });
        }

        public void HandleSignal(SignalShowToast arg)
        {
            // A newer toast replaces the shown one, and only its own timer hides it.
            int toast = ++toastCounter;
            TextToast.text = arg.Message;
            Toast.SetActive(true);
            this.StartTimer(arg.DurationSeconds, () =>
            {
                // For example, a 3 s toast at 0 s is followed by another at 1 s: the first timer
                // fires at 3 s, sees 2 != 1 and leaves the panel up, and the second timer hides it
                // at 4 s.
                if (toast == toastCounter)
                    Toast.SetActive(false);
            });
        }

        public void HandleSignal(SignalUserTrackSelectResponse arg)
        {
            FileBrowser.SetActive(false);
            StartCoroutine(LoadClip(arg.filename, clip =>
            {
                // GetData fills interleaved samples, so a 10 s stereo clip at 44100 Hz needs
                // 441000 × 2 = 882000 floats; DetectBpm takes the channel count to mix them back
                // to mono.
                var samples = new float[clip.samples * clip.channels];
                clip.GetData(samples, 0);
                // The BPM is measured once here and kept in the save; later rows read it from
                // there.
                dataSave.AddUserTrackSave(arg.filename, DetectBpm(samples, clip.channels, clip.frequency));
                SaveData();
                UpdateTrackList();
            }));
        }

        #endregion
    }
}
