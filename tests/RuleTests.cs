// The rules the game rests on, each on a small setup placed as a scene would place it, on a fresh engine.
using System.Collections.Generic;
using System.Linq;
using Example;
using IxneTro;
using UnityEngine;
using Xunit;

public class RuleTests
{
    static void Fresh() => World.Reset();

    /// <summary>A script on an object that listens and hosts coroutines.</summary>
    class Probe : MonoBehaviour
    {
        /// <summary>
        /// NewProbe shares one list across probes, so every probe's calls land in a single ordered
        /// record, each tagged with the object's name.
        /// </summary>
        public List<string> heard;
        public void Hear(int n) => heard.Add(name + " " + n);
    }

    static Probe NewProbe(string name, List<string> heard)
    {
        Probe probe = new GameObject(name).AddComponent<Probe>();
        probe.heard = heard;
        return probe;
    }

    static void Frame() => EngineHost.Step(EngineHost.FrameTime);

    [Fact]
    public void MessengerCallsLiveListenersInOrderAndRefusesOtherSignatures()
    {
        Fresh();
        List<string> heard = new();
        Probe doomed = NewProbe("Doomed", heard), last = NewProbe("Last", heard);
        // It is added only from inside the first broadcast, so it is heard for 2 and 4 but not for
        // 1.
        Callback<int> late = n => heard.Add("late " + n);
        // The remove and add in the first listener happen on its first call only.
        bool first = true;
        Messenger.AddListener<int>("Ping", n =>
        {
            heard.Add("first " + n);
            if (!first) return;
            first = false;
            Messenger.RemoveListener<int>("Ping", last.Hear);   // an equal delegate, not the one added
            Messenger.AddListener("Ping", late);
        });
        Messenger.AddListener<int>("Ping", doomed.Hear);
        Messenger.AddListener<int>("Ping", last.Hear);

        Messenger.Broadcast("Ping", 1);   // the listeners as they were when it began
        // Object.Destroy completes at the end of the frame, hence the Frame() before broadcasting
        // again. From then on the destroyed probe's listener is skipped.
        Object.Destroy(doomed.gameObject);
        Frame();
        Messenger.Broadcast("Ping", 2);
        Messenger.RemoveListener<int>("Ping", last.Hear);   // not there any more: nothing happens
        // A no-argument listener on a name holding int listeners is refused and logged as a
        // listener error.
        Messenger.AddListener("Ping", () => heard.Add("no arguments"));
        // A no-argument broadcast to int listeners logs an error and calls none of them.
        Messenger.Broadcast("Ping");
        Messenger.Broadcast("Nobody", 3);
        Messenger.Broadcast("Ping", 4);

        // Broadcast 1 reaches the three listeners registered at its start. Broadcast 2 finds
        // Doomed destroyed and Last removed, and reaches late. Broadcast 4 repeats 2.
        Assert.Equal(new[] { "first 1", "Doomed 1", "Last 1", "first 2", "late 2", "first 4", "late 4" }, heard);
        Assert.Contains("ERROR: Messenger: listener", World.Log);
        Assert.Contains("ERROR: Messenger: broadcast of \"Ping\" with (no arguments)", World.Log);
    }

    /// <summary>
    /// The TouchArea box spans -1 to 1 on both axes around the object at depth z. Releases are
    /// recorded as inside or outside.
    /// </summary>
    static TouchInputParser Parser(string name, float z, List<string> heard)
    {
        GameObject go = SceneKit.Obj(name, new Vector3(0, 0, z));
        SceneKit.Box(go, "TouchArea", new Vector2(-1, -1), new Vector2(2, 2));
        TouchInputParser parser = go.AddComponent<TouchInputParser>();
        parser.OnPick = (touch, inside) => heard.Add(name + " pick");
        parser.OnRelease = (touch, inside) => heard.Add(name + " release " + (inside ? "inside" : "outside"));
        parser.OnForceRelease = (touch, inside) => heard.Add(name + " force");
        return parser;
    }

    /// <summary>
    /// Clears the shared record first, so each result holds only the callbacks this gesture caused.
    /// </summary>
    static string Gesture(List<string> heard, System.Action gesture)
    {
        heard.Clear();
        gesture();
        return string.Join(", ", heard);
    }

