// The start: does the engine's part and no more. It registers the scene builders, loads the first
// scene, runs frames and turns typed lines (standard input, or a file named on the command line)
// into what a player's tap would do.
using System;
using System.IO;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Unity seeds its Random anew at each start; tests that start through Scenes.Start keep the fixed seed.
            UnityEngine.Random.InitState(new System.Random().Next());
            Scenes.RegisterAll();
            Scenes.Start();
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Commands.Run(line); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            return 0;
        }
    }
}
