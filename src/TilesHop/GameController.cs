/*
 * Runs one play session: it loads the selected built-in or user track, moves the hero forward each
 * frame and plans hops on every beat of the sound engine. Awake loads the save, the skin and the
 * track, then calls PrepareTrack and InitPosition, and Start subscribes OnBeat. Each beat shifts
 * the tile window, then either counts down a running hop or raycasts for the landing tile, scores
 * it and picks the next hop's length. Update reads jumpStart, jumpEnd and heightFactor to place
 * the hero on the jump curve. A miss or fake tile leads to Death, an optional second chance
 * through signals, and then SaveResult and game over.
 */
using System;
using System.Collections;
using Common;
using DG.Tweening;
using Homebrew;
using UnityEngine;
using TMPro;

namespace TilesHop
{
    /// <summary>
    /// ColorController and FXController are also fetched with GetComponent in Awake and are used
    /// without null checks.
    /// </summary>
    [RequireComponent(typeof(SoundEngine), typeof(PlatformSpawner))]
    public class GameController : MonoBehaviour, IReceive<SignalCollectable>, IReceive<SignalStartGame>, IReceive<SignalSecondChance>
    {
        /// <summary>
        /// Used only when the menu selected no track; otherwise Awake overwrites it. SaveResult
        /// also uses it to pick the save slot.
        /// </summary>
        public int TrackIndex;
        /// <summary>
        /// When set, OnBeat logs the bar number, beat, hop countdown and time on every beat.
        /// </summary>
        [Space] public bool IsShowTact;

        /// <summary>
        /// LoadSkin overwrites this with the skin's "FX_impact" child, so an Inspector value does
        /// not survive Awake.
        /// </summary>
        public GameObject HeroHitFX;
        public GameObject HeroPickUpFX;

        public TextMeshProUGUI TextTrackTitle;

        /// <summary>
        /// World Y that the skin object, and a fake tile it lands on, are tweened down to on death.
        /// </summary>
        public float DownDeathPosition = -10;
        /// <summary>
        /// Second chances left; Death spends one only when a rewarded video is also loaded.
        /// </summary>
        public int LifeCount = 1;

        /// <summary>
        /// Camera Y during a fly hop; OnBeat tweens back to defaultCameraY when the hop's countdown
        /// reaches zero.
        /// </summary>
        public float CameraLongHopY;

        private DataGameSession session;
        private GameSettings settings;
        private DataSave dataSave;
        private TrackData trackData;
 
        private SoundEngine soundEngine;
        private PlatformSpawner spawner;
        private ColorController colorController;
        private FXController fxController;

        private Transform heroTransform;
        /// <summary>
        /// Skin instance parented to the hero: Update animates its local Y for jumps, while
        /// heroTransform carries Z from Update and X from InputController.
        /// </summary>
        private Transform heroJumpObject;

        /// <summary>
        /// Beats left in the current multi-beat hop; while above zero, OnBeat skips landing checks
        /// and only counts down.
        /// </summary>
        private int hopBeatsLeft = 0;
        private bool isDeath;
        /// <summary>
        /// Latch that is never cleared: after the music first plays, Update moves the hero whenever
        /// isDeath is false.
        /// </summary>
        private bool isWasPlaying = false;

        /// <summary>
        /// Consecutive perfect landings; any non-perfect landing resets it to zero.
        /// </summary>
        private int multiplierScoreCounter;

        /// <summary>
        /// Local position of the skin instance right after spawning, which InitPosition restores.
        /// </summary>
        private Vector3 heroStartPosition;

        private Tween deathTween;

        private float defaultCameraY;

        // current tile height coeff
        private float heightFactor;
        /// <summary>
        /// Z range of the current hop. Update maps the hero's Z between these onto 0..1 for
        /// JumpCurve.
        /// </summary>
        private float jumpStart;
        private float jumpEnd;

        #region LifeCycle

