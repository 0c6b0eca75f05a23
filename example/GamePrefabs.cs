// The prefabs the game scripts instantiate, built as the project's prefab assets hold them: the victim
// (one for all victims; VictimMetaData.currentVictim tells it who it is), the victim that runs out of a
// door after its third chase, the foods of the bowls, and the session end with its restart prompt.
using UnityEngine;
using static Example.SceneKit;

namespace Example;

public static class GamePrefabs
{
    public static GameObject Victim, RunOutVictim, Plum, Chili, Soda;
    public static Transform SessionEnd;

    public static void Build()
    {
        RunOutVictim = EngineHost.BuildPrefab(BuildRunOutVictim);
        Victim = EngineHost.BuildPrefab(BuildVictim);
        Plum = EngineHost.BuildPrefab(() => BuildFood("Plum", FoodContainer.FoodType.PLUM));
        Chili = EngineHost.BuildPrefab(() => BuildFood("Chili", FoodContainer.FoodType.CHILI));
        Soda = EngineHost.BuildPrefab(() => BuildFood("Soda", FoodContainer.FoodType.SODA));
        SessionEnd = EngineHost.BuildPrefab(BuildSessionEnd).transform;
    }

    /// <summary>
    /// Pivot at the feet. Areas (world offsets from the pivot): "Default" (standing, also the touch area),
    /// "Sit", "SitProfile", "Sleep", "ScareArea" (the ghost's boo reaches it) and "DepthArea" (the feet).
    /// Children: "Animator", "MatchingAnimatorLight" (its z sign says in front/behind), "MatchingAnimatorFace",
    /// "SitAudio", the sight trigger "Flashlight" (a box at head height on its right: the ghost inside it is
    /// spotted), the hint pointing at it, sweat and reaction particles, and the greet spots on each side (each
    /// with the spot the ghost flees to afterwards, out of the flashlight, as first child).
    /// </summary>
    static GameObject BuildVictim()
    {
        GameObject victim = Obj("Victim", Vector3.zero, tag: "Victim");
        MeshRenderer body = Animator(victim, null, GameArt.Mat("Victim")).GetComponent<MeshRenderer>();
        Matching(victim, "_Light", GameArt.LightMat("VictimLight")).transform.localPosition = new Vector3(0, 0, -0.01f);
        Matching(victim, "_Face", GameArt.Mat("VictimFace")).transform.localPosition = new Vector3(0, 0, -0.02f);

        Box(victim, "Default", new Vector2(-0.4f, 0), new Vector2(0.8f, 1.5f));
        Box(victim, "Sit", new Vector2(-0.4f, 0), new Vector2(0.8f, 1.1f));
        Box(victim, "SitProfile", new Vector2(-0.45f, 0), new Vector2(0.9f, 1.1f));
        Box(victim, "Sleep", new Vector2(-0.75f, 0), new Vector2(1.5f, 0.6f));
        Box(victim, "ScareArea", new Vector2(-0.4f, 0), new Vector2(0.8f, 1.5f));
        Box(victim, "DepthArea", new Vector2(-0.4f, 0), new Vector2(0.8f, 0.3f));
        victim.AddComponent<TouchInputParser>().touchAreaName = "Default";

        Audio(Obj("SitAudio", Vector3.zero, victim.transform), null);

        GameObject flashlight = Obj("Flashlight", Vector3.zero, victim.transform);
        BoxCollider2D sight = flashlight.AddComponent<BoxCollider2D>();
        sight.isTrigger = true;
        sight.center = new Vector2(1.1f, 1f);
        sight.size = new Vector2(1f, 0.4f);
        flashlight.AddComponent<VictimLightAnimatorContainer>();

        GameObject hint = Obj("InstructionAnimator", new Vector3(0, 0.75f, -0.1f), victim.transform);
        Animator(hint, null, GameArt.Mat("Hint")).GetComponent<MeshRenderer>().enabled = false;
        InstructionAnimatorContainer instruction = hint.AddComponent<InstructionAnimatorContainer>();
        instruction.animations = GameArt.Anims("Hint", "TapVictim", 1f, GameArt.Box(0.5f, 0.5f));
        instruction.mainAnimator = body;

        ParticleSystem sweat = Obj("SweatParticles", new Vector3(0, 1.4f, 0), victim.transform).AddComponent<ParticleSystem>();
        ParticleSystem react = Obj("ReactParticles", new Vector3(0, 1.5f, 0), victim.transform).AddComponent<ParticleSystem>();
        react.loop = false;
        react.duration = 1f;

        Transform greetLeft = Obj("GreetLeft", new Vector3(-1f, 0.9f, 0), victim.transform).transform;
        Transform leaveLeft = Obj("AfterGreetLeft", new Vector3(-1.3f, 2.4f, 0), greetLeft).transform;
        Transform greetRight = Obj("GreetRight", new Vector3(1f, 0.9f, 0), victim.transform).transform;
        Transform leaveRight = Obj("AfterGreetRight", new Vector3(1.3f, 2.4f, 0), greetRight).transform;

        VictimContainer container = victim.AddComponent<VictimContainer>();
        container.depthAreaTestName = "DepthArea";
        container.greetPositionLeft = greetLeft;
        container.greetPositionRight = greetRight;
        container.ghostLeavePositionLeft = leaveLeft;
        container.ghostLeavePositionRight = leaveRight;
        container.instructionAnimatorTransform = hint.transform;
        container.intentSounds = GameArt.Clips("VictimIntent", 2, 0.8f);
        container.edgeLeftTag = "EdgeLeft";
        container.edgeRightTag = "EdgeRight";
        container.spawnPointTag = "SpawnPoint";
        container.runOutPrefab = RunOutVictim.transform;
        container.rockingHorseOffset = 0.15f;
        container.sweatParticles = sweat;
        container.reactParticles = react;
        container.sitBedClip = GameArt.Clip("SitBed", 0.6f);
        container.sitSofaClip = GameArt.Clip("SitSofa", 0.6f);
        container.sitAudioDelay = 0.4f;
        container.sitSideAudioDelay = 0.4f;
        return victim;
    }

