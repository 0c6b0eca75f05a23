// The game as a player meets it: the Attic's lamp, dragging and hiding the ghost, a victim's arrival and a
// lure, the boo and being spotted. Screen pixel (512 + 192 x, 384 + 192 y) is world point (x, y) in a room.
using System;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

public class GhostAndVictimTests
{
    // ------------------------------------------------------------------------------------------ the Attic's lamp

    [Fact]
    public void LampTapLightsTheAtticAndFreesTheGhost()
    {
        World.EnterGame();
        Transform ghost = GameObject.Find("Ghost").transform;
        Camera light = GameObject.Find("LightCamera").camera;
        Assert.False(Shown(ghost));
        Assert.Equal(0.2f, light.backgroundColor.r, 3);          // base level 0.4 of (0.5, 0.45, 0.4)
        Player.Drag(666, 576, 400, 576, 0.5f);                     // locked: the ghost stays
        Assert.Equal(new Vector2(0.8f, 1f), (Vector2)ghost.position);

        Player.Tap(42, 250);                                       // the lamp
        Player.Wait(0.5f);
        Assert.Equal(1, World.Count("Message \"AtticLampTurnedOn\""));
        Assert.Equal(2f, RoomsHandler.GetCurrentRoom().baseLightLevel);
        Assert.Equal(1f, light.backgroundColor.r, 3);              // level 2 applied
        Assert.Equal(0.9f, light.backgroundColor.g, 3);
        Assert.True(Shown(ghost));
        Player.Drag(666, 576, 400, 576, 0.5f);                     // free: it follows the finger
        Player.Wait(1);
        Assert.True(ghost.position.x < -0.3f);
        Assert.Equal(1, World.Count("Message \"ReleaseGhost\""));
    }

    // ------------------------------------------------------------------------------------------ dragging and hiding the ghost

