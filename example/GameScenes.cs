// The game scenes as the Unity scenes hold them: "Base" (what stays for the whole session: cameras, fade,
// the ghost, the boo button, music, spider, debug tools) and the rooms it loads additively: the "Attic"
// (tutorial), "HallwayNorth" (path points between its doors), the victim rooms "LivingRoom", "Nursery",
// "BedRoom" and "Kitchen", the "Closet" (the snake) and "StairsWest" (the dog). Each room's root is named as
// its scene and carries CRoom. Doors (name -> target room, where the ghost comes out; * = victim door):
//   Attic.Right* -> HallwayNorth.Up          (no way back up to the Attic)
//   HallwayNorth.Left* -> LivingRoom.Right   LivingRoom.Right* -> HallwayNorth.Left
//   HallwayNorth.Right* -> Kitchen.Left      Kitchen.Left* -> HallwayNorth.Right
//   HallwayNorth.Down -> StairsWest.Up       StairsWest.Up -> HallwayNorth.Down
//   LivingRoom.Left* -> Nursery.Right        Nursery.Right* -> LivingRoom.Left
//   Nursery.Left* -> BedRoom.Right           BedRoom.Right* -> Nursery.Left
//   Kitchen.Right -> Closet.Right            Closet.Right -> Kitchen.Right
// The game camera shows x -2.67..2.67, y -2..2 (orthographic size 2 at 1024 x 768): a world point (x, y)
// is at screen pixel (512 + 192 x, 384 + 192 y).
using UnityEngine;
using static Example.SceneKit;

namespace Example;

public static partial class Host
{
    static partial void RegisterGameScenes() => GameScenes.Register();
}

public static class GameScenes
{
    /// <summary>The victims' ground line in the rooms (their feet; their spawn point's y).</summary>
    const float Floor = -1.3f;

    public static void Register()
    {
        GamePrefabs.Build();
        EngineHost.RegisterScene("Base", PlaceBase);
        EngineHost.RegisterScene("Attic", () => RoomScene("Attic", 0.4f, PlaceAttic));
        EngineHost.RegisterScene("HallwayNorth", () => RoomScene("HallwayNorth", 1f, PlaceHallwayNorth));
        EngineHost.RegisterScene("LivingRoom", () => RoomScene("LivingRoom", 1f, PlaceLivingRoom));
        EngineHost.RegisterScene("Nursery", () => RoomScene("Nursery", 1f, PlaceNursery));
        EngineHost.RegisterScene("BedRoom", () => RoomScene("BedRoom", 0.9f, PlaceBedRoom));
        EngineHost.RegisterScene("Kitchen", () => RoomScene("Kitchen", 1f, PlaceKitchen));
        EngineHost.RegisterScene("Closet", () => RoomScene("Closet", 0.8f, PlaceCloset));
        EngineHost.RegisterScene("StairsWest", () => RoomScene("StairsWest", 0.9f, PlaceStairsWest));
    }

    // ---------------------------------------------------------------------------------------------- Base

    static void PlaceBase()
    {
        new GameObject("RoomsHandler").AddComponent<RoomsHandler>();

        Transform mainCamera = Camera("Main Camera", new Vector3(0, 0, -3), 2f).transform;
        Camera light = Camera("LightCamera", new Vector3(0, 0, -3), 2f, tag: "Camera");
        light.backgroundColor = new Color(0.5f, 0.45f, 0.4f, 1f);
        light.gameObject.AddComponent<LightCamera>();
        light.gameObject.AddComponent<CameraContainer>();

        // In front of the camera, following it: starts black (the menu faded out); the first room fades it clear.
        GameObject fade = Obj("FadeQuad", new Vector3(0, 0, -2.9f), mainCamera);
        Mesh(fade, GameArt.Box(20, 20), GameArt.Mat("FadeQuad"));
        FadeQuadContainer fadeQuad = fade.AddComponent<FadeQuadContainer>();
        fadeQuad.black = Color.black;
        fadeQuad.clear = new Color(0, 0, 0, 0);

        GameObject music = Obj("Music", Vector3.zero, tag: "MusicPlayer");
        Audio(music, GameArt.Clip("GameMusic", 90f), loop: true);
        music.AddComponent<RegularMusicContainer>();

        GameObject heartBeat = Obj("HeartBeat", Vector3.zero);
        Audio(heartBeat, GameArt.Clip("HeartBeat", 0.8f), loop: true);
        heartBeat.AddComponent<HeartBeatContainer>();

        new GameObject("PauseHandler").AddComponent<PauseHandler>();

        PlaceGhost();
        PlaceBooButton(mainCamera);
        PlaceSpider();

        // Debug tools of the build: the two force-victim buttons (top left), a walker, the message table.
        new GameObject("ForceVictimDebug").AddComponent<ForceVictimDebug>();
        GameObject walker = Obj("Walker", new Vector3(-2.5f, 1.85f, -1f));
        Mesh(walker, GameArt.Box(0.3f, 0.15f), GameArt.Mat("WalkerCloud"));
        Walker walk = walker.AddComponent<Walker>();
        walk.moveDir = Vector3.right;
        walk.moveSpeed = 0.1f;
        new GameObject("PrintContentsOfMessenger").AddComponent<PrintContentsOfMessenger>();
    }

