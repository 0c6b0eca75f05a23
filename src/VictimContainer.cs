using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxneTro;

/// <summary>
/// Most animator fields stay null until their clips have been loaded. StartAnimationCoroutine
/// accepts a null animator and then times zero seconds, so a chain of PostAnimationDelegate calls
/// keeps moving even when a clip is missing.
/// </summary>
public class VictimContainer : Container {
    /// <summary>
    /// The state gates which messages take effect. For example, TryIdle returns early in SITTING,
    /// SLEEPING, SUPER_SCARED and WASHING_HANDS, and OnHiddenBoo returns early once the victim is
    /// OFF_SCREEN or SUPER_SCARED.
    /// </summary>
    enum VictimState {
        DEFAULT,
        SITTING,
        SUPER_SCARED,
        OFF_SCREEN,
        GREETING,
        SLEEPING,
        WALKING_IN,
        WASHING_HANDS,
        PANTING,
    }
    /// <summary>
    /// Signature of the setup methods stored in MakeAnimsDict. loadNow is true when they run from
    /// ResourcesLoading, and it lets their fallbacks load a substitute clip synchronously. The
    /// result tells whether a new animator was created.
    /// </summary>
    delegate bool MakeAnimateQueuedDelegate(bool loadNow);
    /// <summary>
    /// The directions MakeDirAnimation must find for success: SINGLE needs any one, VERTICAL needs
    /// away and towards, HORIZONTAL needs right and left, and ALL needs all four.
    /// </summary>
    enum RequireLoadAnims { SINGLE, HORIZONTAL, VERTICAL, ALL }
    /// <summary>
    /// Signature shared by the Walk* and Run* direction callbacks, so TryMoveAnimAgain can retry
    /// any of them one frame later.
    /// </summary>
    delegate void MoveAnimDelegate(float speedMultiplier);
    /// <summary>
    /// Bit flags, each a distinct power of two, so MakeDirAnimation can OR the directions it found
    /// into one value. For example, finding right and left gives 4 | 8 = 12.
    /// </summary>
    enum Direction {
        AWAY = 1,
        TOWARDS = 2,
        RIGHT = 4,
        LEFT = 8,
    }

    #region AnimationLoading

    /// <summary>
    /// Scratch output of the synchronous and asynchronous loaders. Each load resets it to null and
    /// then creates a fresh list. AddToLoadedAnimsDict stores that list object in the dictionary,
    /// so the next load does not overwrite the stored entries.
    /// </summary>
    private List<MeshAnimationAsset> _loadedAnimList;
    /// <summary>
    /// Parallel scratch lists for the light, face and nervous-face layers, filled by the same load
    /// as the base clip. The nervous-face list is never filled on low-memory devices.
    /// </summary>
    private List<MeshAnimationAsset> _loadedAnimList_Light, _loadedAnimList_Face, _loadedAnimList_FaceNervous;
    /// <summary>
    /// Names the async loader must not load again. It holds names loaded by LoadOnce or by the
    /// async loader itself, and on low-memory devices a fixed list of clips that are never loaded.
    /// UnloadRoomSpecificAnims removes the room names from it so they can be loaded again.
    /// </summary>
    private HashSet<string> skipAsyncLoadThese = new HashSet<string>();
    /// <summary>
    /// Base clips keyed by the animation name without the victim prefix, for example "Sit". Whether
    /// a key is present is what HasLoadedAnim, and so every LoadAnimationsQueueMethod wait, checks.
    /// The capacity is sized to the full name list.
    /// </summary>
    private Dictionary<string, List<MeshAnimationAsset>> loadedAnimsDict = new Dictionary<string, List<MeshAnimationAsset>>(VictimMetaData.animationNames.Length);
    private Dictionary<string, List<MeshAnimationAsset>> loadedAnimsDict_Light = new Dictionary<string, List<MeshAnimationAsset>>(VictimMetaData.animationNames.Length);
    private Dictionary<string, List<MeshAnimationAsset>> loadedAnimsDict_Face = new Dictionary<string, List<MeshAnimationAsset>>(VictimMetaData.animationNames.Length);
    private Dictionary<string, List<MeshAnimationAsset>> loadedAnimsDict_FaceNervous = new Dictionary<string, List<MeshAnimationAsset>>(VictimMetaData.animationNames.Length);
    /// <summary>
    /// One clip per direction: index 0 is away, 1 towards, 2 right and 3 left, filled by
    /// SetDirIndex. MakeDirAnimation allocates new arrays on every call, so arrays already handed
    /// to an earlier AnimateDependingOnDirection are not written again.
    /// </summary>
    private MeshAnimationAsset[] dirAnimations = new MeshAnimationAsset[4];
    private MeshAnimationAsset[] dirAnimations_Light = new MeshAnimationAsset[4];
    private MeshAnimationAsset[] dirAnimations_Face = new MeshAnimationAsset[4];
    private MeshAnimationAsset[] dirAnimations_FaceNervous = new MeshAnimationAsset[4];
    /// <summary>
    /// Maps the names that can be force-loaded at start to the setup method that builds their
    /// animators. The walking entries map to null: the lookup succeeds but nothing is called,
    /// because the walk animator is built separately.
    /// </summary>
    private Dictionary<string, MakeAnimateQueuedDelegate> MakeAnimsDict;
    /// <summary>
    /// Used as a stack by LoadResourcesAsync: the name added last is loaded next, ahead of the
    /// regular name sequence. InjectAnimationToLoadAsync adds entries only while a loader is
    /// running.
    /// </summary>
    private List<string> animsToLoadNextOverride = new List<string>();
    /// <summary>
    /// True while LoadResourcesAsync is running. It stops a second loader from starting, and it
    /// decides whether InjectAnimationToLoadAsync accepts names.
    /// </summary>
    private bool isAsyncLoadingAnims = false;
    /// <summary>
    /// Room name to the extra animation names the async loader loads after the base list. A room
    /// missing from this map gives a null array and so no room phase.
    /// </summary>
    private Dictionary<string, string[]> RoomSpecificAnimsDict = new Dictionary<string, string[]>() {
		{ "Nursery", VictimMetaData.nurseryAnimationNames },
		{ "BedRoom", VictimMetaData.bedRoomAnimationNames },
		{ "LivingRoom", VictimMetaData.livingRoomAnimationNames },
		{ "Kitchen", VictimMetaData.kitchenAnimationNames },
		{ "Toilet", VictimMetaData.toiletAnimationNames },
		{ "Attic", VictimMetaData.atticAnimationNames },
	};
    /// <summary>
    /// Static, so it is shared by all victims and survives this object's destruction. Once the
    /// first hint has been shown, later victims skip the first timer and can start the second.
    /// </summary>
    private static bool displayedHelp = false;
    /// <summary>
    /// Prefix of every resource path, for example victimName + "_Idle". It is also the key into the
    /// VictimMetaData tables and RoomsHandler records, so it must be set before any load.
    /// </summary>
    private string victimName;
    /// <summary>
    /// Request counter for LoadAnimationsQueueMethod. Each request remembers the value it set and
    /// runs its callback only if no later request has changed it since.
    /// </summary>
    private int loadAnimIndex;

    /// <summary>
    /// Synchronous loader for one animation name. It first tries the exact asset name. If that
    /// exists, it also loads the _Light and _Face layers, and _FaceNervous unless on a low-memory
    /// device, then returns. Otherwise it tries numbered variants _1, _2 and so on until one is
    /// missing or a limit stops it. The results are left in the _loadedAnimList fields for the
    /// caller.
    /// </summary>
    void GetAnimationFromResources(string loadAssetString, int limitAnims = 0, bool randomAnim = false) {
        // Clear all four scratch lists first, so a name with no assets leaves them null, and
        // AddToLoadedAnimsDict then records nothing for it.
        _loadedAnimList = null;
        _loadedAnimList_Light = null;
        _loadedAnimList_Face = null;
        _loadedAnimList_FaceNervous = null;

        bool animWasLoaded = GetAnimation(ref _loadedAnimList, loadAssetString);
        if (animWasLoaded) {
            GetAnimation(ref _loadedAnimList_Light, loadAssetString + "_Light");
            GetAnimation(ref _loadedAnimList_Face, loadAssetString + "_Face");
            if (!RoomsHandler.isLowMemoryDevice) {
                GetAnimation(ref _loadedAnimList_FaceNervous, loadAssetString + "_FaceNervous");
            }
            return;
        }
        // Numbered variants. A random start picks one big-scare variant. Unity's integer
        // Random.Range excludes its upper bound, so an amount of 4 gives a suffix from 1 to 3.
        string startWith = "_1";
        if (randomAnim) {
            int randomIndex = Random.Range(1, VictimMetaData.bigScareAmounts[victimName]);
            startWith = "_" + randomIndex;
        }
        string extLoadAssetString = loadAssetString + startWith;
        animWasLoaded = true;
        // i always holds the number of the next suffix. Trace with limitAnims 3: "_1" loads with
        // i=2, then "_2" with i=3, then "_3" with i=4, and 4 > 3 breaks, so three variants are
        // kept. A failed load sets animWasLoaded false, and the continue then ends the loop at the
        // condition check.
        for (int i = 2; animWasLoaded; i++) {
            animWasLoaded = GetAnimation(ref _loadedAnimList, extLoadAssetString);
            if (!animWasLoaded) {
                continue;
            }
            GetAnimation(ref _loadedAnimList_Light, extLoadAssetString + "_Light");
            GetAnimation(ref _loadedAnimList_Face, extLoadAssetString + "_Face");
            if (!RoomsHandler.isLowMemoryDevice) {
                GetAnimation(ref _loadedAnimList_FaceNervous, extLoadAssetString + "_FaceNervous");
            }
            extLoadAssetString = loadAssetString + "_" + i;
            // && binds tighter than ||, so this breaks when (low memory and i > 1), or (limitAnims
            // > 0 and i > limitAnims), or randomAnim. i starts at 2, so low-memory devices and
            // random loads keep exactly one variant.
            if (RoomsHandler.isLowMemoryDevice && i > 1 || (limitAnims > 0 && i > limitAnims || randomAnim)) {
                break;
            }
        }
    }

