using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TitleIntroPlaysTheGhostThenSlidesInTheMenuFadesInTheMusicAndTheChaseMovesOn()
    {
        World.Start();
        Transform ghost = GameObject.Find("IntroGhost").transform, victim = GameObject.Find("IntroVictim").transform;
        AudioSource music = GameObject.Find("MenuMusic").audio;
        Player.Wait(0.5f);
        Assert.Equal("GhostIntro_Intro", World.Playing(ghost));
        Player.Wait(1.75f);
        World.InOrder("Message \"For Parents Fade In\"", "Message \"Show Cross Promo\"", "Message \"Music Start\" (0.25)");
        Assert.True(music.isPlaying && music.volume < 1f);           // fading in
        Player.Wait(2);
        Assert.Equal(1f, music.volume);
        Assert.Equal(0f, GameObject.Find("Logo").transform.position.x);
        Assert.Equal(0f, GameObject.Find("PlayButton").transform.position.x);
        string firstVictim = World.Playing(victim).Split('_')[0];
        Player.Wait(10);
        Assert.NotEqual(firstVictim, World.Playing(victim).Split('_')[0]);

        World.Start();
        PlayerPrefs.SetInt("music_enabled", 0);
        Player.Wait(4);
        Assert.False(GameObject.Find("MenuMusic").audio.isPlaying);
    }

    [Fact]
    public void PlayButtonLoadsBaseAndTheStartRoomOnce()
    {
        World.EnterGame();
        Assert.Equal(1, World.Count("Message \"Music Stop\""));   // PostAnimation ran once
        Assert.Equal(1, World.Count("Level \"Base\" placed"));
        Assert.Equal(1, World.Count("Level \"Attic\" placed"));
        Assert.Equal("Attic", RoomsHandler.CurrentRoomName());
        Assert.True(RoomsHandler.LoadedRooms.ContainsKey("Attic"));
    }

    const string ForParentsPage = "http://apps.studio.example/for-parents-android/";

    /// <summary>The title intro has run: the for-parents and settings buttons have faded in (at 2.2 s, over 1 s).</summary>
    static void MenuShown()
    {
        World.Start();
        Player.Wait(4);
    }

    static void TapForParents() { Player.Tap(90, 700); Player.Wait(1); }

    /// <summary>The grown-up's answer: two fingers held together, well past the 3 s.</summary>
    static void PassGate() { Player.Touch2(300, 400, 700, 400, 3.5f); Player.Wait(0.2f); }

    static float Alpha(string button) =>
        GameObject.Find(button).GetComponentInChildren<Renderer>().sharedMaterial.GetFloat("_Alpha");

    /// <summary>How often the Android browser bridge was asked to open the URL.</summary>
    static int Opened(string url) =>
        EngineHost.Calls.Count(c => c.Contains("TelvelixBrowser.OpenURL(") && c.Contains("\"" + url + "\""));

    static string[] NativeViewCalls() => EngineHost.Calls.Where(c => c.StartsWith("TBNativeBinding.")).ToArray();

    [Fact]
    public void ForParentsButtonOpensThePageBehindTheGateAndFadesOutOnPlay()
    {
        MenuShown();
        Assert.Equal(1f, Alpha("ForParentsButton"));
        TapForParents();
        Assert.True(ParentalLock.visible);
        Assert.Equal(0, Opened(ForParentsPage));

        PassGate();
        Assert.False(ParentalLock.visible);
        Assert.Equal(1, Opened(ForParentsPage));

        // The play button sends "For Parents Fade Out": both buttons fade back to nothing within the 1 s.
        Player.Tap(512, 173);
        Player.Wait(1.2f);
        Assert.True(Alpha("ForParentsButton") <= 0f);
        Assert.True(Alpha("SettingsButton") <= 0f);
    }

    [Fact]
    public void SettingsButtonOpensTheSettingsScreenBehindTheGateAndItsTogglesHoldOnReturn()
    {
        MenuShown();
        Assert.True(GameObject.Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
        Player.Tap(934, 700);
        Player.Wait(1);
        Assert.True(ParentalLock.visible);
        Assert.DoesNotContain("AndroidSettings.ShowSettings: settings screen opened", EngineHost.Calls);

        PassGate();
        Assert.Contains("AndroidSettings.ShowSettings: settings screen opened", EngineHost.Calls);
        Assert.Equal(1, World.Count("AndroidSettings: music_enabled = 1"));
        Assert.Equal(1, World.Count("AndroidSettings: for_parents_enabled = 1"));

        // The parent turns both off on the settings screen and comes back: the menu starts over without
        // the for-parents button or the music, and a tap where the button was does nothing.
        PlayerPrefs.SetInt("for_parents_enabled", 0);
        PlayerPrefs.SetInt("music_enabled", 0);
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        Player.Wait(4);
        Assert.Equal(0f, Alpha("ForParentsButton"));
        Assert.False(GameObject.Find("MenuMusic").GetComponent<AudioSource>().isPlaying);
        TapForParents();
        Assert.False(ParentalLock.visible);
    }

    [Fact]
    public void ParentalGatePassesOnlyTwoFingersHeldThreeSecondsAndEscapeCancels()
    {
        MenuShown();
        TapForParents();

        // One finger held long is no answer: the gate stays, and the play button stays shut behind it.
        Player.Hold(300, 400, 3.5f);
        Player.Wait(0.2f);
        Assert.True(ParentalLock.visible);
        Player.Tap(512, 173);
        Player.Wait(0.2f);
        Assert.Equal(0, World.Count("Message \"StartButtonPressed\""));

        // Two fingers lifted before 3 s fail: the gate hides and nothing opens.
        Player.Touch2(300, 400, 700, 400, 2.5f);
        Player.Wait(0.2f);
        Assert.False(ParentalLock.visible);
        Assert.Equal(1, World.Count("ParentalLock: failed"));
        Assert.Equal(0, Opened(ForParentsPage));

        // Held 3 s they pass.
        TapForParents();
        PassGate();
        Assert.Equal(1, Opened(ForParentsPage));

        // Escape cancels: the gate hides, nothing opens, and the menu does not quit.
        TapForParents();
        Player.Key(KeyCode.Escape);
        Player.Wait(0.2f);
        Assert.False(ParentalLock.visible);
        Assert.Equal(1, World.Count("ParentalLock: cancelled with Escape"));
        Assert.Equal(1, Opened(ForParentsPage));
        Assert.False(EngineHost.QuitRequested);
    }

    [Fact]
    public void CrossPromotionShowsAfterTheIntroHidesOnPlayAndStaysOffWhenTurnedOff()
    {
        MenuShown();
        Assert.Equal(new[] { "TBNativeBinding.LoadViewsWithHomeButtonColor(Pink)",
            "TBNativeBinding.ShowTelvelixNews: news overlay shown, home button Pink" }, NativeViewCalls());
        Player.Tap(512, 173);
        Player.Wait(0.5f);
        Assert.Equal("TBNativeBinding.HideTelvelixNews: news overlay hidden", NativeViewCalls().Last());

        // Turned off while the app was away: re-read on resume, so neither happens.
        World.Start();
        Player.Wait(0.5f);
        PlayerPrefs.SetInt("cross_promotion_enabled", 0);
        EngineHost.Pause(false);
        Player.Wait(3.5f);
        Player.Tap(512, 173);
        Player.Wait(0.5f);
        Assert.Equal(1, World.Count("Message \"Show Cross Promo\""));
        Assert.Equal(1, World.Count("Message \"Hide Cross Promo\""));
        Assert.Empty(NativeViewCalls());
    }
}
