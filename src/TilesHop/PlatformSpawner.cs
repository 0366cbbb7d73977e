/*
 * Builds the playable track beat by beat from pooled platforms, orbs and tubes, and keeps them in
 * dictionaries keyed by beat so they can go back to the pool. Prepare has to run first; it sets
 * the complexity list, track map, spb and beat count, and expands the track map's special ranges.
 * AddTile and AddCircle then place objects for a beat, and RemoveTile or RemoveAllTiles return
 * them. A beat's place within the track (beat modulo beatCount) selects the complexity section and
 * decides between tubes in the fly place, circles in special ranges and ground platforms. X
 * positions snap to evenly spaced lanes.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace TilesHop
{
    public class PlatformSpawner : MonoBehaviour
    {
        public Transform PlatformsParent;
        [Space]
        public Vector3 PlatformShift = new Vector3(0, 0.008f, 0.01f);
        [Space]
        public GameObject PlatformPrefab;
        public GameObject FakePlatformPrefab;
        public GameObject CirclePrefab;
        public GameObject TubePrefab;
        /// <summary>
        /// When set, every non-tube, non-special beat gets a plain centre-lane platform, skipping
        /// batches and chances.
        /// </summary>
        public bool IsSimpleLine;
        [Space]
        public Transform TrackPointParent;
        public GameObject TrackPointPrefab;
        public bool IsShowTrackPoints = true;
        [Space]
        public List<Complexity> DefaultComplexitySettings;
        private TrackMap trackMap;
        private GameSettings settings;
        private List<Complexity> levelComplexity;
        private ComplexitySettings complexity;

        private float platformSize;
        private float platformStep;
        private float amplitude;
        /// <summary>
        /// Lane count; GetX spreads lanes 0..4 across the amplitude, and steps / 2 = 2 is the
        /// centre lane.
        /// </summary>
        private int steps = 5;
        /// <summary>
        /// Beats left in the current batch; batchType says which kind of tile each of them gets.
        /// </summary>
        private int batchCounter;
        private BatchType batchType;
        private float spb;

        /// <summary>
        /// Lane of the tube being placed and lane already chosen for the next one, carried from one
        /// AddTube call to the next.
        /// </summary>
        private int curTubePosX;
        private int nextTubePos;

        private int beatCount;

        /// <summary>
        /// Keyed by absolute beat. Special beats store their circle here too, which is why removal
        /// picks the prefab by checking specials.
        /// </summary>
        private Dictionary<int, Transform> platforms = new Dictionary<int, Transform>();
        private Dictionary<int, Transform> intermediateOrbs = new Dictionary<int, Transform>();
        private Dictionary<int, Transform> fakePlatforms = new Dictionary<int, Transform>();
        private Dictionary<int, List<Transform>> tubes = new Dictionary<int, List<Transform>>();
        /// <summary>
        /// Track positions lying strictly inside each track-point range. For example, key 10 with
        /// value 4 gives 11, 12 and 13.
        /// </summary>
        private readonly List<int> specials = new List<int>();

        private Pool pool;
        private GameObject trackPoint;

        private void Awake()
        {
            pool = Common.InstanceBox.Get<Pool>();
            pool.Instantiate(PlatformPrefab, 10);
            pool.Instantiate(FakePlatformPrefab, 10);
            pool.Instantiate(CirclePrefab, 30);
            pool.Instantiate(TubePrefab, 30);

            settings = Common.InstanceBox.Get<GameSettings>();
            platformSize = settings.PlatformSize;
            platformStep = settings.AppearPlatformStep;
            amplitude = settings.MaxXAmplitude / 2;

            // One marker is reused for every progress label and stays hidden until
            // AddProgressValue shows it.
            trackPoint = Instantiate(TrackPointPrefab, TrackPointParent);
            trackPoint.SetActive(false);
        }

        public void Prepare(List<Complexity> complexity, TrackMap trackMap, float spb, int beatCount)
        {
            // If this fallback is taken, levelComplexity[0] below needs DefaultComplexitySettings
            // to hold at least one entry.
            this.levelComplexity = complexity == null || complexity.Count == 0 ? DefaultComplexitySettings : complexity;
            this.complexity = Common.InstanceBox.Get<GameSettings>().Complexities.GetSettingsBy(this.levelComplexity[0]);
            this.trackMap = trackMap;
            this.spb = spb;

            this.beatCount = beatCount;

            // Cleared so ranges from an earlier track map don't carry over.
            specials.Clear();
            foreach (var sp in trackMap.TrackPoints)
            {
                var startPos = sp.Key + 1;
                var endPos = sp.Key + sp.Value;
                for (var ind = startPos; ind < endPos; ++ind)
                {
                    specials.Add(ind);
                }
            }
        }

        public void AddTile(float curZ, int curBeat, int beat, bool start = false)
        {
            // The complexity list splits one pass into equal sections. With beatCount 100 and 4
            // entries, keyBatch is 25, so position 30 uses the second entry. Position 25 matches
            // the first section, because bounds are inclusive and the loop stops at the first
            // match. A position past the last section keeps the complexity already set.
            var position = beat % beatCount;
            var keyStart = 0;
            var keyBatch = beatCount / levelComplexity.Count;
            foreach (var mapCmplx in levelComplexity)
            {
                if (position >= keyStart && position <= keyStart + keyBatch)
                {
                    complexity = settings.Complexities.GetSettingsBy(mapCmplx);
                    break;
                }

                keyStart += keyBatch;
            }

            var z = GetZ(curZ, curBeat, beat);

            // Fly place is an open range. With key 40 and value 10, positions 41..49 go to
            // AddTube. Special positions get no ground tile here; AddCircle fills them.
            var flyPlaceStart = trackMap.FlyPlace.Key;
            var flyPlaceEnd = trackMap.FlyPlace.Key + trackMap.FlyPlace.Value;

            //NOTE: if beat in fly place
            if (position > flyPlaceStart && position < flyPlaceEnd)
            {
                AddTube(z, beat);
            }
            else if (!specials.Contains(position))
            {
                AddTile(z, beat, start);
            }

            // Runs for every beat, including tube and special beats.
            AddProgressValue(z, beat);
        }

        public void AddCircle(float curZ, int curBeat, int beat)
        {
            // No circle appears unless platforms already holds both beat - 1 and beat + 1.
            if (specials.Contains(beat % beatCount))
            {
                AddCircle(GetZ(curZ, curBeat, beat), beat);
            }
        }

        public void RemoveTile(int beat)
        {
            if (beat < 0)
                return;

            // Tubes are handled before the platform check because tube beats never get a platform
            // entry.
            if (tubes.ContainsKey(beat))
            {
                foreach (var tube in tubes[beat])
                {
                    pool.Return(TubePrefab, tube.gameObject);
                }
                tubes.Remove(beat);
            }

            // Orbs and fake platforms are only stored for beats that also have a platform, so this
            // early exit leaves none of them behind.
            if (!platforms.ContainsKey(beat))
                return;

            if (intermediateOrbs.ContainsKey(beat))
            {
                pool.Return(CirclePrefab, intermediateOrbs[beat].gameObject);
                intermediateOrbs.Remove(beat);
            }

            // The pool key has to match the prefab used: special positions hold circles from
            // AddCircle, all others hold platforms.
            var prefab = specials.Contains(beat % beatCount) ? CirclePrefab : PlatformPrefab;
            pool.Return(prefab, platforms[beat].gameObject);
            if (platforms.ContainsKey(beat))
                platforms.Remove(beat);

            if (fakePlatforms.ContainsKey(beat))
            {
                pool.Return(FakePlatformPrefab, fakePlatforms[beat].gameObject);
                fakePlatforms.Remove(beat);
            }
        }

        public void RemoveAllTiles()
        {
            foreach (var platformData in platforms)
            {
                var prefab = specials.Contains(platformData.Key % beatCount) ? CirclePrefab : PlatformPrefab;
                // Unity's null comparison makes destroyed objects read as null, so those entries
                // are skipped.
                if (platformData.Value != null && platformData.Value.transform && platformData.Value.gameObject)
                {
                    pool.Return(prefab, platformData.Value.gameObject);
                }
            }

            platforms.Clear();

            intermediateOrbs.ToList().ForEach(orb => pool.Return(CirclePrefab, orb.Value.gameObject));

            intermediateOrbs.Clear();

            fakePlatforms.ToList().ForEach(platform => pool.Return(FakePlatformPrefab, platform.Value.gameObject));

            fakePlatforms.Clear();

            tubes.ToList().ForEach(batch => batch.Value.ForEach(tube => pool.Return(TubePrefab, tube.gameObject)));

            tubes.Clear();

            trackPoint.SetActive(false);
        }

        private void AddCircle(float z, int beat)
        {
            if (!platforms.ContainsKey(beat - 1) || !platforms.ContainsKey(beat + 1))
                return;

            // The circle goes midway in x between its neighbours' end positions, so end x values 0
            // and 2 give 1. It is stored in platforms under the special beat.
            float xStart = platforms[beat - 1].GetComponent<DataSpawnanble>().EndPosition.x;
            float xEnd = platforms[beat + 1].GetComponent<DataSpawnanble>().EndPosition.x;

            float circleX = (xStart + xEnd) / 2;

            Transform circle = InitOrb(circleX, z);
            platforms.Add(beat, circle);
        }

        private void AddTube(float z, int beat)
        {
            var flyPlaceStart = trackMap.FlyPlace.Key;
            var flyPlaceLength = trackMap.FlyPlace.Value;
            var flyPlaceEnd = flyPlaceStart + flyPlaceLength;

            var position = beat % beatCount;
            //NOTE: if start fly place
            if (position == flyPlaceStart + 1)
                return;

            //NOTE: if it is last item
            if (position + 1 == flyPlaceEnd)
                return;

            // The first tube starts in the centre lane; each later one takes the lane picked on
            // the previous call, so the path depends on consecutive calls.
            if (position == flyPlaceStart + 2)
            {
                curTubePosX = steps / 2;
            }
            else
            {
                curTubePosX = nextTubePos;
            }

            // The integer Random.Range excludes 3, so the offset is -1, 0 or 1. Picks outside
            // 0..steps-1 are rerolled, so from lane 0 only lanes 0 or 1 can follow.
            do
            {
                var offsetPos = Random.Range(0, 3) - 1;
                nextTubePos = curTubePosX + offsetPos;
            } while (nextTubePos < 0 || nextTubePos > steps - 1);

            // For key 40 and length 10 at position 45, t = 0.5, so y = JumpCurve(0.5) *
            // TubeFlyHeight.
            var flyStep = position - flyPlaceStart;
            var t = (float) flyStep / flyPlaceLength;

            var tubeFlyHeight = settings.TubeFlyHeight;
            var curveValue = settings.JumpCurve.Evaluate(t);
            var y = curveValue * tubeFlyHeight;

            var pos = new Vector3(GetX(curTubePosX), y, z);
            List<Transform> innerTubes = new List<Transform>();
            innerTubes.Add(InitTube(pos, 0));

            tubes.Add(beat, innerTubes);
        }

        private void AddTile(float z, int beat, bool start)
        {
            // The simple platform is given a random lane first, and that lane is overwritten with
            // the centre lane here.
            if (start || IsSimpleLine)
            {
                var simplePlatform = AddSimplePlatform(beat, z);
                simplePlatform.position = GetPos(steps / 2, z);
                simplePlatform.GetComponent<DataSpawnanble>().EndPosition = simplePlatform.position;
                return;
            }

            // An active batch uses up the beat. Otherwise single chances are tried in order: long
            // dark, fake, move. A simple platform with a possible orb is the fallback.
            if (AddBatchPart(beat, z))
                return;

            if (Common.Tools.Chance(complexity.LongDarkChance))
            {
                AddLongDarkPlatform(beat, z);
                return;
            }

            if (Common.Tools.Chance(complexity.FakePlatformChance))
            {
                AddFakePlatform(beat, z);
                return;
            }

            if (Common.Tools.Chance(complexity.MovePlatformChance))
            {
                AddMovePlatform(beat, z);
                return;
            }

            AddSimplePlatform(beat, z);
            AddIntermediateOrbs(beat);
        }

        private bool AddBatchPart(int beat, float z)
        {
            if (batchCounter > 0)
            {
                --batchCounter;
                switch (batchType)
                {
                    case BatchType.CROSS:
                    AddCrossTiles(beat, z);
                    break;
                    case BatchType.MOVE:
                    AddMovePlatform(beat, z);
                    break;
                    case BatchType.FAKE:
                    AddFakePlatform(beat, z);
                    break;
                    case BatchType.LONG_DARK:
                    AddLongDarkPlatform(beat, z);
                    break;
                }
                return true;
            }

            // Each chance is rolled separately and a later hit overrides an earlier one, so
            // LONG_DARK beats FAKE, MOVE and CROSS. Starting a batch returns false: this beat
            // still goes through the single chances, and the batch covers the next BatchSize
            // beats.
            var newBatchType = BatchType.NONE;
            if (Common.Tools.Chance(complexity.CrossPlatformBatchChance))
                newBatchType = BatchType.CROSS;

            if (Common.Tools.Chance(complexity.MovePlatformBatchChance))
                newBatchType = BatchType.MOVE;

            if (Common.Tools.Chance(complexity.FakePlatformBatchChance))
                newBatchType = BatchType.FAKE;

            if (Common.Tools.Chance(complexity.LongDarkPlatformBatchChance))
                newBatchType = BatchType.LONG_DARK;

            if (newBatchType == BatchType.NONE)
                return false;

            batchType = newBatchType;
            batchCounter = complexity.BatchSize;

            return false;
        }

        private void AddCrossTiles(int beat, float z)
        {
            // Even beats take lane 0 and odd beats the last lane, so a cross batch zigzags between
            // the edges.
            float x = GetX(beat % 2 == 0 ? 0 : steps - 1);

            Transform platform = InitTile(PlatformPrefab);
            platform.position = new Vector3(x, 0, z) + PlatformShift;
            platform.GetComponent<DataSpawnanble>().EndPosition = platform.position;

            platforms.Add(beat, platform);
            AddIntermediateOrbs(beat);
        }

        private void AddFakePlatform(int beat, float z)
        {
            float realX;
            float fakeX;

            // A coin flip puts the real and fake tiles on opposite outer lanes.
            if (Random.Range(0, 2) == 0)
            {
                realX = GetX(0);
                fakeX = GetX(steps - 1);
            }
            else
            {
                realX = GetX(steps - 1);
                fakeX = GetX(0);
            }

            Transform platform = InitTile(PlatformPrefab);
            platform.position = new Vector3(realX, 0, z) + PlatformShift;
            platform.GetComponent<DataSpawnanble>().EndPosition = platform.position;

            platforms.Add(beat, platform);

            Transform fakePlatform = InitTile(FakePlatformPrefab);
            fakePlatform.position = new Vector3(fakeX, 0, z) + PlatformShift;

            // The fake tile is kept out of platforms, so orbs and circles never line up with it.
            fakePlatforms.Add(beat, fakePlatform);
            AddIntermediateOrbs(beat);
        }

        private void AddMovePlatform(int beat, float z)
        {
            bool dir = Random.Range(0, 2) == 0;

            // Travels between the two outer lanes in a random direction.
            Vector3 startPosition = GetPos(dir ? 0 : steps - 1, z);
            Vector3 endPosition = GetPos(dir ? steps - 1 : 0, z);

            var spb = Session.Instance.LastKnowSPB;

            Transform platform = InitTile(PlatformPrefab);

            // EndPosition is the destination, so orbs and circles line up with where the tile
            // stops rather than where it starts.
            platform.GetComponent<DataSpawnanble>().EndPosition = endPosition;

            platform.position = startPosition;
            // Waits 3 beats of Session's LastKnowSPB, then moves over 2, independent of the spb
            // field.
            platform.GetComponent<TileScript>().Move(endPosition, spb * 2, spb * 3);
            platforms.Add(beat, platform);
            AddIntermediateOrbs(beat);
        }

        private void AddLongDarkPlatform(int beat, float z)
        {
            Transform platform = InitTile(PlatformPrefab);

            var direct = Random.Range(0, 2) == 0 ? -1 : 1;
            Vector3 targetPosition = GetPos(Random.Range(0, steps), z);
            // Starts 5 units left or right of a random lane and slides in over 2 spb after a 2 spb
            // delay.
            Vector3 startPosition = targetPosition + direct * new Vector3(5, 0, 0);

            platform.GetComponent<DataSpawnanble>().EndPosition = targetPosition;

            var spb = Session.Instance.LastKnowSPB;

            platform.position = startPosition;
            platform.DOMove(targetPosition, spb * 2).SetDelay(spb * 2);

            platforms.Add(beat, platform);
            AddIntermediateOrbs(beat);
        }

        private Transform AddSimplePlatform(int beat, float z)
        {
            Transform platform = InitTile(PlatformPrefab);
            // The integer Random.Range excludes steps, giving lanes 0..4.
            Vector3 position = GetPos(Random.Range(0, steps), z);
            platform.position = position;
            platform.GetComponent<DataSpawnanble>().EndPosition = position;
            platforms.Add(beat, platform);
            return platform;
        }

        private void AddIntermediateOrbs(int beat)
        {
            // An orb needs platforms at both the previous beat and this beat. It is then placed at
            // the midpoint of their end positions with OrbsChance, so end x values -1 and 1 put it
            // at 0.
            if (!platforms.ContainsKey(beat - 1) || !platforms.ContainsKey(beat))
                return;

            if (!Common.Tools.Chance(settings.OrbsChance))
                return;

            Vector3 prevPlatformPos = platforms[beat - 1].GetComponent<DataSpawnanble>().EndPosition;
            Vector3 currPlatformPos = platforms[beat].GetComponent<DataSpawnanble>().EndPosition;

            Vector3 middlePos = (prevPlatformPos + currPlatformPos) / 2;

            var orb = InitOrb(middlePos.x, middlePos.z);
            intermediateOrbs.Add(beat, orb);
        }

        private void AddProgressValue(float z, int beat)
        {
            if (!IsShowTrackPoints)
                return;

            // Uses integer division, so beatCount 100 labels beats 25, 50, 75 and 100. It compares
            // absolute beats, so later passes get no labels.
            var trackPointStep = beatCount / 4;
            string value;
            if (beat == trackPointStep)
            {
                value = "25%";
            }
            else if (beat == 2 * trackPointStep)
            {
                value = "50%";
            }
            else if (beat == 3 * trackPointStep)
            {
                value = "75%";
            }
            else if (beat == beatCount)
            {
                value = "100%";
            }
            else
            {
                return;
            }

            trackPoint.SetActive(true);
            // Only z changes; the marker keeps its x and y.
            trackPoint.transform.position = Common.Tools.ChangeZ(trackPoint.transform.position, z);
            trackPoint.GetComponent<TrackPointScript>().Text.text = value;
        }

        private Transform InitTile(GameObject prefab)
        {
            Transform tile = pool.Create<Transform>(prefab);
            tile.parent = PlatformsParent;
            // Grows from zero to the PlatformScale of the section AddTile last selected, over half
            // of spb.
            tile.localScale = Vector3.zero;
            tile.DOScale(complexity.PlatformScale, spb / 2);
            return tile;
        }

        private Transform InitOrb(float x, float z)
        {
            Transform circle = pool.Create<Transform>(CirclePrefab);

            // Orbs sit at the jump curve's midpoint height, with no scale tween and no
            // PlatformShift.
            var tileHeight = settings.JumpCurve.Evaluate(0.5f);

            circle.parent = PlatformsParent;
            circle.position = new Vector3(x, tileHeight, z);

            return circle;
        }

        private Transform InitTube(Vector3 pos, float delay = 0f)
        {
            Transform tube = pool.Create<Transform>(TubePrefab);

            tube.parent = PlatformsParent;
            tube.position = pos + PlatformShift;

            // The tube's current scale becomes the tween target before it is zeroed.
            var scale = tube.localScale;
            tube.localScale = Vector3.zero;
            tube.DOScale(scale, spb / 2).SetDelay(delay);

            return tube;
        }

        private Vector3 GetPos(int pos, float z)
        {
            return new Vector3(GetX(pos), 0f, z) + PlatformShift;
        }

        private float GetZ(float curZ, int curBeat, int beat)
        {
            // For example, curZ 10, curBeat 3, beat 5 and platformSize 2 give 14.
            return curZ + (beat - curBeat) * platformSize;
        }

        private float GetX(int step)
        {
            // With amplitude 2 and 5 steps, posStep is 1 and lanes sit at -2, -1, 0, 1 and 2.
            var posStep = amplitude * 2 / (steps - 1);
            return -amplitude + step * posStep;
        }
    }
}