    /// <summary>
    /// Loads one asset path, adding the "_LowMem" suffix on low-memory devices. It appends the
    /// asset to the list, creating the list on first success, and returns whether the asset
    /// existed. On a miss the list is left untouched, and may stay null.
    /// </summary>
    bool GetAnimation(ref List<MeshAnimationAsset> animations, string loadAssetString) {
        MeshAnimationAsset afterLoadAnim = Resources.Load<MeshAnimationAsset>(loadAssetString + GetLowMemExtension());
        if (afterLoadAnim != null) {
            if (animations == null) animations = new List<MeshAnimationAsset>();
            animations.Add(afterLoadAnim);
            return true;
        }
        return false;
    }
    static string GetLowMemExtension() {
        return RoomsHandler.isLowMemoryDevice ? "_LowMem" : string.Empty;
    }
    /// <summary>
    /// Coroutine form of GetAnimationFromResources, with the same naming, layer and stopping rules.
    /// Each asset is requested with Resources.LoadAsync and the coroutine yields until that request
    /// completes. It writes the same scratch fields as the synchronous loader, so
    /// LoadResourcesAsync records them with AddToLoadedAnimsDict right after this finishes.
    /// </summary>
    IEnumerator<AsyncOperation> GetAnimationFromResourcesAsync(string loadAssetString, int limitAnims = 0, bool randomAnim = false) {
        _loadedAnimList = null;
        _loadedAnimList_Light = null;
        _loadedAnimList_Face = null;
        _loadedAnimList_FaceNervous = null;

        // request.asset is null when no asset exists at that path. FillList then returns false and
        // the numbered-variant branch runs.
        ResourceRequest request = Resources.LoadAsync(loadAssetString + GetLowMemExtension(), typeof(MeshAnimationAsset));
        yield return request;
        bool animWasLoaded = FillList(request.asset, ref _loadedAnimList);
        if (animWasLoaded) {
            string extLoadAssetStringExtra = loadAssetString + "_Light" + GetLowMemExtension();
            request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
            yield return request;
            FillList(request.asset, ref _loadedAnimList_Light);

            extLoadAssetStringExtra = loadAssetString + "_Face" + GetLowMemExtension();
            request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
            yield return request;
            FillList(request.asset, ref _loadedAnimList_Face);

            if (!RoomsHandler.isLowMemoryDevice) {
                extLoadAssetStringExtra = loadAssetString + "_FaceNervous" + GetLowMemExtension();
                request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
                yield return request;
                FillList(request.asset, ref _loadedAnimList_FaceNervous);
            }
        } else {
            // Same numbered-variant walk as the synchronous loader. Each variant waits for its
            // base request before its layer requests start.
            string startWith = "_1";
            if (randomAnim) {
                int randomIndex = Random.Range(1, VictimMetaData.bigScareAmounts[victimName]);
                startWith = "_" + randomIndex;
            }
            string extLoadAssetString = loadAssetString + startWith;
            animWasLoaded = true;
            for (int i = 2; animWasLoaded; i++) {
                request = Resources.LoadAsync(extLoadAssetString + GetLowMemExtension(), typeof(MeshAnimationAsset));
                yield return request;
                animWasLoaded = FillList(request.asset, ref _loadedAnimList);
                if (animWasLoaded) {
                    string extLoadAssetStringExtra = extLoadAssetString + "_Light" + GetLowMemExtension();
                    request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
                    yield return request;
                    FillList(request.asset, ref _loadedAnimList_Light);

                    extLoadAssetStringExtra = extLoadAssetString + "_Face" + GetLowMemExtension();
                    request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
                    yield return request;
                    FillList(request.asset, ref _loadedAnimList_Face);

                    if (!RoomsHandler.isLowMemoryDevice) {
                        extLoadAssetStringExtra = extLoadAssetString + "_FaceNervous" + GetLowMemExtension();
                        request = Resources.LoadAsync(extLoadAssetStringExtra, typeof(MeshAnimationAsset));
                        yield return request;
                        FillList(request.asset, ref _loadedAnimList_FaceNervous);
                    }

                    extLoadAssetString = loadAssetString + "_" + i;
                    // Same break rule as the synchronous loader: one variant on low memory or when
                    // random, limitAnims variants when a limit is set, otherwise every variant
                    // until the first missing one.
                    if (RoomsHandler.isLowMemoryDevice && i > 1 || (limitAnims > 0 && i > limitAnims || randomAnim)) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts the loaded object with as, so a missing asset or an asset of another type both count
    /// as not loaded. The list is created on the first clip.
    /// </summary>
    bool FillList(Object asset, ref List<MeshAnimationAsset> list) {
        MeshAnimationAsset afterLoadAnim = asset as MeshAnimationAsset;
        if (afterLoadAnim != null) {
            if (list == null) list = new List<MeshAnimationAsset>();
            list.Add(afterLoadAnim);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Synchronous setup run once from Start. It loads the clips the victim needs right away,
    /// builds their animators and then starts the async loader for everything else.
    /// InitMakeAnimsDict must come first because the force-load loop looks names up in it.
    /// victimName must be set before the first LoadOnce because every resource path starts with it.
    /// </summary>
    void ResourcesLoading(HashSet<string> animationsToForceLoad = null) {
        InitMakeAnimsDict();

        victimName = VictimMetaData.currentVictim;

        if (FadeQuadContainer.NeedsToFadeIn()) {
            Messenger.Broadcast<float>("FadeToClear", 1);
        }

        // Two slots per layer: index 0 holds the left discover clip and index 1 the right one.
        // They feed the relative-to-player greeting animator.
        MeshAnimationAsset[] caseAnims = new MeshAnimationAsset[2];
        MeshAnimationAsset[] caseAnims_Light = new MeshAnimationAsset[2];
        MeshAnimationAsset[] caseAnims_Face = new MeshAnimationAsset[2];

        LoadOnce("DiscoverLeft");
        // The first clip of each layer is read straight from the scratch lists LoadOnce just
        // filled. A layer with no asset leaves its slot null.
        caseAnims[0] = _loadedAnimList == null ? null : _loadedAnimList[0];
        caseAnims_Light[0] = _loadedAnimList_Light == null ? null : _loadedAnimList_Light[0];
        caseAnims_Face[0] = _loadedAnimList_Face == null ? null : _loadedAnimList_Face[0];

        LoadOnce("DiscoverRight");
        caseAnims[1] = _loadedAnimList == null ? null : _loadedAnimList[0];
        caseAnims_Light[1] = _loadedAnimList_Light == null ? null : _loadedAnimList_Light[0];
        caseAnims_Face[1] = _loadedAnimList_Face == null ? null : _loadedAnimList_Face[0];

        // BroadcastSpotPosition serves both sides, so the "SpotPosition" messages fire whichever
        // side the greeting plays on.
        ghostSpottedAnimator = new AnimateRelativeToTransform(myTransform, "Player", caseAnims, caseAnims_Light, caseAnims_Face, greetPositionLeft, greetPositionRight);
        ghostSpottedAnimator.StartLeftOftTransformAnimation = new AnimateRelativeToTransform.AnimationDelegate(BroadcastSpotPosition);
        ghostSpottedAnimator.StartRightOftTransformAnimation = new AnimateRelativeToTransform.AnimationDelegate(BroadcastSpotPosition);

        // Idle is loaded directly, limited to one variant, and it is not recorded in
        // loadedAnimsDict or skipAsyncLoadThese. LoadOnce and the async loader therefore still
        // treat "Idle" as not loaded, and the async cascade replaces idleAnimator once the
        // dictionary holds more variants.
        GetAnimationFromResources(victimName + "_Idle", 1);
        idleAnimator = new AnimateQueued(_loadedAnimList,
            _loadedAnimList_Light,
            _loadedAnimList_Face, myTransform, false);

        // Each forced name is loaded synchronously, then its setup method runs with loadNow true.
        // Names with no entry in MakeAnimsDict, such as "RunningAway" in the Attic, leave makeAnim
        // null and are only loaded.
        if (animationsToForceLoad != null) {
            foreach (string animName in animationsToForceLoad) {
                LoadOnce(animName);
                MakeAnimateQueuedDelegate makeAnim;
                MakeAnimsDict.TryGetValue(animName, out makeAnim);
                if (makeAnim != null) {
                    makeAnim(true);
                }
            }
        }
        bool didLoadAnims = false;
        // The walk animator only needs right and left (HORIZONTAL). On low-memory devices with
        // forbidWalkAnimations, the running clips stand in for walking. The clips are only in the
        // dictionary if they were force-loaded above; otherwise this fails and the async cascade
        // builds the animator later.
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            didLoadAnims = MakeDirAnimation("RunningAway", "RunningTowards", "RunningRight", "RunningLeft", RequireLoadAnims.HORIZONTAL);
        } else {
            didLoadAnims = MakeDirAnimation("WalkingAway", "WalkingTowards", "WalkingRight", "WalkingLeft", RequireLoadAnims.HORIZONTAL);
        }
        if (didLoadAnims) {
            walkAnimator = new AnimateDependingOnDirection(myTransform, dirAnimations, dirAnimations_Light, dirAnimations_Face);
            if (!RoomsHandler.isLowMemoryDevice) {
                nervousWalkAnimator = new AnimateDependingOnDirection(myTransform, dirAnimations, dirAnimations_Light, dirAnimations_FaceNervous);
            }

            // The walk and backTrack Move objects are created in Start before ResourcesLoading
            // runs, so their direction delegates can be wired here. Both use the same walk
            // callbacks.
            walk.MovingDown = new Move.MoveDelegate(WalkDown);
            walk.MovingUp = new Move.MoveDelegate(WalkUp);
            walk.MovingLeft = new Move.MoveDelegate(WalkLeft);
            walk.MovingRight = new Move.MoveDelegate(WalkRight);
            backTrack.MovingDown = new Move.MoveDelegate(WalkDown);
            backTrack.MovingUp = new Move.MoveDelegate(WalkUp);
            backTrack.MovingLeft = new Move.MoveDelegate(WalkLeft);
            backTrack.MovingRight = new Move.MoveDelegate(WalkRight);
        }
        // ScaredLarge is loaded with one randomly numbered variant, or the exact-name asset if one
        // exists. bigScareAnimator is then built from the scratch lists this load left behind.
        LoadOnce("ScaredLarge", true);
        bigScareAnimator = new AnimateQueued(
            _loadedAnimList,
            _loadedAnimList_Light,
            _loadedAnimList_Face, myTransform, false);

        // The async loader is started last, after every synchronous name is in skipAsyncLoadThese,
        // so it does not load those names again.
        StartCoroutine(LoadResourcesAsync());
    }

    /// <summary>
    /// Loads one animation synchronously unless loadedAnimsDict already has it. The name goes into
    /// skipAsyncLoadThese even when no asset was found, so the async loader never tries it. A later
    /// LoadOnce of a missing name does try again, because the dictionary still lacks the key.
    /// </summary>
    void LoadOnce(string animationName, bool randomAnim = false) {
        if (loadedAnimsDict.ContainsKey(animationName)) {
            return;
        }
        GetAnimationFromResources(victimName + "_" + animationName, 0, randomAnim);
        skipAsyncLoadThese.Add(animationName);
        AddToLoadedAnimsDict(animationName);
    }

    /// <summary>
    /// Rebuilt on every ResourcesLoading call. The setup methods are instance methods, so each
    /// entry is bound to this victim.
    /// </summary>
    void InitMakeAnimsDict() {
        MakeAnimsDict = new Dictionary<string, MakeAnimateQueuedDelegate> {
			{ "RockingHorse", SetUpRockingHorseAnimation },
			{ "Dancing", SetUpDanceAnimations },
			{ "WashingHandsLoop", SetUpWashingHandsAnimations },
			{ "SittingIdle", SetUpSitAnimations },
			{ "SittingIdleProfileLeft", SetUpSitSideAnimations },
			{ "BedLoop", SetUpSleepAnimations },
			{ "LightSwitch", SetUpLightSwitchAnimations },
			{ "LightSwitchLow", SetUpLightSwitchLowAnimations },
			{ "Breathing", SetUpPantingAnimations },
			{ "WalkingAway", null },
			{ "WalkingTowards", null },
			{ "WalkingLeft", null },
			{ "WalkingRight", null },
		};
    }

    /// <summary>
    /// Adds one name to the async loader's stack so it loads next. It does nothing while no loader
    /// is running, and a name already on the stack is not added twice.
    /// </summary>
    public void InjectAnimationToLoadAsync(string animName) {
        if (!isAsyncLoadingAnims) {
            return;
        }
        if (animsToLoadNextOverride.Contains(animName)) {
            return;
        }
        animsToLoadNextOverride.Add(animName);
    }

    /// <summary>
    /// Adds several names in array order. The stack pops from the end, so the last name in the
    /// array is loaded first, for example "WashingHandsEnd" before "WashingHandsStart".
    /// </summary>
    public void InjectAnimationToLoadAsync(string[] animNames) {
        if (!isAsyncLoadingAnims) {
            return;
        }
        foreach (string animName in animNames) {
            if (!animsToLoadNextOverride.Contains(animName)) {
                animsToLoadNextOverride.Add(animName);
            }
        }
    }

    /// <summary>
    /// If a loader is already running, the injected room names go to the front of its queue and the
    /// coroutine started here exits at once. If none is running, the injection is dropped and the
    /// new loader reaches the room names in its room phase, after the base list.
    /// </summary>
    public void LoadNewRoomSpecificAnims() {
        string[] loadAnims;
        RoomSpecificAnimsDict.TryGetValue(RoomsHandler.CurrentRoomName(), out loadAnims);
        InjectAnimationToLoadAsync(loadAnims);

        StartCoroutine(LoadResourcesAsync());
    }

    /// <summary>
    /// Drops every room's animation names from all four dictionaries and from the skip set, then
    /// clears the animators built from them. The next loader therefore loads them again from
    /// Resources, and its cascade rebuilds any animator whose clips are back in loadedAnimsDict.
    /// </summary>
    void UnloadRoomSpecificAnims() {
        foreach (string animName in VictimMetaData.nurseryAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }
        foreach (string animName in VictimMetaData.bedRoomAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }
        foreach (string animName in VictimMetaData.livingRoomAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }
        foreach (string animName in VictimMetaData.kitchenAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }
        foreach (string animName in VictimMetaData.toiletAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }
        foreach (string animName in VictimMetaData.atticAnimationNames) {
            loadedAnimsDict.Remove(animName);
            loadedAnimsDict_Face.Remove(animName);
            loadedAnimsDict_FaceNervous.Remove(animName);
            loadedAnimsDict_Light.Remove(animName);
            skipAsyncLoadThese.Remove(animName);
        }

        danceAnimator = null;
        rockingHorseAnimator = null;
        sleepAnimator = null;
        sleepIdleAnimator = null;
        stopSleepAnimator = null;
        sitSideAnimator = null;
        sittingIdleSideAnimator = null;
        sittingIdleSideNervousAnimator = null;
        riseSideAnimator = null;
        sitAnimator = null;
        sittingIdleAnimator = null;
        sittingIdleNervousAnimator = null;
        riseAnimator = null;
        lightSwitchAnimator = null;
        lightSwitchLowAnimator = null;
        washingHandsStartAnimator = null;
        washingHandsLoopAnimator = null;
        washingHandsEndAnimator = null;
        bigScareAnimator = null;
    }

    /// <summary>
    /// Background loader that loads one name per pass and then tries to build animators from
    /// whatever loadedAnimsDict holds. Names come from the override stack first, otherwise from
    /// VictimMetaData.animationNames in order, then from the current room's list. The loop ends
    /// when the next name is null or empty, so an empty entry in animationNames ends it early.
    /// </summary>
    IEnumerator LoadResourcesAsync() {
        if (isAsyncLoadingAnims) {
            yield break;
        }
        isAsyncLoadingAnims = true;
        string[] roomSpecificAnims;
        RoomSpecificAnimsDict.TryGetValue(RoomsHandler.CurrentRoomName(), out roomSpecificAnims);

        bool loadedBasics = false;
        int index = 0;
        // Low-memory devices mark these clips as skipped before the first pass on every run, so
        // this loader never loads them there.
        if (RoomsHandler.isLowMemoryDevice) {
            skipAsyncLoadThese.Add("BrushingTeeth");
            skipAsyncLoadThese.Add("SittingIdleNervous");
            skipAsyncLoadThese.Add("SittingIdleProfileNervousLeft");
            skipAsyncLoadThese.Add("RockingHorse");
            skipAsyncLoadThese.Add("Breathing");
            skipAsyncLoadThese.Add("IdleNervousLoop");
            if (forbidWalkAnimations) {
                skipAsyncLoadThese.Add("WalkingAway");
                skipAsyncLoadThese.Add("WalkingLeft");
                skipAsyncLoadThese.Add("WalkingRight");
                skipAsyncLoadThese.Add("WalkingTowards");
            }
        }
        string animationName = VictimMetaData.animationNames[index];
        while (!string.IsNullOrEmpty(animationName)) {
            if (!skipAsyncLoadThese.Contains(animationName)) {
                string loadAssetString = victimName + "_" + animationName;
                bool randomAnim = false;
                // Only ScaredLarge picks a random numbered variant, and only on devices that are
                // not low-memory. On low memory the one-variant rule already applies.
                if (!RoomsHandler.isLowMemoryDevice && animationName == "ScaredLarge") {
                    randomAnim = true;
                }
                // yield return on a started coroutine waits until the whole nested load, including
                // the layer requests, has finished before the results are recorded.
                yield return StartCoroutine(GetAnimationFromResourcesAsync(loadAssetString, randomAnim: randomAnim));
                // The name is recorded even when nothing was found, so this loader does not retry
                // it. AddToLoadedAnimsDict uses Dictionary.Add, which throws on an existing key;
                // the skip set is what keeps a recorded name from reaching it again.
                skipAsyncLoadThese.Add(animationName);
                AddToLoadedAnimsDict(animationName);
                bool assignedNewAnim = false;
                // Builder cascade: each step runs only while assignedNewAnim is false, so a pass
                // usually adds one animator and later passes fill in the rest. The builders read
                // the whole dictionary, not only the name just loaded.
                if (!assignedNewAnim && reactAnimator == null) {
                    reactAnimator = MakeAnimateQueued("Reaction", false);
                    assignedNewAnim = reactAnimator != null;
                }
                if (!assignedNewAnim && bigScareAnimator == null) {
                    bigScareAnimator = MakeAnimateQueued("ScaredLarge", false);
                    assignedNewAnim = bigScareAnimator != null;
                }
                if (!assignedNewAnim && mediumScareAnimator == null) {
                    mediumScareAnimator = MakeAnimateQueued("ScaredMedium", false);
                    assignedNewAnim = mediumScareAnimator != null;
                }
                if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim && nervousIdleAnimator == null) {
                    nervousIdleAnimator = MakeAnimateQueued("IdleNervousLoop", false);
                    assignedNewAnim = nervousIdleAnimator != null;
                }
                if (!assignedNewAnim) {
                    // Idle is rebuilt while it is null or still holds the single variant from
                    // start. The step only counts as new if the animation count grew, for example
                    // from 1 to 3.
                    if (idleAnimator == null || idleAnimator.AnimationsCount() == 1) {
                        int prevAnimCount = 0;
                        if (idleAnimator != null)
                            prevAnimCount = idleAnimator.AnimationsCount();
                        idleAnimator = MakeAnimateQueued("Idle", false);
                        assignedNewAnim = idleAnimator != null && idleAnimator.AnimationsCount() > prevAnimCount;
                    }

                }
                if (!assignedNewAnim) {
                    // Running needs all four directions (ALL). The step is retried on later passes
                    // until the run animator reports four clips.
                    if (runAnimator == null || runAnimator.AnimationsCount() != 4) {
                        int prevAnimCount = 0;
                        if (runAnimator != null) {
                            prevAnimCount = runAnimator.AnimationsCount();
                        }
                        bool didLoadAnims = MakeDirAnimation("RunningAway", "RunningTowards", "RunningRight", "RunningLeft", RequireLoadAnims.ALL);
                        if (didLoadAnims) {
                            runAnimator = new AnimateDependingOnDirection(myTransform, dirAnimations, dirAnimations_Light, dirAnimations_Face);
                            run.MovingDown = new Move.MoveDelegate(RunDown);
                            run.MovingUp = new Move.MoveDelegate(RunUp);
                            run.MovingLeft = new Move.MoveDelegate(RunLeft);
                            run.MovingRight = new Move.MoveDelegate(RunRight);
                        }
                        // Building the run animator only stops the cascade on low-memory devices
                        // that may walk. Elsewhere the walk step below can still run in the same
                        // pass.
                        if (RoomsHandler.isLowMemoryDevice && !forbidWalkAnimations) {
                            assignedNewAnim = runAnimator != null && runAnimator.AnimationsCount() > prevAnimCount;
                        }
                    }

                }
                if (!assignedNewAnim) {
                    // The walk animator is accepted with right and left alone, so it can be
                    // rebuilt on later passes as away and towards arrive. It counts as new only
                    // when the animator's reported count grows.
                    if (walkAnimator == null || walkAnimator.AnimationsCount() != 4) {
                        int prevAnimCount = 0;
                        if (walkAnimator != null) {
                            prevAnimCount = walkAnimator.AnimationsCount();
                        }
                        bool didLoadAnims = false;
                        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
                            didLoadAnims = MakeDirAnimation("RunningAway", "RunningTowards", "RunningRight", "RunningLeft", RequireLoadAnims.HORIZONTAL);
                        } else {
                            didLoadAnims = MakeDirAnimation("WalkingAway", "WalkingTowards", "WalkingRight", "WalkingLeft", RequireLoadAnims.HORIZONTAL);
                        }
                        if (didLoadAnims) {
                            walkAnimator = new AnimateDependingOnDirection(myTransform, dirAnimations, dirAnimations_Light, dirAnimations_Face);
                            if (!RoomsHandler.isLowMemoryDevice) {
                                nervousWalkAnimator = new AnimateDependingOnDirection(myTransform, dirAnimations, dirAnimations_Light, dirAnimations_FaceNervous);
                            }

                            walk.MovingDown = new Move.MoveDelegate(WalkDown);
                            walk.MovingUp = new Move.MoveDelegate(WalkUp);
                            walk.MovingLeft = new Move.MoveDelegate(WalkLeft);
                            walk.MovingRight = new Move.MoveDelegate(WalkRight);
                            backTrack.MovingDown = new Move.MoveDelegate(WalkDown);
                            backTrack.MovingUp = new Move.MoveDelegate(WalkUp);
                            backTrack.MovingLeft = new Move.MoveDelegate(WalkLeft);
                            backTrack.MovingRight = new Move.MoveDelegate(WalkRight);
                        }
                        assignedNewAnim = walkAnimator != null && walkAnimator.AnimationsCount() > prevAnimCount;
                    }

                }
                // Interaction builders. Each one returns true only when it creates an animator
                // that did not exist before.
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpDanceAnimations(false);
                }
                if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim) {
                    assignedNewAnim = SetUpRockingHorseAnimation(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpSleepAnimations(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpSitSideAnimations(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpSitAnimations(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpLightSwitchAnimations(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpLightSwitchLowAnimations(false);
                }
                if (!assignedNewAnim) {
                    assignedNewAnim = SetUpWashingHandsAnimations(false);
                }
                if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim) {
                    assignedNewAnim = SetUpPantingAnimations(false);
                }
                // BrushingTeeth clips are merged into the existing idle animator rather than given
                // their own. This is skipped on low-memory devices, which never load them.
                if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim && idleAnimator != null) {
                    AnimateQueued newIdleAnimator = InjectToAnimateQueued(idleAnimator, "BrushingTeeth");
                    if (newIdleAnimator != null) {
                        idleAnimator = newIdleAnimator;
                        assignedNewAnim = true;
                        // Injected once: later passes find no key and append nothing again.
                        loadedAnimsDict.Remove("BrushingTeeth");
                    }
                }
            }
            //But we save the next animation for loading while animating the victim created
            animationName = null;
            // Injected names take priority. index is not advanced here, so the regular sequence
            // resumes where it stopped.
            if (animsToLoadNextOverride.Count > 0) {
                animationName = animsToLoadNextOverride[animsToLoadNextOverride.Count - 1];
                animsToLoadNextOverride.RemoveAt(animsToLoadNextOverride.Count - 1);
            } else {
                index++;
                // Trace with 3 base names and 2 room names: indices 0, 1, 2 load the base names.
                // Then index 3 sets loadedBasics and resets index to 0, and room[0] loads in the
                // same step. Next index 1 loads room[1]. Then index 2 is out of range, the name
                // stays null and the loop ends.
                if (!loadedBasics) {
                    if (index < VictimMetaData.animationNames.Length) {
                        animationName = VictimMetaData.animationNames[index];
                    } else {
                        loadedBasics = true;
                        index = 0;
                    }
                }
                if (loadedBasics && roomSpecificAnims != null) {
                    if (index < roomSpecificAnims.Length) {
                        animationName = roomSpecificAnims[index];
                    }
                }
            }
        }
        // Injections made after this point are dropped until another loader starts.
        isAsyncLoadingAnims = false;
    }

    /// <summary>
    /// Builds the rocking-horse animator once. If no horse clips exist, it falls back to the low
    /// light-switch animation, loading it synchronously when loadNow is set, which matches
    /// StartAdvancedInteract's fallback. It returns false when the horse animator already exists.
    /// </summary>
    bool SetUpRockingHorseAnimation(bool loadNow) {
        if (rockingHorseAnimator == null) {
            rockingHorseAnimator = MakeAnimateQueued("RockingHorse", false);
            if (rockingHorseAnimator != null) {
                return true;
            } else {
                if (loadNow) {
                    LoadOnce("LightSwitchLow");
                }
                return SetUpLightSwitchLowAnimations(loadNow);
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the looping dance animator once. If no dance clips exist, it falls back to the
    /// light-switch animation, loading it synchronously when loadNow is set.
    /// </summary>
    bool SetUpDanceAnimations(bool loadNow) {
        if (danceAnimator == null) {
            danceAnimator = MakeAnimateQueued("Dancing", true);
            if (danceAnimator != null) {
                return true;
            } else {
                if (loadNow) {
                    LoadOnce("LightSwitch");
                }
                return SetUpLightSwitchAnimations(loadNow);
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the first missing bed stage (start, loop, end) per call. If none is new, it falls
    /// through to the side-sitting setup, which the async cascade also tries right after.
    /// </summary>
    bool SetUpSleepAnimations(bool loadNow) {
        bool assignedNewAnim = false;
        if (!assignedNewAnim && sleepAnimator == null) {
            sleepAnimator = MakeAnimateQueued("BedStart", false);
            assignedNewAnim = sleepAnimator != null;
        }
        if (!assignedNewAnim && sleepIdleAnimator == null) {
            sleepIdleAnimator = MakeAnimateQueued("BedLoop", false);
            assignedNewAnim = sleepIdleAnimator != null;
        }
        if (!assignedNewAnim && stopSleepAnimator == null) {
            stopSleepAnimator = MakeAnimateQueued("BedEnd", false);
            assignedNewAnim = stopSleepAnimator != null;
        }

        if (assignedNewAnim) {
            return true;
        }

        if (loadNow) {
            LoadOnce("SittingIdleProfileLeft");
        }
        return SetUpSitSideAnimations(loadNow);
    }

    /// <summary>
    /// True only when this call creates the animator. A second call with the animator already
    /// present returns false, so the cascade moves on.
    /// </summary>
    bool SetUpLightSwitchAnimations(bool loadNow) {
        if (lightSwitchAnimator == null) {
            lightSwitchAnimator = MakeAnimateQueued("LightSwitch", false);
            return lightSwitchAnimator != null;
        } else {
            return false;
        }
    }

    bool SetUpLightSwitchLowAnimations(bool loadNow) {
        if (lightSwitchLowAnimator == null) {
            lightSwitchLowAnimator = MakeAnimateQueued("LightSwitchLow", false);
            return lightSwitchLowAnimator != null;
        } else {
            return false;
        }
    }
    /// <summary>
    /// Builds the animator from the "Breathing" clips. The loaders never load that name on
    /// low-memory devices, so there it stays null.
    /// </summary>
    bool SetUpPantingAnimations(bool loadNow) {
        if (pantingAnimator == null) {
            pantingAnimator = MakeAnimateQueued("Breathing", false);
            return pantingAnimator != null;
        }
        return false;
    }

    /// <summary>
    /// Builds the first missing washing stage per call: start, then the looping middle, then end. A
    /// stage counts only if its clips are in loadedAnimsDict.
    /// </summary>
    bool SetUpWashingHandsAnimations(bool loadNow) {
        bool assignedNewAnim = false;
        if (!assignedNewAnim && washingHandsStartAnimator == null) {
            washingHandsStartAnimator = MakeAnimateQueued("WashingHandsStart", false);
            assignedNewAnim = washingHandsStartAnimator != null;
        }

        if (!assignedNewAnim && washingHandsLoopAnimator == null) {
            washingHandsLoopAnimator = MakeAnimateQueued("WashingHandsLoop", true);
            assignedNewAnim = washingHandsLoopAnimator != null;
        }

        if (!assignedNewAnim && washingHandsEndAnimator == null) {
            washingHandsEndAnimator = MakeAnimateQueued("WashingHandsEnd", false);
            assignedNewAnim = washingHandsEndAnimator != null;
        }
        return assignedNewAnim;
    }

    /// <summary>
    /// Front-sitting stages in order: sit down, idle, nervous idle (not on low-memory devices),
    /// stand up. One new animator per call at most.
    /// </summary>
    bool SetUpSitAnimations(bool loadNow) {
        bool assignedNewAnim = false;
        if (!assignedNewAnim && sitAnimator == null) {
            sitAnimator = MakeAnimateQueued("Sit", false);
            assignedNewAnim = sitAnimator != null;
        }

        if (!assignedNewAnim && sittingIdleAnimator == null) {
            sittingIdleAnimator = MakeAnimateQueued("SittingIdle", false);
            assignedNewAnim = sittingIdleAnimator != null;
        }
        if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim && sittingIdleNervousAnimator == null) {
            sittingIdleNervousAnimator = MakeAnimateQueued("SittingIdleNervous", false);
            assignedNewAnim = sittingIdleNervousAnimator != null;
        }

        if (!assignedNewAnim && riseAnimator == null) {
            riseAnimator = MakeAnimateQueued("Stand", false);
            assignedNewAnim = riseAnimator != null;
        }
        return assignedNewAnim;
    }

    /// <summary>
    /// Side-sitting counterpart of SetUpSitAnimations, using the profile clips. It also builds at
    /// most one new stage animator per call.
    /// </summary>
    bool SetUpSitSideAnimations(bool loadNow) {
        bool assignedNewAnim = false;
        if (!assignedNewAnim && sitSideAnimator == null) {
            sitSideAnimator = MakeAnimateQueued("SitProfileLeft", false);
            assignedNewAnim = sitSideAnimator != null;
        }

        if (!assignedNewAnim && sittingIdleSideAnimator == null) {
            sittingIdleSideAnimator = MakeAnimateQueued("SittingIdleProfileLeft", false);
            assignedNewAnim = sittingIdleSideAnimator != null;
        }
        if (!RoomsHandler.isLowMemoryDevice && !assignedNewAnim && sittingIdleSideNervousAnimator == null) {
            sittingIdleSideNervousAnimator = MakeAnimateQueued("SittingIdleProfileNervousLeft", false);
            assignedNewAnim = sittingIdleSideNervousAnimator != null;
        }

        if (!assignedNewAnim && riseSideAnimator == null) {
            riseSideAnimator = MakeAnimateQueued("StandProfileLeft", false);
            assignedNewAnim = riseSideAnimator != null;
        }
        return assignedNewAnim;
    }

    /// <summary>
    /// Returns null when the base clips for the name are not loaded. The light and face lists may
    /// still be null, and they are passed on as they are.
    /// </summary>
    AnimateQueued MakeAnimateQueued(string animName, bool loop) {
        List<MeshAnimationAsset> anims = null;
        List<MeshAnimationAsset> anims_Light = null;
        List<MeshAnimationAsset> anims_Face = null;
        loadedAnimsDict.TryGetValue(animName, out anims);
        loadedAnimsDict_Light.TryGetValue(animName, out anims_Light);
        loadedAnimsDict_Face.TryGetValue(animName, out anims_Face);
        if (anims != null) {
            return new AnimateQueued(anims, anims_Light, anims_Face, myTransform, loop);
        }
        return null;
    }

    /// <summary>
    /// Builds a new animator whose clips are the injected clips followed by the existing animator's
    /// clips, keeping its loop flag. AddRange writes into the list stored in loadedAnimsDict, which
    /// is why the caller removes that key afterwards. A light or face layer is merged only when
    /// both lists exist; otherwise the injected layer list is used alone.
    /// </summary>
    AnimateQueued InjectToAnimateQueued(AnimateQueued injectTo, string animName) {
        List<MeshAnimationAsset> anims = null;
        List<MeshAnimationAsset> anims_Light = null;
        List<MeshAnimationAsset> anims_Face = null;
        loadedAnimsDict.TryGetValue(animName, out anims);
        loadedAnimsDict_Light.TryGetValue(animName, out anims_Light);
        loadedAnimsDict_Face.TryGetValue(animName, out anims_Face);
        if (anims != null) {
            List<MeshAnimationAsset> existingAnims = null;
            List<MeshAnimationAsset> existingAnims_Light = null;
            List<MeshAnimationAsset> existingAnims_Face = null;
            injectTo.GetAnims(out existingAnims, out existingAnims_Light, out existingAnims_Face);
            anims.AddRange(existingAnims);
            if (anims_Light != null && existingAnims_Light != null) {
                anims_Light.AddRange(existingAnims_Light);
            }
            if (anims_Face != null && existingAnims_Face != null) {
                anims_Face.AddRange(existingAnims_Face);
            }
            bool loop = injectTo.isLooping();
            return new AnimateQueued(anims, anims_Light, anims_Face, myTransform, loop);
        }
        return null;
    }

    /// <summary>
    /// Puts the first clip of each layer for one name into the direction slot. It returns whether
    /// the base clip is loaded; the layer slots may be null regardless.
    /// </summary>
    bool SetDirIndex(int index, string animName) {
        List<MeshAnimationAsset> anim = null;
        List<MeshAnimationAsset> anim_Light = null;
        List<MeshAnimationAsset> anim_Face = null;
        List<MeshAnimationAsset> anim_FaceNervous = null;
        bool didLoad = loadedAnimsDict.TryGetValue(animName, out anim);
        loadedAnimsDict_Light.TryGetValue(animName, out anim_Light);
        loadedAnimsDict_Face.TryGetValue(animName, out anim_Face);
        if (!RoomsHandler.isLowMemoryDevice) {
            loadedAnimsDict_FaceNervous.TryGetValue(animName, out anim_FaceNervous);
        }
        dirAnimations[index] = anim == null ? null : anim[0];
        dirAnimations_Light[index] = anim_Light == null ? null : anim_Light[0];
        dirAnimations_Face[index] = anim_Face == null ? null : anim_Face[0];
        if (!RoomsHandler.isLowMemoryDevice) {
            dirAnimations_FaceNervous[index] = anim_FaceNervous == null ? null : anim_FaceNervous[0];
        }
        return didLoad;
    }

    /// <summary>
    /// Fills all four direction slots from loadedAnimsDict and checks the found set against the
    /// requirement. Example: with only RunningRight and RunningLeft loaded, dirs is 4 | 8 = 12, so
    /// HORIZONTAL succeeds and ALL fails. A null or empty name leaves its slot empty.
    /// </summary>
    bool MakeDirAnimation(string AWAY, string TOWARDS, string RIGHT, string LEFT, RequireLoadAnims RequireLoadDirections = RequireLoadAnims.SINGLE) {
        dirAnimations = new MeshAnimationAsset[4];
        dirAnimations_Light = new MeshAnimationAsset[4];
        dirAnimations_Face = new MeshAnimationAsset[4];
        dirAnimations_FaceNervous = new MeshAnimationAsset[4];
        Direction dirs = (Direction)0;
        if (!string.IsNullOrEmpty(AWAY) && SetDirIndex(0, AWAY)) {
            dirs |= Direction.AWAY;
        }
        if (!string.IsNullOrEmpty(TOWARDS) && SetDirIndex(1, TOWARDS)) {
            dirs |= Direction.TOWARDS;
        }
        if (!string.IsNullOrEmpty(RIGHT) && SetDirIndex(2, RIGHT)) {
            dirs |= Direction.RIGHT;
        }
        if (!string.IsNullOrEmpty(LEFT) && SetDirIndex(3, LEFT)) {
            dirs |= Direction.LEFT;
        }
        if (RequireLoadDirections == RequireLoadAnims.SINGLE && dirs != 0) {
            return true;
        }
        if (RequireLoadDirections == RequireLoadAnims.VERTICAL && (dirs & Direction.AWAY) == Direction.AWAY && (dirs & Direction.TOWARDS) == Direction.TOWARDS) {
            return true;
        }
        if (RequireLoadDirections == RequireLoadAnims.HORIZONTAL && (dirs & Direction.RIGHT) == Direction.RIGHT && (dirs & Direction.LEFT) == Direction.LEFT) {
            return true;
        }
        if (RequireLoadDirections == RequireLoadAnims.ALL && (dirs & Direction.AWAY) == Direction.AWAY && (dirs & Direction.TOWARDS) == Direction.TOWARDS && (dirs & Direction.RIGHT) == Direction.RIGHT && (dirs & Direction.LEFT) == Direction.LEFT) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stores only the layers that loaded. A name with no base clip is therefore never a key in
    /// loadedAnimsDict, even though the caller adds it to the skip set.
    /// </summary>
    private void AddToLoadedAnimsDict(string key) {
        if (_loadedAnimList != null) {
            loadedAnimsDict.Add(key, _loadedAnimList);
        }
        if (_loadedAnimList_Light != null) {
            loadedAnimsDict_Light.Add(key, _loadedAnimList_Light);
        }
        if (_loadedAnimList_Face != null) {
            loadedAnimsDict_Face.Add(key, _loadedAnimList_Face);
        }
        if (!RoomsHandler.isLowMemoryDevice && _loadedAnimList_FaceNervous != null) {
            loadedAnimsDict_FaceNervous.Add(key, _loadedAnimList_FaceNervous);
        }
    }
    private bool HasLoadedAnim(string key) {
        return loadedAnimsDict.ContainsKey(key);
    }

    /// <summary>
    /// True only when every name is a base-clip key. An empty array returns true.
    /// </summary>
    private bool HasLoadedAnim(string[] keys) {
        bool hasAll = true;
        foreach (string key in keys) {
            if (!loadedAnimsDict.ContainsKey(key)) {
                hasAll = false;
                break;
            }
        }
        return hasAll;
    }

    #endregion

    #region DelegateDeclarations
    public delegate void VictimContainerDelegate();
    public delegate void VictimContainerDelegateFloat(float delay);
    /// <summary>
    /// Called once by Animating when the current animation's time is up. The field is cleared
    /// before the call, so the callback can set the next step of the chain.
    /// </summary>
    public VictimContainerDelegate PostAnimationDelegate;
    /// <summary>
    /// Called once by the Delay coroutine, then cleared. It is used for delayed rises, sit-ups and
    /// switching touch off.
    /// </summary>
    public VictimContainerDelegate DelayDelegate;
    public VictimContainerDelegate OnNervousDelegate;
    public VictimContainerDelegate OnCalmDelegate;
    /// <summary>
    /// Called with the animation's duration just before its timer starts, then cleared. It is used
    /// to switch off the light collider for that long.
    /// </summary>
    public VictimContainerDelegateFloat PreAnimationDelegate;
    /// <summary>
    /// The animator most recently started. GetNervous and StoreTransformAndReact compare it with
    /// mediumScareAnimator to tell whether a medium scare is still playing.
    /// </summary>
    private LightAnimationComponent activeAnimator;
    #endregion
    #region Animators
    private AnimateQueued idleAnimator;
    private AnimateQueued nervousIdleAnimator;
    private AnimateQueued lightSwitchAnimator;
    private AnimateQueued lightSwitchLowAnimator;
    private AnimateQueued washingHandsStartAnimator;
    private AnimateQueued washingHandsLoopAnimator;
    private AnimateQueued washingHandsEndAnimator;
    private AnimateQueued mediumScareAnimator;
    private AnimateQueued bigScareAnimator;
    private AnimateQueued reactAnimator;
    private AnimateQueued sittingIdleNervousAnimator;
    private AnimateQueued sittingIdleSideNervousAnimator;
    private AnimateQueued danceAnimator;
    private AnimateQueued rockingHorseAnimator;
    private AnimateQueued pantingAnimator;
    /// <summary>
    /// Seconds the Delay coroutine waits before a rise or sit-up starts. It is added to the clip
    /// length in the "VictimSwitchingState" broadcasts.
    /// </summary>
    public float beforeRiseDelay = 1f;
    #endregion
    #region SitSleepAnims
    private AnimateQueued sitAnimator;
    private AnimateQueued sittingIdleAnimator;
    private AnimateQueued riseAnimator;
    private AnimateQueued sitSideAnimator;
    private AnimateQueued sittingIdleSideAnimator;
    private AnimateQueued riseSideAnimator;
    private AnimateQueued sleepAnimator;
    private AnimateQueued sleepIdleAnimator;
    private AnimateQueued stopSleepAnimator;
    #endregion
    /// <summary>
    /// Lure target spots collected from lure messages and start-up objects. CheckLureObjects walks
    /// to its active transforms.
    /// </summary>
    private StoreTransforms storeLureObjects;
    private PathFinder pathFinder;
    private GhostContainer ghostContainer;
    /// <summary>
    /// walk handles lures and wandering. backTrack replays backTrackPositions in reverse after an
    /// interaction that had several spots.
    /// </summary>
    private Move walk, backTrack;
    /// <summary>
    /// Initial values are replaced in Start from VictimMetaData, by TryGetValue.
    /// </summary>
    private float walkSpeedX = 1f, walkSpeedY = 1f;
    public float walkSpeedXMultiplier = 1;
    public float walkSpeedYMultiplier = 1;
    private Move run;
    private float runSpeedX = 4f, runSpeedY = 1f;
    public float runSpeedXMultiplier = 1;
    public float runSpeedYMultiplier = 1;
    /// <summary>
    /// Added to y while on the rocking horse and subtracted again in AfterAdvancedInteract.
    /// </summary>
    public float rockingHorseOffset;
    public float pantingChance = 1;
    /// <summary>
    /// Distance beyond the door's x where WalkIn places the victim. Start multiplies it for one
    /// victim on low-memory devices.
    /// </summary>
    public float enterRoomOffset = 2;
    /// <summary>
    /// On low-memory devices this swaps walking for the running clips at noWalkAnimSpeedMultiplier,
    /// and keeps the loaders from loading the walking clips.
    /// </summary>
    public bool forbidWalkAnimations;
    #region Maps
    /// <summary>
    /// Distinct positions pushed as walk reaches sub-goals, and popped as backTrack reaches them.
    /// Most recent first.
    /// </summary>
    private Stack<Vector2> backTrackPositions = new Stack<Vector2>();
    #endregion
    #region Depth
    private DepthHandler depthComponent;
    public string depthAreaTestName;
    public string[] neverBehindTags;
    #endregion
    #region Direction
    private AnimateDependingOnDirection walkAnimator, nervousWalkAnimator, runAnimator;
    private AnimateRelativeToTransform ghostSpottedAnimator;
    public Transform greetPositionLeft, greetPositionRight, ghostLeavePositionLeft, ghostLeavePositionRight;
    #endregion
    #region self Settings
    public Transform instructionAnimatorTransform;
    private Transform edgeLeft, edgeRight;
    public AudioClip[] intentSounds;
    public string edgeLeftTag;
    public string edgeRightTag;
    public string spawnPointTag;
    public string messageForHideObject;
    public string messageForShowObject;
    public float bigScareDelay = 0.5f;
    public float mediumScareDelay = 0.2f;
    public float smallScareDelay;
    public float spookyScareDelay;
    public float lureSpeedMultiplier = 1;
    #endregion
    #region Nervous
    public Transform runOutPrefab;
    /// <summary>
    /// Becomes true once nervousObjects holds nervosityPoints distinct scare sources. With the
    /// default 2, the second different source does it.
    /// </summary>
    private bool nervous;
    private List<Transform> nervousObjects = new List<Transform>();
    public int nervosityPoints = 2;
    #endregion
    #region Timer and Helptimer
    /// <summary>
    /// Seconds before a hint. DisplayHelpAfterTime multiplies it, so with 10 the first hint comes
    /// 10 s after the victim is visible and the second 15 s after.
    /// </summary>
    public int helperTimer = 10;
    private float interactTime = 5;
    private float danceTime;
    public int speedUpGreetCount = 2;
    private bool foundInteractiveObjectOnStart = false;
    /// <summary>
    /// Static like displayedHelp, so it is shared by all victims for as long as the scripts stay
    /// loaded.
    /// </summary>
    static bool displayedSecondHelp = false;
    static bool booedOnce = false;
    #endregion
    #region For Turning Back
    private int discoveredCount;
    private int chasedToNewRoomCount = 0;
    /// <summary>
    /// After this many arrivals in rooms without path points, OnPreSwitchRoom and ResetVictim stop
    /// bringing the victim back.
    /// </summary>
    private int maxNumberOfChases = 3;
    private bool chasedDown = false;
    /// <summary>
    /// Distance from the scare area centre to the ghost, updated in Update only while running away.
    /// AnimateHallwayPanting reads the last value.
    /// </summary>
    private float distanceToGhost = 0;
    /// <summary>
    /// Speed factor for boos while running out. It starts at overrideSpeedMultiplier and grows by
    /// addSpeedMultiply per boo: 1.5, 2.0, 2.5. DoBigScare resets it.
    /// </summary>
    private float curSpeedMultiply = 1.5f;
    private float overrideSpeedMultiplier = 1.5f;
    private float addSpeedMultiply = 0.5f;
    private string goingToRoomName;
    private string fromRoomName;
    private string spawnRoomName;
    private bool leftRoomFirst;
    private PathPoint[] corridorPath;
    #endregion
    #region ForStoppingProto
    private bool stoppedByZoom = false;
    private bool inTutorialHotspotMessageAssigned = false;
    #endregion
    #region VictimStateAndLight
    private VictimLightAnimatorContainer lightAnimationContainer;
    private VictimState state = VictimState.DEFAULT;
    #endregion
    #region Touch
    /// <summary>
    /// Each of these messages re-enables touch. "Ghost Spotted" disables it.
    /// </summary>
    private string[] messagesForEnableTouch = new string[] { "SmallBooFinished", "AfterScare", "AfterSpotted", "Switched Room" };
    #endregion
    #region Particles
    public ParticleSystem sweatParticles;
    public ParticleSystem reactParticles;
    #endregion
    #region Areas
    public string standAreaName = "Default";
    public string sitNormalAreaName = "Sit";
    public string sitSideAreaName = "SitProfile";
    public string sleepAreaName = "Sleep";
    #endregion
    #region Audio
    private AudioSource sitAudio;
    public AudioClip sitBedClip;
    public float sitSideAudioDelay;
    public AudioClip sitSofaClip;
    public float sitAudioDelay;
    #endregion

    /// <summary>
    /// The light animator's transform. ShiftLightDepth flips the sign of its local z to put the
    /// light in front of or behind the mesh.
    /// </summary>
    private Transform matchingAnimatorLightTransform;
    private float defaultY;
    private TouchInputParser touchInputParser;
    private CBArea standArea, sitNormalArea, sitSideArea, sleepArea, scareArea;
    /// <summary>
    /// Static and computed only while null, so every victim tests against the frustum of the camera
    /// at the first SetupBasics call.
    /// </summary>
    private static Plane[] testOutsideViewPlanes;
    private Renderer outsideViewRenderer;
    /// <summary>
    /// Walking speed as a fraction of running speed when running clips stand in. A run multiplier
    /// of 1 becomes 0.6.
    /// </summary>
    private float noWalkAnimSpeedMultiplier = 0.6f;

    /// <summary>
    /// Runs before Start, so myTransform is set here for Start and the handlers to use.
    /// depthComponent is created in Start, so on the first enable this null check skips it.
    /// </summary>
    void OnEnable() {
        myTransform = GetComponent<Transform>();
        lightAnimationContainer = GetComponentInChildren<VictimLightAnimatorContainer>();
        Messenger.AddListener<InteractiveObjectContainer>("Lure", StoreTransformAndReact);
        Messenger.AddListener<InteractiveObjectContainer>("SlowLure", StoreTransformLowPrio);
        Messenger.AddListener<Transform[]>("StopLure", RemoveTransform);
        Messenger.AddListener<bool, bool>("StartSimpleInteract", AnimateSimpleInteract);
        Messenger.AddListener<bool, float>("StartLoopingInteract", StartLoopingInteract);
        Messenger.AddListener<bool, string>("StartAdvancedAnimation", StartAdvancedInteract);
        Messenger.AddListener<LureContainer>("DoTheDANCE", CallbackDance);
        Messenger.AddListener("VisibleBigBoo", OnCloseVisibleBoo);
        Messenger.AddListener("HiddenBigBoo", OnHiddenBoo);
        Messenger.AddListener("SplashVictim", OnHiddenBoo);
        Messenger.AddListener("Ghost Spotted", AnimateGreetGhost);
        Messenger.AddListener<bool>("StartSitInteract", AnimateSit);
        Messenger.AddListener("StartSleepInteract", TrySleep);
        Messenger.AddListener<bool>("Rise", DelayRise);
        Messenger.AddListener("SitUp", SitUpDelayed);
        Messenger.AddListener<Transform, InteractiveObjectContainer.ScareLevel>("GetNervous", GetNervous);
        Messenger.AddListener<Vector3, float>("StartRoomTransition", InactivateLight);
        Messenger.AddListener("StopDance", StopDancing);
        Messenger.AddListener("Switched Room", OnSwitchedRoom);
        Messenger.AddListener<CRoom>("Pre Switch Room", OnPreSwitchRoom);
        Messenger.AddListener<float>("FadeToBlack", OnFadeToBlack);
        Messenger.AddListener("StopVictim", StopCompletely);
        Messenger.AddListener("ZoomReset", ResumeAfterStop);
        Messenger.AddListener<bool>("DoneFading", DoneFading);
        if (depthComponent != null) depthComponent.AddToList();

        foreach (string messageForEnableTouch in messagesForEnableTouch) {
            Messenger.AddListener(messageForEnableTouch, EnableTouch);
        }
        Messenger.AddListener("Ghost Spotted", DisableTouch);
        // This subscription exists only in the Attic, and the flag makes OnDisable remove it only
        // when it was added.
        if (RoomsHandler.CurrentRoomName() == "Attic") {
            inTutorialHotspotMessageAssigned = true;
            Messenger.AddListener("GhostInTutorialHotspot", GoToTutorialPoint);
        }
    }

    /// <summary>
    /// Mirrors OnEnable. "Ghost Spotted" has two handlers, and both are removed. Clearing
    /// VictimMetaData.currentVictim marks that no victim is active.
    /// </summary>
    void OnDisable() {
        this.RemoveListener<InteractiveObjectContainer>("Lure", StoreTransformAndReact);
        this.RemoveListener<InteractiveObjectContainer>("SlowLure", StoreTransformLowPrio);
        this.RemoveListener<Transform[]>("StopLure", RemoveTransform);
        this.RemoveListener<bool, bool>("StartSimpleInteract", AnimateSimpleInteract);
        this.RemoveListener<bool, float>("StartLoopingInteract", StartLoopingInteract);
        this.RemoveListener<bool, string>("StartAdvancedAnimation", StartAdvancedInteract);
        this.RemoveListener<LureContainer>("DoTheDANCE", CallbackDance);
        RemoveListener("VisibleBigBoo", OnCloseVisibleBoo);
        RemoveListener("HiddenBigBoo", OnHiddenBoo);
        RemoveListener("SplashVictim", OnHiddenBoo);
        RemoveListener("Ghost Spotted", AnimateGreetGhost);
        this.RemoveListener<bool>("StartSitInteract", AnimateSit);
        RemoveListener("StartSleepInteract", TrySleep);
        this.RemoveListener<bool>("Rise", DelayRise);
        RemoveListener("SitUp", SitUpDelayed);
        this.RemoveListener<Transform, InteractiveObjectContainer.ScareLevel>("GetNervous", GetNervous);
        this.RemoveListener<Vector3, float>("StartRoomTransition", InactivateLight);
        RemoveListener("StopDance", StopDancing);
        RemoveListener("Switched Room", OnSwitchedRoom);
        this.RemoveListener<CRoom>("Pre Switch Room", OnPreSwitchRoom);
        RemoveListener("Ghost Spotted", DisableTouch);
        this.RemoveListener<float>("FadeToBlack", OnFadeToBlack);
        RemoveListener("StopVictim", StopCompletely);
        RemoveListener("ZoomReset", ResumeAfterStop);
        this.RemoveListener<bool>("DoneFading", DoneFading);

        foreach (string messageForEnableTouch in messagesForEnableTouch) {
            RemoveListener(messageForEnableTouch, EnableTouch);
        }

        if (depthComponent != null) depthComponent.RemoveFromList();
        Messenger.Broadcast("StopHeartBeat");
        if (inTutorialHotspotMessageAssigned) {
            RemoveListener("GhostInTutorialHotspot", GoToTutorialPoint);
        }
        VictimMetaData.currentVictim = null;
    }

    /// <summary>
    /// Ignored while touch is busy. Otherwise it reports the boo button, locks touch until an
    /// enabling message arrives and stops the walk-in coroutine, so it will not switch the light
    /// and touch back on when the door is passed.
    /// </summary>
    void OnRelease(VirtualTouch.VTouch ignore, bool ignoreAgain) {
        if (touchInputParser.touchBusy) {
            return;
        }
        Messenger.Broadcast<bool>("BooButtonPressed", true);
        DisableTouch();
        StopCoroutine("ActivateThingsAfterPassingDoor");
    }

    void EnableTouch() {
        touchInputParser.touchBusy = false;
    }

    void DisableTouch() {
        touchInputParser.touchBusy = true;
    }

    /// <summary>
    /// Order matters: the Move objects must exist before SetupBasics sets their y, and before
    /// ResourcesLoading wires their direction delegates. idleAnimator is only read after
    /// ResourcesLoading has built it.
    /// </summary>
    void Start() {
        Debug.Log("victim start: " + VictimMetaData.currentVictim);
        if (VictimMetaData.currentVictim == "twins" && RoomsHandler.isLowMemoryDevice) {
            enterRoomOffset *= 4.375f;
        }

        // The first MeshAnimator without a MatchingMeshAnimator supplies the renderer whose bounds
        // are tested against the camera frustum.
        MeshAnimator[] meshAnimator = GetComponentsInChildren<MeshAnimator>();
        foreach (MeshAnimator meshAnim in meshAnimator) {
            if (!meshAnim.GetComponent<MatchingMeshAnimator>()) {
                outsideViewRenderer = meshAnim.renderer;
                break;
            }
        }
        if (!outsideViewRenderer) {
            Debug.LogError("O_o");
        }

        GetTouchInputParser();
        // The sit sound plays from a child named "SitAudio", found by name under this transform.
        sitAudio = myTransform.Find("SitAudio").audio;
        if (sitAudio == null) {
            Debug.LogError("Victim is missing it's sit audio source!");
        }

        //BEFORE LOADING ANIMATIONS
        standArea = GetCBArea(standAreaName);
        sitNormalArea = GetCBArea(sitNormalAreaName);
        sitSideArea = GetCBArea(sitSideAreaName);
        sleepArea = GetCBAreaOptional(sleepAreaName);
        scareArea = GetCBArea("ScareArea");

        storeLureObjects = new StoreTransforms();

        // TryGetValue also writes its out field on a miss, setting it to 0 when the current victim
        // has no entry.
        VictimMetaData.walkSpeedXDictionary.TryGetValue(VictimMetaData.currentVictim, out walkSpeedX);
        VictimMetaData.walkSpeedYDictionary.TryGetValue(VictimMetaData.currentVictim, out walkSpeedY);
        VictimMetaData.runSpeedXDictionary.TryGetValue(VictimMetaData.currentVictim, out runSpeedX);
        VictimMetaData.runSpeedYDictionary.TryGetValue(VictimMetaData.currentVictim, out runSpeedY);

        // Running speeds scaled by 0.6 stand in for walking when the walking clips are forbidden
        // on low-memory devices.
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            walk = new Move(myTransform, runSpeedX, runSpeedY, runSpeedXMultiplier * noWalkAnimSpeedMultiplier, runSpeedYMultiplier * noWalkAnimSpeedMultiplier, defaultY, pantingChance);
        } else {
            walk = new Move(myTransform, walkSpeedX, walkSpeedY, walkSpeedXMultiplier, walkSpeedYMultiplier, defaultY, pantingChance);
        }
        walk.shouldSendReachedMessage = true;
        // Each sub-goal the walk reaches is stored, so backTrack can retrace it later.
        walk.OnSubGoalReached = StoreForBackTrack;

        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            backTrack = new Move(myTransform, runSpeedX, runSpeedY, runSpeedXMultiplier * noWalkAnimSpeedMultiplier, runSpeedYMultiplier * noWalkAnimSpeedMultiplier);
        } else {
            backTrack = new Move(myTransform, walkSpeedX, walkSpeedY, walkSpeedXMultiplier, walkSpeedYMultiplier);
        }
        backTrack.OnSubGoalReached = UnloadBackTrack;

        run = new Move(myTransform, runSpeedX, runSpeedY, runSpeedXMultiplier, runSpeedYMultiplier, defaultY, pantingChance);
        // The run Move reports panting points and speed changes back, so the hallway panting can
        // play and the run animation can follow the speed.
        run.PantingDelegate = AnimateHallwayPanting;
        run.ChangeSpeedMultiplierDelegate = RunAnimationUpdateSpeedMultiplier;
        SetupBasics();

        spawnRoomName = RoomsHandler.CurrentRoomName();
        ghostContainer = GhostContainer.instance;
        pathFinder = new PathFinder();

        depthComponent = new DepthHandler(myTransform, GetCBArea(depthAreaTestName), false, 0.05f, neverBehindTags, false, false);

        // Both the walk and run movers update depth sorting every step.
        walk.Moving = depthComponent.SetDepth;
        run.Moving = depthComponent.SetDepth;

        // Collects the clips needed immediately for whatever is switched on in the room.
        // ResourcesLoading loads these synchronously.
        HashSet<string> forceLoadAnims = new HashSet<string>();
        InteractiveObjectContainer[] interactiveObjects = null;
        if (RoomsHandler.CurrentRoomName() != "Attic") {
            interactiveObjects = StoreTurnedOnInteractiveObjects(ref forceLoadAnims);
        }
        // WALKING_IN is only set here if WalkIn ran before Start. The victim then needs its left
        // and right walk clips at once.
        if (RoomsHandler.CurrentRoomName() == "Attic" || state == VictimState.WALKING_IN) {
            forceLoadAnims.Add(GetWalkingLeftAnimName());
            forceLoadAnims.Add(GetWalkingRightAnimName());
        }
        if (RoomsHandler.CurrentRoomName() == "Attic") {
            forceLoadAnims.Add("RunningAway");
        }
        ResourcesLoading(forceLoadAnims);

        Messenger.Broadcast("VictimCompletelySpawned");

        matchingAnimatorLightTransform = idleAnimator.GetMatchingLightAnimatorTransform();

        // Outside the Attic, a victim placed at a start-interaction object keeps that state.
        // Otherwise it lures to stored targets if there are any and no dance animator exists, or
        // idles.
        if (RoomsHandler.CurrentRoomName() != "Attic") {
            if (state != VictimState.WALKING_IN) {
                GoToTurnedOnInteractiveObjects(interactiveObjects);
                if (storeLureObjects.GetTransformListSize() > 0 && danceAnimator == null) {
                    if (!foundInteractiveObjectOnStart) {
                        CheckResourceLoadingFinishedThenLure();
                    }
                } else {
                    if (!foundInteractiveObjectOnStart) {
                        TryIdle();
                    }
                }
            }
        } else {
            // In the Attic, the climbing victim reuses this victim's first RunningAway clip, which
            // was force-loaded above.
            ClimbingVictimContainer climbContainer = FindObjectOfType<ClimbingVictimContainer>();
            List<MeshAnimationAsset> anims;
            loadedAnimsDict.TryGetValue("RunningAway", out anims);
            climbContainer.SetClimbingAnim(anims[0]);
            RoomsHandler.tutorialVictimName = victimName;
        }

        // The flag only matters during start-up, so it is cleared for later calls.
        foundInteractiveObjectOnStart = false;

        StartHelpTimers();

        // Shows the hint straight away for a returning player who has seen the help but has never
        // booed.
        if (displayedHelp && !booedOnce) {
            Messenger.Broadcast("DisplayHint");
        }
    }

    /// <summary>
    /// The name helpers swap to running clips under the same low-memory rule the movers and loaders
    /// use.
    /// </summary>
    private string GetWalkingLeftAnimName() {
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            return "RunningLeft";
        }
        return "WalkingLeft";
    }

    private string GetWalkingRightAnimName() {
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            return "RunningRight";
        }
        return "WalkingRight";
    }

    private string GetWalkingTowardsAnimName() {
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            return "RunningTowards";
        }
        return "WalkingTowards";
    }

    private string GetWalkingAwayAnimName() {
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            return "RunningAway";
        }
        return "WalkingAway";
    }

    /// <summary>
    /// Only the first call looks the component up and hooks OnRelease. Later calls do nothing.
    /// </summary>
    void GetTouchInputParser() {
        if (touchInputParser == null) {
            touchInputParser = GetComponent<TouchInputParser>();
            touchInputParser.OnRelease = OnRelease;
        }
    }

    /// <summary>
    /// The coroutines are started by name, so StopCoroutine by name can stop them before they are
    /// restarted.
    /// </summary>
    void StartHelpTimers() {
        if (RoomsHandler.CurrentRoomName() != "Attic") {
            //Start heler time for event, plus, overlapping coroutines were bugging
            StopCoroutine("StartFirstHintTimerOnceVisible");
            StartCoroutine("StartFirstHintTimerOnceVisible");

            StopCoroutine("StartSecondHintTimerOnceVisible");
            StartCoroutine("StartSecondHintTimerOnceVisible");
        }
    }

    /// <summary>
    /// Scans every enabled, switched-on interactive object. Luring ones are stored as targets, and
    /// their interaction type adds the clips to force-load. Start-interact objects with several
    /// spots push those spots onto the backtrack stack and set foundInteractiveObjectOnStart. The
    /// whole array, switched-off objects included, is returned for GoToTurnedOnInteractiveObjects
    /// to filter again.
    /// </summary>
    InteractiveObjectContainer[] StoreTurnedOnInteractiveObjects(ref HashSet<string> forceLoadAnims) {
        InteractiveObjectContainer[] allObjects = FindObjectsOfType<InteractiveObjectContainer>();
        foreach (InteractiveObjectContainer interactive in allObjects) {
            if (interactive.enabled && interactive.IsTurnedOn()) {
                if (interactive.IsLuring()) {
                    storeLureObjects.StoreTransform(interactive.UpdateAndGetInteractSpots());
                }
                LureContainer lure = interactive as LureContainer;
                if (lure != null) {
                    if (lure.interaction == LureContainer.Interaction.DANCE) {
                        forceLoadAnims.Add("Dancing");
                    } else if (lure.interaction == LureContainer.Interaction.LOOPING) {
                        forceLoadAnims.Add("WashingHandsLoop");
                        forceLoadAnims.Add(GetWalkingTowardsAnimName());
                    } else if (lure.interaction == LureContainer.Interaction.SIT) {
                        forceLoadAnims.Add("SittingIdle");
                        forceLoadAnims.Add(GetWalkingTowardsAnimName());
                    } else if (lure.interaction == LureContainer.Interaction.SIT_PROFILE) {
                        forceLoadAnims.Add("SittingIdleProfileLeft");
                        forceLoadAnims.Add(GetWalkingAwayAnimName());
                        forceLoadAnims.Add(GetWalkingTowardsAnimName());
                    } else if (lure.interaction == LureContainer.Interaction.SIMPLE_LURE) {
                        forceLoadAnims.Add("LightSwitch");
                    } else if (lure.interaction == LureContainer.Interaction.LOW) {
                        forceLoadAnims.Add("LightSwitchLow");
                    } else if (lure.interaction == LureContainer.Interaction.ADVANCED_ANIMATION) {
                        // Only an advanced-animation lure whose transform is named "Horse" forces
                        // the rocking-horse clips.
                        if (lure.transform.name == "Horse") {
                            forceLoadAnims.Add("RockingHorse");
                            forceLoadAnims.Add(GetWalkingAwayAnimName());
                        }
                    }
                } else if (interactive is BedContainer) {
                    forceLoadAnims.Add("BedLoop");
                    forceLoadAnims.Add(GetWalkingTowardsAnimName());
                }
                // A lure-on-start object can send the victim in any direction, so all four walk
                // clips are forced.
                if (interactive.onStart == InteractiveObjectContainer.OnStart.LURE) {
                    forceLoadAnims.Add(GetWalkingAwayAnimName());
                    forceLoadAnims.Add(GetWalkingTowardsAnimName());
                    forceLoadAnims.Add(GetWalkingLeftAnimName());
                    forceLoadAnims.Add(GetWalkingRightAnimName());
                } else if (interactive.onStart == InteractiveObjectContainer.OnStart.INTERACT && state != VictimState.WALKING_IN) {
                    if (interactive.UpdateAndGetInteractSpots().Length > 1) {
                        foreach (Transform interactSpot in interactive.UpdateAndGetInteractSpots()) {
                            StoreForBackTrack(interactSpot.position);
                        }
                    }
                    foundInteractiveObjectOnStart = true;
                }
            }
        }
        return allObjects;
    }

    /// <summary>
    /// Each start-interact object either starts a dance or places the victim on its final spot and
    /// reports "Reached". With several objects, the last one decides the position and the flag.
    /// </summary>
    void GoToTurnedOnInteractiveObjects(InteractiveObjectContainer[] objects) {
        foreach (InteractiveObjectContainer interactive in objects) {
            if (interactive.enabled && interactive.IsTurnedOn() && interactive.onStart == InteractiveObjectContainer.OnStart.INTERACT) {
                LureContainer lure = interactive as LureContainer;
                if (lure != null && lure.interaction == LureContainer.Interaction.DANCE) {
                    foundInteractiveObjectOnStart = TryDance(lure);
                } else {
                    foundInteractiveObjectOnStart = true;
                    myTransform.position = interactive.GetFinalInteractSpot().position;
                    Messenger.Broadcast("Reached", (Vector2)interactive.GetFinalInteractSpot().position);
                    depthComponent.InitDepth();
                }
            }
        }
    }

    /// <summary>
    /// Finds the tagged room edges and spawn point. An edge that is missing stays unset, and
    /// WalkToRandomX then skips wandering. Without a spawn point, defaultY keeps its previous
    /// value. walk and run must already exist.
    /// </summary>
    void SetupBasics() {
        if (testOutsideViewPlanes == null) {
            testOutsideViewPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        }
        GameObject edgeLeftGO = GameObject.FindWithTag(edgeLeftTag);
        if (edgeLeftGO != null) {
            edgeLeft = edgeLeftGO.transform;
        }
        GameObject edgeRightGO = GameObject.FindWithTag(edgeRightTag);
        if (edgeRightGO != null) {
            edgeRight = GameObject.FindWithTag(edgeRightTag).transform;
        }
        GameObject spawnPoint = GameObject.FindWithTag(spawnPointTag);
        if (spawnPoint != null) {
            defaultY = spawnPoint.transform.position.y;
        }

        walk.SetFixedY(defaultY);
        run.SetFixedY(defaultY);
    }

    /// <summary>
    /// Picks a victim door that does not lead back to fromRoomName, and gets the corridor path from
    /// the previous room to that door's level. The offset is 1 after OnLeaveRoom and -1.5
    /// otherwise. fromRoomName is only updated after the path lookup, which needs the old value.
    /// </summary>
    void StartRunningInCorridor() {
        DoorContainer door = GetValidVictimDoor(fromRoomName);
        goingToRoomName = door.levelToLoad;
        corridorPath = pathFinder.GetPathAndSetDistance(fromRoomName, goingToRoomName);
        float offset = -1.5f;
        if (leftRoomFirst) {
            offset = 1f;
        }
        leftRoomFirst = false;
        SetupBasics();
        run.StopMoving();

        fromRoomName = RoomsHandler.CurrentRoomName();
        StartCoroutine(run.DoPathMove(offset, corridorPath, 1));
    }

    /// <summary>
    /// If the camera goes anywhere other than where the victim is running, the victim is recorded
    /// back in the room it came from and destroyed. If it goes to that room and the room has no
    /// path points, the chase count rises, and at maxNumberOfChases the victim is sent elsewhere
    /// and destroyed.
    /// </summary>
    void OnPreSwitchRoom(CRoom goToRoom) {
        UnloadRoomSpecificAnims();
        StopCoroutine("AutoSetVictims");
        if (goToRoom.name != goingToRoomName) {
            RoomsHandler.SetVictimsInRooms(null, victimName, fromRoomName);
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        } else {
            if (!pathFinder.HasPoints(goToRoom)) {
                chasedToNewRoomCount++;
                if (chasedToNewRoomCount >= maxNumberOfChases) {
                    RoomsHandler.SetVictimsInRooms(null, victimName, RoomsHandler.CurrentRoomName(), ForceVictimDebug.nextForceVictim);
                    if (RoomsHandler.isLowMemoryDevice) {
                        Destroy(gameObject);
                        Resources.UnloadUnusedAssets();
                        return;
                    } else {
                        DoorContainer door = GetValidVictimDoor(fromRoomName);
                        if (door == null) {
                            door = GetValidVictimDoor(null, fromRoomName);
                        }
                        // On devices that are not low-memory, a run-out prefab plays the victim
                        // leaving through a door. The door's x sign picks the right or left run
                        // clip. Destroy takes effect at the end of the frame, so this object's
                        // fields are still readable for Initialize.
                        Transform runOutInstance = (Transform)Instantiate(runOutPrefab);
                        string runOutAnimationName;
                        if (door.transform.position.x > 0) {
                            runOutAnimationName = "RunningRight";
                        } else {
                            runOutAnimationName = "RunningLeft";
                        }
                        chasedDown = true;
                        Destroy(gameObject);
                        Resources.UnloadUnusedAssets();
                        runOutInstance.GetComponent<RunOutOfDoorAnimatorContainer>().Initialize(door, runSpeedX, runOutAnimationName, victimName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Arms OnLeaveRoom for the end of the run path. On reaching the target room, the victim keeps
    /// running through the corridor if the room has path points, and is otherwise reset into the
    /// room.
    /// </summary>
    void OnSwitchedRoom() {
        run.ReachedFinalPathPoint = OnLeaveRoom;
        RoomsHandler.dontSpawnThisVictim = victimName;
        if (state == VictimState.SUPER_SCARED) {
            state = VictimState.OFF_SCREEN;
        }
        if (RoomsHandler.CurrentRoomName() == goingToRoomName) {
            if (pathFinder.HasPoints(RoomsHandler.GetCurrentRoom())) {
                StartRunningInCorridor();
            } else {
                RoomsHandler.dontSpawnThisVictim = null;
                ResetVictim();
            }
        }
    }

    /// <summary>
    /// Waits each frame until the renderer's bounds intersect the camera frustum planes. It then
    /// waits helperTimer times 1 second before "GiveHelp", and only then sets displayedHelp.
    /// Leaving the Attic check aside, it runs only until the first hint has been shown.
    /// </summary>
    IEnumerator StartFirstHintTimerOnceVisible() {
        if (!displayedHelp && RoomsHandler.CurrentRoomName() != "Attic") {
            while (!GeometryUtility.TestPlanesAABB(testOutsideViewPlanes, outsideViewRenderer.bounds)) {
                yield return null;
            }
            StopCoroutine("DisplayHelpAfterTime");
            yield return StartCoroutine("DisplayHelpAfterTime", 1);
            displayedHelp = true;
        }
    }

    /// <summary>
    /// Runs only after the first hint has been shown and while the second has not, with a 1.5
    /// factor on helperTimer.
    /// </summary>
    IEnumerator StartSecondHintTimerOnceVisible() {
        if (!displayedSecondHelp && displayedHelp && RoomsHandler.CurrentRoomName() != "Attic") {
            while (!GeometryUtility.TestPlanesAABB(testOutsideViewPlanes, outsideViewRenderer.bounds)) {
                yield return null;
            }
            StopCoroutine("DisplayHelpAfterTime");
            yield return StartCoroutine("DisplayHelpAfterTime", 1.5f);
            displayedSecondHelp = true;
        }
    }

    public bool IsRunningOutFromRoom() {
        return state == VictimState.OFF_SCREEN || state == VictimState.SUPER_SCARED;
    }

    /// <summary>
    /// Uses the first Spawner that allows victims. If there is one and the chase limit is not
    /// reached, the victim is reset to normal and placed at the spawner; otherwise it is recorded
    /// in its spawn room and destroyed.
    /// </summary>
    public void ResetVictim() {
        Spawner[] spawners = FindObjectsOfType<Spawner>();
        Spawner allowedSpawner = null;
        foreach (Spawner spawner in spawners) {
            if (spawner.spawnVictims) {
                allowedSpawner = spawner;
                break;
            }
        }
        storeLureObjects.ClearTransforms();
        if (allowedSpawner != null && chasedToNewRoomCount < maxNumberOfChases) {
            allowedSpawner.SetWalkInChance(0);
            RoomsHandler.SetVictimsInRooms(RoomsHandler.CurrentRoomName(), victimName, null);

            state = VictimState.DEFAULT;
            goingToRoomName = null;
            SetupBasics();
            ResetNervousity();
            run.StopMoving();
            walk.StopMoving();
            backTrack.StopMoving();

            myTransform.position = allowedSpawner.transform.position;
            depthComponent.InitDepth();
            // A victim that left the room first appears at the spawner and pants or idles.
            // Otherwise it walks in from a door. WalkIn reads fromRoomName, so the field is
            // cleared only after that call.
            if (leftRoomFirst) {
                lightAnimationContainer.Activate();
                if (!RoomsHandler.isLowMemoryDevice) {
                    AnimateNormalRoomPanting();
                } else {
                    TryIdle();
                }
            } else {
                WalkIn(allowedSpawner.transform.position);
            }
            fromRoomName = null;
            LoadNewRoomSpecificAnims();
            StartHelpTimers();

            storeLureObjects.ClearTransforms();
            backTrackPositions.Clear();
        } else {
            RoomsHandler.SetVictimsInRooms(null, victimName, spawnRoomName);
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Places the victim on the far side of the door, then walks it to the spawner once its left
    /// and right clips are loaded. Example: door at x=6 and victim at x=0 gives a start at 6 +
    /// enterRoomOffset = 8. Touch and light stay off until the door is passed.
    /// </summary>
    public void WalkIn(Vector3 spawnerPos) {
        state = VictimState.WALKING_IN;
        DoorContainer door = GetValidVictimDoor(null, fromRoomName);
        float x = door.transform.position.x;
        Vector3 v = myTransform.position;
        v.x = x;
        if (x > myTransform.position.x) {
            v.x += enterRoomOffset;
        } else {
            v.x -= enterRoomOffset;

        }
        myTransform.position = v;
        Vector2 destination = new Vector2(spawnerPos.x, spawnerPos.y);
        string[] loadAnims = new string[] { GetWalkingLeftAnimName(), GetWalkingRightAnimName() };

        lightAnimationContainer.Inactivate();
        GetTouchInputParser();
        DisableTouch();
        StartCoroutine("ActivateThingsAfterPassingDoor", door);
        StartCoroutine(LoadAnimationsQueueMethod(loadAnims, WalkToDestination, destination));
    }

    /// <summary>
    /// For a door right of the origin, it waits while the victim is still right of it; for a door
    /// on the left, it mirrors that. Touch is disabled again every frame because enabling messages
    /// may arrive during the walk-in.
    /// </summary>
    IEnumerator<object> ActivateThingsAfterPassingDoor(DoorContainer door) {
        if (door.transform.position.x > 0) {
            while (myTransform.position.x > door.transform.position.x) {
                DisableTouch();
                yield return null;
            }
        } else {
            while (myTransform.position.x < door.transform.position.x) {
                DisableTouch();
                yield return null;
            }
        }
        EnableTouch();
        lightAnimationContainer.Activate();
    }

    /// <summary>
    /// ReachedDestination is set before the move starts, so arriving idles the victim.
    /// </summary>
    void WalkToDestination(Vector2 destination) {
        walk.ReachedDestination = TryIdle;
        StartCoroutine(walk.DoMove(new Vector2[] { destination }));
    }

    /// <summary>
    /// Waits for one clip, then runs the callback if this is still the newest request. Example: a
    /// "Sit" request sets the counter to 5 and waits; an "Idle" request for a loaded clip sets it
    /// to 6 and runs at once; when Sit loads, 5 differs from 6 and its callback is dropped. With
    /// accumulateIndex false and the clip loaded, the counter is untouched and the callback runs
    /// within the StartCoroutine call.
    /// </summary>
    IEnumerator LoadAnimationsQueueMethod(string loadThisAnimation, Callback QueueMethod, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadThisAnimation);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadThisAnimation));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod();
        }
    }

    /// <summary>
    /// Same rule as the argument-free overload, passing one argument to the callback.
    /// </summary>
    IEnumerator LoadAnimationsQueueMethod<T>(string loadThisAnimation, Callback<T> QueueMethod, T arg1, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadThisAnimation);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadThisAnimation));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod(arg1);
        }
    }

    /// <summary>
    /// Same rule, passing two arguments to the callback.
    /// </summary>
    IEnumerator LoadAnimationsQueueMethod<T, U>(string loadThisAnimation, Callback<T, U> QueueMethod, T arg1, U arg2, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadThisAnimation);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadThisAnimation));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod(arg1, arg2);
        }
    }

