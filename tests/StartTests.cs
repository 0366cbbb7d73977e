/*
 * Runs the game end to end through GameRun. It covers the first launch with its dialog and the
 * launches after it, the one-time upgrade of an old save, the menu listing and loading a track,
 * the basic run of one hop per beat with scoring and a miss, fake tiles, and saving the result at
 * game over. Passing an earlier run's Data to a new GameRun starts again on the same files. That
 * is how the launch and upgrade tests see what an earlier start left behind.
 */
using System.IO;
using System.Linq;
using Common;
using TilesHop;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The start, the menu, the run and the game over, through host/.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstLaunchAsksConsentThenLaterLaunchesGoStraightToTheMenu()
        {
            string data;
            using (var run = new GameRun())
            {
                data = run.Data;
                // A first start logs the cross-promotion setup and shows DialogGDPR. Declining
                // still leads to the menu, with English as the language.
                Assert.Contains("Cross promotion initialized", run.Output);
                Assert.NotNull(GameRun.Object("DialogGDPR"));
                run.Do("click Decline", "wait 0.1");
                Assert.Equal("MenuScene", Engine.ActiveScene);
                Assert.Equal("English", Assets.SimpleLocalization.LocalizationManager.Language);
            }
            using (var again = new GameRun(data: data))
            {
                // This second start on the same data folder reaches the menu with no dialog click.
                again.Do("wait 0.1");
                Assert.Equal("MenuScene", Engine.ActiveScene);
            }
            using (var paid = new GameRun(paid: true))
            {
                paid.Do("wait 0.1");
                Assert.Equal("MenuScene", Engine.ActiveScene);
                // The paid menu has two entries, while the free one lists Track0 up to Track4.
                Assert.Equal(2, Engine.Objects.Count(o => o.GetComponent<MenuItemScript>() != null));
                // The paid edition never asks the ad network for consent.
                Assert.Null(GameRun.Find<GoogleAds>());
            }
        }

        [Fact]
        public void AnOldSaveIsUpgradedOnce()
        {
            string data = Directory.CreateTempSubdirectory().FullName;
            // The old Items format holds track 0 with one star and track 1 with none.
            File.WriteAllText(data + "/game_data_v3", "{\"Items\":[{\"Index\":0,\"StarsCount\":1},{\"Index\":1,\"StarsCount\":0}]}");
            using (var run = new GameRun(data: data))
            {
                DataSave save = Singleton<DataSaver>.Instance.Load<DataSave>("/game_data_v3");
                // The upgrade marks a track complete when it has stars, and records its
                // PlayerPrefs key.
                Assert.True(save.ContentTracks[0].IsLevelComplete);
                Assert.False(save.ContentTracks[1].IsLevelComplete);
                Assert.True(PlayerPrefs.HasKey("is_upgrade_saves_complete"));
            }
            // The key left by the first start stops a second upgrade. So this entry, which has 3
            // stars, is not marked complete.
            File.WriteAllText(data + "/game_data_v3", "{\"Items\":[{\"Index\":1,\"StarsCount\":3}]}");
            using (var run = new GameRun(data: data))
                Assert.False(Singleton<DataSaver>.Instance.Load<DataSave>("/game_data_v3").ContentTracks[0].IsLevelComplete);
        }

        [Fact]
        public void TheMenuListsThePackAndPlayLoadsTheTrack()
        {
            using var run = new GameRun();
            run.Do("click Accept", "wait 0.1");
            string shown = run.Do("show");
            Assert.Contains("Track4", shown);
            // The menu title breaks the name over two lines, which the dump prints as an escaped
            // newline. The game scene title joins the parts with " - " instead.
            Assert.Contains("\"The Hoppers\\nMost Played\"", shown);

            run.Do("click Track1/OnClickPlay", "wait 0.1");
            Assert.Equal("GameScene", Engine.ActiveScene);
            // SelectedTrack holds the index of the clicked entry.
            Assert.Equal(1, Session.Instance.SelectedTrack);
            Assert.Equal("The Hoppers - Most Played", GameRun.Object("TextTrackTitle").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void TheRunHopsATileABeatScoresPerfectsAndEndsOnAMiss()
        {
            using var run = new GameRun(paid: true);
            run.Do("wait 0.1", "click Track0/OnClickPlay");
            // After a single frame the loading screen is up, and one second later it is gone.
            Engine.Frame();
            Assert.NotNull(GameRun.Object("LoadingScreen"));
            run.Do("wait 1");
            Assert.Null(GameRun.Object("LoadingScreen"));
            Assert.NotEqual(0, GameRun.Object("InputLine").transform.position.x);
            // Five tiles are active when the run starts.
            Assert.Equal(5, Engine.Objects.Count(o => o.name == "Tile" && o.activeInHierarchy));

            var sound = GameRun.Find<SoundEngine>();
            Transform hero = GameObject.FindWithTag("Hero").transform;
            Assert.False(sound.IsPlaying);
            // The first touch starts the music, and a quarter second later the beat counter reads
            // 1.
            run.Do("touch 540 1000", "wait 0.25");
            Assert.True(sound.IsPlaying);
            Assert.Equal(1, sound.BeatCounter);
            // Half a beat in, the hero is half a tile on and at the top of its hop.
            Assert.InRange(hero.position.z, 1.3f, 1.6f);
            Assert.True(hero.Find("HeroSkin").localPosition.y > 0.9f);
            run.Do("touch 630 1000", "wait 0.02");
            // Moving the touch from x 540 to x 630 drags it 90 pixels, so the hero's x must be 90
            // × 3.1 / 540, about 0.517.
            Assert.Equal(90 * 3.1f / 540, hero.position.x, 3);

            run.Steer(6.1f);
            var session = InstanceBox.Get<DataGameSession>();
            Assert.Equal(13, sound.BeatCounter);
            // Each beat reached counts as a completed beat, so the two counters match at 13.
            Assert.Equal(sound.BeatCounter, session.CompleteBeatCount);
            // Old tiles go back to the pool: only the five behind and five ahead stay.
            Assert.InRange(Engine.Objects.Count(o => o.name == "Tile" && o.activeInHierarchy), 6, 11);
            // Every landing was perfect: ten perfect landings make the multiplier 2.
            Assert.Equal(2, session.Multiplier);
            Assert.Equal("x2", GameRun.Object("TextMultiplier").GetComponent<TextMeshProUGUI>().text);
            // The score text prints session.Score unchanged.
            Assert.Equal(session.Score.ToString(), GameRun.Object("TextScore").GetComponent<TextMeshProUGUI>().text);

            // Off the centre but on the tile: the multiplier falls back to 1.
            run.Steer(1, offset: 0.45f);
            Assert.Equal(1, session.Multiplier);
            Assert.DoesNotContain("Death", run.Output);

            // Touching at x 1080 leaves the tiles. The output logs Death and the music stops.
            run.Do("touch 1080 1000", "wait 1");
            Assert.Contains("Death", run.Output);
            Assert.False(sound.IsPlaying);
        }

        [Fact]
        public void LandingOnAFakeTileEndsTheRun()
        {
            using var run = new GameRun(paid: true);
            run.Do("wait 0.1", "click Track1/OnClickPlay", "wait 1", "touch 540 1000");
            // Steering onto fake platforms makes the hero land on one. The fake tile then drops
            // below y -1.
            run.Steer(20, kind: Spawnanble.FAKE_PLATFORM);
            Assert.Contains("Death", run.Output);
            Assert.Contains(Engine.Objects, o => o.name == "FakeTile" && o.transform.position.y < -1);
        }

        [Fact]
        public void GameOverSavesTheResultAndTheMenuShowsIt()
        {
            using var run = new GameRun(paid: true);
            run.Do("wait 0.1", "click Track0/OnClickPlay", "wait 1", "touch 540 1000");
            run.Steer(12);
            run.Do("touch 1080 1000", "wait 2");
            Assert.NotNull(GameRun.Object("FinishPanel"));
            Assert.Null(GameRun.Object("SecondChanceScreen"));

            DataSave save = Singleton<DataSaver>.Instance.Load<DataSave>("/game_data_v3");
            ContentTrackSave track = save.GetContentTrackSave(0);
            // After 12 seconds of steering the run has one star and is marked complete. Its score
            // is over 5000 and matches the session's last known score.
            Assert.Equal(1, track.StarsCount);
            Assert.True(track.IsLevelComplete);
            Assert.True(track.Score > 5000);
            Assert.Equal(Session.Instance.LastKnownScore, track.Score);
            int orbs = InstanceBox.Get<DataGameSession>().CollectedOrbsCount;
            // The collected orbs are written to the save at once, and the LEVEL_END event names
            // the track.
            Assert.Equal(orbs, save.Orbs);
            Assert.Contains("Firebase event LEVEL_END: track_name=First Steps", run.Output);
            Assert.NotNull(GameRun.Object("Star0"));

            run.Do("wait 5");
            // After 5 seconds the buttons panel shows the orb count, and the menu then shows the
            // saved star and score.
            Assert.NotNull(GameRun.Object("PanelButtons"));
            Assert.Equal(orbs.ToString(), GameRun.Object("ItemOrbs").GetComponentInChildren<TextMeshProUGUI>().text);
            run.Do("click OnClickMenu", "wait 0.1");
            string menu = run.Do("show");
            Assert.Contains("Star0", menu);
            Assert.Contains("TextScore \"" + track.Score + "\"", menu);
        }
    }
}