        /// <summary>
        /// LoadSkin must run before LoadTrack, because InitPosition in the callback uses
        /// heroJumpObject and heroStartPosition. For a built-in track the callback runs
        /// synchronously here, before Start. For a user track it runs later, from a coroutine.
        /// </summary>
        private void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            session = InstanceBox.Get<DataGameSession>();
            session.Clear();
            settings = InstanceBox.Get<GameSettings>();
            soundEngine = GetComponent<SoundEngine>();
            spawner = GetComponent<PlatformSpawner>();
            colorController = GetComponent<ColorController>();
            fxController = GetComponent<FXController>();

            heroTransform = GameObject.FindWithTag("Hero").transform;
            defaultCameraY = Camera.main.transform.position.y;

            // Loaded before LoadSkin, which reads SkinIndex from it.
            dataSave = DataSaver.Instance.Load<DataSave>(settings.PathSaves);
            LoadSkin();

            // Если трек был выбран в меню, то грузим его, иначе грузим именно этот трек
            if (Session.Instance.SelectedTrack >= 0)
            {
                TrackIndex = Session.Instance.SelectedTrack;
            }
            else
            {
                Session.Instance.SelectedTrack = TrackIndex;
            }

            LoadTrack(TrackIndex, Session.Instance.IsUserTrack, data =>
            {
                trackData = data;
                PrepareTrack();
                InitPosition();
            });
        }

        /// <summary>
        /// Puts the hero at X 0 and Z 0 (keeping Y) and lays a starting runway. With BeatCounter 0
        /// it adds tiles for beats 1 to 5, the last one with the flag false, and circles for beats
        /// 2 to 5. A second-chance continue calls it again after clearing all tiles.
        /// </summary>
        private void InitPosition()
        {
            heroTransform.position = new Vector3(0, heroTransform.position.y, 0);
            heroJumpObject.localPosition = heroStartPosition;
            var nextBeat = soundEngine.BeatCounter + 1;
            spawner.AddTile(0, nextBeat, nextBeat + 0, true);
            spawner.AddTile(0, nextBeat, nextBeat + 1, true);
            spawner.AddTile(0, nextBeat, nextBeat + 2, true);
            spawner.AddTile(0, nextBeat, nextBeat + 3, true);
            spawner.AddTile(0, nextBeat, nextBeat + 4, false);

            spawner.AddCircle(0, nextBeat, nextBeat + 1);
            spawner.AddCircle(0, nextBeat, nextBeat + 2);
            spawner.AddCircle(0, nextBeat, nextBeat + 3);
            spawner.AddCircle(0, nextBeat, nextBeat + 4);

        }