    /// <summary>
    /// The ghost (tag "Player": the victims' discover animation looks for it): areas "TouchArea", "BooArea"
    /// (the victim's ScareArea must reach it), "CheckVisibilityArea" (hidden when an opaque object covers
    /// it) and "DepthArea"; a collider for the victims' flashlights; the camera zoom; "Animator" and
    /// "MatchingAnimatorLight"; swoosh, mouth and power-up sounds; the food particles.
    /// </summary>
    static void PlaceGhost()
    {
        GameObject ghost = Obj("Ghost", new Vector3(0.8f, 1f, -1.5f), tag: "Player");
        Animator(ghost, null, GameArt.Mat("Ghost"));
        Matching(ghost, "_Light", GameArt.LightMat("GhostLight")).transform.localPosition = new Vector3(0, 0, -0.01f);
        Box(ghost, "TouchArea", new Vector2(-0.45f, -0.45f), new Vector2(0.9f, 0.9f));
        Box(ghost, "BooArea", new Vector2(-0.9f, -0.9f), new Vector2(1.8f, 1.8f));
        Box(ghost, "CheckVisibilityArea", new Vector2(-0.15f, -0.15f), new Vector2(0.3f, 0.3f));
        Box(ghost, "DepthArea", new Vector2(-0.35f, -0.4f), new Vector2(0.7f, 0.3f));
        ghost.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        ghost.AddComponent<TouchInputParser>();
        ghost.AddComponent<ZoomOnBooCamera>();

        AudioSource swoosh = Audio(Obj("SwooshAudio", ghost.transform.position, ghost.transform), GameArt.Clip("Swoosh", 2f), loop: true);
        AudioSource mouth = Audio(Obj("MouthAudio", ghost.transform.position, ghost.transform), GameArt.Clip("OpenMouth", 1f));
        AudioSource powerUp = Audio(Obj("PowerUpAudio", ghost.transform.position, ghost.transform), null);
        ParticleSystem Particles(string name)
        {
            GameObject go = Obj(name, ghost.transform.position, ghost.transform, tag: "Particles");
            return go.AddComponent<ParticleSystem>();
        }

        GhostContainer container = ghost.AddComponent<GhostContainer>();
        container.depthAreaTestName = "DepthArea";
        container.giggleAgainAfterTime = 8f;
        container.onHoldOffsetMax = 1f;
        container.scaleOnTouchSpeed = 10f;
        container.touchScale = new Vector3(1.25f, 1.25f, 1f);
        container.holdScale = new Vector3(1.1f, 1.1f, 1f);
        container.swooshVolumeRange = new Vector2(0f, 1f);
        container.swooshPitchRange = new Vector2(0.6f, 1.6f);
        container.swooshAudioSource = swoosh;
        container.openMouthAudioSource = mouth;
        container.powerUpAudioSource = powerUp;
        container.sodaFlySounds = GameArt.Clips("SodaFly", 2, 0.5f);
        container.creakingDoorClips = GameArt.Clips("DoorCreak", 2, 1f);
        container.peekOffSet = 0.2f;
        container.chiliFloatParticles = [Particles("ChiliFloatParticles")];
        container.plumFloatParticles = [Particles("PlumFloatParticles")];
        container.soapFloatParticles = [Particles("SoapFloatParticles")];
        container.bubbleBurstParticles = Particles("BubbleBurstParticles");
        container.sessionEndPrefab = GamePrefabs.SessionEnd;
    }

    /// <summary>
    /// On the camera, at the bottom right (EdgePosition): its start, loop and press animations per state, and
    /// the heartbeat.
    /// </summary>
    static void PlaceBooButton(Transform mainCamera)
    {
        GameObject button = Obj("BooButton", new Vector3(2.2f, -1.55f, -2.5f), mainCamera);
        Box(button, "TouchArea", new Vector2(-0.35f, -0.35f), new Vector2(0.7f, 0.7f));
        button.AddComponent<TouchInputParser>();
        Animator(button, null, GameArt.Mat("BooButton"));
        Audio(button, GameArt.Clip("BooButtonHeartBeat", 0.8f), loop: true);
        EdgePosition edge = button.AddComponent<EdgePosition>();
        edge.setInitPosOnStart = true;
        edge.Offset = new Vector3(20, 20, -2.5f);
        edge.verticalAlignment = EdgePosition.ScreenVerticalAlignment.BOTTOM;
        edge.horizontalAlignment = EdgePosition.ScreenHorizontalAlignment.RIGHT;

        Bounds box = GameArt.Box(0.7f, 0.7f);
        BooButtonContainer boo = button.AddComponent<BooButtonContainer>();
        boo.defaultStateStartAnimations = GameArt.Anims("BooButton", "DefaultStart", 0.4f, box);
        boo.defaultStateLoopAnimations = GameArt.Anims("BooButton", "DefaultLoop", 1.5f, box);
        boo.defaultStatePressAnimations = GameArt.Anims("BooButton", "DefaultPress", 0.4f, box);
        boo.mediumScareStateStartAnimations = GameArt.Anims("BooButton", "MediumStart", 0.4f, box);
        boo.mediumScareStateLoopAnimations = GameArt.Anims("BooButton", "MediumLoop", 1f, box);
        boo.mediumScareStatePressAnimations = GameArt.Anims("BooButton", "MediumPress", 0.4f, box);
        boo.largeScareStateStartAnimations = GameArt.Anims("BooButton", "LargeStart", 0.4f, box);
        boo.largeScareStateLoopAnimations = GameArt.Anims("BooButton", "LargeLoop", 0.6f, box);
        boo.largeScareStatePressAnimations = GameArt.Anims("BooButton", "LargePress", 0.4f, box);
    }

