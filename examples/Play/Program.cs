// The host's part of Unity and no more: points persistentDataPath at a folder, opens the start
// (Launcher on a placeholder scene object, its scene references filled by the placeholder rule)
// and runs frames until Application.Quit or for the seconds of game time given.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 30;
        string data = Path.Combine(Path.GetTempPath(), "td-play");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                data = args[++i];
            }
            else if (!float.TryParse(args[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
            {
                Console.Error.WriteLine("usage: Play [seconds] [--data DIR]");
                return 2;
            }
        }

        FrameDriver.Reset(data);
        GameObject.Find("Launcher").GetComponent<Launcher>();
        bool ran = FrameDriver.RunFor(seconds);
        Debug.Log(ran ? $"Ran {seconds} s of game time." : "Application.Quit ended the run.");
        return 0;
    }
}
