using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>What the shipped archives (example/StreamingAssets/&lt;victim&gt;_bundle.7z) hold: each was packed
    /// with `xz --format=lzma` from this text (`xz -d --format=lzma` gives it back).</summary>
    static string ShippedBundle(string victim) => "placeholder asset bundle: " + victim + "\n";

    /// <summary>"placeholder asset bundle: big\n" 4000 times (120000 bytes), packed with `xz --format=lzma -9`,
    /// its header then given the unpacked length as the game's archives carry it.</summary>
    const string BigArchive =
        "5d00000004c0d401000000000000381b08470033ea3f3ff0b2cefe29c8ae4a107ccdfeb81462b004514100bfb87bb5a0a950" +
        "2239fa9f6dfcffc0baa2a00d75a9a71650bd76fd9d0bd76187e736671fb63834ad1b5d2aa07ad07763f7381c8fc3ddf4d704" +
        "51d594d0e04798e7923b2b88c8b6c7a7502000144cb296d56ed56988ebccd3fffff80d6000";
    static readonly string BigBundle = string.Concat(Enumerable.Repeat("placeholder asset bundle: big\n", 4000));

    static string FreshPersistentFolder() => Path.Combine(Path.GetTempPath(),
        "tests-" + Guid.NewGuid().ToString("N")[..8], "com.example.ghosthouse", "files");

    [Fact]
    public void FirstStartUnpacksEveryVictimBundleAndTheNextStartOnlyWhatIsMissing()
    {
        string dir = FreshPersistentFolder();
        World.Start(persistentDataPath: dir);
        Player.Wait(0.1f);
        string[] victims = VictimMetaData.vmdInstance.victimNames;
        Dictionary<string, string> loadPaths = DecompressionHandler.GetVictimsLoadDict();
        Assert.Equal(victims.Length, loadPaths.Count);
        foreach (string victim in victims)
        {
            string bundle = Path.Combine(dir, victim + "_bundle.unity3d");
            Assert.Equal(ShippedBundle(victim), File.ReadAllText(bundle));
            Assert.False(File.Exists(Path.Combine(dir, victim + "_bundle.7z")));
            Assert.Equal(bundle, loadPaths[victim]);
            File.WriteAllText(bundle, "kept");
        }

        // Next start: the bundles there are kept; the first-listed one is missing and a left-over archive that
        // is not LZMA data stands in its place: the error is logged and the archive stays for the start after.
        // The bundles listed after it are still found where they are.
        string oldmanArchive = Path.Combine(dir, "oldman_bundle.7z");
        File.Delete(Path.Combine(dir, "oldman_bundle.unity3d"));
        File.WriteAllText(oldmanArchive, "this is not LZMA data");
        World.Start(persistentDataPath: dir);
        Player.Wait(0.1f);
        Assert.Equal(1, World.Count("ERROR: CompressionHandler: could not unpack " + oldmanArchive));
        Assert.True(File.Exists(oldmanArchive));
        Assert.False(File.Exists(Path.Combine(dir, "oldman_bundle.unity3d")));
        loadPaths = DecompressionHandler.GetVictimsLoadDict();
        Assert.False(loadPaths.ContainsKey("oldman"));
        foreach (string victim in victims.Where(v => v != "oldman"))
        {
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, victim + "_bundle.unity3d")));
            Assert.Equal(Path.Combine(dir, victim + "_bundle.unity3d"), loadPaths[victim]);
        }
    }

    [Fact]
    public void DelayedDecoderSpreadsOverFramesAndTheBatchCallGivesTheSameBytes()
    {
        World.Start();
        string dir = EngineHost.PersistentDataPath;
        string archive = Path.Combine(dir, "big_bundle.7z");
        File.WriteAllBytes(archive, Convert.FromHexString(BigArchive));

        DecompressionHandler handler = UnityEngine.Object.FindObjectOfType<DecompressionHandler>();
        string delayed = Path.Combine(dir, "big_delayed.unity3d");
        handler.StartCoroutine(handler.DecompressFileLZMADelayed(archive, delayed));
        Assert.True(new FileInfo(delayed).Length < BigBundle.Length);
        Player.Wait(0.5f);
        Assert.Equal(BigBundle, File.ReadAllText(delayed));

        DecompressionHandler.ArchiveEntry[] entries =
        {
            new() { fileName = archive, toPath = Path.Combine(dir, "big_batch.unity3d"), entryName = "big_batch.unity3d" },
            new() { fileName = Path.Combine(Host.StreamingAssets, "boy_bundle.7z"), toPath = Path.Combine(dir, "boy_batch.unity3d"), entryName = "boy_batch.unity3d" },
        };
        DecompressionHandler.DecompressStructArray(ref entries);
        Assert.Equal(BigBundle, File.ReadAllText(entries[0].toPath));
        Assert.Equal(ShippedBundle("boy"), File.ReadAllText(entries[1].toPath));
    }

    [Fact]
    public void HomeScreenButtonShowsTheServiceButtonAndOpensItsTarget()
    {
        using HomeScreenService service = new();
        service.Start();
        World.Start();
        ShowHomeScreenButton(service);
        Assert.Equal(1, World.Count("@@@ REQUEST: " + service.BaseURL + "?bundleId=com.example.ghosthouse" +
            "&platform=Android+OS+4.4&language=English&screenWidth=1024&screenHeight=768&screenDPI=132&installedApps="));
        Assert.Contains("/button.png", service.Requests);
        GameObject shown = GameObject.Find("HomeScreenButtonObject");
        Assert.True(shown.guiTexture.enabled);
        Assert.Equal(new Rect(16, 16, HomeScreenService.ImageSize, HomeScreenService.ImageSize), shown.GetComponent<TBHomeScreenButtonBehaviour>().TargetRect);

        Player.Tap(48, 48);   // inside the 64 x 64 image at 16, 16 from the bottom left
        Assert.Equal(1, EngineHost.Calls.Count(c => c.Contains("TelvelixBrowser.OpenURL(") &&
            c.Contains("\"" + service.Configuration["targetURL"] + "\"")));
        TBHomeScreenButton.Hide();
        Player.Wait(0.1f);
        Assert.False(shown.guiTexture.enabled);

        // A configuration that is not JSON: the parse error is logged and no button appears.
        service.RawResponse = "<html>503 Service Unavailable</html>";
        World.Start();
        ShowHomeScreenButton(service);
        Assert.Equal(1, World.Count("TBHomeScreenButtonLoader: Error parsing JSON response"));
        Assert.Null(GameObject.Find("HomeScreenButtonObject"));
        // Nothing was cached: once the service answers again, the next button (after a scene load) fetches.
        service.RawResponse = null;
        Application.LoadLevel(Host.FirstScene);
        Player.Wait(0.1f);
        ShowHomeScreenButton(service);
        Assert.Equal(2, World.Count("@@@ REQUEST: "));
        Assert.Equal(new Rect(16, 16, HomeScreenService.ImageSize, HomeScreenService.ImageSize), GameObject.Find("HomeScreenButtonObject").GetComponent<TBHomeScreenButtonBehaviour>().TargetRect);
    }

    /// <summary>As an app that wants the button places it (example/HomeScreenExample.cs), then frames run.</summary>
    static void ShowHomeScreenButton(HomeScreenService service)
    {
        new GameObject("HomeScreenButton").AddComponent<TBHomeScreenButton>().HomeScreenButtonServiceBaseURL = service.BaseURL;
        TBHomeScreenButton.Show();
        Player.Wait(0.5f);
    }

    [Fact]
    public void PauseShowsTheWhiteScreenResetsTheSessionAndLoadsTheIntro()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(5);   // a victim comes in
        Assert.NotEqual(string.Empty, VictimMetaData.currentVictim);
        EngineHost.Pause(true);
        Assert.Contains("TBNativeBinding.ShowWhiteScreen", EngineHost.Calls);
        // The native side answered DidShowWhiteScreen at once: the session is reset before the next frame.
        Assert.Equal("Attic", RoomsHandler.StartRoom);
        Assert.Empty(RoomsHandler.LoadedRooms);
        Assert.Equal(string.Empty, VictimMetaData.currentVictim);
        Assert.Null((object)GhostContainer.instance);
        Player.Wait(0.2f);
        Assert.Equal("Intro", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("PlayButton"));
    }

    [Fact]
    public void BackKeyInTheGameResetsAndReturnsToTheMenuWhereItQuits()
    {
        World.EnterGame("LivingRoom");
        Player.Key(KeyCode.Escape);
        Assert.Equal("Attic", RoomsHandler.StartRoom);
        Assert.Empty(RoomsHandler.LoadedRooms);
        Player.Wait(0.2f);
        Assert.Equal("Start", Application.loadedLevelName);
        Assert.False(EngineHost.QuitRequested);

        Player.Key(KeyCode.Escape);
        Assert.True(EngineHost.QuitRequested);
    }
}