    /// <summary>
    /// Hangs hidden above the view on a spring to its web base; drops in some rooms (SpiderContainer decides).
    /// </summary>
    static void PlaceSpider()
    {
        GameObject spider = Obj("Spider", new Vector3(1.6f, 2.3f, -1.2f));
        Animator(spider, null, GameArt.Mat("Spider")).GetComponent<MeshRenderer>().enabled = false;
        Box(spider, "TouchArea", new Vector2(-0.25f, -0.25f), new Vector2(0.5f, 0.5f));
        spider.AddComponent<TouchInputParser>();
        Rigidbody2D body = spider.AddComponent<Rigidbody2D>();
        body.isKinematic = true;
        Transform webBase = Obj("WebBase", new Vector3(1.6f, 2.6f, -1.2f)).transform;
        SpringJoint2D spring = spider.AddComponent<SpringJoint2D>();
        spring.connectedAnchor = webBase.position;
        spring.distance = 1.2f;
        spring.frequency = 2f;
        spring.dampingRatio = 0.4f;
        LineRenderer web = spider.AddComponent<LineRenderer>();
        web.sharedMaterial = GameArt.Mat("SpiderWeb");
        Audio(spider, GameArt.Clip("SpiderDrop", 1.2f));

        SpiderContainer container = spider.AddComponent<SpiderContainer>();
        container.webBase = webBase;
        container.touchScale = new Vector3(1.3f, 1.3f, 1f);
        container.holdScale = new Vector3(1.15f, 1.15f, 1f);
        container.scaleBounceTime = 0.2f;
        container.idleAnimation = GameArt.Anim("Spider", "Idle", 1f, GameArt.Box(0.4f, 0.4f));
        container.pressAnimation = GameArt.Anim("Spider", "Press", 0.5f, GameArt.Box(0.4f, 0.4f));
    }

    // ---------------------------------------------------------------------------------------------- rooms

    /// <summary>
    /// A room scene: its root (named as the scene) with the temporary camera that stands in while the room is
    /// opened on its own, the room's camera (it hands over at each switch) and the edges the victim wanders
    /// between; then the room's own objects; CRoom last. (CRoom.Start switches to the room at once, so it
    /// comes after the room's other scripts, whose Start must have run before the switch's messages reach
    /// them.)
    /// </summary>
    static void RoomScene(string name, float baseLightLevel, System.Action<Transform> place)
    {
        Transform room = new GameObject(name).transform;

        Camera temp = Camera("TempCamera", new Vector3(0, 0, -3), 2f);
        temp.transform.parent = room;
        temp.gameObject.AddComponent<TempCameraContainer>();

        Camera roomCamera = Camera(name + "Camera", new Vector3(0, 0, -3), 2f, tag: "Camera");
        roomCamera.transform.parent = room;
        roomCamera.gameObject.AddComponent<RoomCameraContainer>();
        roomCamera.gameObject.AddComponent<CameraContainer>();

        Obj("EdgeLeft", new Vector3(-2f, Floor, 0), room, "EdgeLeft");
        Obj("EdgeRight", new Vector3(2f, Floor, 0), room, "EdgeRight");
        place(room);
        room.gameObject.AddComponent<CRoom>().baseLightLevel = baseLightLevel;
    }

    /// <summary>
    /// Where victims come in (its y is their ground: tag "SpawnPoint"). "Listen" waits 3.5 s, until the ghost
    /// has glided out of the door it came in by.
    /// </summary>
    static Spawner Spawner(Transform room, float x, int walkInChance = 100)
    {
        Spawner spawner = Obj("Spawner", new Vector3(x, Floor, 0), room, "SpawnPoint").AddComponent<Spawner>();
        spawner.victimPrefab = GamePrefabs.Victim;
        spawner.spawnVictims = true;
        spawner.walkInChance = walkInChance;
        spawner.listenDelay = 3.5f;
        return spawner;
    }

    static void BooPositions(Transform room, params Vector2[] positions)
    {
        foreach (Vector2 position in positions)
            Obj("BooPosition", new Vector3(position.x, position.y, 0), room, "BooPosition");
    }

