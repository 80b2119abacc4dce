// The start: plays Unity's part around the game's code. It sets the data folder, registers one
// builder per scene (Scenes.cs), loads the first scene and runs frames at the game's frame rate,
// reading typed lines as Unity's input (see Commands.cs).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            }
            if (data != null) Application.DataFolder = data;
            Scenes.RegisterAll();
            Scenes.LoadFirst();

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            Commands commands = new Commands();
            DateTime next = DateTime.UtcNow;
            while (!Engine.QuitRequested)
            {
                if (commands.Ready)
                {
                    string line;
                    if (lines.TryTake(out line)) commands.Run(line);
                    else if (lines.IsCompleted) break;
                }
                float dt = 1f / Math.Max(1, Application.targetFrameRate);
                Engine.Frame(dt);
                commands.AfterFrame(dt);
                next = next.AddSeconds(dt);
                TimeSpan sleep = next - DateTime.UtcNow;
                if (sleep > TimeSpan.Zero) Thread.Sleep(sleep);
                else next = DateTime.UtcNow;
            }
            if (!Engine.QuitRequested) Application.Quit();
            return 0;
        }
    }
}
