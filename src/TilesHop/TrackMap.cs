/*
 * Parses a comma-separated beat map into TrackPoints, keyed by position. A bare position is stored
 * with length 2, and "position-length" stores the given length. An entry whose position starts
 * with '>' goes to FlyPlace instead, and a later such entry replaces an earlier one. FlyPlace
 * stays (-1, -1) when none exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TilesHop
{
    public class TrackMap
    {
        public Dictionary<int, int> TrackPoints = new Dictionary<int, int>();

        public KeyValuePair<int, int> FlyPlace = new KeyValuePair<int, int>(-1, -1);

        public TrackMap()
        {

        }

        /// <summary>
        /// For example, "5,8-3,&gt;12-4" gives TrackPoints {5:2, 8:3} and FlyPlace (12, 4).
        /// </summary>
        public TrackMap(string map)
        {
            if (string.IsNullOrEmpty(map)) return;

            var strPointsHops = map.Split(new char[] { ',' });

            foreach (var point in strPointsHops)
            {
                var parts = point.Split(new char[] { '-' });
                if (parts.Length == 1)
                {
                    int pos = int.Parse(parts[0]);
                    // Dictionary.Add throws if a position repeats, e.g. in "5,5".
                    TrackPoints.Add(pos, 2);
                }
                else
                {
                    int length = int.Parse(parts[1]);
                    if (parts[0].StartsWith(">"))
                    {
                        int pos = int.Parse(parts[0].Replace(">", string.Empty));
                        FlyPlace = new KeyValuePair<int, int>(pos, length);
                    }
                    else
                    {
                        int pos = int.Parse(parts[0]);
                        TrackPoints.Add(pos, length);
                    }
                }
            }
        }
    }


    public class TrackPoint
    {
        public int BitNumber;
        public int BitDuration;
    }
}