    /// <summary>
    /// A door (pivot at its foot): "AreaForSwitchRoom" takes the released ghost through, the bigger
    /// "AreaForLerpColor" lights the "Highlight" while the ghost is dragged over it; "BehindDoor" is where
    /// the ghost glides before the fade. The ghost arrives through a door named "&lt;name&gt;" and glides to
    /// "&lt;name&gt;Finish".
    /// </summary>
    static DoorContainer Door(Transform room, string name, Vector3 position, string toRoom, string arriveAt,
        bool victimDoor, Vector3 finish, Vector2 size)
    {
        GameObject door = Obj(name, position, room, victimDoor ? "VictimDoor" : null);
        Mesh(Obj("Frame", position, door.transform), GameArt.Box(size.x, size.y, standing: true), GameArt.Mat("Door"));
        GameObject highlight = Obj("Highlight", position + new Vector3(0, 0, -0.01f), door.transform);
        Mesh(highlight, GameArt.Box(size.x, size.y, standing: true), GameArt.Mat("DoorHighlight"));
        Box(door, "AreaForSwitchRoom", new Vector2(-size.x / 2, 0), size);
        Box(door, "AreaForLerpColor", new Vector2(-size.x / 2 - 0.2f, -0.2f), size + new Vector2(0.4f, 0.4f));
        Obj(name + "Finish", finish, room);

        DoorContainer container = door.AddComponent<DoorContainer>();
        container.levelToLoad = toRoom;
        container.goToThisTransformName = arriveAt;
        container.fadeTime = 1f;
        container.lerpStartColor = new Color(1, 1, 1, 0);
        container.lerpEndColor = new Color(1, 1, 0.7f, 1);
        container.behindDoorTransform = Obj("BehindDoor", position + new Vector3(0, size.y / 2, 0.3f), door.transform).transform;
        container.lerpTransform = highlight.transform;
        return container;
    }

    static DoorContainer SideDoor(Transform room, string name, float x, string toRoom, string arriveAt, bool victimDoor) =>
        Door(room, name, new Vector3(x, Floor, 0), toRoom, arriveAt, victimDoor,
            new Vector3(x - Mathf.Sign(x) * 0.8f, 0.6f, 0), new Vector2(0.7f, 1.8f));

    /// <summary>
    /// A switchable object: "TouchArea" (box from its pivot), an optional "DepthArea" (its foot), an
    /// "Animator" showing its off/start/on/stop animations ("&lt;name&gt;_Off" ...), a "Sounds" child
    /// (CalterelEvents) holding its sounds, and interact spots on the floor where the victim uses it.
    /// </summary>
    static LureContainer Lure(Transform room, string name, Vector3 position, LureContainer.Interaction interaction,
        Vector2 touchCorner, Vector2 touchSize, params float[] spotXs)
    {
        GameObject lure = Obj(name, position, room);
        Bounds box = new(new Vector3(touchCorner.x + touchSize.x / 2, touchCorner.y + touchSize.y / 2, 0), touchSize);
        Animator(lure, null, GameArt.Mat(name));
        Box(lure, "TouchArea", touchCorner, touchSize);
        lure.AddComponent<TouchInputParser>();
        GameObject sounds = Obj("Sounds", position, lure.transform);
        sounds.AddComponent<CalterelEvents>();
        Audio(Obj("Sound", position, sounds.transform), GameArt.Clip(name + "Sound", 2f));

        LureContainer container = lure.AddComponent<LureContainer>();
        container.interaction = interaction;
        container.depthObject = false;
        container.scareOnLure = false;
        container.nervousDelay = 0.5f;
        container.startAnimations = GameArt.Anims(name, "Start", 0.4f, box);
        container.switchedOnAnimations = GameArt.Anims(name, "On", 1f, box);
        container.stopAnimations = GameArt.Anims(name, "Stop", 0.4f, box);
        container.switchedOffAnimations = GameArt.Anims(name, "Off", 1f, box);
        container.interactSpots = new Transform[spotXs.Length];
        for (int i = 0; i < spotXs.Length; i++)
            container.interactSpots[i] = Obj(name + "Spot" + (i + 1), new Vector3(spotXs[i], Floor, 0), lure.transform).transform;
        container.interactSpotsToTheRight = [];
        return container;
    }

    /// <summary>A grounded object the ghost and victims sort against (its foot is its "DepthArea").</summary>
    static void DepthArea(LureContainer lure, Vector2 corner, Vector2 size)
    {
        Box(lure.gameObject, "DepthArea", corner, size);
        lure.depthObject = true;
        lure.groundedObject = true;
    }

    /// <summary>
    /// A hiding spot: "CBArea" takes the released ghost, which glides to "GhostSpot" and hides; the
    /// "Animator" plays the reveal (ghost over it), hide, stop-reveal and reset animations.
    /// </summary>
    static HotSpotContainer HidingSpot(Transform room, string name, Vector3 position, Vector2 size, Vector3 ghostSpot,
        bool tutorial = false)
    {
        GameObject spot = Obj(name, position, room);
        Bounds box = GameArt.Box(size.x, size.y);
        Animator(spot, null, GameArt.Mat(name));
        Box(spot, "CBArea", -size / 2, size);
        Obj("GhostSpot", ghostSpot, spot.transform);
        HotSpotContainer hotSpot = spot.AddComponent<HotSpotContainer>();
        hotSpot.tutorialhotspot = tutorial;
        hotSpot.hideGhostStartAnimations = GameArt.Anims(name, "HideStart", 0.5f, box);
        hotSpot.hideGhostAnimations = GameArt.Anims(name, "Hide", 1.5f, box);
        hotSpot.resetAnimations = GameArt.Anims(name, "Reset", 1f, box);
        hotSpot.stopRevealAnimations = GameArt.Anims(name, "StopReveal", 0.4f, box);
        hotSpot.revealHotSpotAnimations = GameArt.Anims(name, "Reveal", 0.6f, box);
        hotSpot.revealMaxAnimations = GameArt.Anims(name, "RevealMax", 0.6f, box);
        return hotSpot;
    }