        /// <summary>
        /// OnBeat is subscribed here, so a built-in track is already prepared by Awake before the
        /// first beat arrives.
        /// </summary>
        private void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            soundEngine.OnBeat += OnBeat;
        }

        /// <summary>
        /// SkinIndex indexes the pack's skins array directly. The two FX objects are found by child
        /// name inside the instantiated prefab.
        /// </summary>
        private void LoadSkin()
        {
            var skinId = dataSave.SkinIndex;
            Debug.Log("skinId: " + skinId);
            var skin = InstanceBox.Get<SkinPack>().skins[skinId];
            heroJumpObject = Instantiate(skin.Prefab, heroTransform).transform;
            heroStartPosition = heroJumpObject.localPosition;

            HeroHitFX = heroJumpObject.Find("FX_impact").gameObject;
            HeroPickUpFX = heroJumpObject.Find("FX_OnPickup").gameObject;
        }

        private void OnEnable()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            ProcessingSignals.Default.Add(this);
        }

        /// <summary>
        /// Writing the save here also keeps skin and orb changes when the object is disabled
        /// without a game over.
        /// </summary>
        private void OnDisable()
        {
            ProcessingSignals.Default.Remove(this);
            DataSaver.Instance.Save<DataSave>(settings.PathSaves, dataSave);
        }

        /// <summary>
        /// The hero advances Speed units of Z per second. Example: jumpStart 10, PlatformSize 2 and
        /// a one-beat hop give jumpEnd 12, so at Z 11 the rate is 0.5 and Y is JumpCurve(0.5) times
        /// heightFactor.
        /// </summary>
        private void Update()
        {
            if (soundEngine.IsPlaying)
                isWasPlaying = true;

            // Movement stops on death so the fall tween plays in place.
            if (isDeath)
                return;

            if (!isWasPlaying)
                return;

            var deltaZ = soundEngine.Speed * Time.deltaTime;
            heroTransform.Translate(0, 0, deltaZ);

            var currentZ = heroTransform.position.z;

            // Y
            var rate = (currentZ - jumpStart) / (jumpEnd - jumpStart);
            var newY = settings.JumpCurve.Evaluate(rate) * heightFactor;
            // Skips the frame on a NaN height, which happens for example when jumpStart equals
            // jumpEnd and the rate becomes 0/0.
            if (float.IsNaN(newY))
                return;

            heroJumpObject.localPosition = heroJumpObject.localPosition.ChangeY(newY);
        }
        #endregion

        // Роляется каждый бит
        private void OnBeat()
        {
            // Tile upkeep runs before the isDeath check, so the window still shifts after death.
            // Tiles live from five beats ahead until five beats behind, and circles appear four
            // beats ahead.
            var currentZ = heroTransform.position.z;
            var beatCounter = soundEngine.BeatCounter;

            // Remove redundant
            spawner.RemoveTile(beatCounter - 5);
            // Platform+Circle spawn
            spawner.AddTile(currentZ, beatCounter, beatCounter + 5);
            spawner.AddCircle(currentZ, beatCounter, beatCounter + 4);

            if (isDeath)
                return;

            // Session properties
            session.CompleteBeatCount = soundEngine.BeatCounter;

            if (IsShowTact)
            {
                // Groups beats into 1-based bars of four: beats 1 to 4 give tact 1, and beat 5
                // gives tact 2.
                var tact = (soundEngine.BeatCounter - 1) / 4 + 1;
                Debug.Log("tact " + tact + " beat " + soundEngine.BeatCounter + " reverse " + hopBeatsLeft + " time " +
                          Time.time);
            }

            // если следующие блоки имеют обратное направление
            if (hopBeatsLeft > 0)
            {
                // Each beat skipped mid-hop counts as perfect, but only on the first loop of the
                // track.
                hopBeatsLeft--;
                if (soundEngine.LoopCounter == 0)
                    session.PerfectBeatCount++;
                // опускаем камеру на позицию по умолчанию
                if (hopBeatsLeft == 0)
                    Camera.main.transform.DOMoveY(defaultCameraY, soundEngine.SPB * 3f)
                        .SetEase(Ease.InOutSine);
                return;
            }
            else
            {
                // Ground-movement FX is restored on each beat that checks a landing.
                fxController.SetMove();
            }

            // True means the landing killed the hero, so no next hop is planned.
            if (CheckPlatform())
                return;

            var isChange = false;

            // для индексации
            var beat = soundEngine.BeatCounter % soundEngine.BeatCount;

            // beat is BeatCounter modulo BeatCount, so the map's keys repeat on every loop.
            var map = soundEngine.MainThemeMap;

            // TrackPoints maps a beat to the length of the hop starting there, in beats.
            if (map.TrackPoints.ContainsKey(beat))
            {
                hopBeatsLeft = map.TrackPoints[beat];
                isChange = true;
            }

            var isFly = false;

            // Checked after TrackPoints, so a fly place on the same beat overrides its length. It
            // also switches to fly FX and TubeFlyHeight.
            if (map.FlyPlace.Key == beat)
            {
                hopBeatsLeft = map.FlyPlace.Value;
                isChange = true;
                isFly = true;
                fxController.SetFly();
                // поднимаем камеру для обхода Айлендов
                Camera.main.transform.DOMoveY(CameraLongHopY, soundEngine.SPB * 2f)
                    .SetEase(Ease.InOutSine);
            }

            // Example: TrackPoints gives 3, so the jump spans 3 × PlatformSize of Z. hopBeatsLeft
            // then drops to 2, the next two beats only count down, and the third beat checks the
            // landing.
            var beatLength = isChange ? hopBeatsLeft : 1;

            heightFactor = isFly ? settings.TubeFlyHeight : 1f;

            jumpStart = heroTransform.position.z;
            jumpEnd = jumpStart + settings.PlatformSize * beatLength;

            // On ordinary one-beat hops this takes hopBeatsLeft below zero, lower each beat. Only
            // positive values change OnBeat's path.
            hopBeatsLeft--;
        }

        // Локальные прыжочки, не относительно всего экрана, когда летим на рекордях и на трубе
        private IEnumerator LocalJump(int beatLength, bool isTubeFly = false) {
            // Animates the jump by elapsed time instead of Z: beatLength × SPB × Duration seconds,
            // then Y is snapped to 0. The local heightFactor shadows the field.
            var timer = 0f;
            var baseTime = soundEngine.SPB * soundEngine.Duration;
            var time = beatLength * baseTime;
            var heightFactor = isTubeFly ? settings.TubeFlyHeight : 1f;
            while (timer < time)
            {
                var position = heroJumpObject.localPosition;
                position.y = settings.JumpCurve.Evaluate(timer / time) * heightFactor;
                heroJumpObject.localPosition = position;
                timer += Time.deltaTime;
                yield return 0;
            }
            heroJumpObject.localPosition = heroJumpObject.localPosition.ChangeY(0);
        }

        /// <summary>
        /// Scores the tile under the hero and returns true when the hero died.
        /// </summary>
        private bool CheckPlatform()
        {
            // Beat counters 0 and 1 skip the check, so the opening beats cannot kill.
            if(soundEngine.BeatCounter <= 1)
                return false;

            // Casts from one unit above the skin, five units down, and collects every hit.
            var hits = Physics.RaycastAll(heroJumpObject.position + Vector3.up, Vector3.down, 5);
            var containPerfect = false;
            var containPlatform = false;
            TileScript tileScript = null;

            foreach (var hit in hits)
            {
                var dataTile = hit.transform.GetComponent<DataTile>();
                if (dataTile != null)
                {
                    // A fake tile drops with the hero and kills at once, with no scoring.
                    if (dataTile.Type == ZoneType.FAKE)
                    {
                        dataTile.transform.parent.DOMoveY(DownDeathPosition, soundEngine.SPB * 2f);
                        isDeath = true;
                        Death();
                        return true;
                    }
                    else
                    {
                        containPlatform = true;
                        // If several real tiles are hit, the last one's TileScript is kept.
                        tileScript = dataTile.transform.parent.GetComponent<TileScript>();
                        if(dataTile.Type == ZoneType.PERFECT)
                            containPerfect = true;
                    }
                }
            }

            soundEngine.IsPerfectLine = containPerfect;
            colorController.IsPerfect = containPerfect;

            var previousMultiplier = session.Multiplier;

            if (containPerfect)
            {
                if (soundEngine.LoopCounter == 0)
                    session.PerfectBeatCount++;
                if(tileScript != null)
                    tileScript.OnPerfect();
                // The multiplier is the streak divided by MultiplierStep, raised to at least 1.
                // With step 3, a streak of 2 gives 1 and a streak of 6 gives 2.
                multiplierScoreCounter++;
                var value = multiplierScoreCounter / settings.MultiplierStep;
                session.Multiplier = value > 1 ? value : 1;
            }
            else
            {
                multiplierScoreCounter = 0;
                session.Multiplier = 1;
            }

            // Sent on every checked landing, including one that is about to fail.
            ProcessingSignals.Default.Send(new SignalPerfectLine
            {
                IsPerfect = containPerfect,
                Multiplier = session.Multiplier
            });

            fxController.PerfectFactor = session.Multiplier;

            if (tileScript != null)
                tileScript.OnTap();

            isDeath = !containPlatform;
            if (isDeath)
            {
                Death();
                return true;
            }
            else
            {
                // Turning it off and on restarts the impact effect on every landing.
                HeroHitFX.SetActive(false);
                HeroHitFX.SetActive(true);

                // Example: multiplier 2 adds 20. IsChangedMultiplier flags both a step up and a
                // reset to 1.
                var score = session.Multiplier * 10;
                session.Score += score;
                ProcessingSignals.Default.Send(new SignalAddScore
                {
                    Score = score,
                    IsChangedMultiplier = previousMultiplier != session.Multiplier
                });
            }

            return false;
        }

        /// <summary>
        /// Stops the music and drops the skin over soundEngine.SPB × 2. When the drop ends, it
        /// either asks for a second chance or goes on to DeathContinue.
        /// </summary>
        private void Death()
        {
            Debug.Log("Death");
            soundEngine.Stop();
            deathTween = heroJumpObject.DOMoveY(DownDeathPosition, soundEngine.SPB * 2f)
                .OnComplete(() =>
                {
                    if (LifeCount > 0 && GoogleAds.Instance.IsLoadedRewardedVideo())
                    {
                        LifeCount--;
                        ProcessingSignals.Default.Send(new SignalSecondChance(SignalSecondChance.CODE_ASK));
                    }
                    else
                    {
                        DeathContinue();
                    }
                });
        }

        /// <summary>
        /// Final end of a run, reached from Death or from a refused second chance. A review request
        /// is allowed only for built-in tracks from index 1 up that earned two or more stars; the
        /// same track condition shows an interstitial.
        /// </summary>
        private void DeathContinue()
        {
            var stars = SaveResult();
            Session.Instance.AskForReviewCondition =
                !Session.Instance.IsUserTrack
                && TrackIndex >= 1
                && stars >= 2;
            ProcessingSignals.Default.Send(new SignalGame {State = GameState.GAMEOVER});
            if (!Session.Instance.IsUserTrack && TrackIndex >= 1)
                GoogleAds.Instance.ShowInterstitial();
        }

        /// <summary>
        /// Built-in tracks reach the callback synchronously; user tracks reach it after their audio
        /// loads.
        /// </summary>
        private void LoadTrack(int index, bool isUserTrack, Action<TrackData> callback)
        {
            if (isUserTrack)
            {
                StartCoroutine(LoadUserTrack(index, callback));
            }
            else
            {
                callback(settings.GetContent().GetByIndex(index));
            }
        }

        /// <summary>
        /// Builds track data from the user save with fixed StartH and EndH values and an empty map
        /// string, then loads the audio file before calling back.
        /// </summary>
        private IEnumerator LoadUserTrack(int index, Action<TrackData> callback)
        {
            var userTrack = dataSave.GetUserTrackSave(index);

            var trackData = new TrackData
            {
                Index = index,
                Name = Tools.GetFileName(userTrack.AudioFilePath),
                BPM = userTrack.BPM,
                MainThemeMapString = string.Empty,
                StartH = 320,
                EndH = 300
            };

            using (var www = new WWW("file://" + userTrack.AudioFilePath))
            {
                // Waits until WWW finishes reading the local file; the using block disposes it
                // after the clip is taken.
                yield return www;
                trackData.MainThemClip = www.GetAudioClip();
            }

            callback(trackData);
        }

        /// <summary>
        /// Stars come from progress through the track: 0.7 passes 1/3 and 2/3 and gives 2 stars,
        /// and 1 gives 3. The final score is session score + stars × StarScore + orbs × BallScore.
        /// Returns the star count for DeathContinue.
        /// </summary>
        private int SaveResult()
        {
            TrackSave save; 
            if (Session.Instance.IsUserTrack)
                save = dataSave.GetUserTrackSave(TrackIndex);
            else
                save = dataSave.GetContentTrackSave(TrackIndex);

            var progress = Tools.Percent01(soundEngine.BeatCounter, soundEngine.BeatCount);

            var starsCount = 0;

            if (progress >= 1f / 3f)
                starsCount++;
            if (progress >= 2f / 3f)
                starsCount++;
            if (progress >= 1)
                starsCount++;

            // Set from this run alone, unlike score and stars, which keep the best value.
            save.IsLevelComplete = starsCount >= 1;

            var score = 0L;
            score += session.Score;
            score += starsCount * settings.StarScore;
            score += session.CollectedOrbsCount * settings.BallScore;
            if (score > save.Score)
                save.Score = score;

            if (starsCount > save.StarsCount)
                save.StarsCount = starsCount;

            // Collected orbs add to the saved wallet on every run.
            dataSave.Orbs += session.CollectedOrbsCount;

            DataSaver.Instance.Save(settings.PathSaves, dataSave);

            Session.Instance.LastKnownScore = score;
            Session.Instance.LastKnownTrackName = trackData.Name;

            Firebase.Analytics.FirebaseAnalytics.LogEvent(
                "LEVEL_END",
                new Firebase.Analytics.Parameter("track_name", trackData.Name),
                new Firebase.Analytics.Parameter("track_index", trackData.Index),
                new Firebase.Analytics.Parameter("status", save.IsLevelComplete ? "level_up" : "game_fail"),
                new Firebase.Analytics.Parameter("loop_count", soundEngine.LoopCounter),
                new Firebase.Analytics.Parameter("progress", progress * 100),
                new Firebase.Analytics.Parameter("bpm", trackData.BPM),
                new Firebase.Analytics.Parameter("is_user_track", (Session.Instance.IsUserTrack ? 1 : 0))
            );


            return starsCount;
        }

        /// <summary>
        /// Must run before InitPosition, which spawns through the spawner prepared here. The
        /// session's beat count is one less than the engine's.
        /// </summary>
        private void PrepareTrack()
        {
            soundEngine.Load(trackData);
            TextTrackTitle.text = trackData.Name;

            spawner.Prepare(trackData.Complexity, soundEngine.MainThemeMap, soundEngine.SPB, soundEngine.BeatCount);
            session.BeatCount = soundEngine.BeatCount - 1;

            colorController.Init(trackData.StartH, trackData.EndH);

            soundEngine.IsPerfectLine = true;
            colorController.IsPerfect = true;
        }

        #region Signal Handlers

        /// <summary>
        /// Restarts the pickup FX, forces the perfect look and pulses the field of view to 59 and
        /// back to 60 over 0.4 s.
        /// </summary>
        public void HandleSignal(SignalCollectable arg)
        {
            HeroPickUpFX.SetActive(false);
            HeroPickUpFX.SetActive(true);
            soundEngine.IsPerfectLine = true;
            colorController.IsPerfect = true;
            DOTween.Sequence()
                .Append(Camera.main.DOFieldOfView(59, 0.2f))
                .Append(Camera.main.DOFieldOfView(60, 0.2f));
        }

        /// <summary>
        /// Sent by InputController on the first tap, both at the start and after a second-chance
        /// continue.
        /// </summary>
        public void HandleSignal(SignalStartGame arg)
        {
            isDeath = false;
            fxController.SetMove();
            soundEngine.Play();
        }

        public void HandleSignal(SignalSecondChance signal)
        {
            // Continue rewinds the music, rebuilds the runway and sets hopBeatsLeft to -1, so the
            // next beat goes through the landing check. Play resumes when SignalStartGame arrives.
            if (signal.Code == SignalSecondChance.CODE_CONTINUE) // BEFORE CONTINUE
            {
                soundEngine.Reset();
                
                // Clear track
                spawner.RemoveAllTiles();
                InitPosition();
                hopBeatsLeft = -1;
            }
            else if (signal.Code == SignalSecondChance.CODE_CANCEL) // AFTER REFUSAL
            {
                DeathContinue();
            }
        }

        #endregion
    }
}
