// Through the host example: feeding the ghost, doors and the victim's hallway route, spider, snake and lightning,
// the session end, the reset button and the debug tools.
using System;
using System.Collections.Generic;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

public class FoodRoomsAndSessionTests
{
    // ------------------------------------------------------------------------------------------ helpers

    /// <summary>The game time of the first log line holding the text (after the first line holding another).</summary>
    static float TimeOf(string text, string after = null)
    {
        bool seen = after == null;
        foreach (string line in World.Log.Split('\n'))
        {
            if (seen && line.Contains(text)) return float.Parse(line.Substring(3, line.IndexOf(']') - 3), System.Globalization.CultureInfo.InvariantCulture);
            seen |= after != null && line.Contains(after);
        }
        throw new Xunit.Sdk.XunitException("not logged: " + text);
    }

    static Vector3 At(string objectName) => GameObject.Find(objectName).transform.position;

    // ------------------------------------------------------------------------------------------ feeding the ghost

    [Fact]
    public void FoodReleasedOnTheGhostIsEatenAndBecomesItsNextBigBoo()
    {
        World.EnterGame("LivingRoom");
        Player.Wait(10);                                 // a victim comes in
        Player.Drag(147, 29, 200, 300, 0.1f);            // a plum let go at once, in the air: it drops at its own size
        Transform dropped = GameObject.Find("Plum(Clone)").transform;
        Player.Wait(0.4f);
        Assert.Equal(1f, dropped.localScale.x, 2);
        Player.Drag(147, 29, 666, 576, 1.5f);            // a plum from the bowl onto the ghost
        Player.Wait(0.2f);
        World.InOrder("Message \"OpenMouth\"", "Message \"StartEatingProcess\"", "Message \"EatIt\" (PLUM)", "Message \"OmNomNom\"");
        Assert.Equal("Ghost_EatPlum", World.Playing(GameObject.Find("Ghost").transform));
        Assert.Null(GameObject.Find("Plum(Clone)"));
        Assert.Equal("Unlit/Transparent", GamePrefabs.Plum.GetComponentInChildren<Renderer>().sharedMaterial.shader.name);  // two plums shared it

        Player.Wait(4);
        Player.Drag(666, 576, 493, 518, 1);              // hide in the clock
        Player.Tap(531, 182);                            // the sofa lures the victim below it
        Player.Wait(6);
        Player.Tap(936, 88);                             // boo
        Player.Wait(0.5f);
        Assert.Equal(1, World.Count("Message \"HiddenBigBoo\""));
        Assert.Equal("Ghost_PlumBoo", World.Playing(GameObject.Find("Ghost").transform));
    }

    // ------------------------------------------------------------------------------------------ doors and the hallway route

    [Fact]
    public void GhostReleasedOnADoorGoesThroughToTheTargetRoom()
    {
        World.EnterGame("LivingRoom");
        Player.Drag(666, 576, 819, 538, 0.5f);           // beside the right door, outside its areas: nothing
        Player.Wait(5);                                  // meanwhile a victim comes in
        Assert.Equal(0, World.Count("Message \"StartRoomTransition\""));
        Assert.NotNull(GameObject.Find("Victim(Clone)"));

        Player.Drag(819, 538, 963, 307, 0.5f);           // onto the door
        Player.Wait(1.3f);
        World.InOrder("Message \"StartRoomTransition\"", "Message \"FadeToBlack\" (1)", "Level \"HallwayNorth\" placed",
            "Message \"Pre Switch Room\" (HallwayNorth", "Message \"Switched Room\"", "Message \"FadeToClear\" (1)");
        Assert.Equal("HallwayNorth", RoomsHandler.CurrentRoomName());
        Assert.Null(GameObject.Find("LivingRoom"));
        Assert.Null(GameObject.Find("Victim(Clone)"));
        Assert.True(Vector2.Distance(At("Ghost"), At("HallwayNorth.Left")) < 0.1f);

        Player.Wait(3);
        Assert.True(Vector2.Distance(At("Ghost"), At("HallwayNorth.LeftFinish")) < 0.1f);
    }

