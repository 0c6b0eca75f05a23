// The host's setup, as the device and the Unity player give it: screen, paths, and what the project holds
// (its scenes, prefabs and imported art), registered with the engine stand-in.
using System;
using System.IO;
using UnityEngine;

namespace Example;

public static partial class Host
{
    /// <summary>The first scene of the build: it holds the DecompressionHandler, kept across loads.</summary>
    public const string FirstScene = "Intro";

    /// <summary>The shipped StreamingAssets folder (the victim bundle archives), copied beside the program.</summary>
    public static string StreamingAssets => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

    /// <summary>
    /// Sets the device up and registers the project's art and scenes. A fresh persistent data folder is made
    /// unless one is given (shaped like Android's /data/data/&lt;bundle id&gt;/files, where the game reads its
    /// bundle id from).
    /// </summary>
    public static void Setup(string persistentDataPath = null)
    {
        EngineHost.SetScreen(1024, 768, 132);
        persistentDataPath ??= Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N")[..8],
            "com.example.ghosthouse", "files");
        Directory.CreateDirectory(persistentDataPath);
        EngineHost.PersistentDataPath = Path.GetFullPath(persistentDataPath);
        EngineHost.StreamingAssetsPath = StreamingAssets;
        Art.Register();
        MenuScenes.Register();
        RegisterGameScenes();
    }

    /// <summary>Hook for example/GameScenes.cs ("Base" and the rooms): it implements this partial method.</summary>
    static partial void RegisterGameScenes();
}