    [Fact]
    public void DraggedGhostFollowsTheFingerScalesTiltsAndFlies()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(6);                                            // the victim came in; the ghost is free again
        Transform ghost = GameObject.Find("Ghost").transform;
        Down(666, 576);                                            // the ghost at (0.8, 1)
        MoveTo(300, 450, 0.5f);                                    // left, to (-1.1, 0.34)
        Assert.Equal(1.1f, ghost.localScale.x, 2);                 // holdScale
        Assert.InRange(ghost.eulerAngles.z, 3f, 30f);              // leaning into the motion
        Assert.Equal("Ghost_FlyLeft", World.Playing(ghost));
        MoveTo(300, 450, 0.5f);                                    // held still: it catches up, raised a little
        Assert.Equal(-1.1f, ghost.position.x, 1);
        Assert.InRange(ghost.position.y, 0.34f, 0.6f);
        MoveTo(400, 450, 0.3f);                                    // right
        Assert.Equal("Ghost_FlyRight", World.Playing(ghost));
        Up();
        Player.Wait(1.5f);
        Assert.Equal(1, World.Count("Message \"ReleaseGhost\""));
        Assert.Equal(1f, ghost.localScale.x, 2);                   // default scale again
        Assert.True(ghost.eulerAngles.z < 1 || ghost.eulerAngles.z > 359);   // upright
        Assert.Equal(-0.58f, ghost.position.x, 1);
        Assert.StartsWith("Ghost_Idle", World.Playing(ghost));
    }

    [Fact]
    public void GhostReleasedInAHidingSpotHidesThereAndAPickShowsIt()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(6);
        Transform ghost = GameObject.Find("Ghost").transform;
        Transform clock = GameObject.Find("Clock").transform;
        Down(666, 576);
        MoveTo(493, 499, 0.6f);                                    // over the clock (-0.1, 0.6)
        Assert.Equal("Clock_Reveal", World.Playing(clock));
        Up();
        Player.Wait(1.5f);
        Assert.Equal(1, World.Count("Message \"GoToHotSpot\" (GhostSpot"));
        Assert.Equal((Vector2)clock.Find("GhostSpot").position, (Vector2)ghost.position);
        Assert.All(ghost.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Assert.Equal("Clock_Hide", World.Playing(clock));

        Down(493, 499);                                            // a later pick shows it
        Assert.True(Shown(ghost));
        MoveTo(300, 500, 0.5f);                                    // and out: the spot resets
        Up();
        Player.Wait(1);
        Assert.True(Shown(ghost));
        Assert.Equal("Clock_Reset", World.Playing(clock));
    }

    // ------------------------------------------------------------------------------------------ a victim's arrival and a lure

    [Fact]
    public void AVictimArrivesOnceTheGhostHasListened()
    {
        World.EnterGame("LivingRoom");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<VictimContainer>());
        Player.Wait(3);                                            // "Listen" 3.5 s after the switch
        Assert.Equal("Ghost_Listen", World.Playing(GameObject.Find("Ghost").transform));
        Player.Wait(3);
        World.InOrder("Message \"Listen\"", "Message \"DoAutoSpawn\"", "Message \"Spawn\" (Victim(Clone)", "Message \"VictimCompletelySpawned\"");
        Assert.True(DecompressionHandler.GetVictimsLoadDict().ContainsKey(VictimMetaData.currentVictim));
        VictimContainer victim = Assert.Single(UnityEngine.Object.FindObjectsOfType<VictimContainer>());
        Assert.True(victim.transform.position.x > 2.35f);          // walking in from beyond the door
        Assert.Equal(VictimMetaData.currentVictim + "_WalkingLeft", World.Playing(victim.transform));
        Assert.StartsWith("Ghost_Idle", World.Playing(GameObject.Find("Ghost").transform));
        Assert.True(WaitUntil(() => World.Count("Message \"Reached\"") == 1, 12));
        Assert.Equal(GameObject.Find("Spawner").transform.position.x, victim.transform.position.x);
    }

    [Fact]
    public void ALureDrawsTheVictimToItsSpotAndItInteracts()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(6);
        Transform victim = UnityEngine.Object.FindObjectOfType<VictimContainer>().transform;
        Transform spot = GameObject.Find("SofaSpot1").transform;
        Player.Tap(531, 182);                                      // the sofa on, and off before it lures
        Player.Wait(0.42f);
        Player.Tap(531, 182);
        Player.Wait(1);
        Assert.Equal(0, World.Count("Message \"Lure\""));
        Player.Tap(531, 182);                                      // the sofa
        Assert.True(WaitUntil(() => World.Count("Message \"StartSitInteract\"") == 1, 15));
        Assert.Equal(1, World.Count("Message \"Lure\" (Sofa"));
        Assert.Equal((Vector2)spot.position, (Vector2)victim.position);   // "Reached" the exact spot
        Player.Wait(1.5f);
        Assert.Equal(VictimMetaData.currentVictim + "_SittingIdle", World.Playing(victim));
        Player.Tap(531, 182);                                      // off, the victim rises; on again before its 6 s
        Player.Wait(1);
        Player.Tap(531, 182);
        Assert.True(WaitUntil(() => World.Count("Message \"StartSitInteract\"") == 2, 15));
        Player.Wait(4);                                            // past the first sit's 6 s, not the second's
        Assert.Equal(1, World.Count("Message \"Rise\""));         // the first sit's timed rise was dropped
    }

    // ------------------------------------------------------------------------------------------ the boo and being spotted

    [Fact]
    public void HiddenBigBooMakesTheVictimRunOut()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(6);
        Transform ghost = GameObject.Find("Ghost").transform;
        Player.Drag(666, 576, 493, 499, 0.6f);                     // into the clock
        Player.Wait(8.5f);                                         // the victim stands below it, by the spawner
        Transform victim = UnityEngine.Object.FindObjectOfType<VictimContainer>().transform;
        Player.Tap(936, 88);                                       // the boo button
        Player.Wait(0.7f);
        Assert.Equal(1, World.Count("Message \"HiddenBigBoo\""));
        Assert.StartsWith("Ghost_BooBig", World.Playing(ghost));
        Assert.StartsWith(VictimMetaData.currentVictim + "_ScaredLarge", World.Playing(victim));
        Assert.True(WaitUntil(() => World.Count("Message \"VictimLeftScreen\"") == 1, 8));
        World.InOrder("Message \"StartRunningOut\"", "Message \"VictimLeftScreen\" (" + VictimMetaData.currentVictim + ")");
        Assert.True(victim.position.x > GameObject.FindWithTag("VictimDoor").transform.position.x);
        Assert.Equal(VictimMetaData.currentVictim + "_RunningRight", World.Playing(victim));
        Assert.True(WaitUntil(() => World.Playing(ghost).StartsWith("Ghost_Success"), 2));
        Player.Wait(6);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<VictimContainer>());
    }

    [Fact]
    public void AVisibleGhostInTheVictimsLightIsSpottedThenFlees()
    {
        World.EnterGame("LivingRoom");
        Transform ghost = GameObject.Find("Ghost").transform;
        Player.Wait(1.5f);
        Player.Tap(936, 88);                                       // a boo that the listen cuts short
        Player.Wait(13);                                           // the victim idles by the spawner (-0.5)
        Transform victim = UnityEngine.Object.FindObjectOfType<VictimContainer>().transform;
        Vector3 ghostScale = ghost.localScale;
        Player.Drag(Screen(ghost).x, Screen(ghost).y, 627, 326, 0.6f);     // into its light, right of it
        Assert.Equal(1, World.Count("Message \"Ghost Spotted\""));
        Assert.Equal(1, World.Count("Message \"SpotPosition\" (GreetRight"));
        Assert.Equal("Ghost_Spotted", World.Playing(ghost));
        Assert.Equal(VictimMetaData.currentVictim + "_DiscoverRight", World.Playing(victim));
        Player.Drag(Screen(ghost).x, Screen(ghost).y, 300, 500, 0.3f);     // locked meanwhile
        Assert.Equal(0, World.Count("Message \"ReleaseGhost\""));
        Player.Tap(936, 88);                                       // so is the boo button
        Assert.Equal(1, World.Count("Message \"BooButtonPressed\""));  // the cut boo's only
        Assert.InRange(LargestCameraStep(1.2f), 0.01f, 0.2f);        // zooms between them and eases back
        Assert.Equal(new Vector3(0, 0, -3), Camera.main.transform.position);
        Assert.True(WaitUntil(() => World.Count("Message \"AfterSpotted\"") == 1, 5));
        Assert.True(ghost.position.y > 0.5f);                      // fled up out of the light
        Assert.Equal(ghostScale.x, ghost.localScale.x, 2);         // let go by force, at its own size again
        Player.Drag(Screen(ghost).x, Screen(ghost).y, 300, 500, 0.4f);     // free again
        Assert.Equal(1, World.Count("Message \"ReleaseGhost\""));
    }

    [Fact]
    public void BooButtonFollowsTheGhostAndABooOutOfReachIsSmall()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(6);                                            // the victim is still at the door, far
        Transform ghost = GameObject.Find("Ghost").transform;
        Transform button = GameObject.Find("BooButton").transform;
        Transform victim = UnityEngine.Object.FindObjectOfType<VictimContainer>().transform;
        Player.Tap(936, 88);
        Player.Wait(0.3f);
        Assert.Equal(1, World.Count("Message \"BooButtonPressed\" (True)"));
        Assert.Equal(1, World.Count("Message \"SmallBoo\""));
        Assert.Equal(0, World.Count("Message \"HiddenBigBoo\"") + World.Count("Message \"VisibleBigBoo\""));
        Assert.Equal("Ghost_BooSmall", World.Playing(ghost));
        Assert.Equal("BooButton_DefaultPress", World.Playing(button));
        Assert.True(WaitUntil(() => World.Count("Message \"SmallBooFinished\"") == 1, 2));
        Assert.Equal(VictimMetaData.currentVictim + "_WalkingLeft", World.Playing(victim));

        Player.Drag(Screen(ghost).x, Screen(ghost).y, 493, 499, 0.6f);    // hidden in the clock, the victim far
        Player.Wait(0.5f);
        Assert.Equal("BooButton_DefaultLoop", World.Playing(button));
        Assert.True(WaitUntil(() => World.Playing(button) == "BooButton_MediumStart", 8));   // it comes close
        Player.Drag(493, 499, 300, 500, 0.6f);                     // out and visible: a calm victim's default
        Assert.StartsWith("BooButton_Default", World.Playing(button));
        Player.Wait(3);                                            // it stands close below the ghost
        Assert.Equal("BooButton_DefaultLoop", World.Playing(button));
        Player.Tap(666, 430);                                      // the vase, then the portrait: it turns nervous
        Player.Tap(350, 610);
        Assert.True(WaitUntil(() => World.Count("Message \"StartHeartBeat\"") > 0, 6));
        Assert.True(WaitUntil(() => World.Playing(button) == "BooButton_MediumLoop", 3));
    }

    [Fact]
    public void ABooOutOfReachLeavesALockedOrHiddenGhostAsItIs()
    {
        World.EnterGame();
        Transform ghost = GameObject.Find("Ghost").transform;
        Player.Tap(150, 259);                                      // the victim, before the lamp: the ghost is locked
        Player.Wait(1.5f);
        Assert.Equal(1, World.Count("Message \"BooButtonPressed\" (True)"));
        Assert.Equal(0, World.Count("Message \"SmallBoo\""));
        Assert.Equal(1, World.Count("Message \"SmallBooFinished\""));   // the button comes back
        Assert.Equal(new Vector2(0.8f, 1f), (Vector2)ghost.position);
        Assert.False(Shown(ghost));
        Assert.True(ghost.GetComponent<TouchInputParser>().touchBusy);
    }

    [Fact]
    public void TwoDarkeningZoomsInARowHideTheRoomOnceAndTheResetShowsItAgain()
    {
        World.EnterGame("LivingRoom");
        Renderer plant = GameObject.Find("Plant").GetComponent<Renderer>();
        Assert.Equal("Plant", plant.sharedMaterial.name);          // the light camera's shader swap made no copy
        ZoomOnBooCamera zoom = GameObject.Find("Ghost").GetComponent<ZoomOnBooCamera>();
        zoom.ZoomOnListen();
        Player.Wait(0.4f);
        Assert.False(plant.enabled);
        zoom.ZoomOnEat();                                          // again before a reset
        Player.Wait(0.4f);
        zoom.Reset();
        Player.Wait(1);
        Assert.True(plant.enabled);
    }

    // ------------------------------------------------------------------------------------------ helpers

    static Vector2 finger;

    /// <summary>A finger goes down and stays down (Down, MoveTo ..., Up), one frame each step.</summary>
    static void Down(float x, float y)
    {
        finger = new Vector2(x, y);
        Frame(TouchPhase.Began, Vector2.zero);
    }

    static void MoveTo(float x, float y, float seconds)
    {
        Vector2 from = finger;
        int steps = Mathf.RoundToInt(seconds / EngineHost.FrameTime);
        for (int k = 1; k <= steps; k++)
        {
            Vector2 next = Vector2.Lerp(from, new Vector2(x, y), (float)k / steps);
            Vector2 delta = next - finger;
            finger = next;
            Frame(TouchPhase.Moved, delta);
        }
    }

    static void Up()
    {
        Frame(TouchPhase.Ended, Vector2.zero);
        EngineHost.SetTouches();
    }

    static void Frame(TouchPhase phase, Vector2 delta)
    {
        EngineHost.SetTouches(new Touch(0, finger, delta, EngineHost.FrameTime, phase));
        EngineHost.Step(EngineHost.FrameTime);
    }

    /// <summary>Steps frames until the condition holds, at most the seconds.</summary>
    static bool WaitUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += EngineHost.FrameTime)
        {
            if (condition()) return true;
            EngineHost.Step(EngineHost.FrameTime);
        }
        return condition();
    }

    /// <summary>Steps frames for the seconds; the farthest the main camera moved in one frame.</summary>
    static float LargestCameraStep(float seconds)
    {
        float largest = 0;
        Vector3 last = Camera.main.transform.position;
        for (float t = 0; t < seconds; t += EngineHost.FrameTime)
        {
            EngineHost.Step(EngineHost.FrameTime);
            largest = Mathf.Max(largest, Vector3.Distance(last, Camera.main.transform.position));
            last = Camera.main.transform.position;
        }
        return largest;
    }

    static Vector2 Screen(Transform t) => new Vector2(512 + 192 * t.position.x, 384 + 192 * t.position.y);

    static bool Shown(Transform owner) => owner.Find("Animator").renderer.enabled;
}
