/*
 * Runs the game without a window, driven by standard input. Main reads the data folder, music
 * folder and paid flag from the arguments. Start resets the engine, sets up the scenes and loads
 * the first one. Each input line then goes to Command until input ends. The commands move the
 * engine's clock, set touches, press keys and buttons, and print the live object tree, so a script
 * of lines can play a session and read back what the screen holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: makes the scenes, loads "StartScene" and plays the frames as typed commands ask.
    /// Usage: dotnet run --project host -- [--data DIR] [--music DIR] [--paid]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no arguments, saves go to a folder in the user's profile, and the file browser
            // opens at the profile itself.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string data = Path.Combine(home, ".rhythmhop");
            string music = home;
            bool paid = false;
            // A flag that takes a value consumes the following argument, so "--data ./d --paid"
            // sets data to ./d and paid to true; any other argument is ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data")
                    data = args[++i];
                else if (args[i] == "--music")
                    music = args[++i];
                else if (args[i] == "--paid")
                    paid = true;
            }

            Start(data, music, paid);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Only parse errors from a malformed line are reported and skipped, so "wait x" or
                // a missing coordinate does not end the session; other exceptions are not caught
                // here.
                try
                {
                    Command(line);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine("bad command: " + line);
                }
            }
        }

        public static void Start(string dataDir, string musicDir, bool paid)
        {
            Engine.Reset();
            // The engine's data folder always exists.
            Application.persistentDataPath = Directory.CreateDirectory(dataDir).FullName;
            // The music path is made absolute, with any trailing slash removed. The Scenes object
            // needs no variable, since its constructor registers its builders with the engine by
            // scene name.
            new Scenes(Path.GetFullPath(musicDir).TrimEnd('/'), paid);
            UnityEngine.SceneManagement.SceneManager.LoadScene("StartScene");
            // The first frame loads the scene, the second starts its scripts.
            Engine.Frame();
            Engine.Frame();
        }

        public static void Command(string line)
        {
            // Empty words are dropped, so extra spaces between words do no harm. Numbers are
            // parsed in the invariant culture, so decimals take a '.'.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "touch":
                    Input.SetTouch(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                    break;
                case "release":
                    Input.SetTouch(null);
                    break;
                case "click":
                    Click(words[1]);
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    break;
                case "show":
                    Console.WriteLine("scene " + Engine.ActiveScene);
                    foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null && o.activeSelf))
                        Show(go.transform, 1, false);
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    break;
            }
        }

        /// <summary>
        /// Presses the active button whose object has that name, its path's other names standing
        /// among its parents in order.
        /// </summary>
        private static void Click(string path)
        {
            string[] names = path.Split('/');
            foreach (GameObject go in Engine.Objects)
            {
                var button = go.GetComponent<Button>();
                if (button == null || !go.activeInHierarchy || !button.enabled || go.name != names[^1])
                    continue;
                // next walks the path's remaining names from the last parent name back to the
                // first, and ancestors that do not match are skipped. For
                // "FinishPanel/PanelButtons/OnClickMenu", the parents PanelButtons then
                // FinishPanel take next from 1 to -1, so the button matches. A one-name path
                // starts at -1 and matches any such button.
                int next = names.Length - 2;
                for (Transform t = go.transform.parent; t != null && next >= 0; t = t.parent)
                    if (t.gameObject.name == names[next])
                        next--;
                if (next >= 0)
                    continue;
                Console.WriteLine("click " + path);
                // Only the first match in Engine.Objects order is pressed. An exception from its
                // handler is logged through the engine and does not reach the command loop.
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
                return;
            }
            Console.WriteLine("no active button " + path);
        }

        private static void Show(Transform t, int depth, bool inCanvas)
        {
            // Once an ancestor has a Canvas, every descendant is treated as UI, and its position
            // is left out of the line.
            inCanvas |= t.GetComponent<Canvas>() != null;
            string line = new string(' ', depth * 2) + t.gameObject.name;
            if (!inCanvas)
                line += " " + t.position;
            // TextMeshPro text is preferred, with legacy Text as the fallback; newlines are
            // escaped so each object stays on one printed line.
            string text = t.GetComponent<TextMeshProUGUI>()?.text ?? t.GetComponent<Text>()?.text;
            if (!string.IsNullOrEmpty(text))
                line += " \"" + text.Replace("\n", "\\n") + "\"";
            Console.WriteLine(line);
            foreach (Transform child in t)
                if (child.gameObject.activeSelf)
                    Show(child, depth + 1, inCanvas);
        }
    }
}
