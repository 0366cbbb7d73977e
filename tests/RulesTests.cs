/*
 * Checks the data rules directly, without the host. These are reading a track map string, the
 * percent and file-name helpers, finding and summing track saves, first-match lookup of complexity
 * settings, choosing a content pack by edition, the object pool, and saving and loading through
 * DataSaver, including an old save's field names. The assembly attribute turns off xUnit's
 * parallel running for every test in the assembly. The tests share process-wide state such as
 * Engine, InstanceBox and Application.persistentDataPath, and running them in parallel would let
 * one test overwrite another's state.
 */
using System.Collections.Generic;
using System.IO;
using Common;
using TilesHop;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The data rules that the jobs rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void TrackMapReadsPointsDefaultLengthAndFlySection()
        {
            // Entries are separated by commas. A bare 5 gets the default length 2, "8-3" gives
            // beat 8 a length of 3, and the ">" entry sets the fly place at 20 with 4.
            var map = new TrackMap("5,8-3,>20-4");
            Assert.Equal(new Dictionary<int, int> { { 5, 2 }, { 8, 3 } }, map.TrackPoints);
            Assert.Equal(new KeyValuePair<int, int>(20, 4), map.FlyPlace);

            var empty = new TrackMap(string.Empty);
            Assert.Empty(empty.TrackPoints);
            // An empty map has no points and a fly place whose key is -1.
            Assert.Equal(-1, empty.FlyPlace.Key);
        }

        [Fact]
        public void PercentsAreWholeAndClampedAndFileNamesLoseFolderAndExtension()
        {
            // The results are whole numbers: 7 of 10 gives 70, and 1 of 3 gives 33. 50 of 40 is
            // clamped to 100, and a total of 0 gives 0 instead of a division by zero.
            Assert.Equal(new[] { 70, 33, 100, 0 }, new[] { Tools.Percent(7, 10), Tools.Percent(1, 3), Tools.Percent(50, 40), Tools.Percent(5, 0) });
            Assert.Equal(1f, Tools.Percent01(50, 40));
            Assert.Equal(0.25f, Tools.Percent01(1, 4));
            // The folders and the extension are removed, but the spaces inside the name are kept.
            Assert.Equal("My Song", Tools.GetFileName("/music/rock/My Song.mp3"));
        }

        [Fact]
        public void DataSaveFindsAddsAndSumsTrackSaves()
        {
            var save = new DataSave();
            Assert.Equal(0, save.TotalScore);
            // An index with no save gets a new one, which is stored. A later call returns the same
            // object, so index 3 is held only once.
            ContentTrackSave created = save.GetContentTrackSave(3);
            Assert.Same(created, save.GetContentTrackSave(3));
            Assert.Single(save.ContentTracks);

            // User track saves are not created on demand: reading index 0 of an empty list throws.
            // AddUserTrackSave returns the index of the new entry.
            Assert.Throws<System.IndexOutOfRangeException>(() => save.GetUserTrackSave(0));
            Assert.Equal(0, save.AddUserTrackSave("/music/a.ogg", 120));
            Assert.Equal(1, save.AddUserTrackSave("/music/b.mp3", 100));
            Assert.Equal("/music/b.mp3", save.GetUserTrackSave(1).AudioFilePath);

            created.Score = 40;
            save.GetContentTrackSave(0).Score = 2;
            save.GetUserTrackSave(0).Score = 1000;
            // TotalScore adds only the content track scores: 40 + 2 = 42, while the user track's
            // 1000 is left out.
            Assert.Equal(42, save.TotalScore);
        }

        [Fact]
        public void ComplexityConfigGivesTheFirstMatchOrNull()
        {
            var config = ScriptableObject.CreateInstance<ComplexityConfig>();
            var first = new ComplexitySettings { Complexity = Complexity.HARD, BatchSize = 1 };
            config.Complexities = new List<ComplexitySettings>
            {
                new ComplexitySettings { Complexity = Complexity.EASY },
                first,
                new ComplexitySettings { Complexity = Complexity.HARD, BatchSize = 2 }
            };
            // HARD appears twice in the list, and the earlier entry wins. MEDIUM is not in the
            // list, so the result is null.
            Assert.Same(first, config.GetSettingsBy(Complexity.HARD));
            Assert.Null(config.GetSettingsBy(Complexity.MEDIUM));
        }

        [Fact]
        public void GetContentPicksTheEditionsPackAndReindexesOnInit()
        {
            var settings = ScriptableObject.CreateInstance<GameSettings>();
            settings.FreeVersionPack = ScriptableObject.CreateInstance<ContentPack>();
            settings.FreeVersionPack.TrackPack = new ReorderableTracks { new TrackData { Index = 7 }, new TrackData { Index = 7 } };
            settings.PaidVersionPack = ScriptableObject.CreateInstance<ContentPack>();
            settings.isFreeVersion = true;

            // Plain GetContent leaves the stored indices alone, so both stay 7. GetContent(true)
            // returns that same pack with its tracks renumbered to their positions, 0 and 1.
            Assert.Equal(7, settings.GetContent().TrackPack[1].Index);
            ContentPack pack = settings.GetContent(true);
            Assert.Same(settings.FreeVersionPack, pack);
            Assert.Equal(new[] { 0, 1 }, new[] { pack.TrackPack[0].Index, pack.TrackPack[1].Index });

            settings.isFreeVersion = false;
            Assert.Same(settings.PaidVersionPack, settings.GetContent());
        }

        [Fact]
        public void PoolHandsOutPooledCopiesThenNewOnesAndTakesThemBack()
        {
            // Resetting both before and after means the pool only sees the objects made in this
            // test.
            Engine.Reset();
            new GameObject("POOL");
            GameObject prefab = Engine.MakePrefab(new GameObject("Tile"));
            var pool = ScriptableObject.CreateInstance<Pool>();
            // One copy is made up front, and it goes under the object named POOL.
            pool.Instantiate(prefab, 1);

            GameObject pooled = pool.Create(prefab);
            Assert.True(pooled.activeSelf);
            Assert.Equal("POOL", pooled.transform.parent.gameObject.name);

            // Once the single pooled copy is in use, Create makes a new object that has no parent.
            GameObject extra = pool.Create(prefab);
            Assert.NotSame(pooled, extra);
            Assert.Null(extra.transform.parent);

            // Return deactivates the object and keeps it, so the next Create hands that same
            // object back.
            pool.Return(prefab, extra);
            Assert.False(extra.activeSelf);
            Assert.Same(extra, pool.Create(prefab));
            Engine.Reset();
        }

        [Fact]
        public void DataSaverWritesReadsAndSharesOneObjectPerFile()
        {
            // DataSaver paths such as "/save" are appended to persistentDataPath, as the old-save
            // test shows when it writes its file there.
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            var saver = new DataSaver();
            DataSave save = saver.Load<DataSave>("/save");
            // Load keeps one object for each path, so a second load returns the same instance
            // instead of reading the file again.
            Assert.Same(save, saver.Load<DataSave>("/save"));

            save.Orbs = 12;
            save.GetContentTrackSave(2).IsOpened = true;
            save.AddUserTrackSave("/music/a.ogg", 90);
            saver.Save("/save", save);

            // A new DataSaver has nothing cached yet, so this load really reads the file that Save
            // wrote.
            DataSave read = new DataSaver().Load<DataSave>("/save");
            Assert.Equal(12, read.Orbs);
            Assert.True(read.GetContentTrackSave(2).IsOpened);
            Assert.Equal(90, read.GetUserTrackSave(0).BPM);
        }

        [Fact]
        public void AnOldSaveLoadsIntoTheRenamedFields()
        {
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Application.persistentDataPath + "/old",
                "{\"Orbs\":5,\"Items\":[{\"Index\":1,\"StarsCount\":2,\"IsAdsOpened\":true}]}");

            DataSave save = new DataSaver().Load<DataSave>("/old");
            Assert.Equal(5, save.Orbs);
            Assert.True(save.GetContentTrackSave(1).IsOpened);
            Assert.Equal(2, save.ContentTracks[0].StarsCount);
        }
    }
}