    [Fact]
    public void VictimFollowedIntoTheHallwayRunsItsPathPantingAndEntersTheNextRoom()
    {
        List<(float x, string anim)> FollowIntoTheHallway(int systemMemorySize)
        {
            World.EnterGame("LivingRoom", systemMemorySize);
            Player.Wait(10);
            Player.Drag(666, 576, 493, 518, 1);          // hide in the clock
            Player.Wait(0.5f);
            UnityEngine.Random.seed = 1;                 // she picks LivingRoom.Right of the room's two victim doors
            Player.Tap(936, 88);                         // big boo: the victim flees right
            Player.Wait(3.2f);
            Player.Drag(512, 518, 963, 307, 0.5f);       // follow it through the door

            List<(float x, string anim)> followed = new();
            for (float t = 0; t < 4.5f; t += EngineHost.FrameTime)
            {
                Player.Wait(EngineHost.FrameTime);
                if (RoomsHandler.CurrentRoomName() == "HallwayNorth" && GameObject.Find("Victim(Clone)") != null)
                    followed.Add((At("Victim(Clone)").x, World.Playing(GameObject.Find("Victim(Clone)").transform)));
            }
            return followed;
        }

        List<(float x, string anim)> route = FollowIntoTheHallway(1024);
        Assert.True(route[0].x < At("PathPointMiddle").x);                              // in from the left door
        Assert.Contains(route, r => r.anim.EndsWith("_Breathing") && Mathf.Abs(r.x - At("PathPointMiddle").x) < 0.1f);
        Assert.Equal(At("PathPointRight").x, route[route.Count - 1].x, 2);             // out at the right door

        Player.Drag(214, 499, 963, 307, 0.5f);           // on into the Kitchen
        Player.Wait(1.5f);
        Assert.Equal("Kitchen", RoomsHandler.CurrentRoomName());
        Assert.Equal(At("Spawner").x, At("Victim(Clone)").x, 2);
        Assert.EndsWith("_Breathing", World.Playing(GameObject.Find("Victim(Clone)").transform));

        route = FollowIntoTheHallway(256);               // a low-memory device loads no breathing: the victim runs on
        Assert.Equal(At("PathPointRight").x, route[route.Count - 1].x, 2);

        World.EnterGame("LivingRoom");                   // followed from the Nursery straight into the LivingRoom
        for (int i = 0; i < 3; i++) Player.Click(50, 38); // the force-victim button: woman, teenager, twins
        Player.Drag(666, 576, 61, 307, 0.5f);            // into the Nursery
        Player.Wait(12);
        Player.Tap(358, 192);                            // the rocking horse, then the bucket over it
        Player.Wait(12);
        UnityEngine.Random.seed = 1;                     // she picks Nursery.Right of the room's two victim doors
        Player.Tap(397, 653);
        Player.Wait(3.2f);
        Player.Drag(810, 497, 963, 307, 0.1f);           // after her at once, before she is out of view
        Player.Wait(1.5f);
        World.InOrder("Level \"Nursery\" placed", "Level \"LivingRoom\" placed", "Message \"Switched Room\"", "Message \"FadeToClear\" (1)");
        Assert.True(At("Victim(Clone)").x < At("LivingRoom.Left").x);                  // in beyond the left door ...
        Assert.EndsWith("_WalkingRight", World.Playing(GameObject.Find("Victim(Clone)").transform));  // ... to the spawner
    }

    // ------------------------------------------------------------------------------------------ spider, snake and lightning