    [Fact]
    public void TouchGoesToTheFrontParserUnlessOneOverridesOrIsBusy()
    {
        Fresh();
        SceneKit.Camera("Main Camera", new Vector3(0, 0, -10), 2f);
        List<string> heard = new();
        // Both areas cover the same spot, and Front at z -1 is nearer the camera at z -10 than
        // Back at 0.
        TouchInputParser front = Parser("Front", -1, heard), back = Parser("Back", 0, heard);

        // With no flags set, the nearer parser takes a tap that lands on both areas.
        Assert.Equal("Front pick, Front release inside", Gesture(heard, () => Player.Tap(512, 384)));
        back.overrideOtherTouches = true;
        // overrideOtherTouches lets the farther parser take the touch.
        Assert.Equal("Back pick, Back release inside", Gesture(heard, () => Player.Tap(512, 384)));
        back.touchBusy = true;
        // A busy parser is passed over even with override set.
        Assert.Equal("Front pick, Front release inside", Gesture(heard, () => Player.Tap(512, 384)));
        back.touchBusy = back.overrideOtherTouches = false;

        // ForceRelease between Began and Ended fires OnForceRelease, and the later Ended touch
        // brings no release callback.
        Assert.Equal("Front pick, Front force", Gesture(heard, () =>
        {
            EngineHost.SetTouches(new Touch(0, new Vector2(512, 384), Vector2.zero, EngineHost.FrameTime, TouchPhase.Began));
            Frame();
            front.ForceRelease();
            EngineHost.SetTouches(new Touch(0, new Vector2(512, 384), Vector2.zero, EngineHost.FrameTime, TouchPhase.Ended));
            Frame();
            EngineHost.SetTouches();
        }));
        Assert.False(front.IsTouching());
        // The drag ends at 900 px, off the area, so the release reports outside.
        Assert.Equal("Front pick, Front release outside", Gesture(heard, () => Player.Drag(512, 384, 900, 384, 0.3f)));
    }

    /// <summary>
    /// Both shapes are set: a square of side radiusOrSize whose lower-left corner is at offset, and
    /// a circle centred at offset with that radius. TestType picks which one is used.
    /// </summary>
    static CBArea Area(string name, Vector3 position, CBArea.AreaTestType type, Vector2 offset, float radiusOrSize)
    {
        CBArea area = SceneKit.Box(SceneKit.Obj(name, position), name, offset, new Vector2(radiusOrSize, radiusOrSize));
        area.TestType = type;
        area.radiusTestCircle = new Exts.Circle(offset, radiusOrSize);
        return area;
    }

    [Fact]
    public void AreasTestInWorldSpaceAndFollowTheirObject()
    {
        Fresh();
        // The box spans -1 to 1 on both axes, and the circle is centred at 0, 0.5 with radius 1.
        // Inner spans 3 to 3.5 by 0 to 0.5, and dot shares the circle's centre with radius 0.2.
        CBArea box = Area("Box", Vector3.zero, CBArea.AreaTestType.Box, new Vector2(-1, -1), 2);
        CBArea circle = Area("Circle", Vector3.zero, CBArea.AreaTestType.Radius, new Vector2(0, 0.5f), 1);
        CBArea inner = Area("Inner", new Vector3(3, 0), CBArea.AreaTestType.Box, Vector2.zero, 0.5f);
        CBArea dot = Area("Dot", Vector3.zero, CBArea.AreaTestType.Radius, new Vector2(0, 0.5f), 0.2f);

        Assert.True(box.Contains(new Vector3(1, 1)));   // edges belong to the box
        Assert.False(box.Contains(new Vector3(1.1f, 0)));
        // The point 0, 1.5 lies exactly on the rim and counts as inside, while 0, 1.6 is 1.1 from
        // the centre.
        Assert.True(circle.Contains(new Vector3(0, 1.5f)));
        Assert.False(circle.Contains(new Vector3(0, 1.6f)));
        Assert.True(circle.OverlapsCompletely(dot) && circle.Overlaps(dot) && !dot.OverlapsCompletely(circle));

        // Moved to 3, 0, the box spans 2 to 4 by -1 to 1, so every test reads the object's current
        // position.
        box.transform.position = new Vector3(3, 0, 0);
        Assert.True(box.Contains(new Vector3(3.9f, -0.9f)));
        Assert.False(box.Contains(Vector3.zero));
        Assert.Equal(new Vector2(3, 0), box.GetCenter());
        Assert.Equal(new Vector2(2, 0), box.GetLeft());
        Assert.Equal(new Vector2(4, 0), box.GetRight());
        Assert.Equal(new Vector2(3, 1), box.GetTop());
        Assert.Equal(new Vector2(-1, 0.5f), circle.GetLeft());
        Assert.Equal(new Vector2(0, 1.5f), circle.GetTop());
        // The circle still spans -1 to 1 in x, short of the box's left edge at 2.
        Assert.False(box.Overlaps(circle) || circle.Overlaps(box));
        Assert.True(box.Overlaps(inner) && box.OverlapsCompletely(inner) && !inner.OverlapsCompletely(box));

        circle.transform.position = new Vector3(1.2f, 0, 0);   // 0.8 from the box's left edge
        Assert.True(box.Overlaps(circle) && circle.Overlaps(box));
        circle.transform.position = new Vector3(3.5f, -0.5f, 0);   // centre inside, rim out
        // After the 0, 0.5 offset the circle's centre is 3.5, 0, and its rim reaches x 4.5, past
        // the box's edge at 4.
        Assert.False(box.OverlapsCompletely(circle));
        circle.transform.position = new Vector3(3, -0.5f, 0);   // exactly inside
        // Centred at 3, 0 with radius 1, the circle touches all four box edges, and those edges
        // count as inside.
        Assert.True(box.OverlapsCompletely(circle));
        // The box's corners are about 1.41 from the circle's centre, beyond its radius of 1.
        Assert.False(circle.OverlapsCompletely(box));
        inner.transform.position = new Vector3(10, 0, 0);
        Assert.False(box.Overlaps(inner));
    }