    /// <summary>A bowl: a pick makes its food under the finger and hands the drag over to it.</summary>
    static void Bowl(Transform room, string name, Vector3 position, GameObject food)
    {
        GameObject bowl = Obj(name, position, room);
        Bounds box = GameArt.Box(0.5f, 0.3f);
        Animator(bowl, null, GameArt.Mat(name));
        Box(bowl, "TouchArea", new Vector2(-0.3f, -0.2f), new Vector2(0.6f, 0.4f));
        bowl.AddComponent<TouchInputParser>();
        BowlContainer container = bowl.AddComponent<BowlContainer>();
        container.foodPrefab = food;
        container.idleAnimations = GameArt.Anims(name, "Idle", 2f, box);
        container.onAnimations = GameArt.Anims(name, "On", 0.5f, box);
    }

    /// <summary>A creature that answers a tap (a distant boo) and a dog treat: the snake and the dog.</summary>
    static SnakeContainer Creature(Transform room, string name, Vector3 position, string tag, bool scaresGhost,
        Vector3 fleeTo)
    {
        GameObject creature = Obj(name, position, room, tag);
        Bounds box = GameArt.Box(0.8f, 0.5f, standing: true);
        Animator(creature, null, GameArt.Mat(name));
        Box(creature, "TouchArea", new Vector2(-0.4f, 0), new Vector2(0.8f, 0.5f));
        creature.AddComponent<TouchInputParser>();
        ParticleSystem eatParticles = Obj("EatParticles", position + new Vector3(0, 0.4f, 0), creature.transform)
            .AddComponent<ParticleSystem>();
        eatParticles.loop = false;

        SnakeContainer container = creature.AddComponent<SnakeContainer>();
        container.idleAnimations = GameArt.Anims(name, "Idle", 2f, box);
        container.reactionAnimations = GameArt.Anims(name, "Reaction", 1.5f, box);
        container.reactionAnimations2 = scaresGhost ? GameArt.Anims(name, "Reaction2", 1.5f, box) : [];
        container.scareGhostAnimations = GameArt.Anims(name, "ScareGhost", 1.5f, box);
        container.intAnimations = GameArt.Anims(name, "Eat", 2f, box);
        container.intPart = eatParticles;
        container.postScareTransform = Obj(name + "FleeSpot", fleeTo, room).transform;
        return container;
    }

    // ---------------------------------------------------------------------------------------------- Attic

    /// <summary>
    /// The tutorial: dark until the lamp (left) is tapped; the chest hides the ghost; the first victim
    /// appears at the spawner, walks to "TutorialVictimSpot" once the ghost hides, and flees right to the
    /// hatch door (x 6.2); the camera pans to x 5 where the victim climbs down the hatch.
    /// </summary>
    static void PlaceAttic(Transform room)
    {
        Obj("AtticCamera", Vector3.zero, room).AddComponent<AtticCameraContainer>();
        Obj("GhostBound", new Vector3(0, 1.3f, 0), room, "GhostBound");
        Spawner(room, -1.6f, walkInChance: 0);
        BooPositions(room, new Vector2(-1.2f, -0.3f), new Vector2(1f, -0.3f), new Vector2(5f, 0f));

        GameObject lamp = Obj("TutorialLamp", new Vector3(-2.45f, Floor, -1f), room);
        Mesh(Obj("Lamp", lamp.transform.position, lamp.transform), GameArt.Box(0.4f, 1.2f, standing: true), GameArt.Mat("TutorialLamp"));
        Box(lamp, "TouchArea", new Vector2(-0.2f, 0), new Vector2(0.4f, 1.3f));
        lamp.AddComponent<TouchInputParser>();
        lamp.AddComponent<TutorialLampContainer>();

        HidingSpot(room, "Chest", new Vector3(1f, -0.9f, 0), new Vector2(1f, 0.8f), new Vector3(1f, -0.9f, 0), tutorial: true);
        Obj("TutorialThreshold", new Vector3(1.1f, Floor, 0), room, "TutorialThreshold");
        Obj("TutorialVictimSpot", new Vector3(1.5f, Floor, 0), room, "TutorialVictimSpot");

        GameObject hatch = Obj("RoofHatch", new Vector3(5.5f, 1.6f, -1f), room);
        Animator(hatch, null, GameArt.Mat("RoofHatch"));
        RoofHatchContainer roofHatch = hatch.AddComponent<RoofHatchContainer>();
        roofHatch.closeAnimations = GameArt.Anims("RoofHatch", "Close", 1f, GameArt.Box(1f, 0.4f));
        roofHatch.closedAnimations = GameArt.Anims("RoofHatch", "Closed", 1f, GameArt.Box(1f, 0.4f));

        GameObject climber = Obj("ClimbingVictim", new Vector3(5.5f, -0.8f, -1.2f), room);
        Animator(climber, null, GameArt.Mat("ClimbingVictim"));
        climber.AddComponent<ClimbingVictimContainer>();

        SideDoor(room, "Attic.Right", 6.2f, "HallwayNorth", "HallwayNorth.Up", victimDoor: true);
    }

