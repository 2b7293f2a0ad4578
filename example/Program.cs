// The host's part: what Unity does for the game (load scenes and prefabs, run frames, deliver taps and
// keys), as a console program. Reads commands from a script file or standard input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // StartServer returns null when GAME_SERVER_URL is already set, and using accepts
            // null, so nothing is disposed then.
            using (Host.StartServer())
            {
                Host.Boot();
                TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    Console.WriteLine("> " + line);
                    // Restart waits for the child to exit, so the server stays up until the rest
                    // of the script has run.
                    if (line == "restart") return Restart(input);
                    Run(line);
                }
                Player.Quit();
            }
            return 0;
        }

        /// <summary>
        /// Quits, then boots the game again in a new process on the same persistent folder and server,
        /// which runs the rest of the script.
        /// </summary>
        static int Restart(TextReader rest)
        {
            Player.Quit();
            Console.Out.Flush();
            // The child inherits this process's environment, GAME_SERVER_URL included, so it talks
            // to the same server; with no script argument it reads its redirected standard input.
            ProcessStartInfo start = new ProcessStartInfo(Environment.ProcessPath) { RedirectStandardInput = true, UseShellExecute = false };
            // Under the dotnet host the process path is dotnet itself, so the program's assembly
            // must be passed to it.
            if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet") start.ArgumentList.Add(typeof(Program).Assembly.Location);
            using (Process child = Process.Start(start))
            {
                // Closing after writing makes the child's ReadLine return null after the last
                // command.
                child.StandardInput.Write(rest.ReadToEnd());
                child.StandardInput.Close();
                child.WaitForExit();
                return child.ExitCode;
            }
        }

        /// <summary>Runs one command.</summary>
        public static void Run(string line)
        {
            // Splits at the first space only: "fling List/Item 300 0" gives the command "fling"
            // and the argument "List/Item 300 0".
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                // Invariant culture makes "0.5" parse the same under any locale.
                case "wait": Player.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "frames": Player.Step(int.Parse(arg)); break;
                case "tap":
                    if (!Player.Tap(arg)) Console.WriteLine("tap: no active object at " + arg);
                    // One frame is stepped even when no object was tapped.
                    Player.Step(1);
                    break;
                case "fling":
                    string[] fling = arg.Split(' ');
                    if (fling.Length < 3 || !Host.Fling(fling[0], new Vector2(float.Parse(fling[1], CultureInfo.InvariantCulture), float.Parse(fling[2], CultureInfo.InvariantCulture))))
                        Console.WriteLine("fling: no scroll view at " + fling[0]);
                    break;
                case "key": Player.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Player.Step(2); break;
                case "pause": Player.Pause(); break;
                case "resume": Player.Resume(); break;
                case "quit": Player.Quit(); break;
                case "show": Console.Write(Host.Show(arg)); break;
                default: Console.WriteLine("unknown command: " + parts[0]); break;
            }
        }
    }
}
