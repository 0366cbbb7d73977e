/*
 * Tests how a player adds their own music: the file browser's listing and navigation, a folder
 * that cannot be read, the tempo taken from the audio, and how the new track is saved, listed in
 * the menu and played. MusicFolder builds a fresh tree for this: a subfolder holding an MP3, an
 * OGG at the top, a hidden folder, a folder named self, and a text file. The listings then show
 * which of these entries the browser keeps. Most tests drive GameRun in the same process, while
 * the unreadable-folder test starts the host as a separate process so that it can run as another
 * user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common;
using TilesHop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The file browser, the tempo from the audio, and a user track saved, listed and played.
    /// </summary>
    public class OwnTrackTests
    {
        private static string MusicFolder()
        {
            string music = Directory.CreateTempSubdirectory().FullName;
            File.SetUnixFileMode(music, (UnixFileMode)0x1ED);
            foreach (string folder in new[] { "Albums/Rock", ".hidden", "self" })
                Directory.CreateDirectory(Path.Combine(music, folder));
            File.Copy(AppContext.BaseDirectory + "data/beat120.ogg", music + "/beat120.ogg");
            File.Copy(AppContext.BaseDirectory + "data/beat100.mp3", music + "/Albums/beat100.mp3");
            File.WriteAllText(music + "/notes.txt", "not music");
            return music;
        }

        /// <summary>
        /// The titles come back in the order Engine.Objects yields them, and the assertions treat
        /// that order as the browser's item order.
        /// </summary>
        private static string[] Titles() => Engine.Objects.Where(o => o.name == "TitleText" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Text>().text).ToArray();

        [Fact]
        public void TheBrowserListsFoldersThenMusicAndGoesInAndBack()
        {
            using var run = new GameRun(music: MusicFolder());
            run.Do("click Accept", "wait 0.1", "click OnClickAddTrack", "wait 0.1");
            // At the top level only Albums and beat120 are listed. The hidden folder, self and
            // notes.txt are left out, the folder comes before the music, and the file title has
            // lost its extension.
            Assert.Equal(new[] { "Albums", "beat120" }, Titles());
            run.Do("click Item0/Button", "wait 0.1");
            // Inside a folder, the first item has an empty title and is the way back up. Rock and
            // then beat100 follow it.
            Assert.Equal(new[] { "", "Rock", "beat100" }, Titles());
            // Item0 is that back entry, so clicking it returns to the top listing.
            run.Do("click Item0/Button", "wait 0.1");
            Assert.Equal(new[] { "Albums", "beat120" }, Titles());
        }

        [Fact]
        public void AFolderThatCantBeReadSaysSoForTwoSeconds()
        {
            string music = Directory.CreateTempSubdirectory().FullName, data = Directory.CreateTempSubdirectory().FullName;
            File.SetUnixFileMode(music, (UnixFileMode)0x1ED);
            File.SetUnixFileMode(data, (UnixFileMode)0x1FF);
            // Locked is created with mode zero, so any user except root fails to list it.
            Directory.CreateDirectory(music + "/Locked", (UnixFileMode)0);
            File.Copy(AppContext.BaseDirectory + "data/beat120.ogg", music + "/beat120.ogg");
            // Root reads every folder: the person here is user nobody.
            bool root = Environment.UserName == "root";
            // As root, setpriv switches to uid and gid 65534 before it runs dotnet. Otherwise
            // dotnet starts directly. HOME and DOTNET_CLI_HOME point at the data folder, so the
            // runtime's home files go to a folder the process can write to.
            var start = new ProcessStartInfo(root ? "setpriv" : "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                Environment = { ["HOME"] = data, ["DOTNET_CLI_HOME"] = data }
            };
            // RemoveEmptyEntries turns the empty prefix used for non-root into no arguments at
            // all.
            foreach (string arg in (root ? "--reuid=65534 --regid=65534 --clear-groups dotnet " : "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                start.ArgumentList.Add(arg);
            // A copy of the program that user nobody can read, wherever the build is.
            string program = Directory.CreateTempSubdirectory().FullName;
            File.SetUnixFileMode(program, (UnixFileMode)0x1ED);
            // The relative paths are kept, so Host.dll and its data files resolve from the copy
            // the same way they do from the build folder.
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(program, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            foreach (string arg in new[] { program + "/Host.dll", "--data", data, "--music", music })
                start.ArgumentList.Add(arg);

            using Process host = Process.Start(start);
            // The whole script is written at once and stdin is then closed, so the host reaches
            // end of input and exits. The script opens the browser and clicks Item0, which is
            // Locked. ReadToEnd runs before WaitForExit so that a full output pipe cannot stall
            // the host.
            host.StandardInput.Write("click Accept\nwait 0.1\nclick OnClickAddTrack\nwait 0.1\nclick Item0/Button\nwait 0.1\nshow\nwait 2\nshow\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();

            // Each show prints a block that begins with "scene MenuScene". That makes shows[1] the
            // dump taken right after the click and shows[2] the one taken two seconds later, where
            // the top listing is back.
            string[] shows = output.Split("scene MenuScene");
            Assert.Contains("TitleText \"Access denied!\"", shows[1]);
            Assert.Contains("TitleText \"Locked\"", shows[2]);
            Assert.Contains("TitleText \"beat120\"", shows[2]);
        }

        [Fact]
        public void AChosenFileIsAddedWithItsTempoAndPlayed()
        {
            using var run = new GameRun(music: MusicFolder());
            // The clicks enter Albums and pick Item2, beat100, after the back entry and Rock. They
            // then reopen the browser at the top and pick Item1, beat120. So user track 0 is
            // beat100 and user track 1 is beat120.
            run.Do("click Accept", "wait 0.1", "click OnClickAddTrack", "wait 0.1", "click Item0/Button", "wait 0.1",
                "click Item2/Button", "wait 0.1", "click OnClickAddTrack", "wait 0.1", "click Item1/Button", "wait 0.1");
            Assert.Null(GameRun.Object("FileBrowser"));
            DataSave save = InstanceBox.Get<DataSave>();
            Assert.Equal(100, save.GetUserTrackSave(0).BPM);
            Assert.Equal(120, save.GetUserTrackSave(1).BPM);
            // The save keeps the file's full path under the music folder, not just its title.
            Assert.Contains("\"AudioFilePath\":\"" + run.Music + "/beat120.ogg\"", File.ReadAllText(run.Data + "/game_data_v3"));
            Assert.NotNull(GameRun.Object("UserTrack1").transform.Find("LayoutOpenedTrack/OnClickPlay/ButtonPlayUserTrack"));

            run.Do("click UserTrack0/OnClickPlayPauseMusic", "wait 0.1");
            Assert.Equal("beat100", GameRun.Find<MenuController>().PreviewSource.clip.name);

            run.Do("click UserTrack0/OnClickPlay", "wait 1", "touch 540 1000");
            var sound = GameRun.Find<SoundEngine>();
            // At 100 BPM a beat lasts 60 / 100 = 0.6 seconds.
            Assert.Equal(0.6f, sound.SPB, 3);
            Assert.Equal(13, sound.BeatCount);
            // Starting from beat 1 after the first touch, 3.1 seconds at 0.6 seconds a beat adds
            // five whole beats, which gives 6.
            run.Steer(3.1f);
            Assert.Equal(6, sound.BeatCounter);

            run.Do("touch 1080 1000", "wait 2", "click OnClickCancel", "wait 20", "click OnClickCancel", "wait 5");
            // The output and the save must both show the run as a user track, with a score stored
            // on user track 0.
            Assert.Contains("is_user_track=1", run.Output);
            Assert.True(save.GetUserTrackSave(0).Score > 0);
            run.Do("click OnClickMenu", "wait 0.1");
            // Do("show") returns the scene dump, so the menu's score text is checked exactly as it
            // is printed.
            Assert.Contains("TextScore \"" + save.GetUserTrackSave(0).Score + "\"", run.Do("show"));
        }
    }
}