    // ---------------------------------------------------------------------------------------------- HallwayNorth

    /// <summary>
    /// Doors left (LivingRoom), right (Kitchen), down (StairsWest); the ghost arrives from the Attic at "HallwayNorth.Up". A fleeing victim runs the path
    /// points from the door it came in by to the door it leaves by (off screen at both ends), panting in the
    /// middle.
    /// </summary>
    static void PlaceHallwayNorth(Transform room)
    {
        BooPositions(room, new Vector2(-1.2f, 0), new Vector2(1.2f, 0));
        DoorContainer left = SideDoor(room, "HallwayNorth.Left", -2.35f, "LivingRoom", "LivingRoom.Right", victimDoor: true);
        DoorContainer right = SideDoor(room, "HallwayNorth.Right", 2.35f, "Kitchen", "Kitchen.Left", victimDoor: true);
        // The hatch up to the Attic: the ghost comes down through it and does not go back up (the tutorial is over).
        Obj("HallwayNorth.Up", new Vector3(0, 0.6f, 0), room);
        Obj("HallwayNorth.UpFinish", new Vector3(0, 0.2f, 0), room);
        Door(room, "HallwayNorth.Down", new Vector3(-0.9f, -2f, 0), "StairsWest", "StairsWest.Up", false,
            new Vector3(-0.9f, -1.1f, 0), new Vector2(0.8f, 0.5f));

        PathPoint Point(string name, float x, DoorContainer door, bool panting = false)
        {
            PathPoint point = Obj(name, new Vector3(x, Floor, 0), room).AddComponent<PathPoint>();
            point.myDoor = door;
            point.pantingPoint = panting;
            return point;
        }
        PathPoint pointLeft = Point("PathPointLeft", -3.3f, left);
        PathPoint pointMiddle = Point("PathPointMiddle", 0f, null, panting: true);
        PathPoint pointRight = Point("PathPointRight", 3.3f, right);
        pointLeft.points = [pointMiddle];
        pointMiddle.points = [pointLeft, pointRight];
        pointRight.points = [pointMiddle];
    }

    // ---------------------------------------------------------------------------------------------- victim rooms
    // A victim loads the animations of the room it is in (VictimMetaData's list for the room's name), so each
    // room holds the objects whose interactions those animations play.

