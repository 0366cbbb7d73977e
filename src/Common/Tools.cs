using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Common
{
    public static class Tools
    {
        /// <summary>
        /// count of from in whole percent, 0 to 100; 0 when from is not above 0.
        /// </summary>
        public static int Percent(int count, int from)
        {
            return from > 0 ? Math.Clamp(count * 100 / from, 0, 100) : 0;
        }

        /// <summary>
        /// count of from as a share, 0 to 1.
        /// </summary>
        public static float Percent01(int count, int from)
        {
            return from > 0 ? Mathf.Clamp01((float)count / from) : 0f;
        }

        /// <summary>
        /// True with the probability p (0 to 1).
        /// </summary>
        public static bool Chance(float p)
        {
            return UnityEngine.Random.value < p;
        }

        /// <summary>
        /// The file's name without its folder and extension.
        /// </summary>
        public static string GetFileName(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Runs the action after that many seconds, while the behaviour's object stays active.
        /// </summary>
        public static void StartTimer(this MonoBehaviour behaviour, float seconds, Action action)
        {
            behaviour.StartCoroutine(Timer(seconds, action));
        }

        private static IEnumerator Timer(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        public static Vector3 ChangeX(this Vector3 v, float x)
        {
            return new Vector3(x, v.y, v.z);
        }

        public static Vector3 ChangeY(this Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        public static Vector3 ChangeZ(this Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
