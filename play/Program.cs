// The start: registers the scenes and prefabs, loads scene 0 and runs the frame loop on virtual
// time until Application.Quit or the given seconds of game time, then prints the screen.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = "data";
        float seconds = 15f;
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--data": data = args[++i]; break;
                case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
                case "--script": script = args[++i]; break;
                default:
                    Console.Error.WriteLine("usage: play [--data DIR] [--seconds N] [--script FILE]");
                    return 2;
            }
        }
        Host.dataPath = Path.GetFullPath(data);
        Scenes.Register();
        ScriptRunner runner = new ScriptRunner(script == null ? new string[0] : File.ReadAllLines(script), Console.Out);
        Host.Start();
        runner.RunUntil(seconds);
        Console.WriteLine(ScreenPrinter.Print());
        return 0;
    }
}