    /// <summary>
    /// Doors right to the hallway and left to the Nursery (both victims' doors). Floor: lamp (low switch), sofa,
    /// table in front; wall: portrait and vase (make nervous), curtains (swipe) with lightning behind, the clock to
    /// hide in; bowls of plums and soda; a plant in front that hides on a scare.
    /// </summary>
    static void PlaceLivingRoom(Transform room)
    {
        Spawner(room, -0.5f);
        BooPositions(room, new Vector2(-1.5f, 0.6f), new Vector2(0f, 0.7f), new Vector2(1.5f, 0.6f));
        SideDoor(room, "LivingRoom.Right", 2.35f, "HallwayNorth", "HallwayNorth.Left", victimDoor: true);
        SideDoor(room, "LivingRoom.Left", -2.35f, "Nursery", "Nursery.Right", victimDoor: true);

        LureContainer lamp = Lure(room, "Lamp", new Vector3(-1.65f, Floor, 0), LureContainer.Interaction.LOW,
            new Vector2(-0.25f, 0.3f), new Vector2(0.5f, 1f), -1.35f);
        lamp.affectLightLevel = 0.5f;

        LureContainer sofa = Lure(room, "Sofa", new Vector3(0.1f, Floor, 0), LureContainer.Interaction.SIT,
            new Vector2(-0.5f, 0), new Vector2(1f, 0.5f), 0.1f);
        sofa.riseAfterSeconds = 6f;
        DepthArea(sofa, new Vector2(-0.5f, 0), new Vector2(1f, 0.5f));

        LureContainer portrait = Lure(room, "Portrait", new Vector3(-0.95f, 0.9f, -1f), LureContainer.Interaction.NERVOSITY,
            new Vector2(-0.3f, -0.3f), new Vector2(0.6f, 0.6f));
        portrait.scareLevel = InteractiveObjectContainer.ScareLevel.MEDIUM;
        portrait.switchStateOnAnimationFinished = true;

        LureContainer vase = Lure(room, "Vase", new Vector3(0.8f, 0.1f, -1f), LureContainer.Interaction.NERVOSITY,
            new Vector2(-0.2f, 0), new Vector2(0.4f, 0.4f));
        vase.scareLevel = InteractiveObjectContainer.ScareLevel.SMALL;
        vase.switchStateOnAnimationFinished = true;

        LureContainer curtains = Lure(room, "Curtains", new Vector3(1.4f, 1f, -1f), LureContainer.Interaction.COSMETIC,
            new Vector2(-0.4f, -0.5f), new Vector2(0.8f, 1f));
        curtains.leftSwipeToTurnOnRightSwipeToTurnOff = true;
        curtains.gameObject.GetComponent<TouchInputParser>().TouchParseType = TouchInputParser.ParseType.Move;
        curtains.gameObject.AddComponent<TouchInputParser>().TouchParseType = TouchInputParser.ParseType.Release;

        GameObject window = Obj("Window", new Vector3(1.4f, 1f, -0.9f), room);
        Mesh(window, GameArt.Box(0.8f, 1f), GameArt.Mat("Window"));
        for (int i = 1; i <= 3; i++)
            Animator(window, GameArt.Anim("Lightning", "Bolt" + i, 0.3f, GameArt.Box(0.6f, 0.9f)), GameArt.Mat("Lightning"), "Bolt" + i);
        window.AddComponent<LightningContainer>();

        GameObject table = Obj("Table", new Vector3(-1f, -1.75f, 0), room);
        Mesh(Obj("TableTop", table.transform.position, table.transform), GameArt.Box(0.9f, 0.9f, standing: true), GameArt.Mat("Table"));
        Box(table, "DepthArea", new Vector2(-0.45f, 0), new Vector2(0.9f, 0.9f));
        DepthObjectContainer tableDepth = table.AddComponent<DepthObjectContainer>();
        tableDepth.boxName = "DepthArea";
        tableDepth.groundedObject = true;
        tableDepth.collisionThickness = 0.05f;

        HidingSpot(room, "Clock", new Vector3(-0.1f, 0.6f, -1f), new Vector2(0.7f, 0.7f), new Vector3(-0.1f, 0.6f, 0));

        GameObject plant = Obj("Plant", new Vector3(-2.5f, -2f, -2.3f), room, "HideOnScare");
        Mesh(plant, GameArt.Box(0.4f, 0.8f, standing: true), GameArt.Mat("Plant"));

        Bowl(room, "PlumBowl", new Vector3(-1.9f, -1.85f, -2f), GamePrefabs.Plum);
        Bowl(room, "SodaBowl", new Vector3(1f, -1.85f, -2f), GamePrefabs.Soda);
    }

    /// <summary>
    /// Doors right to the LivingRoom and left to the BedRoom (both victims' doors). Lamp (light switch), rocking
    /// horse, radio on a shelf (dance), a bucket above the horse that splashes a victim under it.
    /// </summary>
    static void PlaceNursery(Transform room)
    {
        Spawner(room, -0.2f);
        BooPositions(room, new Vector2(-1.2f, 0.6f), new Vector2(1.2f, 0.6f));
        SideDoor(room, "Nursery.Right", 2.35f, "LivingRoom", "LivingRoom.Left", victimDoor: true);
        SideDoor(room, "Nursery.Left", -2.35f, "BedRoom", "BedRoom.Right", victimDoor: true);

        LureContainer lamp = Lure(room, "NurseryLamp", new Vector3(-1.65f, Floor, 0), LureContainer.Interaction.SIMPLE_LURE,
            new Vector2(-0.25f, 0.3f), new Vector2(0.5f, 1f), -1.35f);
        lamp.affectLightLevel = 0.5f;

        LureContainer horse = Lure(room, "Horse", new Vector3(-0.6f, Floor, 0), LureContainer.Interaction.ADVANCED_ANIMATION,
            new Vector2(-0.3f, 0), new Vector2(0.6f, 0.6f), -0.6f);
        horse.advancedAnimationName = "RockingHorse";

        LureContainer radio = Lure(room, "Radio", new Vector3(0.7f, 0.35f, -1f), LureContainer.Interaction.DANCE,
            new Vector2(-0.2f, 0), new Vector2(0.4f, 0.3f), 0.7f);
        radio.interactTime = 6f;

        LureContainer bucket = Lure(room, "Bucket", new Vector3(-0.6f, 1.2f, -1.1f), LureContainer.Interaction.BUCKET,
            new Vector2(-0.25f, 0), new Vector2(0.5f, 0.4f));
        bucket.bucketSplashAreaName = "SplashArea";
        bucket.scareLevel = InteractiveObjectContainer.ScareLevel.MEDIUM;
        Box(bucket.gameObject, "SplashArea", new Vector2(-0.45f, -2.6f), new Vector2(0.9f, 2.6f));
    }

