/*
 * Plays a track through GameRun and checks what appears during a run: the orb pickup and star
 * progress, the long hop, the fly section, the music looping past the last beat, the second
 * chance, doubling the orbs at the end, and the motivation texts for a row of perfect landings.
 * Each test starts a run from the menu, touches the screen to begin, and then moves forward with
 * Steer. The SoundEngine's beat counter and the DataGameSession tell each test where the run
 * stands.
 */
using System.Linq;
using Common;
using TilesHop;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Orbs, long hops, the fly section, level progress, the second chance, doubled orbs and
    /// motivation, through host/.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// An object counts as shown when GameRun.Object finds it by name.
        /// </summary>
        private static bool Active(string name) => GameRun.Object(name) != null;

        [Fact]
        public void ALoopOfTheTrackWithItsOrbLongHopFlySectionProgressAndDoubledOrbs()
        {
            // The paid edition goes straight to the menu, so no Accept click is needed before
            // play.
            using var run = new GameRun(paid: true);
            run.Do("wait 0.1", "click Track0/OnClickPlay", "wait 1", "touch 540 1000");
            var sound = GameRun.Find<SoundEngine>();
            var session = InstanceBox.Get<DataGameSession>();
            Transform camera = Camera.main.transform, hero = GameObject.FindWithTag("Hero").transform;
            // The hero's transform moves forward along z, while its HeroSkin child rises and falls
            // with each hop.
            Transform skin = hero.Find("HeroSkin");

            // The long hop from beat 8 spans three tiles: none stands at beats 9 and 10.
            run.Steer(5, orbs: true, until: () => sound.BeatCounter == 10);
            Assert.Equal(27, hero.position.z, 0);
            Assert.DoesNotContain(Engine.Objects, o => o.name == "Tile" && o.activeInHierarchy && o.transform.position.z > 23 && o.transform.position.z < 28);
            Assert.False(Active("ActiveStar0"));

            // The orb of the hop over beat 15.
            run.Steer(5, orbs: true, until: () => session.CollectedOrbsCount > 0);
            // The extra 0.1 seconds lets the pickup's effects appear, so the beat counter may read
            // 15 or 16.
            run.Steer(0.1f);
            Assert.InRange(sound.BeatCounter, 15, 16);
            Assert.Equal("1", GameRun.Object("TextBallsCounter").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Active("FX_OnPickup"));
            Assert.True(Camera.main.fieldOfView < 60);
            Assert.True(Active("ActiveStar0"));

            // The fly section from beat 20: the camera rises, the hero flies high over the tubes.
            run.Steer(5, until: () => sound.BeatCounter == 23);
            // The camera sits at height 9 during the fly section and comes back to 6 once it ends.
            Assert.Equal(9, camera.position.y, 1);
            Assert.True(Active("FX_Fly"));
            Assert.True(skin.position.y > 1.4f);
            Assert.Contains(Engine.Objects, o => o.name == "Tube" && o.activeInHierarchy);
            run.Steer(5, until: () => sound.BeatCounter == 30);
            Assert.Equal(6, camera.position.y, 1);
            Assert.True(Active("FX_Move"));
            Assert.True(Active("ActiveStar1"));

            // Past the track's last beat the music goes on from its start.
            run.Steer(6, until: () => sound.BeatCounter == 42);
            // LoopCounter reads 1 at beat 42, so the track has wrapped once: the endless-mode
            // message shows and the progress bar is gone.
            Assert.Equal(1, sound.LoopCounter);
            Assert.True(Active("EndlessModeMessage"));
            Assert.False(Active("ProgressBar"));
            Assert.DoesNotContain("Death", run.Output);

            // Touching at x 1080 ends the run, and three stars are saved for track 0.
            run.Do("touch 1080 1000", "wait 2");
            Assert.Equal(3, Singleton<DataSaver>.Instance.Load<DataSave>("/game_data_v3").GetContentTrackSave(0).StarsCount);
            int orbs = session.CollectedOrbsCount;
            Assert.Equal("+" + orbs, GameRun.Object("TextOrbs").GetComponent<TextMeshProUGUI>().text);
            run.Do("click OnClickDoubleOrbs", "wait 0.1");
            Assert.Equal("+" + 2 * orbs, GameRun.Object("TextOrbs").GetComponent<TextMeshProUGUI>().text);
            Assert.False(Active("PanelDoubleOrbs"));
            run.Do("wait 5", "click OnClickMenu", "wait 0.1");
            // The file holds twice the collected orbs, so the doubled reward is the amount that
            // gets written.
            Assert.Contains("\"Orbs\":" + 2 * orbs, System.IO.File.ReadAllText(run.Data + "/game_data_v3"));
        }

        [Fact]
        public void ASecondChanceGoesOnFromTheNextBeatOnce()
        {
            using var run = new GameRun();
            run.Do("click Accept", "wait 0.1", "click Track0/OnClickPlay", "wait 1", "touch 540 1000");
            var sound = GameRun.Find<SoundEngine>();
            run.Steer(2);
            run.Do("touch 1080 1000", "wait 1.5");
            // This is the beat the run stopped on. The second chance must go on from the beat
            // after it.
            int beat = sound.BeatCounter;
            Assert.True(Active("SecondChanceScreen"));
            Assert.False(Active("OnClickCancel"));
            // The timer fill falls below 1 while the screen counts down. Cancel appears only once
            // 15 more seconds have passed.
            Assert.True(GameRun.Object("TimerImage").GetComponent<UnityEngine.UI.Image>().fillAmount < 1);
            run.Do("wait 15");
            Assert.True(Active("OnClickCancel"));

            // The held touch is released first, so that clicking Continue starts from no touch.
            run.Do("release", "click OnClickContinue", "wait 0.02");
            Assert.False(Active("SecondChanceScreen"));
            // The hero returns to z 0, and a tile is placed under it there.
            Assert.Equal(0, GameObject.FindWithTag("Hero").transform.position.z);
            Assert.Contains(Engine.Objects, o => o.name == "Tile" && o.activeInHierarchy && o.transform.position.z < 0.1f);
            run.Do("touch 540 1000", "wait 0.04");
            // The first touch after Continue gives the next beat, and one more second of steering
            // adds two more beats.
            Assert.Equal(beat + 1, sound.BeatCounter);
            run.Steer(1);
            Assert.Equal(beat + 3, sound.BeatCounter);
            Assert.False(Active("FinishPanel"));

            // A second miss in the same run gives no second chance, and the finish panel shows
            // instead.
            run.Do("touch 1080 1000", "wait 3");
            Assert.False(Active("SecondChanceScreen"));
            Assert.True(Active("FinishPanel"));
        }

        [Fact]
        public void EveryFifthPerfectInARowShowsTheNextMotivation()
        {
            using var run = new GameRun(paid: true);
            run.Do("wait 0.1", "click Track0/OnClickPlay", "wait 1", "touch 540 1000");
            var sound = GameRun.Find<SoundEngine>();
            var text = GameRun.Object("MotivationStringsText").GetComponent<TextMeshProUGUI>();
            // Every landing up to beat 6 is perfect, which is enough for the first text.
            run.Steer(4, until: () => sound.BeatCounter == 6);
            Assert.Equal("Nice!", text.text);
            // A landing off the perfect zone starts the count again.
            run.Steer(1, offset: 0.45f, until: () => sound.BeatCounter == 7);
            // The text is still scaling up from its pop, and 0.6 seconds later it is cleared.
            Assert.True(text.transform.localScale.x > 1.2f);
            run.Steer(0.6f);
            Assert.Equal(string.Empty, text.text);

            run.Steer(4, until: () => sound.BeatCounter == 14);
            // The count started again after the off-centre landing, so the new row shows the first
            // text again, not the second.
            Assert.Equal("Nice!", text.text);
            // Ten in a row show the second text.
            run.Steer(4, until: () => sound.BeatCounter == 20);
            Assert.Equal("Good!", text.text);
        }
    }
}