    [Fact]
    public void SpiderDropsInAfterARoomSwitchAndAReleaseCutsItsRope()
    {
        World.EnterGame("LivingRoom");
        UnityEngine.Random.seed = 9;                     // the next roll is under the 10 % chance
        Player.Drag(666, 576, 963, 307, 0.5f);           // into the hallway
        Player.Wait(1.5f);
        GameObject spider = GameObject.Find("Spider");
        Assert.True(spider.GetComponent<LineRenderer>().enabled);
        Assert.True(spider.transform.Find("Animator").GetComponent<Renderer>().enabled);
        Assert.True(spider.GetComponent<Rigidbody2D>().isKinematic);

        float switched = TimeOf("Message \"Switched Room\"");
        while (spider.GetComponent<Rigidbody2D>().isKinematic && Time.time < switched + 11) Player.Wait(EngineHost.FrameTime);
        Assert.InRange(Time.time - switched, 3f, 10.1f);  // it drops after 3 to 10 s ...
        Assert.Equal("Spider_Idle", World.Playing(GameObject.Find("Spider").transform));
        Player.Wait(0.4f);
        Assert.True(spider.audio.isPlaying);
        Player.Wait(2);                                  // ... and hangs on its spring
        Vector3 hanging = spider.transform.position;
        Assert.True(hanging.y < 2f);

        Player.Hold(512 + 192 * hanging.x, 384 + 192 * hanging.y, 0.5f);   // picked, held, let go: the rope is cut
        Assert.Equal(1.15f, spider.transform.localScale.x, 2);                   // at its hold scale
        Assert.False(spider.GetComponent<SpringJoint2D>().enabled);
        Assert.False(spider.GetComponent<LineRenderer>().enabled);
        Assert.Equal("Spider_Press", World.Playing(GameObject.Find("Spider").transform));
        Player.Wait(1);
        Assert.True(spider.transform.position.y < hanging.y - 1);
    }

    [Fact]
    public void SnakeReactsInTurnScaringTheGhostFirst()
    {
        World.EnterGame("Closet");
        Player.Tap(282, 125);                            // a tap on the snake: the ghost's distant boo
        Player.Wait(1.5f);
        World.InOrder("Message \"BooButtonPressed\" (False)", "Message \"SmallBooFinished\"", "Message \"SnakeScare\"");
        Assert.Equal("Snake_ScareGhost", World.Playing(GameObject.Find("Snake").transform));
        Player.Wait(3);
        Assert.True(Vector2.Distance(At("Ghost"), At("SnakeFleeSpot")) < 0.1f);        // the ghost flees
        Player.Wait(5);
        Assert.True(Vector2.Distance(At("Ghost"), At("Closet.RightFinish")) < 0.2f);   // and comes back

        Player.Tap(282, 125);
        Player.Wait(1.5f);
        Assert.Equal(1, World.Count("Message \"NormalSnakeReaction\""));
        Assert.Equal("Snake_Reaction2", World.Playing(GameObject.Find("Snake").transform));
        Player.Wait(1.5f);
        Player.Tap(282, 125);
        Player.Wait(1.5f);
        Assert.Equal(2, World.Count("Message \"NormalSnakeReaction\""));
        Assert.Equal("Snake_Reaction", World.Playing(GameObject.Find("Snake").transform));
        Player.Wait(1.5f);
        Player.Tap(282, 125);                            // and round again
        Player.Wait(1.5f);
        Assert.Equal(2, World.Count("Message \"SnakeScare\""));
    }

