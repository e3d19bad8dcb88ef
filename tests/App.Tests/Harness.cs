using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Runs the program from its start with typed commands, as the host does, in a fresh data
    /// folder and a fresh copy of the server folder.
    /// </summary>
    public static class Harness
    {
        public static string Data => Environment.GetEnvironmentVariable("APP_DATA_PATH");
        public static string Server => Environment.GetEnvironmentVariable("APP_SERVER_PATH");
        public static readonly List<string> Errors = new List<string>();
        private static readonly string checkoutServer = CheckoutServer();

        static Harness()
        {
            Application.logMessageReceived += (condition, stackTrace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                {
                    Errors.Add(condition);
                }
            };
        }

        /// <summary>A new data folder and server copy; the server file named may be replaced.</summary>
        public static void Fresh(string serverJson = null)
        {
            // What a new process would not keep: a running battery and a logged-in user.
            BatteryManager.AbortBattery();
            RALNOFEN.Users.PlayerData.LogOut();
            string root = Directory.CreateTempSubdirectory("app-test").FullName;
            CopyFolder(checkoutServer, Path.Combine(root, "server"));
            Environment.SetEnvironmentVariable("APP_DATA_PATH", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("APP_SERVER_PATH", Path.Combine(root, "server"));
            if (serverJson != null)
            {
                File.WriteAllText(Path.Combine(Server, "server.json"), serverJson);
            }
            Errors.Clear();
        }

        /// <summary>
        /// Starts the program, types the commands and returns what it printed. "{0}", "{1}" in a command
        /// are the parts (split at '+') of the item last shown playing.
        /// </summary>
        public static string Run(params string[] commands)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter written = new StringWriter();
            try
            {
                Console.SetIn(new Answering(commands.Append("quit"), written));
                Console.SetOut(written);
                Program.Main();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return written.ToString();
        }

        private class Answering : TextReader
        {
            private readonly Queue<string> commands;
            private readonly StringWriter written;

            public Answering(IEnumerable<string> commands, StringWriter written)
            {
                this.commands = new Queue<string>(commands);
                this.written = written;
            }

            public override string ReadLine()
            {
                if (commands.Count == 0)
                {
                    return null;
                }
                Match played = Regex.Matches(written.ToString(), @"Audio: .* s: (\S+)").LastOrDefault();
                return string.Format(commands.Dequeue(), played?.Groups[1].Value.Split('+') ?? new string[0]);
            }
        }

        public static string[] Logs(string user = "Guest")
        {
            string folder = Path.Combine(Data, "Logs", user);
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName).ToArray() : new string[0];
        }

        private static string CheckoutServer([System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", "..", "stubs", "server"));
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
