// The start: launches the game (first scene, then Intro, then the game scene) and plays the typed
// commands of shared/JOBS.md read from standard input, one a line, until quit or the end of input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Launch();
        EngineHost.Run(3);   // the Intro gage fills and the game scene opens
        Console.WriteLine("ready: " + EngineHost.ActiveScene);
        string line;
        while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
            string answer = Host.Do(line);
            if (answer.Length > 0) Console.WriteLine(answer);
        }
        if (!EngineHost.HasQuit) EngineHost.Quit();
    }
}