    /// <summary>
    /// Array form: it waits until every listed clip is loaded, then applies the same newest-request
    /// rule.
    /// </summary>
    IEnumerator LoadAnimationsQueueMethod(string[] loadTheseAnimations, Callback QueueMethod, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadTheseAnimations);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadTheseAnimations));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod();
        }
    }

    IEnumerator LoadAnimationsQueueMethod<T>(string[] loadTheseAnimations, Callback<T> QueueMethod, T arg1, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadTheseAnimations);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadTheseAnimations));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod(arg1);
        }
    }

    IEnumerator LoadAnimationsQueueMethod<T, U>(string[] loadTheseAnimations, Callback<T, U> QueueMethod, T arg1, U arg2, bool accumulateIndex = true) {
        bool hasLoadedAnimAlready = HasLoadedAnim(loadTheseAnimations);
        if (accumulateIndex || !hasLoadedAnimAlready) {
            loadAnimIndex++;
        }
        int myLoadAnimIndex = loadAnimIndex;
        if (!hasLoadedAnimAlready) {
            yield return StartCoroutine(AnimLoading(loadTheseAnimations));
        }
        if ((!accumulateIndex && hasLoadedAnimAlready) || myLoadAnimIndex == loadAnimIndex) {
            QueueMethod(arg1, arg2);
        }
    }

    /// <summary>
    /// Moves the name to the front of the running loader's queue, then polls each frame until its
    /// base clip is in loadedAnimsDict.
    /// </summary>
    IEnumerator<object> AnimLoading(string loadThisAnimation) {
        InjectAnimationToLoadAsync(loadThisAnimation);
        bool done = false;
        while (!done) {
            done = true;
            if (!HasLoadedAnim(loadThisAnimation)) {
                done = false;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Array form: it polls each frame until every listed name is loaded.
    /// </summary>
    IEnumerator<object> AnimLoading(string[] loadTheseAnimations) {
        InjectAnimationToLoadAsync(loadTheseAnimations);
        bool done = false;
        while (!done) {
            done = true;
            if (!HasLoadedAnim(loadTheseAnimations)) {
                done = false;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Skips positions already on the stack, so no spot is visited twice when backtracking.
    /// </summary>
    void StoreForBackTrack(Vector2 position) {
        if (!backTrackPositions.Contains(position)) {
            backTrackPositions.Push(position);
        }
    }

    /// <summary>
    /// Pops only when the reached position is the top of the stack. Once the stack is empty, luring
    /// resumes.
    /// </summary>
    void UnloadBackTrack(Vector2 position) {
        if (backTrackPositions.Count < 1) {
            return;
        }
        if (backTrackPositions.Peek() == position) {
            backTrackPositions.Pop();
        }
        if (backTrackPositions.Count < 1) {
            CheckResourceLoadingFinishedThenLure();
        }
    }
    int moveAnimAgainIndex;

    /// <summary>
    /// Waits one frame, then runs the callback only if no newer retry started meanwhile. If
    /// WalkRight and then WalkUp both fail in one frame, only WalkUp is retried.
    /// </summary>
    IEnumerator<WaitForSeconds> TryMoveAnimAgain(MoveAnimDelegate del, float speedMultiplier) {
        moveAnimAgainIndex++;
        int myMoveAnimAgainIndex = moveAnimAgainIndex;
        yield return null;
        if (myMoveAnimAgainIndex == moveAnimAgainIndex && del != null) {
            del(speedMultiplier);
        }
    }

    /// <summary>
    /// Ignored unless walk or backTrack is moving. The nervous animator is used when nervous and
    /// built. If the animator refuses the clip, the same direction is tried again next frame.
    /// </summary>
    void WalkRight(float speedMultiplier) {
        if (!walk.IsMoving() && !backTrack.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (nervous && nervousWalkAnimator != null) {
            if (!nervousWalkAnimator.AnimateRight(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkRight, speedMultiplier));
            }
        } else {
            if (walkAnimator != null && !walkAnimator.AnimateRight(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkRight, speedMultiplier));
            }
        }
    }

    void WalkLeft(float speedMultiplier) {
        if (!walk.IsMoving() && !backTrack.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (nervous && nervousWalkAnimator != null) {
            if (!nervousWalkAnimator.AnimateLeft(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkLeft, speedMultiplier));
            }
        } else {
            if (walkAnimator != null && !walkAnimator.AnimateLeft(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkLeft, speedMultiplier));
            }
        }
    }

    /// <summary>
    /// Walking up moves the light behind the mesh; every other direction puts it in front.
    /// </summary>
    void WalkUp(float speedMultiplier) {
        if (!walk.IsMoving() && !backTrack.IsMoving()) {
            return;
        }
        ShiftLightDepth(true);
        if (nervous && nervousWalkAnimator != null) {
            if (!nervousWalkAnimator.AnimateUp(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkUp, speedMultiplier));
            }
        } else {
            if (walkAnimator != null && !walkAnimator.AnimateUp(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkUp, speedMultiplier));
            }
        }
    }

    void WalkDown(float speedMultiplier) {
        if (!walk.IsMoving() && !backTrack.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (nervous && nervousWalkAnimator != null) {
            if (!nervousWalkAnimator.AnimateDown(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkDown, speedMultiplier));
            }
        } else {
            if (walkAnimator != null && !walkAnimator.AnimateDown(speedMultiplier)) {
                StartCoroutine(TryMoveAnimAgain(WalkDown, speedMultiplier));
            }
        }
    }

    /// <summary>
    /// Run callbacks only act while the run mover is moving, and retry the same way the walk
    /// callbacks do.
    /// </summary>
    void RunRight(float speedMultiplier) {
        if (!run.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (runAnimator != null && !runAnimator.AnimateRight(speedMultiplier)) {
            StartCoroutine(TryMoveAnimAgain(RunRight, speedMultiplier));
        }
    }

    void RunLeft(float speedMultiplier) {
        if (!run.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (runAnimator != null && !runAnimator.AnimateLeft(speedMultiplier)) {
            StartCoroutine(TryMoveAnimAgain(RunLeft, speedMultiplier));
        }
    }

    void RunUp(float speedMultiplier) {
        if (!run.IsMoving()) {
            return;
        }
        ShiftLightDepth(true);
        if (runAnimator != null && !runAnimator.AnimateUp(speedMultiplier)) {
            StartCoroutine(TryMoveAnimAgain(RunUp, speedMultiplier));
        }
    }

    void RunDown(float speedMultiplier) {
        if (!run.IsMoving()) {
            return;
        }
        ShiftLightDepth(false);
        if (runAnimator != null && !runAnimator.AnimateDown(speedMultiplier)) {
            StartCoroutine(TryMoveAnimAgain(RunDown, speedMultiplier));
        }
    }

    /// <summary>
    /// Keeps the run animation's speed in step with the run mover's speed changes.
    /// </summary>
    void RunAnimationUpdateSpeedMultiplier(float speedMultiplier) {
        if (runAnimator != null) {
            runAnimator.UpdateSpeedMultiplier(speedMultiplier);
        }
    }

    /// <summary>
    /// Lets Update notice the single frame in which the state leaves SLEEPING.
    /// </summary>
    VictimState previousState;

    /// <summary>
    /// Leaving sleep releases the forced depth. The instruction marker follows the touch area's
    /// centre, 0.1 in front of the victim. A walk-in ends once the victim is visible. A
    /// super-scared victim leaving view in a room without path points goes off screen. While
    /// running away, the speed follows the ghost's distance.
    /// </summary>
    void Update() {
        if (previousState == VictimState.SLEEPING && state != VictimState.SLEEPING) {
            depthComponent.StopForcingDepth();
            depthComponent.InitDepth();
        }
        if ((Vector2)instructionAnimatorTransform.position != touchInputParser.GetTouchArea().GetCenter()) {
            Vector3 v = touchInputParser.GetTouchArea().GetCenter();
            v.z = myTransform.position.z - 0.1f;
            instructionAnimatorTransform.position = v;
        }
        if (state == VictimState.WALKING_IN) {
            bool insideView = GeometryUtility.TestPlanesAABB(testOutsideViewPlanes, outsideViewRenderer.bounds);
            if (insideView) {
                state = VictimState.DEFAULT;
            }
        } else if (state == VictimState.SUPER_SCARED && !pathFinder.HasPoints(RoomsHandler.GetCurrentRoom()) && !GeometryUtility.TestPlanesAABB(testOutsideViewPlanes, outsideViewRenderer.bounds)) {
            VictimWentOffScreen();
        } else if (state == VictimState.OFF_SCREEN || state == VictimState.SUPER_SCARED) {
            if (run.IsMoving()) {
                DisableTouch();

                distanceToGhost = Vector2.Distance(scareArea.GetCenter(), ghostContainer.transform.position);
                if (distanceToGhost > 2) {
                    SpeedMultiply(1);
                } else {
                    // Closer ghosts speed the run up. At distance 1: (2 - 0.5) * 1.3 = 1.95. At
                    // distance 0: 2.6. At distance 2: 1.3. Beyond 2 the factor is 1.
                    float multiply = (2 - Mathf.Abs(distanceToGhost) / 2) * 1.3f;
                    SpeedMultiply(multiply);
                }
            }
        }
        previousState = state;
    }

    /// <summary>
    /// A super-scared run scales any factor other than 1 by 0.7, so 1.95 becomes 1.365. Off screen
    /// the factor is used unchanged.
    /// </summary>
    private void SpeedMultiply(float multiply) {
        if (state == VictimState.SUPER_SCARED) {
            multiply = multiply == 1 ? multiply : multiply * 0.7f;
            run.OverrideSpeedMultiplier(multiply);
        } else if (state == VictimState.OFF_SCREEN) {
            run.OverrideSpeedMultiplier(multiply);
        }
    }

    /// <summary>
    /// Passes displayedHelp along, so the receiver can tell the first hint from the second.
    /// </summary>
    IEnumerator<WaitForSeconds> DisplayHelpAfterTime(float timerMultiplier) {
        yield return new WaitForSeconds(helperTimer * timerMultiplier);
        Messenger.Broadcast("GiveHelp", displayedHelp);
    }

    void OnLeaveRoom() {
        leftRoomFirst = true;
    }

    /// <summary>
    /// Started by name with 5 seconds when the victim leaves the screen, and stopped in
    /// OnPreSwitchRoom. If it runs out, the victim is recorded back in its spawn room and
    /// destroyed.
    /// </summary>
    IEnumerator<WaitForSeconds> AutoSetVictims(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        RoomsHandler.SetVictimsInRooms(null, victimName, spawnRoomName);
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs once per exit, because OFF_SCREEN returns early. In the Attic the run speed is tied to
    /// the camera's speed.
    /// </summary>
    void VictimWentOffScreen() {
        if (state == VictimState.OFF_SCREEN) {
            return;
        }
        OnLeaveRoom();
        StopCoroutine("AutoSetVictims");
        StartCoroutine("AutoSetVictims", 5);
        Messenger.Broadcast("AfterScare");
        Messenger.Broadcast<string>("VictimLeftScreen", victimName);
        state = VictimState.OFF_SCREEN;
        if (RoomsHandler.CurrentRoomName() == "Attic") {
            run.SetMoveSpeedX(AtticCameraContainer.moveSpeed * 2);
        }
    }

    /// <summary>
    /// When the fade to black finishes, the run's end callback is disarmed, so OnLeaveRoom no
    /// longer fires for that path.
    /// </summary>
    void DoneFading(bool isBlack) {
        if (isBlack) {
            run.ReachedFinalPathPoint = null;
        }
    }

    /// <summary>
    /// In the Attic the victim is removed when the screen fades to black.
    /// </summary>
    void OnFadeToBlack(float ignore) {
        if (RoomsHandler.CurrentRoomName() == "Attic") {
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }

    void GoToTutorialPoint() {
        WalkToDestination(GameObject.FindGameObjectWithTag("TutorialVictimSpot").transform.position);
        GetTouchInputParser();
        DisableTouch();
        StartCoroutine(ActivateTouchAfterPassingTutorialThreshold());
    }

    /// <summary>
    /// Touch stays off until the victim walks right past the tagged threshold.
    /// </summary>
    IEnumerator<object> ActivateTouchAfterPassingTutorialThreshold() {
        GameObject threshold = GameObject.FindGameObjectWithTag("TutorialThreshold");
        while (myTransform.position.x < threshold.transform.position.x) {
            yield return null;
        }
        EnableTouch();
    }

    /// <summary>
    /// Sets the lure check as the follow-up, so the victim idles through one clip and then looks
    /// for lures. The nervous idle clip is awaited without bumping the request counter when it is
    /// already loaded.
    /// </summary>
    void TryIdle() {
        if (state == VictimState.SITTING ||
            state == VictimState.SLEEPING ||
            state == VictimState.SUPER_SCARED ||
            state == VictimState.WASHING_HANDS) {
            return;
        }
        ShiftLightDepth(false);
        state = VictimState.DEFAULT;
        PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
        if (!RoomsHandler.isLowMemoryDevice && nervous) {
            // The animator is read once loaded, not when asked for: the loader builds it.
            StartCoroutine(LoadAnimationsQueueMethod("IdleNervousLoop",
                () => StartAnimationCoroutine(nervousIdleAnimator), false));
        } else {
            StartAnimationCoroutine(idleAnimator);
        }
    }

    /// <summary>
    /// Skipped while running out or greeting. Without a walk animator the victim idles first, and
    /// TryIdle brings it back here when the idle clip ends. The lure check itself waits for the
    /// left and right walk clips.
    /// </summary>
    void CheckResourceLoadingFinishedThenLure() {
        if (IsRunningOutFromRoom() || state == VictimState.GREETING) {
            return;
        }
        EnableTouch();
        lightAnimationContainer.Activate();
        touchInputParser.SetTouchArea(standArea);
        if (nervous && sweatParticles != null && !sweatParticles.isPlaying) {
            sweatParticles.Play();
        }
        if (walkAnimator == null) {
            TryIdle();
        }
        string[] loadAnims = new string[] { GetWalkingLeftAnimName(), GetWalkingRightAnimName() };
        StartCoroutine(LoadAnimationsQueueMethod(loadAnims, CheckLureObjects));
    }

    void AnimateHallwayPanting() {
        // A low-memory device never loads "Breathing", so its victim runs on, as at the spawner.
        if (distanceToGhost < 2 || RoomsHandler.isLowMemoryDevice) {
            run.SetPanting(false);
            return;
        }
        state = VictimState.PANTING;
        EnableTouch();
        StartCoroutine(LoadAnimationsQueueMethod("Breathing", DoHallwayPanting));
    }

    /// <summary>
    /// Touch is switched off 1.5 × mediumScareDelay before the clip ends. A 3 s clip with a 0.2 s
    /// delay gives 2.7 s.
    /// </summary>
    void DoHallwayPanting() {
        ShiftLightDepth(false);
        PostAnimationDelegate = AfterHallwayPanting;
        StartAnimationCoroutine(pantingAnimator);
        DelayDelegate = DisableTouch;
        StartCoroutine("Delay", pantingAnimator.AnimationToPlayDuration() - mediumScareDelay * 1.5f);
    }

    /// <summary>
    /// Used when a victim returns to a room after leaving first; it pants once, then TryIdle
    /// follows.
    /// </summary>
    void AnimateNormalRoomPanting() {
        state = VictimState.DEFAULT;
        StartCoroutine(LoadAnimationsQueueMethod("Breathing", DoNormalRoomPanting));
    }

    void DoNormalRoomPanting() {
        PostAnimationDelegate = TryIdle;
        StartAnimationCoroutine(pantingAnimator);
    }

    /// <summary>
    /// The victim goes back to running off screen after the hallway pause.
    /// </summary>
    void AfterHallwayPanting() {
        state = VictimState.OFF_SCREEN;
        run.SetPanting(false);
    }

    /// <summary>
    /// Plays the light-switch clip at full or low height, then looks for lures again.
    /// ShiftLightDepth runs right away, before the queued clip starts.
    /// </summary>
    void AnimateSimpleInteract(bool inactivateLight, bool lowInteraction) {
        PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
        InactivateLight(inactivateLight);
        StopMoving();
        if (lowInteraction) {
            StartCoroutine(LoadAnimationsQueueMethod("LightSwitchLow", () => StartAnimationCoroutine(lightSwitchLowAnimator)));
        } else {
            StartCoroutine(LoadAnimationsQueueMethod("LightSwitch", () => StartAnimationCoroutine(lightSwitchAnimator)));
        }
        ShiftLightDepth(true);
    }

    /// <summary>
    /// The follow-up is AfterAdvancedInteract. If the horse cannot be used, AnimateSimpleInteract
    /// replaces it with the lure check, so the y offset is only undone after the horse path.
    /// </summary>
    void StartAdvancedInteract(bool inactivateLight, string animationName) {
        PostAnimationDelegate = AfterAdvancedInteract;
        InactivateLight(inactivateLight);
        bool success = false;
        if (animationName == "RockingHorse") {
            success = TryRockOnHorse();
        }
        if (!success) {
            AnimateSimpleInteract(inactivateLight, true);
        }
    }

    /// <summary>
    /// Proceeds when the horse clips are present, or when VictimMetaData lists them for this victim
    /// so they can still be loaded. The victim is raised by rockingHorseOffset before the clip
    /// plays.
    /// </summary>
    bool TryRockOnHorse() {
        if (RoomsHandler.isLowMemoryDevice) {
            return false;
        }
        if (rockingHorseAnimator == null || !rockingHorseAnimator.HasAnimations()) {
            if (!VictimMetaData.specialAnims[victimName].Contains("RockingHorse")) {
                //We're sure there's no animation for this so cancel the advanced animation. Maybe play another.
                return false;
            }
        }
        TurnOffSweat();
        ShiftLightDepth(false);
        Messenger.Broadcast("AdvancedInteractStart");
        touchInputParser.SetTouchArea(sitNormalArea);
        Vector3 rockPosition = myTransform.position;
        rockPosition.y += rockingHorseOffset;
        myTransform.position = rockPosition;
        StartCoroutine(LoadAnimationsQueueMethod("RockingHorse", () => StartAnimationCoroutine(rockingHorseAnimator)));
        return true;
    }

    /// <summary>
    /// Lowers the victim by the same offset TryRockOnHorse added.
    /// </summary>
    void AfterAdvancedInteract() {
        Vector3 rockPosition = myTransform.position;
        rockPosition.y -= rockingHorseOffset;
        myTransform.position = rockPosition;
        Messenger.Broadcast("AdvancedInteractFinished");
        touchInputParser.SetTouchArea(standArea);
        CheckResourceLoadingFinishedThenLure();
    }

    /// <summary>
    /// Mathf.Abs keeps the distance and only picks the side: with z = -0.02, behind gives 0.02, and
    /// in front keeps -0.02.
    /// </summary>
    void ShiftLightDepth(bool behind) {
        Vector3 v = matchingAnimatorLightTransform.localPosition;
        v.z = Mathf.Abs(v.z) * (behind ? 1 : -1);
        matchingAnimatorLightTransform.localPosition = v;
    }

    /// <summary>
    /// If no start animator exists but the loop has clips, the loop plays directly; otherwise the
    /// start clip is awaited and the chain runs start, loop, end.
    /// </summary>
    void StartLoopingInteract(bool inactivateLight, float interactTime) {
        state = VictimState.WASHING_HANDS;
        ShiftLightDepth(true);
        if (washingHandsStartAnimator == null && washingHandsLoopAnimator != null && washingHandsLoopAnimator.HasAnimations()) {
            this.interactTime = interactTime;
            DoWashingHandsLoop();
        } else {
            StartCoroutine(LoadAnimationsQueueMethod("WashingHandsStart", DoWashingHandsStart, inactivateLight, interactTime));
        }
    }

    void DoWashingHandsStart(bool inactivateLight, float interactTime) {
        this.interactTime = interactTime;
        InactivateLight(inactivateLight);
        PostAnimationDelegate = AnimateWashingHandsLoop;
        StartAnimationCoroutine(washingHandsStartAnimator);
    }

    void CallbackDance(LureContainer lureContainer) {
        TryDance(lureContainer);
    }

    /// <summary>
    /// Dancing is allowed only from DEFAULT or SITTING. If the clips are absent and not listed for
    /// this victim, the lure is handled as a normal lure instead. True means the dance was queued.
    /// </summary>
    bool TryDance(LureContainer lureContainer) {
        if (state != VictimState.DEFAULT && state != VictimState.SITTING) {
            return false;
        }
        if (danceAnimator == null || !danceAnimator.HasAnimations()) {
            if (!VictimMetaData.specialAnims[victimName].Contains("Dancing")) {
                //We're sure there's no animation for this so cancel the dance. Maybe play another.
                StoreTransformAndReact(lureContainer);
                return false;
            }
        }
        StartCoroutine(LoadAnimationsQueueMethod<LureContainer>("Dancing", DoDance, lureContainer));
        return true;
    }

    /// <summary>
    /// The dance lasts for the lure's interactTime rather than for the clip's length.
    /// </summary>
    void DoDance(LureContainer lureContainer) {
        TurnOffSweat();
        StopMovingIfMoving();
        danceTime = lureContainer.interactTime;
        InactivateLight(lureContainer.inactivateVictimLightCollision);
        StartAnimationCoroutine(danceAnimator, danceTime);
    }

    /// <summary>
    /// Arms PreAnimationDelegate, so the next animation switches the light collider off for its own
    /// duration.
    /// </summary>
    void InactivateLight(bool inactivateLight) {
        if (inactivateLight) {
            PreAnimationDelegate = lightAnimationContainer.InactivateForSeconds;
        }
    }

    void AnimateWashingHandsLoop() {
        StartCoroutine(LoadAnimationsQueueMethod("WashingHandsLoop", DoWashingHandsLoop));
    }

    /// <summary>
    /// The loop runs for interactTime seconds, and that time is broadcast so the object can run its
    /// side in step.
    /// </summary>
    void DoWashingHandsLoop() {
        Messenger.Broadcast("StartInteractLoop", interactTime);
        PostAnimationDelegate = AnimateWashingHandsStop;
        StartAnimationCoroutine(washingHandsLoopAnimator, interactTime);
    }

    /// <summary>
    /// The state returns to DEFAULT before the end clip, so TryIdle and lure checks act again after
    /// it.
    /// </summary>
    void AnimateWashingHandsStop() {
        state = VictimState.DEFAULT;
        StartCoroutine(LoadAnimationsQueueMethod("WashingHandsEnd", DoWashingHandsStop));
    }

    void DoWashingHandsStop() {
        PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
        StartAnimationCoroutine(washingHandsEndAnimator);
    }

    /// <summary>
    /// Ignored while a medium scare is playing. A sleeping victim woken by a medium scare plays the
    /// react clip. A victim standing, sitting or washing stops moving, cancels any pending Delay
    /// and plays the medium or react clip. Both paths count the source toward nervousness; other
    /// states only broadcast "WakeUp" and move the light.
    /// </summary>
    void GetNervous(Transform scareSource, InteractiveObjectContainer.ScareLevel scareLevel) {
        if (mediumScareAnimator != null && activeAnimator == mediumScareAnimator) {
            return;
        }
        Messenger.Broadcast("WakeUp");
        ShiftLightDepth(false);
        if (state == VictimState.SLEEPING && scareLevel == InteractiveObjectContainer.ScareLevel.MEDIUM) {
            state = VictimState.DEFAULT;
            PlayReactParticles();
            PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
            StartAnimationCoroutine(reactAnimator);
            touchInputParser.SetTouchArea(standArea);

            CalculateNervosity(scareSource);
        } else if (state == VictimState.DEFAULT || state == VictimState.SITTING || state == VictimState.WASHING_HANDS) {
            state = VictimState.DEFAULT;
            StopCoroutine("Delay");
            PlayReactParticles();
            PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;

            StopMoving();
            if (scareLevel == InteractiveObjectContainer.ScareLevel.MEDIUM) {
                if (mediumScareAnimator != null)
                    StartAnimationCoroutine(mediumScareAnimator);
            } else {
                if (reactAnimator != null) {
                    StartAnimationCoroutine(reactAnimator);
                }
            }
            touchInputParser.SetTouchArea(standArea);

            CalculateNervosity(scareSource);
        }
    }

    private void PlayReactParticles() {
        if (reactParticles != null) {
            reactParticles.Play();
        }
    }

    /// <summary>
    /// Each distinct source counts once. With nervosityPoints 2, the second new source turns on
    /// sweat, calls OnNervousDelegate and starts the heartbeat once.
    /// </summary>
    void CalculateNervosity(Transform scareSource) {
        if (!nervousObjects.Contains(scareSource)) {
            nervousObjects.Add(scareSource);
            if (nervousObjects.Count >= nervosityPoints) {
                if (!nervous) {
                    nervous = true;
                    if (sweatParticles != null) {
                        sweatParticles.Play();
                    }
                    if (OnNervousDelegate != null) {
                        OnNervousDelegate();
                    }
                    Messenger.Broadcast("StartHeartBeat");
                }
            }
        }
    }

    /// <summary>
    /// While running out, each boo raises the run speed, using 1.5 then 2.0 and so on. A panting
    /// victim is scared without resetting its state; otherwise the state resets to DEFAULT and any
    /// pending Delay is cancelled first.
    /// </summary>
    void OnCloseVisibleBoo() {
        if (IsRunningOutFromRoom()) {
            run.OverrideSpeedMultiplier(curSpeedMultiply);
            curSpeedMultiply += addSpeedMultiply;
            StartCoroutine(AfterScareDelayed());
            return;
        }
        if (state == VictimState.PANTING) {
            DisableTouch();
            StartCoroutine(MediumScareDelayed());
            return;
        }
        state = VictimState.DEFAULT;
        StopCoroutine("Delay");
        StartCoroutine(MediumScareDelayed());
    }

    IEnumerator<WaitForSeconds> AfterScareDelayed() {
        yield return new WaitForSeconds(1f);
        Messenger.Broadcast("AfterScare");
    }

    /// <summary>
    /// Only a victim that was walking or backtracking switches to idle. Idle is started directly,
    /// with no follow-up of its own.
    /// </summary>
    void StopMovingIfMoving() {
        if (walk.IsMoving() || backTrack.IsMoving()) {
            StopMoving();
            StartAnimationCoroutine(idleAnimator);
        }
    }

    Dictionary<Renderer, bool> rendererDictionary;

    /// <summary>
    /// Records each renderer's enabled flag before hiding it, so ResumeAfterStop shows only the
    /// ones that were visible.
    /// </summary>
    void StopCompletely() {
        rendererDictionary = new Dictionary<Renderer, bool>();
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers) {
            rendererDictionary.Add(r, r.enabled);
            r.enabled = false;
        }
        stoppedByZoom = true;
        lightAnimationContainer.Inactivate();
    }

    /// <summary>
    /// Restores only when stopped by zoom. In a room without path points, the light collider stays
    /// off for 1.5 s more.
    /// </summary>
    void ResumeAfterStop() {
        if (stoppedByZoom) {
            stoppedByZoom = false;
            foreach (KeyValuePair<Renderer, bool> kvp in rendererDictionary) {
                if (rendererDictionary[kvp.Key]) {
                    kvp.Key.enabled = true;
                }
            }
            if (!pathFinder.HasPoints(RoomsHandler.GetCurrentRoom())) {
                lightAnimationContainer.InactivateForSeconds(1.5f);
            }
        }
    }

    /// <summary>
    /// Forgets every scare source. The calm callback and heartbeat stop fire only when the victim
    /// was nervous.
    /// </summary>
    void ResetNervousity() {
        nervousObjects.Clear();
        if (nervous) {
            nervous = false;
            TurnOffSweat();
            if (OnCalmDelegate != null) {
                OnCalmDelegate();
            }
            Messenger.Broadcast("StopHeartBeat");
        }
    }

    void TurnOffSweat() {
        if (sweatParticles != null) {
            sweatParticles.Stop();
        }
    }

    void MediumScare() {
        StartCoroutine(LoadAnimationsQueueMethod("ScaredMedium", DoMediumScare));
    }

    /// <summary>
    /// While panting, the light collider is left on. Otherwise it is switched off for the clip's
    /// length. AfterScare follows the clip.
    /// </summary>
    void DoMediumScare() {
        StartHelpTimers();
        booedOnce = true;
        ShiftLightDepth(false);
        Messenger.Broadcast("Scared");
        StopMovingIfMoving();
        if (state != VictimState.PANTING) {
            PreAnimationDelegate = lightAnimationContainer.InactivateForSeconds;
        }
        PostAnimationDelegate = AfterScare;
        StartAnimationCoroutine(mediumScareAnimator);
    }

    /// <summary>
    /// The clip is pushed to the loader's front right away, so loading overlaps the
    /// mediumScareDelay wait.
    /// </summary>
    IEnumerator<WaitForSeconds> MediumScareDelayed() {
        lightAnimationContainer.Inactivate();
        InjectAnimationToLoadAsync("ScaredMedium");
        yield return new WaitForSeconds(mediumScareDelay);
        MediumScare();
    }

    /// <summary>
    /// A panting victim resumes running; any other victim looks for lures.
    /// </summary>
    void AfterScare() {
        Messenger.Broadcast("AfterScare");
        if (state == VictimState.PANTING) {
            AfterHallwayPanting();
        } else {
            CheckResourceLoadingFinishedThenLure();
        }
    }

    /// <summary>
    /// Acts once per run-out, because later boos see OFF_SCREEN or SUPER_SCARED.
    /// PostAnimationDelegate is cleared so an idle started by StopMovingIfMoving does not chain
    /// into anything.
    /// </summary>
    void OnHiddenBoo() {
        if (state == VictimState.OFF_SCREEN || state == VictimState.SUPER_SCARED) {
            return;
        }
        ghostContainer.AddScaredVictim(victimName);

        StopCoroutine("Delay");

        state = VictimState.SUPER_SCARED;

        StopMovingIfMoving();

        StartCoroutine(BigScareDelayed());
        ResetNervousity();
        PostAnimationDelegate = null;
    }

    void BigScare() {
        StartCoroutine(LoadAnimationsQueueMethod("ScaredLarge", DoBigScare));
    }

    /// <summary>
    /// The run clips are queued while the scare plays, so RunOut can usually start as soon as the
    /// scare clip ends.
    /// </summary>
    void DoBigScare() {
        ShiftLightDepth(false);
        Messenger.Broadcast("Scared");
        StopCoroutine("DisplayHelpAfterTime");
        booedOnce = true;
        curSpeedMultiply = overrideSpeedMultiplier;
        lightAnimationContainer.Inactivate();
        StopMovingIfMoving();
        PostAnimationDelegate = RunOut;

        string[] loadAnims = new string[] { "RunningAway", "RunningLeft", "RunningRight", "RunningTowards" };
        InjectAnimationToLoadAsync(loadAnims);

        StartAnimationCoroutine(bigScareAnimator);
        touchInputParser.SetTouchArea(standArea);
    }

    IEnumerator<WaitForSeconds> BigScareDelayed() {
        lightAnimationContainer.Inactivate();
        InjectAnimationToLoadAsync("ScaredLarge");
        yield return new WaitForSeconds(bigScareDelay);
        BigScare();
    }

    /// <summary>
    /// Greeting cancels any pending Delay, calms the victim and switches the light collider off for
    /// the greeting's length.
    /// </summary>
    void AnimateGreetGhost() {
        StopCoroutine("Delay");
        state = VictimState.GREETING;
        ResetNervousity();
        StopMoving();
        PostAnimationDelegate = AfterGreet;
        PreAnimationDelegate = lightAnimationContainer.InactivateForSeconds;
        StartAnimationCoroutine(ghostSpottedAnimator);
    }

    void AfterGreet() {
        state = VictimState.DEFAULT;
        CheckResourceLoadingFinishedThenLure();
    }

    void InactivateLight(Vector3 ignore, float ignoreAgain) {
        lightAnimationContainer.Inactivate();
    }

    /// <summary>
    /// If already sitting, only the follow-up clip changes. Otherwise the sit-down clip is awaited,
    /// or skipped when there is no sit-down animator but the idle clips are loaded.
    /// </summary>
    void AnimateSit(bool sitFromSide) {
        if (state == VictimState.SITTING) {
            if (sitFromSide) {
                PostAnimationDelegate = AnimateSittingSideIdle;
            } else {
                PostAnimationDelegate = AnimateSittingIdle;
            }
            return;
        }
        state = VictimState.SITTING;
        StopMoving();
        if (sitFromSide) {
            if (sitSideAnimator == null && sittingIdleSideAnimator != null && sittingIdleSideAnimator.HasAnimations()) {
                AnimateSittingSideIdle();
            } else {
                StartCoroutine(LoadAnimationsQueueMethod("SitProfileLeft", DoSitSide));
            }
        } else if (sitAnimator == null && sittingIdleAnimator != null && sittingIdleAnimator.HasAnimations()) {
            AnimateSittingIdle();
        } else {
            StartCoroutine(LoadAnimationsQueueMethod("Sit", DoSitFront));
        }
        TurnOffSweat();
    }

    /// <summary>
    /// Queues the side-sitting idle and stand clips while sitting down. The nervous idle is left
    /// out on low-memory devices.
    /// </summary>
    void DoSitSide() {
        ShiftLightDepth(false);
        PostAnimationDelegate = AnimateSittingSideIdle;
        StartSitSideAnimator();
        touchInputParser.SetTouchArea(sitSideArea);
        if (!RoomsHandler.isLowMemoryDevice) {
            string[] loadAnims = new string[] { "SittingIdleProfileLeft", "SittingIdleProfileNervousLeft", "StandProfileLeft" };
            InjectAnimationToLoadAsync(loadAnims);
        } else {
            string[] loadAnims = new string[] { "SittingIdleProfileLeft", "StandProfileLeft" };
            InjectAnimationToLoadAsync(loadAnims);
        }
    }

    /// <summary>
    /// The sofa sound plays only in the LivingRoom.
    /// </summary>
    void DoSitFront() {
        ShiftLightDepth(false);
        PostAnimationDelegate = AnimateSittingIdle;
        if (RoomsHandler.CurrentRoomName() == "LivingRoom") {
            StartCoroutine(PlaySitAudioDelayed(sitSofaClip, sitAudioDelay));
        }
        StartAnimationCoroutine(sitAnimator);
        touchInputParser.SetTouchArea(sitNormalArea);
        if (!RoomsHandler.isLowMemoryDevice) {
            string[] loadAnims = new string[] { "SittingIdle", "SittingIdleNervous", "Stand" };
            InjectAnimationToLoadAsync(loadAnims);
        } else {
            string[] loadAnims = new string[] { "SittingIdle", "Stand" };
            InjectAnimationToLoadAsync(loadAnims);
        }
    }

    /// <summary>
    /// If the victim has no bed clips, it sits sideways instead. If the bed-start clip is listed
    /// but not loaded while the loop is, it goes straight to the loop. From DEFAULT it sits
    /// sideways first, and DoSitBeforeSleep calls this again once the state is SITTING.
    /// </summary>
    void TrySleep() {
        TurnOffSweat();
        if (sleepAnimator == null || !sleepAnimator.HasAnimations()) {
            if (!VictimMetaData.specialAnims[victimName].Contains("BedStart")) {
                AnimateSit(true);
                return;
            }
            //can we skip to loop?
            if (sleepIdleAnimator != null && sleepIdleAnimator.HasAnimations()) {
                AnimateSleepingIdle();
                return;
            }
        }
        StopMoving();
        if (state == VictimState.SITTING) {
            StartCoroutine(LoadAnimationsQueueMethod("BedStart", DoAnimateSleep));
        } else if (state == VictimState.DEFAULT) {
            state = VictimState.SITTING;
            StartCoroutine(LoadAnimationsQueueMethod("SitProfileLeft", DoSitBeforeSleep));
        }
    }

    void DoSitBeforeSleep() {
        ShiftLightDepth(false);
        state = VictimState.SITTING;
        PostAnimationDelegate = TrySleep;
        StartSitSideAnimator();
        string[] loadAnims = new string[] { "BedStart", "BedLoop", "BedEnd" };
        InjectAnimationToLoadAsync(loadAnims);
    }

    /// <summary>
    /// Broadcasts the sit-down length so listeners know how long the switch takes, using 3 s when
    /// no animator exists. The bed sound plays only in the BedRoom.
    /// </summary>
    void StartSitSideAnimator() {
        StartAnimationCoroutine(sitSideAnimator);
        float beforeLength = 3;
        if (sitSideAnimator != null) {
            beforeLength = sitSideAnimator.LongestAnimationLength();
        }
        Messenger.Broadcast("VictimSwitchingState", beforeLength);
        if (RoomsHandler.CurrentRoomName() == "BedRoom") {
            StartCoroutine(PlaySitAudioDelayed(sitBedClip, sitSideAudioDelay));
        }
    }

    IEnumerator<WaitForSeconds> PlaySitAudioDelayed(AudioClip clip, float delay) {
        yield return new WaitForSeconds(delay);
        sitAudio.clip = clip;
        sitAudio.Play();
    }

    /// <summary>
    /// The loop queues itself as its own follow-up. accumulateIndex false lets an already loaded
    /// clip restart without cancelling other pending requests.
    /// </summary>
    void AnimateSleepingIdle() {
        state = VictimState.SLEEPING;
        StartCoroutine(LoadAnimationsQueueMethod("BedLoop", DoSleepingIdle, false));
    }

    /// <summary>
    /// The depth is held at a fixed value while asleep. Update releases it on the first frame the
    /// state is no longer SLEEPING.
    /// </summary>
    void DoSleepingIdle() {
        state = VictimState.SLEEPING;
        depthComponent.ForceToValue(-0.04f);
        PreAnimationDelegate = lightAnimationContainer.InactivateForSeconds;
        PostAnimationDelegate = AnimateSleepingIdle;
        touchInputParser.SetTouchArea(sleepArea);
        StartAnimationCoroutine(sleepIdleAnimator);
    }

    void DoAnimateSleep() {
        state = VictimState.SLEEPING;
        PostAnimationDelegate = AnimateSleepingIdle;
        StartAnimationCoroutine(sleepAnimator);
        touchInputParser.SetTouchArea(sleepArea);
        float beforeLength = 3;
        if (sleepAnimator != null) {
            beforeLength = sleepAnimator.LongestAnimationLength();
        }
        Messenger.Broadcast("VictimSwitchingState", beforeLength);
        string[] loadAnims = new string[] { "BedLoop", "BedEnd" };
        InjectAnimationToLoadAsync(loadAnims);
    }

    /// <summary>
    /// Ignored when the victim has no bed-end clips and none are listed for it.
    /// </summary>
    void SitUpDelayed() {
        if (stopSleepAnimator == null || !stopSleepAnimator.HasAnimations()) {
            if (!VictimMetaData.specialAnims[victimName].Contains("BedEnd")) {
                return;
            }
        }
        StartCoroutine(LoadAnimationsQueueMethod("BedEnd", DoDelayedSitUp));
    }

    /// <summary>
    /// After beforeRiseDelay the victim sits up. The broadcast covers the delay plus the clip: a 2
    /// s clip with a 1 s delay gives 3 s.
    /// </summary>
    void DoDelayedSitUp() {
        DelayDelegate = AnimateSleepToSit;
        InjectAnimationToLoadAsync("BedEnd");
        StopCoroutine("Delay");
        StartCoroutine("Delay", beforeRiseDelay);
        float beforeLength = 3;
        if (stopSleepAnimator != null) {
            beforeLength = stopSleepAnimator.LongestAnimationLength();
        }
        Messenger.Broadcast("VictimSwitchingState", beforeLength + beforeRiseDelay);
    }

    void AnimateSleepToSit() {
        StartCoroutine(LoadAnimationsQueueMethod<bool>("BedEnd", DoAnimateSleepToSit, false));
    }

    void AnimateSleepToSitRiseWhenDone() {
        StartCoroutine(LoadAnimationsQueueMethod<bool>("BedEnd", DoAnimateSleepToSit, true));
    }

    /// <summary>
    /// riseWhenDone chains straight into standing up; otherwise the victim stays seated sideways.
    /// </summary>
    void DoAnimateSleepToSit(bool riseWhenDone) {
        lightAnimationContainer.Activate();
        InjectAnimationToLoadAsync("StandProfileLeft");
        state = VictimState.SITTING;
        float beforeLength = 3;
        if (stopSleepAnimator != null) {
            beforeLength = stopSleepAnimator.LongestAnimationLength();
        }
        Messenger.Broadcast("VictimSwitchingState", beforeLength);
        if (riseWhenDone) {
            PostAnimationDelegate = RiseSide;
        } else {
            PostAnimationDelegate = AnimateSittingSideIdle;
        }
        StartAnimationCoroutine(stopSleepAnimator);
        touchInputParser.SetTouchArea(sitSideArea);
    }

    /// <summary>
    /// Each idle clip queues the next one, so the victim keeps sitting until another message
    /// changes PostAnimationDelegate.
    /// </summary>
    void AnimateSittingIdle() {
        state = VictimState.SITTING;
        PostAnimationDelegate = AnimateSittingIdle;
        touchInputParser.SetTouchArea(sitNormalArea);
        if (!RoomsHandler.isLowMemoryDevice && nervous) {
            StartCoroutine(LoadAnimationsQueueMethod("SittingIdleNervous", () => StartAnimationCoroutine(sittingIdleNervousAnimator), false));
        } else {
            StartCoroutine(LoadAnimationsQueueMethod("SittingIdle", () => StartAnimationCoroutine(sittingIdleAnimator), false));
        }
    }

    void AnimateSittingSideIdle() {
        state = VictimState.SITTING;
        PostAnimationDelegate = AnimateSittingSideIdle;
        touchInputParser.SetTouchArea(sitSideArea);
        if (!RoomsHandler.isLowMemoryDevice && nervous) {
            StartCoroutine(LoadAnimationsQueueMethod("SittingIdleProfileNervousLeft", () => StartAnimationCoroutine(sittingIdleSideNervousAnimator), false));
        } else {
            StartCoroutine(LoadAnimationsQueueMethod("SittingIdleProfileLeft", () => StartAnimationCoroutine(sittingIdleSideAnimator), false));
        }
    }

    /// <summary>
    /// From SITTING it picks the side or front rise. From SLEEPING it sits up first and then rises.
    /// In any other state, Delay is still restarted with whatever DelayDelegate holds.
    /// </summary>
    void DelayRise(bool sitFromSide) {
        if (state == VictimState.SITTING) {
            if (sitFromSide) {
                DelayDelegate = RiseSide;
                float beforeLength = 3;
                if (riseSideAnimator != null) {
                    beforeLength = riseSideAnimator.LongestAnimationLength();
                }
                Messenger.Broadcast("VictimSwitchingState", beforeLength + beforeRiseDelay);
            } else {
                DelayDelegate = RiseFront;
                float beforeLength = 3;
                if (riseAnimator != null) {
                    beforeLength = riseAnimator.LongestAnimationLength();
                }
                Messenger.Broadcast("VictimSwitchingState", beforeLength + beforeRiseDelay);
            }
        } else if (state == VictimState.SLEEPING) {
            DelayDelegate = AnimateSleepToSitRiseWhenDone;
            float beforeLength = 3;
            if (stopSleepAnimator != null) {
                beforeLength = stopSleepAnimator.LongestAnimationLength();
            }
            Messenger.Broadcast("VictimSwitchingState", beforeLength + beforeRiseDelay);
        }
        StopCoroutine("Delay");
        StartCoroutine("Delay", beforeRiseDelay);
    }

    void RiseFront() {
        StartCoroutine(LoadAnimationsQueueMethod("Stand", DoAnimateRiseFront));
    }

    /// <summary>
    /// The walk clips are queued during the rise so walking can start right after it.
    /// </summary>
    void DoAnimateRiseFront() {
        string[] loadAnims = new string[] { GetWalkingLeftAnimName(), GetWalkingRightAnimName(), GetWalkingTowardsAnimName(), GetWalkingAwayAnimName() };
        InjectAnimationToLoadAsync(loadAnims);
        state = VictimState.DEFAULT;
        PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
        StartAnimationCoroutine(riseAnimator);
        touchInputParser.SetTouchArea(standArea);
    }

    void RiseSide() {
        StartCoroutine(LoadAnimationsQueueMethod("StandProfileLeft", DoAnimateRiseSide));
    }

    void DoAnimateRiseSide() {
        string[] loadAnims = new string[] { GetWalkingAwayAnimName(), GetWalkingTowardsAnimName(), GetWalkingLeftAnimName(), GetWalkingRightAnimName() };
        float beforeLength = 3;
        if (riseSideAnimator != null) {
            beforeLength = riseSideAnimator.LongestAnimationLength();
        }
        Messenger.Broadcast("VictimSwitchingState", beforeLength);
        InjectAnimationToLoadAsync(loadAnims);
        state = VictimState.DEFAULT;
        PostAnimationDelegate = CheckResourceLoadingFinishedThenLure;
        StartAnimationCoroutine(riseSideAnimator);
        touchInputParser.SetTouchArea(standArea);
    }

    /// <summary>
    /// Skipped while running out, washing or greeting. Backtracking comes first; otherwise an idle
    /// victim walks to the active lure spots, or wanders when there are none.
    /// </summary>
    void CheckLureObjects() {
        if (IsRunningOutFromRoom()) {
            return;
        }
        if (state == VictimState.WASHING_HANDS || state == VictimState.GREETING) {
            return;
        }

        if (ShouldBackTrack()) {
            StartCoroutine(backTrack.DoMove(backTrackPositions.ToArray()));
        } else {
            if (!walk.IsMoving() && !backTrack.IsMoving()) {
                if (storeLureObjects.HasActiveTransforms()) {
                    PostAnimationDelegate = null;
                    MoveToTransform(storeLureObjects.GetActiveTransforms());
                } else {
                    PostAnimationDelegate = null;
                    WalkToRandomX();
                }
            }
        }
    }

    /// <summary>
    /// A lure standing at one of the stored backtrack spots cancels backtracking; otherwise the
    /// victim backtracks whenever spots are stored.
    /// </summary>
    bool ShouldBackTrack() {
        if (storeLureObjects.HasActiveTransforms()) {
            foreach (Transform lure in storeLureObjects.GetActiveTransforms()) {
                if (backTrackPositions.Contains(lure.position)) {
                    return false;
                }
            }
        }
        return backTrackPositions.Count > 0;
    }

    /// <summary>
    /// The walk clips and the interaction's clips are queued first. A scaring lure makes the victim
    /// nervous and is still stored. Otherwise the lure is stored and luring starts at once, except
    /// while sleeping or in a medium scare. A running-out victim ignores non-scaring lures.
    /// </summary>
    void StoreTransformAndReact(InteractiveObjectContainer lureContainer) {
        string[] loadAnims = new string[] { GetWalkingTowardsAnimName(), GetWalkingAwayAnimName(), GetWalkingLeftAnimName(), GetWalkingRightAnimName() };
        InjectAnimationToLoadAsync(loadAnims);

        QueueInteractAnimations(lureContainer);
        if (lureContainer.scareOnLure) {
            GetNervous(lureContainer.GetTransform(), lureContainer.scareLevel);
            storeLureObjects.StoreTransform(lureContainer.GetInteractSpots());
        } else if (!IsRunningOutFromRoom()) {
            storeLureObjects.StoreTransform(lureContainer.GetInteractSpots());
            if (state != VictimState.SLEEPING && activeAnimator != mediumScareAnimator) {
                CheckResourceLoadingFinishedThenLure();
            }
        }
    }

    /// <summary>
    /// Stores the spots as low priority and loads their clips, without interrupting what the victim
    /// is doing.
    /// </summary>
    void StoreTransformLowPrio(InteractiveObjectContainer lureContainer) {
        QueueInteractAnimations(lureContainer);
        storeLureObjects.StoreTransformLowPrio(lureContainer.GetInteractSpots());
    }

    /// <summary>
    /// Queues the clips the interaction will need. The loader pops the last name first, so for
    /// washing hands "WashingHandsEnd" loads before "WashingHandsStart".
    /// </summary>
    void QueueInteractAnimations(InteractiveObjectContainer lureContainer) {
        LureContainer lure = lureContainer as LureContainer;
        if (lure != null) {
            if (lure.interaction == LureContainer.Interaction.ADVANCED_ANIMATION) {
                if (lure.advancedAnimationName == "RockingHorse") {
                    InjectAnimationToLoadAsync("RockingHorse");
                }
            } else if (lure.interaction == LureContainer.Interaction.DANCE) {
                InjectAnimationToLoadAsync("Dancing");
            } else if (lure.interaction == LureContainer.Interaction.LOOPING) {
                string[] loadAnims = new string[] { "WashingHandsStart", "WashingHandsLoop", "WashingHandsEnd" };
                InjectAnimationToLoadAsync(loadAnims);
            } else if (lure.interaction == LureContainer.Interaction.LOW) {
                InjectAnimationToLoadAsync("LightSwitchLow");
            } else if (lure.interaction == LureContainer.Interaction.SIMPLE_LURE) {
                InjectAnimationToLoadAsync("LightSwitch");
            } else if (lure.interaction == LureContainer.Interaction.SIT) {
                if (!RoomsHandler.isLowMemoryDevice) {
                    string[] loadAnims = new string[] { "Sit", "SittingIdle", "SittingIdleNervous", "Stand" };
                    InjectAnimationToLoadAsync(loadAnims);
                } else {
                    string[] loadAnims = new string[] { "Sit", "SittingIdle", "Stand" };
                    InjectAnimationToLoadAsync(loadAnims);
                }
            } else if (lure.interaction == LureContainer.Interaction.SIT_PROFILE) {
                if (!RoomsHandler.isLowMemoryDevice) {
                    string[] loadAnims = new string[] { "SitProfileLeft", "SittingIdleProfileLeft", "SittingIdleProfileNervousLeft", "StandProfileLeft" };
                    InjectAnimationToLoadAsync(loadAnims);
                } else {
                    string[] loadAnims = new string[] { "SitProfileLeft", "SittingIdleProfileLeft", "StandProfileLeft" };
                    InjectAnimationToLoadAsync(loadAnims);
                }
            }
            return;
        }
        BedContainer bed = lureContainer as BedContainer;
        if (bed != null) {
            if (!RoomsHandler.isLowMemoryDevice) {
                string[] loadAnims = new string[] { "SitProfileLeft", "SittingIdleProfileLeft", "SittingIdleProfileNervousLeft", "BedStart", "BedLoop", "BedEnd", "StandProfileLeft" };
                InjectAnimationToLoadAsync(loadAnims);
            } else {
                string[] loadAnims = new string[] { "SitProfileLeft", "SittingIdleProfileLeft", "BedStart", "BedLoop", "BedEnd", "StandProfileLeft" };
                InjectAnimationToLoadAsync(loadAnims);
            }
        }
    }

    /// <summary>
    /// Only a walking victim in DEFAULT is stopped when one of its lure targets goes away, and it
    /// idles instead.
    /// </summary>
    void RemoveTransform(Transform[] trans) {
        if (storeLureObjects.RemoveTransform(trans)) {
            if (state == VictimState.DEFAULT && walk.IsMoving()) {
                StopMoving();
                TryIdle();
            }
        }
    }

    void StopDancing() {
        if (state == VictimState.DEFAULT && danceAnimator != null && danceAnimator.HasAnimations()) {
            CheckResourceLoadingFinishedThenLure();
        }
    }

    /// <summary>
    /// Up to four tries for a point between the edges more than 1 unit from the victim. With edges
    /// -5 to 5 and the victim at 0.5, a pick of 1.2 is rejected. After four misses, or without both
    /// edges, the victim idles.
    /// </summary>
    void WalkToRandomX() {
        StopAnimation();
        bool gotMove = false;
        if (edgeLeft && edgeRight) {
            for (int tries = 0; tries < 4; tries++) {
                float chosenX = Random.Range(edgeLeft.position.x, edgeRight.position.x);
                if (Mathf.Abs(chosenX - myTransform.position.x) > 1) {
                    Vector2 moveTo = new Vector2(chosenX, walk.fixedYValue);
                    StartCoroutine(walk.DoMove(new Vector2[] { moveTo }));
                    walk.ReachedDestination = TryIdle;
                    gotMove = true;
                    break;
                }
            }
        }
        if (!gotMove) {
            TryIdle();
        }
    }

    /// <summary>
    /// Silences the victim's audio sources and plays a random intent sound. Spots already on the
    /// backtrack stack are left out, and if all are, the victim moves to its own position.
    /// ReachedDestination is cleared, so arriving does not idle.
    /// </summary>
    void MoveToTransform(Transform[] toTransforms) {
        StopAnimation();
        if (intentSounds != null && intentSounds.Length > 0) {
            AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();
            foreach (AudioSource audio in audioSources) {
                audio.Stop();
            }
            if (intentSounds != null && intentSounds.Length > 0) {
                AudioClip intentSoundCLip = intentSounds[Random.Range(0, intentSounds.Length)];
                if (intentSoundCLip != null) {
                    AudioSource.PlayClipAtPoint(intentSoundCLip, myTransform.position);
                }
            }
        }
        List<Vector2> moveTo = new List<Vector2>();
        foreach (Transform toTransform in toTransforms) {
            if (!backTrackPositions.Contains(toTransform.position)) {
                moveTo.Add(toTransform.position);
            }
        }
        if (moveTo.Count == 0) {
            moveTo.Add(myTransform.position);
        }
        float moveSpeedMultiplier = lureSpeedMultiplier;
        if (RoomsHandler.isLowMemoryDevice && forbidWalkAnimations) {
            moveSpeedMultiplier = 1;
        }
        StartCoroutine(walk.DoMove(moveTo.ToArray(), moveSpeedMultiplier));
        walk.ReachedDestination = null;
    }

    /// <summary>
    /// Without findThis, it returns a random VictimDoor whose level is not ignoreThis. With
    /// findThis, or when no door qualifies, it returns the first VictimDoor leading to findThis, or
    /// null.
    /// </summary>
    DoorContainer GetValidVictimDoor(string ignoreThis = null, string findThis = null) {
        DoorContainer[] doors = FindObjectsOfType<DoorContainer>();
        if (string.IsNullOrEmpty(findThis)) {
            List<DoorContainer> doorsToChooseFrom = new List<DoorContainer>(2);
            foreach (DoorContainer door in doors) {
                if (door.tag == "VictimDoor" && door.levelToLoad != ignoreThis) {
                    doorsToChooseFrom.Add(door);
                }
            }
            if (doorsToChooseFrom.Count > 0) {
                return doorsToChooseFrom[Random.Range(0, doorsToChooseFrom.Count)];
            }
        }
        foreach (DoorContainer door in doors) {
            if (door.tag == "VictimDoor" && door.levelToLoad == findThis) {
                return door;
            }
        }
        return null;
    }

    /// <summary>
    /// Without the run animator, it waits for the four run clips and calls itself again. Then it
    /// runs 100 units past a random victim door on the door's side: a door at x=7 with the victim
    /// at x=2 gives x=107.
    /// </summary>
    void RunOut() {
        Messenger.Broadcast("StartRunningOut");
        StopAnimation();
        if (runAnimator == null) {
            string[] loadAnims = new string[] { "RunningAway", "RunningLeft", "RunningRight", "RunningTowards" };
            StartCoroutine(LoadAnimationsQueueMethod(loadAnims, RunOut));
            return;
        }

        DoorContainer door = GetValidVictimDoor();
        fromRoomName = RoomsHandler.CurrentRoomName();
        goingToRoomName = door.levelToLoad;
        float door_x = door.transform.position.x;
        float away_x = door_x;
        if (door_x > myTransform.position.x) {
            away_x += 100;
        } else {
            away_x -= 100;
        }
        Vector2 runPos = new Vector2(away_x, walk.fixedYValue);
        StartCoroutine(run.DoMove(new Vector2[] { runPos }));
    }

    /// <summary>
    /// Stopping the "Animating" timer and clearing the follow-up means no PostAnimationDelegate
    /// fires for the interrupted clip.
    /// </summary>
    void StopAnimation() {
        PostAnimationDelegate = null;
        activeAnimator = null;
        StopCoroutine("Animating");
    }

    /// <summary>
    /// The spot position must have a child; its first child is sent as the post-spot position.
    /// </summary>
    void BroadcastSpotPosition(Transform spotPosition, float delay) {
        Messenger.Broadcast("SpotPosition", spotPosition, delay);
        Messenger.Broadcast("PostSpotPosition", spotPosition.GetChild(0), delay);
    }

    /// <summary>
    /// Only walking and backtracking stop here; the run mover keeps going.
    /// </summary>
    void StopMoving() {
        walk.StopMoving();
        backTrack.StopMoving();
        if (walkAnimator != null) {
            walkAnimator.Stop();
        }
    }

    /// <summary>
    /// Starts the animator's clip and, unless a time is given, waits for its duration: with
    /// customTime -1 and a 2.4 s clip, the timer is 2.4 s. A null animator gives a zero timer, so
    /// the follow-up still runs. Names containing "ScaredLarge" are also broadcast.
    /// </summary>
    void StartAnimationCoroutine(LightAnimationComponent animator, float customTime = -1) {
        if (animator != null) {
            animator.Animate(0);
            if (animator.AnimationToPlayName().Contains("ScaredLarge")) {
                Messenger.Broadcast("PlayingScaredLarge", animator.AnimationToPlayName());
            }
            if (customTime < 0) {
                customTime = animator.AnimationToPlayDuration();
            }
            activeAnimator = animator;
        } else {
            customTime = 0;
        }
        SetUpAnimationCoroutine(Mathf.Max(0, customTime));
    }

    /// <summary>
    /// Restarting the named coroutine cancels the previous timer, so only the latest animation's
    /// follow-up runs.
    /// </summary>
    void SetUpAnimationCoroutine(float time) {
        if (PreAnimationDelegate != null) {
            PreAnimationDelegate(time);
            PreAnimationDelegate = null;
        }
        StopCoroutine("Animating");
        StartCoroutine("Animating", time);
    }

    /// <summary>
    /// The delegate is copied and cleared before it is called, so the callback can set the next
    /// one. activeAnimator is cleared only when a callback ran, and after it returns.
    /// </summary>
    IEnumerator<WaitForSeconds> Animating(float delay) {
        yield return new WaitForSeconds(delay);
        if (PostAnimationDelegate != null) {
            VictimContainerDelegate PostAnimationDelegateTemp = PostAnimationDelegate;
            PostAnimationDelegate = null;
            PostAnimationDelegateTemp();
            activeAnimator = null;
        }
    }

    /// <summary>
    /// Started by name so StopCoroutine("Delay") can cancel a pending rise, sit-up or touch
    /// switch-off. The delegate is cleared before the call, like PostAnimationDelegate.
    /// </summary>
    IEnumerator<WaitForSeconds> Delay(float seconds) {
        yield return new WaitForSeconds(seconds);
        if (DelayDelegate != null) {
            VictimContainerDelegate DelayDelegateTemp = DelayDelegate;
            DelayDelegate = null;
            DelayDelegateTemp();
        }
    }

    public bool IsNervous() {
        return nervous;
    }
}
