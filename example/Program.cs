// The host example: starts the game on the engine stand-in and plays the commands read from stdin, one a line.
// Usage: dotnet run --project example [-- persistentDataPath] < commands.txt
using System;
using System.Globalization;
using UnityEngine;

namespace Example;

/// <summary>
/// Main either runs the mesh-library demo, when the first argument is "meshlib", or sets up the
/// host with an optional persistentDataPath argument and loads the first scene. It then reads stdin
/// one line at a time, echoes each non-blank line and dispatches it through Run. A malformed
/// number, a missing argument or an unknown command raises an exception that is caught for that
/// line alone and printed after "? ", so the script goes on. Reading stops at end of input or after
/// a command leads the engine to request a quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // This branch returns before Host.Setup, so "meshlib" is never taken as a data path.
        if (args.Length > 0 && args[0] == "meshlib") { MeshLibraryExample.Run(); return 0; }
        Host.Setup(args.Length > 0 ? args[0] : null);
        Console.WriteLine("persistentDataPath: " + EngineHost.PersistentDataPath);
        EngineHost.LoadFirstScene(Host.FirstScene);

        // Any non-blank line sets this, "#" comment lines included, so a script of only comments
        // skips the title intro.
        bool anyInput = false;
        using HomeScreenExample homeScreen = new();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            anyInput = true;
            Console.WriteLine("> " + line);
            // The trimmed line is non-empty, and empty entries are dropped, so c[0] always exists
            // and repeated spaces never yield empty arguments.
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries), homeScreen); }
            catch (Exception e) when (e is FormatException or IndexOutOfRangeException or ArgumentException)
            {
                Console.WriteLine("? " + e.Message + " (commands: see README.md)");
            }
            // The check runs after each command, so no command after the one that asked to quit is
            // read.
            if (EngineHost.QuitRequested) break;
        }
        if (!anyInput) Player.Wait(8);   // no input: show the title intro
        if (EngineHost.QuitRequested) Console.WriteLine("Application.Quit: the run ends");
        return 0;
    }

    static void Run(string[] c, HomeScreenExample homeScreen)
    {
        // InvariantCulture makes "0.5" parse the same in any locale; an absent argument throws
        // IndexOutOfRangeException, which Main catches.
        float F(int i) => float.Parse(c[i], CultureInfo.InvariantCulture);
        switch (c[0])
        {
            // This case is tried first, so any first word beginning with '#' is skipped, whatever
            // follows it.
            case var comment when comment.StartsWith('#'): break;
            case "wait": Player.Wait(F(1)); break;
            case "tap": Player.Tap(F(1), F(2)); break;
            case "drag": Player.Drag(F(1), F(2), F(3), F(4), F(5)); break;
            case "hold": Player.Hold(F(1), F(2), F(3)); break;
            case "touch2": Player.Touch2(F(1), F(2), F(3), F(4), F(5)); break;
            // Key names match without regard to case; an unknown name throws ArgumentException,
            // which Main catches.
            case "key": Player.Key(Enum.Parse<KeyCode>(c[1], true)); break;
            case "click": Player.Click(F(1), F(2)); break;
            case "pause": EngineHost.Pause(true); break;
            case "resume": EngineHost.Pause(false); break;
            case "pref": PlayerPrefs.SetInt(c[1], int.Parse(c[2], CultureInfo.InvariantCulture)); break;
            case "offline": EngineHost.Reachability = NetworkReachability.NotReachable; break;
            case "online": EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
            case "tree": Console.Write(EngineHost.Describe()); break;
            case "calls":
                foreach (string call in EngineHost.Calls) Console.WriteLine("  call: " + call);
                // The list is cleared after printing, so the next "calls" shows only calls made
                // since this one.
                EngineHost.Calls.Clear();
                break;
            // With no argument, "show" is passed.
            case "homescreen": homeScreen.Run(c.Length > 1 ? c[1] : "show"); break;
            default: throw new FormatException("unknown command " + c[0]);
        }
    }
}
