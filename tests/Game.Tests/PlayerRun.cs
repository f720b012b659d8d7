using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    /// <summary>Starts the player as a user does, types commands into it and returns what it printed.</summary>
    public static class PlayerRun
    {
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Run(string commands, string dataDir = null, params string[] playerArgs) =>
            Run((IDictionary<string, string>)null, commands, dataDir, playerArgs);

        /// <summary>As above, with environment variables set for the player (e.g. FB_FRIENDS_FILE).</summary>
        public static string Run(IDictionary<string, string> environment, string commands, string dataDir = null, params string[] playerArgs)
        {
            dataDir ??= NewDataDir();
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(dataDir);
            foreach (string arg in playerArgs) info.ArgumentList.Add(arg);
            if (environment != null) foreach (var kv in environment) info.Environment[kv.Key] = kv.Value;
            using Process p = Process.Start(info);
            var error = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            if (!p.WaitForExit(120000)) p.Kill(true);
            return output + error.Result;
        }

        /// <summary>
        /// Runs the player while the profile server stand-in listens on a free port of this machine;
        /// returns what each printed.
        /// </summary>
        public static (string player, string server) RunWithProfileServer(IDictionary<string, string> environment, string commands, string dataDir)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ProfileServer.dll"));
            info.ArgumentList.Add(port.ToString());
            using Process server = Process.Start(info);
            StringBuilder received = new StringBuilder();
            server.OutputDataReceived += (s, e) => { lock (received) received.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            try
            {
                string output = Run(environment, commands, dataDir, "--server", "http://127.0.0.1:" + port);
                lock (received) return (output, received.ToString());
            }
            finally
            {
                server.Kill();
            }
        }

        /// <summary>The debug switches that make the game read and write its profile as clear text.</summary>
        public const string ClearText = "cleartextprfread\ncleartextprfwrite\n";

        /// <summary>
        /// A data folder as an earlier start left it: the debug file, if any, and the profile template
        /// changed by edit (encoded unless the switches ask for clear text).
        /// </summary>
        public static string DataDir(string debug = null, Func<string, string> edit = null)
        {
            string dir = NewDataDir();
            if (debug != null) File.WriteAllText(Path.Combine(dir, "debug"), debug);
            if (edit == null) return dir;
            string profile = edit(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "PRF.txt")));
            Directory.CreateDirectory(Path.Combine(dir, "profile"));
            File.WriteAllText(Path.Combine(dir, "profile", "PRF"),
                debug != null && debug.Contains("cleartextprfwrite") ? profile : Utility.EncryptData(profile));
            return dir;
        }

        /// <summary>The saved profile as the game reads it.</summary>
        public static string Profile(string dir)
        {
            string text = File.ReadAllText(Path.Combine(dir, "profile", "PRF"));
            return text.StartsWith("prf_version") ? text : Utility.DecryptData(text);
        }

        public static string Prefs(string dir) => File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json"));

        public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
    }
}