    [Fact]
    public void DepthHandlerForgetsBeingBehindWhatItNoLongerTouches()
    {
        Fresh();
        SceneKit.Camera("Main Camera", new Vector3(0, 0, -3), 2f);
        // Each area is a unit square centred on x, spanning x - 0.5 to x + 0.5. Only the vase and
        // the chair get the forced depth of -1.8.
        DepthHandler Handler(string name, float x, float? forcedDepth)
        {
            CBArea area = SceneKit.Box(SceneKit.Obj(name, new Vector3(x, 0, 0)), "DepthArea", new Vector2(-0.5f, -0.5f), Vector2.one);
            return forcedDepth == null ? new DepthHandler(area.transform, area, false, false)
                : new DepthHandler(area.transform, area, false, 0.05f, null, false, forcedDepth.Value, false);
        }
        // The ghost at 0.3 spans -0.2 to 0.8, so it overlaps the vase (-0.5 to 0.5) and the chair
        // (0 to 1).
        DepthHandler ghost = Handler("Ghost", 0.3f, null), vase = Handler("Vase", 0, -1.8f), chair = Handler("Chair", 0.5f, -1.8f);

        ghost.DepthCollide(ghost.myTransform.position);         // behind both: they are forced nearer the camera
        Assert.True(ghost.IsDepthAreaBehindOther(vase) && ghost.IsDepthAreaBehindOther(chair));
        ghost.myTransform.position = new Vector3(1.2f, 0, 0);   // off the vase, still on the chair
        ghost.DepthCollide(ghost.myTransform.position);
        // At 1.2 the ghost spans 0.7 to 1.7, clear of the vase, which ends at 0.5, so the next
        // DepthCollide drops the vase. It still overlaps the chair from 0.7 to 1.
        Assert.False(ghost.IsDepthAreaBehindOther(vase));
        Assert.True(ghost.IsDepthAreaBehindOther(chair));
    }

    [Fact]
    public void AnimateQueuedPlaysTheVariantsInTurnWithTheirLights()
    {
        Fresh();
        GameObject owner = SceneKit.Obj("Victim", Vector3.zero);
        MeshAnimator animator = SceneKit.Animator(owner, null, Art.Mat("Victim"));
        MatchingMeshAnimator light = SceneKit.Matching(owner, "_Light", Art.Mat("VictimLight"));
        List<MeshAnimationAsset> anims = new(), lights = new();
        foreach (string name in new[] { "Idle1", "Idle2", "Idle3" })
        {
            // The durations become 0.5, 1.5 and 2.5 s because the count grows with the list, and
            // each light lasts 1 s over 4 frames.
            anims.Add(Art.Anim(name, 0.5f + anims.Count, 4));
            lights.Add(Art.Anim(name + "_Light", 1f, 4));
        }
        AnimateQueued queued = new(anims, lights, null, owner.transform, false);

        List<string> played = new();
        for (int i = 0; i < 4; i++)
        {
            // Only the second call passes 2, and only its light is expected at frame 2. The fourth
            // call wraps back to Idle1.
            queued.Animate(i == 1 ? 2 : 0);
            played.Add(queued.AnimationToPlayName() + " " + queued.AnimationToPlayDuration() + " " + light.myMeshanimator.Animation.name + " @" + light.myMeshanimator.Frame);
            Assert.True(animator.IsPlaying && light.myMeshanimator.IsPlaying);
            Assert.Same(animator.Animation, anims[i % 3]);
        }
        Assert.Equal(new[] { "Idle1 0.5 Idle1_Light @0", "Idle2 1.5 Idle2_Light @2", "Idle3 2.5 Idle3_Light @0", "Idle1 0.5 Idle1_Light @0" }, played);

        // An empty array and a null one behave alike: nothing plays, and the duration reports -1.
        foreach (AnimateQueued none in new[] { new AnimateQueued(new MeshAnimationAsset[0], owner.transform), new AnimateQueued((MeshAnimationAsset[])null, owner.transform) })
        {
            none.Animate();
            Assert.False(none.HasAnimationToPlay());
            Assert.Equal(-1, none.AnimationToPlayDuration());
        }
    }