    /// <summary>Door right to the Nursery (the victims' door). The bed and a bedside lamp (low switch).</summary>
    static void PlaceBedRoom(Transform room)
    {
        Spawner(room, -0.2f);
        BooPositions(room, new Vector2(-1.2f, 0.6f), new Vector2(1.2f, 0.6f));
        SideDoor(room, "BedRoom.Right", 2.35f, "Nursery", "Nursery.Left", victimDoor: true);

        GameObject bed = Obj("Bed", new Vector3(-0.9f, Floor, 0), room);
        Bounds bedBox = GameArt.Box(1.2f, 0.5f, standing: true);
        Animator(bed, null, GameArt.Mat("Bed"));
        Box(bed, "TouchArea", new Vector2(-0.6f, 0.1f), new Vector2(1.2f, 0.9f));
        bed.AddComponent<TouchInputParser>();
        BedContainer bedContainer = bed.AddComponent<BedContainer>();
        bedContainer.switchedOnAnimations = GameArt.Anims("Bed", "Made", 1f, bedBox);
        bedContainer.switchedOffAnimations = GameArt.Anims("Bed", "Messy", 1f, bedBox);
        bedContainer.interactSpots = [Obj("BedSpot1", new Vector3(-0.9f, Floor, 0), bed.transform).transform];
        bedContainer.interactSpotsToTheRight = [];
        bedContainer.nervousDelay = 0.5f;
        bedContainer.riseAfterSeconds = 4f;
        bedContainer.scareOnLure = false;

        LureContainer lamp = Lure(room, "BedsideLamp", new Vector3(0.4f, -0.9f, -1f), LureContainer.Interaction.LOW,
            new Vector2(-0.25f, 0), new Vector2(0.5f, 0.6f), 0.4f);
        lamp.affectLightLevel = 0.4f;
    }

    /// <summary>
    /// Door left to the hallway (the victims' door), right to the Closet. Sink (washing hands), chair (sits
    /// sideways), lamp (light switch), the cupboard to hide in, a bowl of chili.
    /// </summary>
    static void PlaceKitchen(Transform room)
    {
        Spawner(room, -0.6f);
        BooPositions(room, new Vector2(-1.2f, 0.6f), new Vector2(1.2f, 0.6f));
        SideDoor(room, "Kitchen.Left", -2.35f, "HallwayNorth", "HallwayNorth.Right", victimDoor: true);
        SideDoor(room, "Kitchen.Right", 2.35f, "Closet", "Closet.Right", victimDoor: false);

        LureContainer sink = Lure(room, "Sink", new Vector3(0.3f, Floor, 0), LureContainer.Interaction.LOOPING,
            new Vector2(-0.3f, 0.45f), new Vector2(0.6f, 0.45f), 0.3f);
        sink.interactTime = 4f;

        LureContainer chair = Lure(room, "Chair", new Vector3(1.4f, Floor, 0), LureContainer.Interaction.SIT_PROFILE,
            new Vector2(-0.3f, 0), new Vector2(0.6f, 0.6f), 1.4f);
        chair.riseAfterSeconds = 6f;

        LureContainer lamp = Lure(room, "KitchenLamp", new Vector3(-1.5f, 1.3f, -1f), LureContainer.Interaction.SIMPLE_LURE,
            new Vector2(-0.25f, -0.3f), new Vector2(0.5f, 0.5f), -1.5f);
        lamp.affectLightLevel = 0.5f;

        HidingSpot(room, "Cupboard", new Vector3(-1.4f, 0.3f, -1f), new Vector2(0.7f, 0.7f), new Vector3(-1.4f, 0.3f, 0));
        Bowl(room, "ChiliBowl", new Vector3(-1f, -1.85f, -2f), GamePrefabs.Chili);
    }

    // ---------------------------------------------------------------------------------------------- Closet

    /// <summary>No victims come here: the snake under the shelf (a tap on it boos from afar; every third time
    /// it scares the ghost out, which comes back through Closet.Right) and a bowl of soda.</summary>
    static void PlaceCloset(Transform room)
    {
        Obj("GhostBound", new Vector3(-2.4f, 0, 0), room, "GhostBound");
        BooPositions(room, new Vector2(-1f, -0.2f), new Vector2(1f, -0.2f));
        SideDoor(room, "Closet.Right", 2.35f, "Kitchen", "Kitchen.Right", victimDoor: false);
        Creature(room, "Snake", new Vector3(-1.2f, -1.6f, -1.5f), null, scaresGhost: true, fleeTo: new Vector3(-2.4f, 1.6f, 0));
        Bowl(room, "SodaBowl", new Vector3(1.2f, -1.85f, -2f), GamePrefabs.Soda);
    }

    // ---------------------------------------------------------------------------------------------- StairsWest

    /// <summary>The stairs (a hallway without path points) where the dog takes the food held out to it.</summary>
    static void PlaceStairsWest(Transform room)
    {
        BooPositions(room, new Vector2(-1f, 0.3f), new Vector2(1f, 0.3f));
        Door(room, "StairsWest.Up", new Vector3(-1.8f, 0.2f, 0), "HallwayNorth", "HallwayNorth.Down", false,
            new Vector3(-1.2f, 0.3f, 0), new Vector2(0.8f, 1.4f));
        Creature(room, "Dog", new Vector3(1f, Floor, -1.5f), "Dog", scaresGhost: false, fleeTo: new Vector3(-2f, 1f, 0));
        Bowl(room, "ChiliBowl", new Vector3(-0.6f, -1.85f, -2f), GamePrefabs.Chili);
    }
}
