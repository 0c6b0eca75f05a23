// The menu scenes "Intro" (the first scene of the build) and "Start" (where the back key returns to), placed
// as the Unity scenes hold them: objects, components and inspector values. The screen shows the title chase
// (old man, woman, twins, boy and the ghost), the logo and play button that slide in, and the for-parents
// and settings buttons in the top corners.
using IxneTro;
using UnityEngine;
using static Example.SceneKit;

namespace Example;

public static class MenuScenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("Intro", () => { PlaceDecompressionHandler(); PlaceMenu(); });
        EngineHost.RegisterScene("Start", PlaceMenu);
    }

    /// <summary>Kept across loads (DontDestroyOnLoad in its Awake): looks for and unpacks the victim bundles.</summary>
    static void PlaceDecompressionHandler() => new GameObject("DecompressionHandler").AddComponent<DecompressionHandler>();

    static void PlaceMenu()
    {
        Camera("Main Camera", new Vector3(0, 0, -10), 4f);

        // White-screen callback target and the resume that makes the menu re-read its settings.
        new GameObject("PauseHandler").AddComponent<PauseHandler>();

        GameObject fade = Obj("FadeQuad", new Vector3(0, 0, -5));
        Mesh(fade, new Bounds(Vector3.zero, new Vector3(20, 20, 0)), Art.Mat("FadeQuad")).enabled = false;
        FadeQuadContainer fadeQuad = fade.AddComponent<FadeQuadContainer>();
        fadeQuad.black = Color.black;
        fadeQuad.clear = new Color(0, 0, 0, 0);

        GameObject music = Obj("MenuMusic", Vector3.zero);
        Audio(music, Art.Clip("MenuMusic", 60f), loop: true);
        music.AddComponent<MenuMusicContainer>();

        new GameObject("CrossPromo").AddComponent<CrossPromoContainer>();

        // Logo and play button wait off screen and slide to x = 0 after the ghost's intro.
        GameObject logo = Obj("Logo", new Vector3(-8f, 2f, -1f));
        Mesh(logo, new Bounds(Vector3.zero, new Vector3(5f, 2f, 0)), Art.Mat("Logo"));

        GameObject play = Button("PlayButton", new Vector3(8f, -2.2f, -1f), new Vector2(2f, 1.2f), 0.6f);
        play.AddComponent<StartButtonContainer>().LevelToLoad = "Base";

        GameObject forParents = Button("ForParentsButton", new Vector3(-4.4f, 3.3f, -1f), new Vector2(1.2f, 0.8f), 0.4f);
        forParents.AddComponent<ForParentsButtonContainer>();

        GameObject settings = Button("SettingsButton", new Vector3(4.4f, 3.3f, -1f), new Vector2(1.2f, 0.8f), 0.4f);
        settings.AddComponent<AndroidSettingsButtonContainer>();
        foreach (GameObject button in new[] { play, forParents, settings })
        {
            ButtonContainer container = button.GetComponent<ButtonContainer>();
            container.testMA = button.GetComponentInChildren<MeshAnimator>();
            container.testAnim = container.testMA.Animation;
        }

        // The title ghost: an "Animator" child for its animations and a cover that fades out as it appears.
        GameObject ghost = Obj("IntroGhost", new Vector3(2.5f, 0.5f, -1.5f));
        Animator(ghost, null, Art.Mat("IntroGhost"));
        GameObject ghostFade = Obj("Fade", ghost.transform.position, ghost.transform);
        MeshRenderer ghostFadeRenderer = Mesh(ghostFade, Art.GhostBox, Art.Mat("IntroGhostFade"));
        ghost.AddComponent<GhostIntroAnimatorContainer>();

        // The progress strip stepped while the victims' intro animations load.
        GameObject loader = Obj("Loader", new Vector3(0f, -3.3f, -1f));
        loader.AddComponent<MeshFilter>();
        loader.AddComponent<MeshRenderer>().sharedMaterial = Art.Mat("Loader");
        MeshAnimator loaderAnimator = loader.AddComponent<MeshAnimator>();

        // The chased victim, with its light layer, and the spots the intro eases the pair to.
        GameObject victim = Obj("IntroVictim", new Vector3(-1.2f, -2f, -1f));
        Animator(victim, null, Art.Mat("IntroVictim"));
        Material light = Art.Mat("IntroVictimLight", "Hidden/Light Flat Color");
        light.SetFloat("_Intensity", 1f);
        Matching(victim, "_Light", light);
        VictimIntroAnimatorContainer intro = victim.AddComponent<VictimIntroAnimatorContainer>();
        intro.introGhostTransform = ghost.transform;
        intro.parentTransform = null;
        intro.playButtonTransform = play.transform;
        intro.logoTransform = logo.transform;
        intro.ghostGoalSpot = Obj("GhostGoalSpot", new Vector3(0.8f, -0.6f, -1.5f)).transform;
        intro.ghostStartSpot = Obj("GhostStartSpot", new Vector3(1.2f, -0.3f, -1.5f)).transform;
        intro.victimStartSpot = Obj("VictimStartSpot", new Vector3(-1.5f, -2f, -1f)).transform;
        intro.ghostFadeRenderer = ghostFadeRenderer;
        intro.introFadeColor = Color.white;
        intro.loaderAsset = Art.Anim("Loader", 1f, 8, new Bounds(Vector3.zero, new Vector3(3f, 0.2f, 0)));
        intro.loaderAnimator = loaderAnimator;
        intro.ghostAcceleration = 4f;
        intro.playButtonSpeed = 1f;
        intro.firstScareDelay = 0.6f;
        intro.beforeRunDelay = 0.8f;
        intro.leftEdgeOffset = 0.8f;
        intro.bigScale = 2f;
        intro.oldManRunLeftTime = 2f;
        intro.oldManRunLeftSpeed = 3f;
        intro.oldManRunRightTime = 5f;
        intro.oldManRunRightSpeed = 4f;
        intro.oldManRunRightGhostDelay = 0.5f;
        intro.womanRunRightTime = 4f;
        intro.womanRunRightSpeed = 3.5f;
        intro.womanRunRightGhostDelay = 0.5f;
        intro.womanRunRightY = -1f;
        intro.womanRunRightScale = 1f;
        intro.twinsRunningLeftTime = 4.5f;
        intro.twinsRunningLeftSpeed = 3.5f;
        intro.twinsRunningLeftGhostDelay = 0.5f;
        intro.twinsRunningLeftY = -1.2f;
        intro.twinsRunningLeftScale = 0.9f;
        intro.boyRunningRightTime = 5f;
        intro.boyRunningRightSpeed = 4f;
        intro.boyRunningRightGhostDelay = 0.5f;
    }

    /// <summary>
    /// A menu button (its ButtonContainer is added by the caller): a touch area "TouchArea" of the given size
    /// around its pivot read by its TouchInputParser, a click sound, and an "Animator" child showing its press
    /// animation.
    /// </summary>
    static GameObject Button(string name, Vector3 position, Vector2 size, float pressDuration)
    {
        GameObject button = Obj(name, position);
        Box(button, "TouchArea", -size / 2, size);
        button.AddComponent<TouchInputParser>();
        Audio(button, Art.Clip("ButtonClick", 0.3f));
        Material material = Art.Mat(name);
        material.SetFloat("_Alpha", 1f);
        Animator(button, Art.Anim(name + "_Press", pressDuration, 8, new Bounds(Vector3.zero, size)), material);
        return button;
    }
}