    [Fact]
    public void MoveReachesItsExactTargetOrStopsWhenTold()
    {
        Fresh();
        Probe walker = NewProbe("Walker", new List<string>());
        List<Vector2> reached = new();
        Messenger.AddListener<Vector2>("Reached", reached.Add);
        // Reached is broadcast with the final point only, while OnSubGoalReached gets every point
        // in turn.
        Move move = new(walker.transform, 2, 1, 1, 1) { shouldSendReachedMessage = true };
        List<Vector2> subGoals = new();
        move.OnSubGoalReached = subGoals.Add;

        Vector2[] points = { new(1, 0.5f), new(2.3f, 0.2f) };
        walker.StartCoroutine(move.DoMove(points));
        // StartCoroutine runs the move up to its first yield at once, so it is moving before any
        // frame passes.
        Assert.True(move.IsMoving());
        Player.Wait(2);
        Assert.Equal(new Vector3(2.3f, 0.2f, 0), walker.transform.position);   // exactly, not nearly
        Assert.Equal(points, subGoals);
        Assert.Equal(new[] { points[1] }, reached);
        Assert.False(move.IsMoving());

        walker.StartCoroutine(move.DoMove(new Vector2[] { new(0, 0.2f) }));
        Player.Wait(0.5f);
        // Stopped half a second into the walk back, the walker stays short of both ends, and no
        // second Reached is sent.
        move.StopMoving();
        float x = walker.transform.position.x;
        Player.Wait(2);
        Assert.True(x > 0 && x < 2.3f);
        Assert.Equal(x, walker.transform.position.x);
        Assert.Single(reached);
        Assert.False(move.IsMoving());
    }

    static CRoom Room(string name, float baseLightLevel)
    {
        CRoom room = new GameObject(name).AddComponent<CRoom>();
        room.baseLightLevel = baseLightLevel;
        return room;
    }

    [Fact]
    public void SwitchingRoomsLightsTheRoomThenAnnouncesItBeforeAndAfter()
    {
        Fresh();
        new GameObject("LightCamera").AddComponent<Camera>().gameObject.AddComponent<LightCamera>();
        EngineHost.RegisterScene("Kitchen", () => Room("Kitchen", 0.8f));
        RoomsHandler.setupGame = true;   // Base is there
        List<string> heard = new();
        Messenger.AddListener<CRoom>("Pre Switch Room", room => heard.Add("pre " + room.name + " light " + room.GetLightLevel() + " current " + RoomsHandler.CurrentRoomName()));
        Messenger.AddListener("Switched Room", () => heard.Add("switched " + RoomsHandler.CurrentRoomName()));

        CRoom attic = Room("Attic", 0.4f);
        // A new room is taken up on the next frame, and Attic counts as neither a hallway nor a
        // normal room.
        Frame();
        Assert.False(RoomsHandler.IsHallway() || RoomsHandler.IsNormalRoom());
        Room("HallwayNorth", 1f);
        Frame();
        Assert.True(RoomsHandler.IsHallway() && !RoomsHandler.IsNormalRoom());
        attic.SetLightLevel(0.1f);
        // Attic's light was set to 0.1, yet the announcement reads 0.4, so the base level is
        // restored first. During Pre Switch Room the current room is still HallwayNorth.
        RoomsHandler.SwitchRoom(attic);
        Assert.Equal(new[] { "pre Attic light 0.4 current Attic", "switched Attic", "pre HallwayNorth light 1 current Attic",
            "switched HallwayNorth", "pre Attic light 0.4 current HallwayNorth", "switched Attic" }, heard);

        heard.Clear();
        LightCamera.EnableRender(false);   // a door fades out
        VirtualTouch.inputBusy = true;
        RoomsHandler.ForceLoadRoom("Kitchen");
        Player.Wait(0.2f);
        Assert.Equal(new[] { "pre Kitchen light 0.8 current Attic", "switched Kitchen" }, heard);
        // Attic is not among the loaded rooms afterwards.
        Assert.Equal(new[] { "HallwayNorth", "Kitchen" }, RoomsHandler.LoadedRooms.Keys.OrderBy(k => k));
        Assert.Same(RoomsHandler.LoadedRooms["Kitchen"], RoomsHandler.GetCurrentRoom());
        // The forced load clears inputBusy and turns the light camera back on, undoing the setup
        // above.
        Assert.True(RoomsHandler.IsNormalRoom() && !VirtualTouch.inputBusy);
        Assert.True(GameObject.Find("LightCamera").GetComponent<Camera>().enabled);
        Assert.DoesNotContain("ERROR", World.Log);
    }
}
