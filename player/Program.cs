using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: sets up the engine stand-in as the built game would (scene list, layers, data path),
    /// loads scene 0 and runs frames while it reads typed commands, one a line, from standard input.
    /// </summary>
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            string data = Path.GetFullPath("playerdata");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--server") Scenes.WebServerURL = args[i + 1];
            }
            Start(data);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!Command(line.Trim())) break;
            }
            return 0;
        }

        /// <summary>Sets the engine up and loads the startup scene.</summary>
        public static void Start(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            Engine.PersistentDataPath = dataPath;
            Scenes.Install();
            Engine.LevelLoaded += name => Console.WriteLine("[scene] " + name);
            Application.LoadLevel(0);
            Engine.Step(FrameTime);
        }

        /// <summary>Runs one typed command; false ends the player.</summary>
        public static bool Command(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine("> " + line);
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), FrameTime);
                    break;
                case "click":
                    Act(parts, (go, rest) => UICamera.SimulateClick(go));
                    break;
                case "tap":
                    Act(parts, (go, rest) => EasyTouch.SimulateTap(go));
                    break;
                case "swipe":
                    EasyTouch.SimulateSwipe(parts[1] == "left" ? EasyTouch.SwipeType.Left : EasyTouch.SwipeType.Right);
                    Engine.Step(FrameTime);
                    break;
                case "key":
                    Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true));
                    Engine.Step(FrameTime);
                    Engine.Step(FrameTime);
                    break;
                case "type":
                    Act(parts, (go, rest) => go.GetComponent<UIInput>().text = rest);
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
            return !Engine.QuitRequested;
        }

        /// <summary>
        /// Acts on the active object named by the longest run of leading words (names may hold
        /// spaces), handing on the words after it.
        /// </summary>
        static void Act(string[] parts, Action<GameObject, string> action)
        {
            string[] words = parts.Length > 1 ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            for (int n = words.Length; n > 0; n--)
            {
                GameObject go = GameObject.Find(string.Join(" ", words, 0, n));
                if (go == null) continue;
                action(go, string.Join(" ", words, n, words.Length - n));
                Engine.Step(FrameTime);
                return;
            }
            Console.WriteLine("no active object named " + (parts.Length > 1 ? parts[1] : ""));
        }
    }
}
