using System;
using System.Collections;
using Common;
using Homebrew;
using UnityEngine;

namespace TilesHop
{
    /// <summary>
    /// The beat clock: plays the track and fires OnBeat as the music reaches each beat, beat k at
    /// (k - 1) * SPB of the music's time. The music loops and the beats go on counting.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundEngine : MonoBehaviour
    {
        public event Action OnBeat;

        public int BeatCounter { get; private set; }
        public int BeatCount { get; private set; }
        public int LoopCounter { get; private set; }

        /// <summary>
        /// Seconds per beat.
        /// </summary>
        public float SPB { get; private set; }

        /// <summary>
        /// The hero's speed: one platform a beat.
        /// </summary>
        public float Speed { get; private set; }

        /// <summary>
        /// A hop's length as a share of a beat.
        /// </summary>
        public float Duration { get; private set; } = 1f;

        public bool IsPerfectLine { get; set; }
        public TrackMap MainThemeMap { get; private set; }

        public bool IsPlaying => audioSource.isPlaying;

        private AudioSource audioSource;
        private AudioLowPassFilter lowPassFilter;
        private GameSettings settings;
        private DataGameSession session;
        private float lastTime;

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
            lowPassFilter = GetComponent<AudioLowPassFilter>();
            settings = InstanceBox.Get<GameSettings>();
            session = InstanceBox.Get<DataGameSession>();
        }

        public void Load(TrackData data)
        {
            audioSource.clip = data.MainThemClip;
            audioSource.loop = true;
            audioSource.time = 0;
            SPB = 60f / data.BPM;
            BeatCount = (int)(data.MainThemClip.length / SPB);
            MainThemeMap = new TrackMap(data.MainThemeMapString);
            Speed = settings.PlatformSize / SPB;
            Session.Instance.LastKnowSPB = SPB;
            StartCoroutine(SendTrackLoaded());
        }

        /// <summary>
        /// Sent a frame later, so that the UI enabled after the game controller receives it.
        /// </summary>
        private IEnumerator SendTrackLoaded()
        {
            yield return null;
            ProcessingSignals.Default.Send(new SignalTrackLoaded());
        }

        public void Play()
        {
            audioSource.Play();
        }

        /// <summary>
        /// Pauses the music where it is.
        /// </summary>
        public void Stop()
        {
            audioSource.Pause();
        }

        /// <summary>
        /// Sets the music back to the time of the beat after BeatCounter, so that the next Play
        /// fires that beat at once.
        /// </summary>
        public void Reset()
        {
            float length = audioSource.clip.length;
            float target = BeatCounter * SPB;
            LoopCounter = (int)(target / length);
            audioSource.time = target - LoopCounter * length;
            lastTime = audioSource.time;
        }

        private void Update()
        {
            if (audioSource.clip == null)
                return;

            // On the perfect line the music gets louder and clearer, off it quieter and muffled.
            float volumeSpeed = IsPerfectLine ? settings.PerfectFadeInSpeed : settings.PerfectFadeOutSpeed;
            audioSource.volume = Mathf.Clamp(audioSource.volume + volumeSpeed * Time.deltaTime,
                settings.PerfectLineMaxVolume / 2, settings.PerfectLineMaxVolume);
            if (lowPassFilter != null)
            {
                float cutoffSpeed = IsPerfectLine ? settings.PerfectLowpassInSpeed : settings.PerfectLowpassOutSpeed;
                lowPassFilter.cutoffFrequency = Mathf.Clamp(lowPassFilter.cutoffFrequency + cutoffSpeed * Time.deltaTime,
                    settings.PerfectLowpassMin, settings.PerfectLowpassMax);
            }

            if (!audioSource.isPlaying)
                return;

            if (audioSource.time < lastTime)
                LoopCounter++;
            lastTime = audioSource.time;

            float musicTime = LoopCounter * audioSource.clip.length + audioSource.time;
            while (musicTime >= BeatCounter * SPB)
            {
                BeatCounter++;
                OnBeat?.Invoke();
                ProcessingSignals.Default.Send(new SignalLevelProgression
                {
                    BeatCounter = session.CompleteBeatCount,
                    BeatCount = session.BeatCount
                });
            }
        }
    }
}
