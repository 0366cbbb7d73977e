using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using TilesHop;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// A fresh start of the game through host/, with its own data and music folders, and the
    /// output that it prints.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string Data;
        public readonly string Music;
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public GameRun(bool paid = false, string data = null, string music = null)
        {
            Data = data ?? Directory.CreateTempSubdirectory().FullName;
            Music = music ?? Directory.CreateTempSubdirectory().FullName;
            // A new process would start with new singletons.
            foreach (Type type in new[] { typeof(Session), typeof(Common.DataSaver) })
                typeof(Evvezo.CrossPromotion.Singleton<>).MakeGenericType(type)
                    .GetField("singleton", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            UnityEngine.Random.InitState(1);
            Console.SetOut(output);
            Program.Start(Data, Music, paid);
        }

        public string Output => output.ToString();

        /// <summary>
        /// Runs the commands and gives what they printed.
        /// </summary>
        public string Do(params string[] commands)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string command in commands)
                Program.Command(command);
            return output.ToString().Substring(start);
        }

        public static GameObject Object(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static T Find<T>() where T : Component => Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Plays, each frame keeping the finger, offset units to the side, (down at the screen's centre while the hero was
        /// at x 0) over the nearest tile or orb ahead (until half a unit past it); a moving tile's place is where it ends up; a fake tile is aimed at on request. It stops early once until() holds.
        /// </summary>
        public void Steer(float seconds, float offset = 0, Spawnanble kind = Spawnanble.PLATFORM, bool orbs = false, Func<bool> until = null)
        {
            Transform hero = GameObject.FindWithTag("Hero").transform;
            for (int i = (int)(seconds * 60); i > 0 && (until == null || !until()); i--)
            {
                var target = Engine.Objects
                    .Where(o => o.activeInHierarchy && o.GetComponent<DataSpawnanble>() is DataSpawnanble d
                        && (d.Type == Spawnanble.PLATFORM || d.Type == kind || orbs && d.Type == Spawnanble.ORB)
                        && o.transform.position.z > hero.position.z - 0.5f)
                    .OrderBy(o => o.transform.position.z).ThenBy(o => o.GetComponent<DataSpawnanble>().Type == kind ? 0 : 1)
                    .FirstOrDefault();
                if (target != null)
                {
                    DataSpawnanble d = target.GetComponent<DataSpawnanble>();
                    float x = d.Type == Spawnanble.PLATFORM ? d.EndPosition.x : target.transform.position.x;
                    Input.SetTouch(new Vector2(540 + (x + offset) * 540 / 3.1f, 1000));
                }
                Engine.Frame();
            }
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Input.SetTouch(null);
            Engine.Reset();
        }
    }
}
