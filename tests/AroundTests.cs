/*
 * Plays the game through GameRun and checks what surrounds the core play: background colour, the
 * perfect effect, the music's volume and low-pass cutoff, the equalizer columns, the camera
 * follower, the localized share text, the space-key screenshot and the analytics log. Each test
 * starts a paid run with Playing, which presses a track's play button and puts a finger down. It
 * then drives the game with Steer or Do and reads engine objects or the printed output. Each run
 * is disposed with using, which restores the console and resets the engine before the next test.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Common;
using TilesHop;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Colours and effects, the equalizer, the camera, sharing, screenshots and analytics,
    /// through host/.
    /// </summary>
    public class AroundTests
    {
        /// <summary>
        /// The touch lands at x 540, the centre of the 1080-pixel screen, which is the point that
        /// Steer measures its offsets from.
        /// </summary>
        private static GameRun Playing(string data = null, string track = "Track0")
        {
            var run = new GameRun(paid: true, data: data);
            run.Do("wait 0.1", "click " + track + "/OnClickPlay", "wait 1", "touch 540 1000");
            return run;
        }

        private static Color Background => Camera.main.backgroundColor;

        [Fact]
        public void ColoursEffectsAndMusicFollowTheTrackAndThePerfectLine()
        {
            using var run = Playing();
            var sound = GameRun.Find<SoundEngine>();
            var session = InstanceBox.Get<DataGameSession>();
            AudioSource music = sound.GetComponent<AudioSource>();
            var lowPass = sound.GetComponent<AudioLowPassFilter>();
            run.Steer(10, until: () => sound.BeatCounter == 13);
            // Beat 13 of 39 is a third of the way from hue 320 to 50: 320 - 270/3 = 230 degrees,
            // so 230/360 ≈ 0.639.
            float hue = Mathf.Lerp(320, 50, 13f / 39) / 360;
            Assert.Equal(Color.HSVToRGB(hue, 0.6f, 0.9f).ToString(), Background.ToString());
            Assert.True(GameRun.Object("FX_Perfect") != null);
            Assert.Equal(0.9f, music.volume, 3);
            Assert.Equal(22000, lowPass.cutoffFrequency);

            // Steering 0.45 units beside each tile is expected to dim the background until its
            // brightest channel is 0.5 and to remove FX_Perfect.
            run.Steer(0.5f, offset: 0.45f, until: () => sound.BeatCounter == 14);
            Assert.Equal(0.5f, new[] { Background.r, Background.g, Background.b }.Max(), 3);
            Assert.Null(GameRun.Object("FX_Perfect"));
            run.Steer(0.3f, offset: 0.45f);
            // 0.9 - 0.5 × 0.3 = 0.75, checked to one decimal place, after 0.3 more seconds off the
            // line.
            Assert.Equal(0.9f - 0.5f * 0.3f, music.volume, 1);
            Assert.InRange(lowPass.cutoffFrequency, 20400, 20600);
        }

        [Fact]
        public void TheEqualizerFollowsTheMusicsSpectrum()
        {
            string data = Directory.CreateTempSubdirectory().FullName;
            // Writes one user track at index 0 with a 120 BPM file. Playing then presses
            // UserTrack0 instead of Track0.
            File.WriteAllText(data + "/game_data_v3", "{\"UserTracks\":[{\"Index\":0,\"AudioFilePath\":\"" +
                System.AppContext.BaseDirectory + "data/beat120.ogg\",\"BPM\":120}]}");
            using var run = Playing(data, "UserTrack0");
            var eq = GameRun.Find<EqualizerScript>();
            Transform[] columns = Engine.Objects.Where(o => o.name == "Column").Select(o => o.transform).ToArray();
            Assert.Equal(16, columns.Length);
            Assert.Equal(-12.5f, columns[0].localPosition.x);
            var heights = new System.Collections.Generic.HashSet<float>();
            for (int i = 0; i < 30; i++)
            {
                // Each step is 0.05 × 60 = 3 frames. More than 10 distinct heights over the 30
                // steps show that the columns move.
                run.Steer(0.05f);
                foreach (Transform column in columns)
                {
                    Assert.InRange(column.localScale.y, eq.MinHeight, eq.CurHeight);
                    heights.Add(column.localScale.y);
                }
            }
            Assert.True(heights.Count > 10);
        }

        [Fact]
        public void TheCameraKeepsItsOffsetAlongTheTrack()
        {
            using var run = Playing();
            Transform rig = GameRun.Find<FollowScript>().transform, hero = GameObject.FindWithTag("Hero").transform;
            run.Steer(3, offset: 0.3f);
            Assert.True(hero.position.z > 10);
            Assert.InRange(rig.position.z, hero.position.z - 6.11f, hero.position.z - 6);
            Assert.Equal(new Vector2(0, 6), (Vector2)rig.position);

            // A follower started while the hero is off the centre keeps its own x and y too.
            Assert.NotEqual(0, hero.position.x);
            var follower = new GameObject("Follower").AddComponent<FollowScript>();
            follower.transform.position = new Vector3(1, 6, hero.position.z - 6);
            follower.FollowObject = hero;
            run.Steer(0.5f, offset: 0.3f);
            Assert.Equal(new Vector2(1, 6), (Vector2)follower.transform.position);
        }

        [Fact]
        public void SharingPassesTheLocalizedScoreAndTrack()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Russian UI culture makes Application.systemLanguage read Russian. The finally block
            // restores the culture for later tests.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            try
            {
                using var run = Playing();
                run.Steer(2);
                run.Do("touch 1080 1000", "wait 7");
                Assert.Contains("Share: Я набрал " + Session.Instance.LastKnownScore + " очков в треке First Steps!", run.Do("click OnClickShare"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void SpaceSavesAScreenshot()
        {
            using var run = Playing();
            run.Do("key space", "wait 0.02");
            Assert.Single(Directory.GetFiles(run.Data, "Screen_*.png"));
            Assert.Equal(2, GameRun.Find<ScreenShootMaker>().Counter);
        }

        [Fact]
        public void FirebaseIsAvailableAndEachGameOverIsLogged()
        {
            // The static flag outlives earlier runs, so it is cleared first. The loop then polls
            // for it for about one second (100 × 10 ms), since it may turn true only after Playing
            // returns.
            FirebaseScript.Available = false;
            using var run = Playing();
            for (int i = 0; i < 100 && !FirebaseScript.Available; i++)
                System.Threading.Thread.Sleep(10);
            Assert.True(FirebaseScript.Available);
            run.Steer(2);
            run.Do("touch 1080 1000", "wait 2");
            Assert.Contains("Firebase event LEVEL_END: track_name=First Steps, track_index=0, status=game_fail, loop_count=0", run.Output);
            Assert.Contains("bpm=120, is_user_track=0", run.Output);
        }
    }
}
