/*
 * Drives the menu through GameRun after first writing a save file, and checks what each track
 * entry shows, the preview player, buying with orbs, opening a track by video and how long toasts
 * stay. Menu writes the given JSON as game_data_v3 into its own temporary folder, starts a GameRun
 * on that folder and clicks Accept, so each test begins in the menu past the first-launch dialog.
 * The helpers find entries by object name through GameRun.Object, so they read whatever scene the
 * last Do left active.
 */
using System.IO;
using System.Linq;
using Common;
using TilesHop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu's entries, previews, buying, unlocking and toasts, through host/.
    /// </summary>
    public class MenuTests
    {
        private static GameRun Menu(string save)
        {
            // Each call gets a new folder, so no save carries over from one test to the next.
            string data = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(data + "/game_data_v3", save);
            var run = new GameRun(data: data);
            // Accept closes the dialog shown on a fresh data folder, and the short wait lets the
            // menu build its entries before they are looked up.
            run.Do("click Accept", "wait 0.1");
            return run;
        }

        private static Transform Entry(string name) => GameRun.Object(name).transform;

        /// <summary>
        /// This uses activeInHierarchy, so a child inside an inactive layout counts as hidden even
        /// when the child itself is active.
        /// </summary>
        private static bool Shows(string entry, string child) => Entry(entry).Find(child).gameObject.activeInHierarchy;

        /// <summary>
        /// The save is read back from the file rather than from memory, so a passing assertion
        /// shows the change was written to disk.
        /// </summary>
        private static DataSave Saved(GameRun run) => JsonUtility.FromJson<DataSave>(File.ReadAllText(run.Data + "/game_data_v3"));

        [Fact]
        public void EntriesShowTheirSaveAndPrice()
        {
            // Track 0 is saved with 2 stars and score 7000, and the assertions expect Star1 shown
            // and Star2 hidden, so star children count from Star0.
            using var run = Menu("{\"ContentTracks\":[{\"Index\":0,\"IsLevelComplete\":true,\"StarsCount\":2,\"Score\":7000}]," +
                "\"UserTracks\":[{\"Index\":0,\"AudioFilePath\":\"/music/mine.ogg\",\"BPM\":120}]}");
            Assert.True(Shows("Track0", "LayoutOpenedTrack/Star1"));
            Assert.False(Shows("Track0", "LayoutOpenedTrack/Star2"));
            Assert.Equal("7000", Entry("Track0").Find("LayoutOpenedTrack/TextScore").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Shows("Track1", "backMostPlayed"));
            Assert.True(Shows("Track1", "LayoutOpenedTrack"));
            // The price of 100 is what the buying test relies on: 150 orbs leave 50, and 99 fall
            // one short.
            Assert.Equal("100", Entry("Track2").Find("LayoutOrbsLockedTrack/OnClickBuy/TextRequire").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Shows("Track3", "LayoutAdsLockedTrack"));
            // The score track before it is complete.
            Assert.True(Shows("Track4", "LayoutOpenedTrack"));
            Assert.True(Shows("UserTrack0", "LayoutOpenedTrack/OnClickPlay/ButtonPlayUserTrack"));
            Assert.False(Shows("UserTrack0", "LayoutOpenedTrack/OnClickPlay/ButtonPlayBase"));
            Assert.Equal("ButtonUserTrack", Entry("UserTrack0").Find("RightButtonTop").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void AScoreTrackStaysLockedUntilTheScoreTrackBeforeIsComplete()
        {
            using var run = Menu("{\"ContentTracks\":[{\"Index\":0,\"StarsCount\":0}]}");
            // Track 0 is saved at zero stars with no completion flag, so Track4 stays behind its
            // progress lock.
            Assert.True(Shows("Track4", "LayoutProgressLockedTrack"));
            Assert.False(Shows("Track4", "LayoutOpenedTrack"));
        }

        [Fact]
        public void PreviewPlaysOneTrackAtATime()
        {
            using var run = Menu("{}");
            // All entries share this one preview source, so starting a second entry swaps the clip
            // and returns the first entry's icon to play.
            AudioSource preview = GameRun.Find<MenuController>().PreviewSource;
            run.Do("click Track0/OnClickPlayPauseMusic", "wait 0.5");
            Assert.True(preview.isPlaying);
            Assert.Equal("First Steps", preview.clip.name);
            Assert.True(Shows("Track0", "OnClickPlayPauseMusic/IconPause"));

            run.Do("click Track1/OnClickPlayPauseMusic", "wait 0.1");
            Assert.Equal("The Hoppers - Most Played", preview.clip.name);
            Assert.True(Shows("Track1", "OnClickPlayPauseMusic/IconPause"));
            Assert.False(Shows("Track0", "OnClickPlayPauseMusic/IconPause"));

            // Clicking the entry that is playing stops the preview instead of restarting it.
            run.Do("click Track1/OnClickPlayPauseMusic", "wait 0.1");
            Assert.False(preview.isPlaying);
            Assert.True(Shows("Track1", "OnClickPlayPauseMusic/IconPlay"));
        }

        [Fact]
        public void BuyingWithOrbsOpensTheTrackOnlyWhenThereAreEnough()
        {
            using (var rich = Menu("{\"Orbs\":150}"))
            {
                rich.Do("click Track2/OnClickBuy", "wait 0.1");
                Assert.Equal(50, Saved(rich).Orbs);
                Assert.True(Saved(rich).GetContentTrackSave(2).IsOpened);
                Assert.True(Shows("Track2", "LayoutOpenedTrack"));
            }
            using var poor = Menu("{\"Orbs\":99}");
            poor.Do("click Track2/OnClickBuy", "wait 0.1");
            Assert.Equal("Not enough ORBS", GameRun.Object("TextToast").GetComponent<TextMeshProUGUI>().text);
            // This failed purchase is checked on the in-memory save from InstanceBox, because
            // nothing has to be written for it.
            Assert.Equal(99, InstanceBox.Get<DataSave>().Orbs);
            Assert.True(Shows("Track2", "LayoutOrbsLockedTrack"));
            // The toast is gone after 2.5 seconds, which agrees with AToastShowsForItsTime.
            poor.Do("wait 2.5");
            Assert.Null(GameRun.Object("Toast"));
        }

        [Fact]
        public void TheVideoOpensAnAdsLockedTrack()
        {
            using var run = Menu("{}");
            // Do returns the host output for these commands, and the rewarded video's log line
            // must be in it.
            Assert.Contains("Rewarded video shows", run.Do("click Track3/OnClickWatchAds", "wait 0.1"));
            Assert.True(Saved(run).GetContentTrackSave(3).IsOpened);
            Assert.True(Shows("Track3", "LayoutOpenedTrack"));
        }

        [Fact]
        public void AToastShowsForItsTime()
        {
            using var run = Menu("{}");
            // The toast is sent straight from an entry's script, with no click involved.
            GameRun.Object("Track0").GetComponent<MenuItemScript>().SendToastSignal("Hello");
            run.Do("wait 2.4");
            Assert.Equal("Hello", GameRun.Object("TextToast").GetComponent<TextMeshProUGUI>().text);
            // The toast is still shown at 2.4 seconds and gone by 2.6, so its lifetime falls
            // between those two times.
            run.Do("wait 0.2");
            Assert.Null(GameRun.Object("Toast"));
        }
    }
}