    /// <summary>Plays "&lt;victim&gt;_RunningLeft/Right" with its light layer while it runs out of view.</summary>
    static GameObject BuildRunOutVictim()
    {
        GameObject runOut = Obj("RunOutVictim", Vector3.zero);
        Animator(runOut, null, GameArt.Mat("RunOutVictim"));
        Matching(runOut, "_Light", GameArt.LightMat("RunOutVictimLight")).transform.localPosition = new Vector3(0, 0, -0.01f);
        runOut.AddComponent<RunOutOfDoorAnimatorContainer>();
        return runOut;
    }

    /// <summary>A food: dragged by its "TouchArea", eaten when its "FeedArea" holds the ghost (or the dog).</summary>
    static GameObject BuildFood(string name, FoodContainer.FoodType type)
    {
        GameObject food = Obj(name, Vector3.zero);
        Mesh(Obj("Sprite", Vector3.zero, food.transform), GameArt.Box(0.35f, 0.35f), GameArt.Mat(name));
        Box(food, "TouchArea", new Vector2(-0.25f, -0.25f), new Vector2(0.5f, 0.5f));
        Box(food, "FeedArea", new Vector2(-0.5f, -0.5f), new Vector2(1f, 1f));
        food.AddComponent<TouchInputParser>();
        FoodContainer container = food.AddComponent<FoodContainer>();
        container.foodType = type;
        container.moveSpeed = 8f;
        container.destinationReachedOffset = 0.15f;
        container.gravityScale = 1f;
        container.mass = 1f;
        container.scaleOnTouchSpeed = 10f;
        container.touchScale = new Vector3(1.3f, 1.3f, 1f);
        container.holdScale = new Vector3(1.15f, 1.15f, 1f);
        container.onHoldOffsetMax = 1f;
        return food;
    }

    /// <summary>
    /// Placed by the ghost at (-6, 0) when the session ends: its legacy Animation slides the sleeping ghost's
    /// bubble and the reset button in (the children sit where the slide ends). The button starts the next
    /// session in the hallway.
    /// </summary>
    static GameObject BuildSessionEnd()
    {
        GameObject end = Obj("SessionEnd", Vector3.zero);
        Animation slide = end.AddComponent<Animation>();
        slide.clip = new AnimationClip { name = "SessionEnd_SlideIn", length = 1.5f };
        end.AddComponent<RestartHolderContainer>();
        Mesh(Obj("SleepBubble", new Vector3(6f, 0.8f, 0), end.transform), GameArt.Box(1.6f, 0.8f), GameArt.Mat("SleepBubble"));

        GameObject button = Obj("ResetButton", new Vector3(6f, -0.8f, 0), end.transform);
        Box(button, "TouchArea", new Vector2(-0.5f, -0.3f), new Vector2(1f, 0.6f));
        button.AddComponent<TouchInputParser>();
        Audio(button, GameArt.Clip("ButtonClick", 0.3f));
        ResetButtonContainer reset = button.AddComponent<ResetButtonContainer>();
        reset.testMA = Animator(button, GameArt.Anim("ResetButton", "Press", 0.6f, GameArt.Box(1f, 0.6f)), GameArt.Mat("ResetButton"));
        reset.testAnim = reset.testMA.Animation;
        reset.levelToLoad = "Base";
        reset.startRoom = "HallwayNorth";
        reset.resetButton = true;
        return end;
    }
}
