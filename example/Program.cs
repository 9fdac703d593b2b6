// The host's entry point: what Unity's player does to start the game. It starts the game (Host.Start), then reads
// commands from standard input, one a line, while the game runs about 30 frames a real second between them. At the
// end of the input the game runs on for GAME_RUN_SECONDS (default 30) virtual seconds, then the host quits. On quitting
// the player leaves the game: its scripts get OnApplicationPause(true) and OnApplicationQuit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.Start(args.Length > 0 ? args[0] : "real_start_scene");
        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long nextFrame = 0;
        while (!Host.QuitRequested && !Application.quitRequested)
        {
            string line;
            if (lines.TryTake(out line))
            {
                Host.Execute(line);
                continue;
            }
            if (lines.IsCompleted)
            {
                Engine.RunFor(RunSeconds());
                break;
            }
            long now = clock.ElapsedMilliseconds;
            if (now < nextFrame)
            {
                lines.TryTake(out line, (int)(nextFrame - now));
                if (line != null)
                {
                    Host.Execute(line);
                }
                continue;
            }
            nextFrame = now + (long)(Engine.FrameTime * 1000f);
            try
            {
                Engine.Frame();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("frame: " + e);
            }
        }
        Engine.Quit();
        Host.Stop();
        return 0;
    }

    private static float RunSeconds()
    {
        float seconds;
        string setting = Environment.GetEnvironmentVariable("GAME_RUN_SECONDS");
        return float.TryParse(setting, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) ? seconds : 30f;
    }
}
