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
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            Console.WriteLine("> " + line);
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), FrameTime);
                    break;
                case "click":
                    Act(parts, go => UICamera.SimulateClick(go));
                    break;
                case "tap":
                    Act(parts, go => EasyTouch.SimulateTap(go));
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
                    Act(parts, go => go.GetComponent<UIInput>().text = parts.Length > 2 ? parts[2] : "");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
            return !Engine.QuitRequested;
        }

        static void Act(string[] parts, Action<GameObject> action)
        {
            GameObject go = parts.Length > 1 ? GameObject.Find(parts[1]) : null;
            if (go == null)
            {
                Console.WriteLine("no active object named " + (parts.Length > 1 ? parts[1] : ""));
                return;
            }
            action(go);
            Engine.Step(FrameTime);
        }
    }
}