    [Fact]
    public void LightningFlashesBoltsAndFlickersTheRoomLight()
    {
        World.EnterGame("LivingRoom");
        Camera light = GameObject.Find("LightCamera").GetComponent<Camera>();
        float baseRed = light.backgroundColor.r;
        MeshAnimator[] bolts = GameObject.Find("Window").GetComponentsInChildren<MeshAnimator>();
        float firstBolt = -1;
        while (firstBolt < 0 && Time.time < 8.5f + 31f)
        {
            Player.Wait(EngineHost.FrameTime);
            if (Array.Exists(bolts, b => b.IsPlaying)) firstBolt = Time.time;
        }
        Assert.InRange(firstBolt - TimeOf("Message \"Switched Room\""), 5f, 30.1f);
        float darkest = light.backgroundColor.r, brightest = darkest;
        while (Time.time < firstBolt + 0.6f)
        {
            Player.Wait(EngineHost.FrameTime);
            darkest = Mathf.Min(darkest, light.backgroundColor.r);
            brightest = Mathf.Max(brightest, light.backgroundColor.r);
        }
        Assert.True(darkest < 0.05f * baseRed);          // blacked out ...
        Assert.True(brightest > 3f * baseRed);           // ... then four times as bright
        Assert.Equal(baseRed, light.backgroundColor.r, 2);

        // Each switch to the room starts the flashes over: after three, one chain of flashes runs, not three.
        LightningContainer lightning = UnityEngine.Object.FindObjectOfType<LightningContainer>();
        lightning.minInterval = lightning.maxInterval = 1;
        for (int i = 0; i < 3; i++)
        {
            RoomsHandler.SwitchRoom(RoomsHandler.GetCurrentRoom());
            Player.Wait(0.3f);
        }
        int blackouts = 0;
        bool dark = false;
        for (float t = 0; t < 2.8f; t += EngineHost.FrameTime)
        {
            Player.Wait(EngineHost.FrameTime);
            if (!dark && light.backgroundColor.r < 0.05f * baseRed) blackouts++;
            dark = light.backgroundColor.r < 0.05f * baseRed;
        }
        Assert.Equal(2, blackouts);                      // 1 s apart, after 0.45 s of flashing
    }

    // ------------------------------------------------------------------------------------------ the session end, the reset and the debug tools

    [Fact]
    public void LastVictimGoneEndsTheSessionInTheNextNormalRoom()
    {
        World.EnterGame("LivingRoom");
        foreach (string victim in new[] { "boy", "oldman", "teenager", "twins" })   // chased out before
            RoomsHandler.SetVictimsInRooms(null, victim, "LivingRoom");
        Assert.False(RoomsHandler.sessionEnding);
        Player.Wait(10);                                 // the last one comes in
        Player.Drag(666, 576, 493, 518, 1);              // hide in the clock, lure it to the sofa, big boo
        Player.Tap(531, 182);
        Player.Wait(6);
        Player.Tap(936, 88);
        Player.Wait(10);
        Assert.Equal(1, World.Count("Message \"VictimLeftScreen\" (woman)"));
        Assert.True(RoomsHandler.sessionEnding);

        Player.Drag(512, 518, 963, 307, 0.5f);           // out to the hallway: not a normal room
        Player.Wait(4);
        Assert.Equal(0, World.Count("Message \"EndAllThings\""));
        Player.Drag(214, 499, 61, 307, 0.5f);            // back into the LivingRoom
        Player.Wait(2);
        World.InOrder("Message \"Switched Room\"", "Message \"EndAllThings\"", "Message \"GhostAsleep\"");
        Assert.Equal(2, World.Count("Level \"LivingRoom\" placed"));
        GameObject end = GameObject.Find("SessionEnd(Clone)");
        Assert.Equal(new Vector3(-6, 0, -2.5f), end.transform.position);
        Assert.True(end.GetComponent<Animation>().isPlaying);
        Assert.True(GameObject.Find("Ghost").GetComponent<TouchInputParser>().touchBusy);
    }

