using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the first scene (or "main" with the level editor or a level, from the first
/// argument), then runs frames at about 60 a second while it applies the commands read from
/// standard input, one a line. At the end of input it quits as the game would.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        Host.AfterFrame = () =>
        {
            frames++;
            int ahead = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
            if (ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        };

        Scenes.Start(args.Length > 0 ? args[0] : null);
        while (!Application.QuitRequested)
        {
            string command;
            if (commands.TryTake(out command))
            {
                string output = Host.Run(command);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            else if (commands.IsCompleted)
            {
                Application.Quit();
            }
            else
            {
                Host.Frames(1);
            }
        }
    }
}
