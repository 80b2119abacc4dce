// The start: plays Unity's part around the game's code. It sets the data folder, registers one
// builder per scene (Scenes.cs), loads the first scene and runs frames at the game's frame rate,
// reading typed lines as Unity's input (see Commands.cs). Options: --data DIR (the device's data
// folder), --config FILE (a JSON object whose keys replace those of the shipped config.json, e.g.
// {"phonePort":"4101"}, before the first scene).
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
            string data = null, scene = null, config = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
                else if (args[i] == "--config" && i + 1 < args.Length) config = args[++i];
            }
            if (data != null) Application.DataFolder = data;
            if (config != null) OverrideConfig(config);
            Scenes.RegisterAll();
            if (scene != null) UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            else Scenes.LoadFirst();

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
            // Quitting ends the player, whatever threads the game still runs (as Unity's does).
            Environment.Exit(0);
            return 0;
        }

        /// <summary>--config FILE: a JSON object whose keys replace those of the shipped config.json
        /// (e.g. {"phonePort":"4101"}), so a run can reach a server on other ports.</summary>
        private static void OverrideConfig(string path)
        {
            string json = System.IO.File.ReadAllText(path);
            ConfigData given = LitJson.JsonMapper.ToObject<ConfigData>(json);
            foreach (string key in LitJson.JsonMapper.ToObject(json).Keys)
            {
                System.Reflection.FieldInfo field = typeof(ConfigData).GetField(key);
                if (field == null) throw new ArgumentException("no config key " + key);
                field.SetValue(Config.Data, field.GetValue(given));
            }
        }
    }
}