    [Fact]
    public void ResetButtonStartsANewSessionInItsStartRoom()
    {
        World.EnterGame("LivingRoom");
        foreach (string victim in DecompressionHandler.GetVictimsLoadDict().Keys)
            RoomsHandler.SetVictimsInRooms(null, victim, "LivingRoom");
        Player.Drag(666, 576, 963, 307, 0.5f);           // out to the hallway and back in: the session ends
        Player.Wait(4);
        Player.Drag(214, 499, 61, 307, 0.5f);
        Player.Wait(4);
        Assert.Equal(1, World.Count("Message \"GhostAsleep\""));

        Player.Tap(512, 230);                            // the reset button, slid in at (0, -0.8)
        Player.Wait(1);
        Assert.Equal(1, World.Count("Level \"Base\" placed"));
        Assert.True(RoomsHandler.wasReset);
        Assert.False(RoomsHandler.sessionEnding);
        Assert.Equal("HallwayNorth", RoomsHandler.StartRoom);
        Assert.Empty(RoomsHandler.LoadedRooms);
        Player.Wait(1.5f);
        float loadedAfterFade = TimeOf("Level \"Base\" placed", after: "GhostAsleep") - TimeOf("Message \"FadeToBlack\" (1)", after: "GhostAsleep");
        Assert.InRange(loadedAfterFade, 1.09f, 1.2f);
        Assert.Equal("HallwayNorth", RoomsHandler.CurrentRoomName());
        Assert.Equal(2, World.Count("Level \"HallwayNorth\" placed"));
        Player.Tap(936, 88);                             // no victim yet in the new session: a small boo
        Assert.Equal(0, World.Count("Exception"));
        Assert.Equal(1, World.Count("Message \"SmallBoo\""));
    }

    [Fact]
    public void DebugToolsForceTheVictimPrintTheMessageTableAndWalk()
    {
        World.EnterGame("LivingRoom");
        World.InOrder("Level \"Base\" placed", "=== Messenger event table: ", "\"Spawn\" (GameObject): GhostContainer.UpdateScareArea on Ghost");
        Player.Click(50, 38);                            // the current-victim button twice: the third name
        Player.Click(50, 38);
        Player.Drag(666, 576, 963, 307, 0.5f);           // out to the hallway and back in: the spawner chooses again
        float walkerX = At("Walker").x;
        Player.Wait(4);
        Assert.Equal(walkerX + 0.4f, At("Walker").x, 3);  // 0.1 a second to the right
        Player.Drag(214, 499, 61, 307, 0.5f);
        Player.Wait(8);
        Assert.Equal(1, World.Count("victim start: teenager"));
    }

    [Fact]
    public void VictimChasedThreeTimesLeavesForGoodAndTheDebugNextVictimComes()
    {
        World.EnterGame("LivingRoom");
        for (int i = 0; i < 3; i++) Player.Click(150, 38);           // the next-victim button: woman, teenager, twins
        Player.Wait(12);                                             // the woman comes in
        void DragGhost(float x, float y)
        {
            Vector3 ghost = At("Ghost");
            Player.Drag(512 + 192 * ghost.x, 384 + 192 * ghost.y, 512 + 192 * x, 384 + 192 * y, 0.5f);
        }
        void Chase(string hideIn, string door, string hallwayDoor)
        {
            DragGhost(At(hideIn).x, At(hideIn).y);                   // hide, then a big boo: she flees to her door
            Player.Wait(0.5f);
            UnityEngine.Random.seed = 1;                             // in the LivingRoom she picks its right door
            Player.Tap(936, 88);
            Player.Wait(4);
            DragGhost(At(door).x, 0);                                // followed into the hallway, she runs its path ...
            Player.Wait(4.5f);
            DragGhost(At(hallwayDoor).x, 0);                         // ... and on into a room without path points
            Player.Wait(1.3f);
            DragGhost(At("Ghost").x, 0.6f);                          // up, above her flashlight
            Player.Wait(0.3f);
        }
        Chase("Clock", "LivingRoom.Right", "HallwayNorth.Right");    // into the Kitchen
        Chase("Cupboard", "Kitchen.Left", "HallwayNorth.Left");      // into the LivingRoom
        Chase("Clock", "LivingRoom.Right", "HallwayNorth.Right");    // into the Kitchen: the third time she runs out
        Player.Wait(5);
        World.InOrder("victim start: woman", "Level \"Kitchen\" placed", "Level \"LivingRoom\" placed",
            "Level \"Kitchen\" placed", "Message \"Spawn\"", "victim start: twins");
        Assert.Equal(2, World.Count("victim start:"));
    }
}
