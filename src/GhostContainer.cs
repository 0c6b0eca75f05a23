/*
 * Drives the player's ghost. Touch input from TouchInputParser goes to a MoveSmooth component, and
 * each movement delta is passed on to tilt, swoosh-sound and fly-animation helpers. Named
 * Messenger events (spotting, the boo button, room switches, food, listening, snakes, hotspots)
 * make the ghost move, lock or unlock touch, hide or show its renderers, and play queued
 * animations. Every animation goes through one chain: StartAnimationCoroutine marks the ghost
 * busy, records the active animator and starts "Animating". After the clip's duration, "Animating"
 * clears the busy flag and calls whatever PostAnimationDelegate holds, which often starts the next
 * clip. PreSwitchRoom clears the per-room animators, and PostSwitchedRoom reloads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxneTro;

public class GhostContainer : Container {
	
	/// <summary>
	/// Each GhostContainer's Awake overwrites this, so if a scene has several, the last one to wake
	/// is the one referenced here.
	/// </summary>
	public static GhostContainer instance;
	
	public string depthAreaTestName;
	/// <summary>
	/// Passed unchanged to the DepthHandler that Start builds, together with the area named by
	/// depthAreaTestName.
	/// </summary>
	public string[] neverBehindTags;
	
	private delegate void MasterDelegator();
	
	public delegate void PublicDelegate();
	/// <summary>
	/// Once a scare area exists, Update calls exactly one of these three every frame. The choice
	/// depends on whether containsScareRect contains the ghost and on IsVisible, so subscribers are
	/// called repeatedly, not just when the state changes.
	/// </summary>
	public PublicDelegate FarFromVictim;
	public PublicDelegate CloseToVictimAndVisible;
	public PublicDelegate CloseToVictimAndHidden;
	
	public delegate void PublicDelegateWithTouch(VirtualTouch.VTouch touch);
	/// <summary>
	/// Called from TryMove, and only after MoveSmooth has accepted the touch.
	/// </summary>
	public PublicDelegateWithTouch MovementDelegator;
	
	/// <summary>
	/// Holds what runs when "Animating" finishes. Each animation start overwrites it, so only the
	/// most recently set follow-up ever runs.
	/// </summary>
	private MasterDelegator PostAnimationDelegate;
	// Components

	private MoveSmooth movementComponent;
	private DepthHandler depthComponent;
	private ScaleOnTouch scaleOnTouch;
	private TiltFromMove tiltGhost;
	private MovementSound ghostMoveSound;
	private AnimateMoveSmooth flyAnimator;
	
	private AnimateQueued idleAnimator;
	private AnimateQueued giggleAnimator;
	private AnimateQueued booSmallAnimator;
	private AnimateQueued booMediumAnimator;
	private AnimateQueued booBigAnimator;
	private AnimateQueued spottedAnimator;
	private AnimateQueued successAnimator;
	private AnimateQueued openMouthAnimatorStart;
	private AnimateQueued openMouthAnimatorLoop;
	public AudioSource openMouthAudioSource;
	private AnimateQueued afterMediumBooAnimator;
	private AnimateQueued afterBigBooAnimator;
	private AnimateQueued eatPlumAnimator;
	private AnimateQueued eatChiliAnimator;
	private AnimateQueued eatSodaAnimator;
	private AnimateQueued plumBooAnimator;
	private AnimateQueued chiliBooAnimator;
	private AnimateQueued soapBooAnimator;
	private AnimateQueued listenAnimator;
	private AnimateQueued listenEndAnimator;
	
	/// <summary>
	/// Set by StartAnimationCoroutine and AnimateIdle. Other methods compare it with the medium
	/// boo, spotted and mouth animators to decide whether to act. AnimateIdle sets it to
	/// idleAnimator even when the giggle clip is the one playing.
	/// </summary>
	private LightAnimationComponent activeAnimator;
	
	/// <summary>
	/// Holds only the food-specific big boo animators. NONE has no entry, so AnimateBigBoo handles
	/// NONE before it looks anything up here.
	/// </summary>
	private Dictionary<FoodContainer.FoodType, AnimateQueued> booAnimatorDictionary = new Dictionary<FoodContainer.FoodType, AnimateQueued>();
	
	/// <summary>
	/// Starts far above any normal cooldown, so the first idle that is eligible can giggle
	/// immediately.
	/// </summary>
	private float timeSinceGiggle = 1000f;
	public float giggleAgainAfterTime;
	
	private TouchInputParser touchInputParser;
	
	private MoveToTransform moveToDoor;
	private DisableRenderers hideGhost;
	private EnableRenderers showGhost;
	/// <summary>
	/// Becomes true at once when the ghost hides, but becomes false only 0.1 seconds after
	/// ShowGhost, through SetHiddenFalseDelayed. IsVisible, IsEatReady, OpenMouth and the boo
	/// button all depend on it.
	/// </summary>
	private bool hidden = false;
	/// <summary>
	/// Name of the door transform to come out of. GlideOutOfDoor appends "Finish" to it to find
	/// where the glide ends.
	/// </summary>
	private string moveToTransformName;
	/// <summary>
	/// Created lazily on the first "Spawn" message, so it stays null until then. Update and
	/// OnBooButtonPressed both check for that.
	/// </summary>
	private ContainsCBArea containsScareRect;
	private CBArea checkVisibilityArea;
	
	public Vector2 heightScales = Vector2.one;
	
	/// <summary>
	/// Set true by StartRoomTransition and reset by ForceToDoor. While true, PeekOut, being spotted
	/// and IsEatReady are all blocked.
	/// </summary>
	public bool transitioning;
	
	public float moveSpeed = 5f;
	public float destinationReachedOffset = 0.5f;
	public float onHoldOffsetMin;
	public float onHoldOffsetMax = 1f;
	public float scaleBounceTime = 0.2f; // How fast the ghost scales to targetscale when pressed
	
	public float scaleOnTouchSpeed;
	public Vector3 touchScale;
	public Vector3 holdScale;
	/// <summary>
	/// Captured from the local scale in Start, before any touch scaling. Releasing the ghost
	/// returns it to this value.
	/// </summary>
	private Vector3 defaultScale;
	public float tiltSpeed = 5f; // How fast the ghost tilts to target tilt
	public float tiltMultiplier = 150f; // How much speed affects the tilt
	public float tiltMax = 50f; // Max amount of tilt
	
	public float swooshSoundChangeSpeed = 7;
	public float swooshVolumeMultiplier = 6;
	public float swooshPitchMultiplier = 4.5f;
	public float swooshMoveMultiplier = 0.41f;
	public Vector2 swooshVolumeRange;
	public Vector2 swooshPitchRange;
	public AudioSource swooshAudioSource;
	
	public AudioSource powerUpAudioSource;
	public AudioClip[] sodaFlySounds;
	public AudioClip[] creakingDoorClips;
	
	public float doorTransitionSpeed = 2;
	public float afterFadeDelay =1;
	public float afterSpotDisableButtonDelay = 2;
	public float moveOutOfGreetSpeed = 6;
	public float peekOffSet;
	
	/// <summary>
	/// Stored by GoToHotSpot and read 0.3 seconds later by HideRendererDelayed, which snaps the
	/// ghost onto this transform.
	/// </summary>
	private Transform hotSpotTransform;
	private bool tutorialHotSpot;
	
	
	/// <summary>
	/// Set by QueueHintDisplay. AnimateBigBoo clears it everywhere except the attic.
	/// </summary>
	private bool hintDisplayQueued;
	/// <summary>
	/// Lets Update detect the frame on which visibility changes, rather than acting on every frame.
	/// </summary>
	private bool wasVisibleLastFrame;
	public float smallBooInactivateButtonTime = 1;
	
	public float scaredBySnakeSpeed = 2;
	public float returnAfterSnakeScareTime = 5;
	
	private FoodContainer.FoodType foodstate = FoodContainer.FoodType.NONE;
	private Dictionary<FoodContainer.FoodType, ParticleSystem[]> floatParticlesDictionary = new Dictionary<FoodContainer.FoodType, ParticleSystem[]>();
	public ParticleSystem[] chiliFloatParticles;
	public ParticleSystem[] plumFloatParticles;
	public ParticleSystem[] soapFloatParticles;
	public ParticleSystem bubbleBurstParticles;
	
	public Transform sessionEndPrefab;
	
	/// <summary>
	/// These two flags record which victim-left listener was actually added, so OnDisable removes
	/// only that one. GoIntoView can add the VictimLeftScreen listener later, in the attic.
	/// </summary>
	private bool hasClimibingVictimListener;
	private bool hasLeftScreenListener;
	
	
	/// <summary>
	/// Filled by AddScaredVictim outside the attic, without duplicates, and replaced with an empty
	/// list when the session ends.
	/// </summary>
	private List<string> scaredVictims = new List<string>();
	
	private ZoomOnBooCamera zoomComponent;
	
	/// <summary>
	/// Set when the ghost heads to a boo position and cleared after the boo animations, or by
	/// Listen. While it is set, CheckVisibleWhenSpotted does nothing.
	/// </summary>
	private bool isBooing;
	
	/// <summary>
	/// Latch for Fart, so that the plum particles start once per pass of the fly animation above
	/// frame 20.
	/// </summary>
	private bool recentlyFarted;
	
	/// <summary>
	/// Becomes true only in QueueHintDisplay's hidden-ghost branch. Until then, Update never
	/// toggles hints.
	/// </summary>
	private bool displayedHelp;
	
	private bool listening;
	/// <summary>
	/// Static. It goes false during room transitions and hotspot moves, and true again in
	/// ForceToDoor, HideRendererDelayed and PostSwitchedRoom.
	/// </summary>
	public static bool listenReady = true;
	
	private bool eating;
	
	private GhostAnimations ghostAnimInstance;
	
	private bool hasSetupAnimsOnce;
	
	/// <summary>
	/// Set true by StartAnimationCoroutine and StayAnimationBusy. Only a finished "Animating" run,
	/// CloseMouth, or TryMove ending the spotted clip clear it. While it is set, AnimateIdle and
	/// AnimateSucces return early.
	/// </summary>
	private bool animationBusy;
	
	void Awake() {
		instance = this;	
	}
	
	
	void Start () {
		Container.UpdateScreenBounds();
		// Low-memory devices get a smaller animation asset set. On those devices the chili and
		// soap particle children are also destroyed below.
		ghostAnimInstance = RoomsHandler.isLowMemoryDevice ? Resources.Load<GhostAnimations>("GhostAnimations_LowMem"): Resources.Load<GhostAnimations>("GhostAnimations");
		if(RoomsHandler.isLowMemoryDevice){
			Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
           foreach (Transform child in allChildren) {
				if(child.name.Contains("ChiliFloatParticles") || child.name.Contains("Soap"))
               	Destroy(child.gameObject);
           }
			// The destroyed particles are dropped too, so eating soda or chili finds none to turn on or off.
			chiliFloatParticles = new ParticleSystem[0];
			soapFloatParticles = new ParticleSystem[0];
			// Lets Unity release assets that are no longer referenced after the swap and the
			// destroys.
			Resources.UnloadUnusedAssets();
		}
		// Everything below is built from ghostAnimInstance, so if the load failed, none of the
		// components are created.
		if(ghostAnimInstance == null) {
			Debug.LogError("GhostAnimations resource couldn't be loaded");
			return;
		}
		defaultScale = myTransform.localScale;
		zoomComponent = GetComponent<ZoomOnBooCamera>();
		
		// MoveSmooth calls PeekOut when the destination is nearly reached, and
		// OnChangeHorizontalDirection whenever horizontal travel flips.
		movementComponent = new MoveSmooth(myTransform, moveSpeed, destinationReachedOffset, onHoldOffsetMax, onHoldOffsetMin, true);
		movementComponent.OnDestinationKindOfReached = new MoveSmooth.MoveDelegateEmpty(PeekOut);
		movementComponent.ChangedHorizontalDirectionDelegate = new MoveSmooth.DirectionDelegate(OnChangeHorizontalDirection);
		moveToDoor = new MoveToTransform(myTransform, movementComponent);
		depthComponent = new DepthHandler(myTransform, GetCBArea(depthAreaTestName), false, 0.05f, neverBehindTags, false, false);
		// Every position MoveSmooth moves to is passed to DepthHandler for depth collision.
		movementComponent.OnMovedToPos = new MoveSmooth.MoveDelegate(depthComponent.DepthCollide);
		checkVisibilityArea = GetCBArea("CheckVisibilityArea");
		
		scaleOnTouch = new ScaleOnTouch(myTransform, scaleOnTouchSpeed);
		
		tiltGhost = new TiltFromMove(myTransform, tiltSpeed, tiltMultiplier, tiltMax);
		
		// OnMovedDelta fans each movement step out to the tilt, the swoosh sound and, further
		// down, the fly animator. The order of these += lines is the order in which they run.
		movementComponent.OnMovedDelta += tiltGhost.TiltSmooth;
		ghostMoveSound = new MovementSound(myTransform, swooshSoundChangeSpeed, swooshVolumeMultiplier, swooshVolumeRange, swooshPitchRange, swooshMoveMultiplier, swooshAudioSource);
		movementComponent.OnMovedDelta += ghostMoveSound.MoveSound;
		// The default fly animator, as well as animators for a lot of different events
		idleAnimator = new AnimateQueued(ghostAnimInstance.idleAnimations, myTransform);
		giggleAnimator = new AnimateQueued(ghostAnimInstance.giggleAnimations, myTransform);
		booSmallAnimator = new AnimateQueued(ghostAnimInstance.booSmallAnimations, myTransform);
		booMediumAnimator = new AnimateQueued(ghostAnimInstance.booMediumAnimations, myTransform);
		spottedAnimator = new AnimateQueued(ghostAnimInstance.spottedAnimations, myTransform);
		// Alternates between the flyRight and flyLeft clips. AnimateIdle goes through its
		// AnimateIfNotMoving, which returns the idle clip's duration.
		flyAnimator = new AnimateMoveSmooth(myTransform, this, ghostAnimInstance.flyRight, ghostAnimInstance.flyLeft, 0.01f, 0.1f);
		openMouthAnimatorStart = new AnimateQueued(ghostAnimInstance.openMouthAnimationsStart, myTransform);
		openMouthAnimatorLoop = new AnimateQueued(ghostAnimInstance.openMouthAnimationsLoop, myTransform);
		afterMediumBooAnimator = new AnimateQueued(ghostAnimInstance.afterMediumBooAnimations, myTransform);
		afterBigBooAnimator = new AnimateQueued(ghostAnimInstance.afterBigBooAnimations, myTransform);
		eatPlumAnimator = new AnimateQueued(ghostAnimInstance.eatPlumAnimations, myTransform);
		eatChiliAnimator = new AnimateQueued(ghostAnimInstance.eatChiliAnimations, myTransform);
		eatSodaAnimator = new AnimateQueued(ghostAnimInstance.eatSodaAnimations, myTransform);
		plumBooAnimator = new AnimateQueued(ghostAnimInstance.plumBooAnimations, myTransform);
		chiliBooAnimator = new AnimateQueued(ghostAnimInstance.chiliBooAnimations, myTransform);
		soapBooAnimator = new AnimateQueued(ghostAnimInstance.soapBooAnimations, myTransform);
		listenAnimator = new AnimateQueued(ghostAnimInstance.listenAnimations, myTransform);
		listenEndAnimator = new AnimateQueued(ghostAnimInstance.listenEndAnimations, myTransform);
		
		movementComponent.OnMovedDelta += flyAnimator.AnimateSmooth;
		// Reports the fly animation's frame numbers to Fart, which uses them to time the plum
		// particles.
		flyAnimator.JumpToFrameDelegate = new AnimateMoveSmooth.AnimateSmoothDelegate(Fart);
		hideGhost = new DisableRenderers(myTransform, "Particles");
		showGhost = new EnableRenderers();
		
		// In the attic the ghost starts hidden and with touch locked. The "AtticLampTurnedOn"
		// message, handled by EnableGhost, undoes both.
		if(RoomsHandler.CurrentRoomName() == "Attic") {
			hideGhost.Hide(GetComponentsInChildren<Renderer>());
			StopCoroutine("SetHiddenFalseDelayed");
			hidden = true;
			LockInputs();
		}
		
		// Particles
		floatParticlesDictionary.Add(FoodContainer.FoodType.CHILI, chiliFloatParticles);
		floatParticlesDictionary.Add(FoodContainer.FoodType.PLUM, plumFloatParticles);
		floatParticlesDictionary.Add(FoodContainer.FoodType.SODA, soapFloatParticles);
		// NONE maps to null, which is why TurnOnFloatParticles checks for null, while
		// TurnOffFloatParticles skips NONE before it looks anything up.
		floatParticlesDictionary.Add(FoodContainer.FoodType.NONE, null);
		DisableArrayOfParticles(chiliFloatParticles);
		DisableArrayOfParticles(plumFloatParticles);
		DisableArrayOfParticles(soapFloatParticles);
		booAnimatorDictionary.Add(FoodContainer.FoodType.PLUM, plumBooAnimator);
		booAnimatorDictionary.Add(FoodContainer.FoodType.CHILI, chiliBooAnimator);
		booAnimatorDictionary.Add(FoodContainer.FoodType.SODA, soapBooAnimator);
		AnimateIdle();
		// Runs the tilt loop as a coroutine on this MonoBehaviour.
		StartCoroutine(tiltGhost.DoTheTilting());
		
		// When the session starts in HallwayNorth, the ghost is put at that hallway's right door
		// and glides out of it. ForceToDoor ignores its argument.
		if(RoomsHandler.StartRoom == "HallwayNorth") {
			UpdateDoorName("HallwayNorth.Right");
			ForceToDoor(0);			
		}
		// Runs the room-switch setup once on the first Start. Without it booBigAnimator and
		// successAnimator would stay null and the room bounds and depth would never be set. While
		// the start room is still loading, its "Pre Switch Room" and "Switched Room" do it.
		if(!hasSetupAnimsOnce && RoomsHandler.GetCurrentRoom() != null){
			PreSwitchRoom(null);
			PostSwitchedRoom();
			hasSetupAnimsOnce = true;
		}
	}
	
	
	void OnEnable () {
		// On the first activation OnEnable runs before Start, so the transform is fetched here if
		// it is still missing.
		if(myTransform == null) {
			myTransform = GetComponent<Transform>();
		}
		Messenger.AddListener<Transform, float>("SpotPosition", GetSpotted);
		Messenger.AddListener<Transform, float>("PostSpotPosition", MoveToPostSpotPosition);
		Messenger.AddListener<bool>("BooButtonPressed", OnBooButtonPressed);
		Messenger.AddListener<float>("FadeToClear", ForceToDoor);
		Messenger.AddListener<Transform, bool>("GoToHotSpot", GoToHotSpot);
		Messenger.AddListener<Vector3, float>("StartRoomTransition", StartRoomTransition);
		Messenger.AddListener<GameObject>("Spawn", UpdateScareArea);
		Messenger.AddListener("GhostLockedIn", LockInputs);
		Messenger.AddListener("GhostInTutorialHotspot", LockInputs);
		// The attic waits for a climbing victim; other rooms wait for any victim leaving. The
		// flags tell OnDisable which listener to remove.
		if(RoomsHandler.CurrentRoomName() == "Attic") {
			Messenger.AddListener("ClimbingVictimLeftScreen", AnimateSucces);
			hasClimibingVictimListener = true;
		} else {
			Messenger.AddListener<string>("VictimLeftScreen", AnimateSuccess);
			hasLeftScreenListener = true;
		}
		Messenger.AddListener("FinishedPan", GoIntoView);
		Messenger.AddListener<bool>("GiveHelp", QueueHintDisplay);
		Messenger.AddListener("AtticLampTurnedOn", EnableGhost);
		Messenger.AddListener<FoodContainer.FoodType>("EatIt", Eat);
		Messenger.AddListener("OpenMouth", OpenMouth);
		Messenger.AddListener("CloseMouth", CloseMouth);
		Messenger.AddListener("Switched Room", PostSwitchedRoom);
		Messenger.AddListener("StartRunningOut", AfterBigScare);
		Messenger.AddListener("NormalSnakeReaction", UnlockInputs);
		Messenger.AddListener<Vector3, float>("SnakeScare", GetRektBySnake);
		Messenger.AddListener<CRoom>("Pre Switch Room", PreSwitchRoom);
		Messenger.AddListener<bool>("DoneFading", TurnOnFloatParticlesAfterFade);
		Messenger.AddListener("StartEatingProcess", OnEatingStart);
		Messenger.AddListener("Listen", Listen);
		Messenger.AddListener("VictimCompletelySpawned", ResetListen);
		// This is null on the first enable, before Start builds it. Later enables add it back
		// after OnDisable removed it.
		if(depthComponent != null) {
			depthComponent.AddToList();
		}
		if(touchInputParser == null) {
			touchInputParser = GetComponent<TouchInputParser>();
		}
		// Pick, hold, release and force-release are assigned outright, but OnMove is added with
		// +=. OnDisable must therefore subtract the OnMove handlers, or they would run twice after
		// a re-enable.
		touchInputParser.OnPick = SetMaxScale;
		touchInputParser.OnHold = TryMove;
		touchInputParser.OnMove += TryMove;
		touchInputParser.OnMove += PlayMoveSound;
		touchInputParser.OnRelease = ReleaseGhost;
		touchInputParser.OnForceRelease = ForceReleaseGhost;
	}
	
	
	/// <summary>
	/// Mirrors OnEnable: removes each listener, the depth registration and the += touch handlers.
	/// </summary>
	void OnDisable() {
		this.RemoveListener<Transform, float>("SpotPosition", GetSpotted);
		this.RemoveListener<Transform, float>("PostSpotPosition", MoveToPostSpotPosition);
		this.RemoveListener<bool>("BooButtonPressed", OnBooButtonPressed);
		this.RemoveListener<float>("FadeToClear", ForceToDoor);
		this.RemoveListener<Transform, bool>("GoToHotSpot", GoToHotSpot);
		this.RemoveListener<Vector3, float>("StartRoomTransition", StartRoomTransition);
		this.RemoveListener<GameObject>("Spawn", UpdateScareArea);
		this.RemoveListener("GhostLockedIn", LockInputs);
		this.RemoveListener("GhostInTutorialHotspot", LockInputs);
		if(hasClimibingVictimListener) {
			this.RemoveListener("ClimbingVictimLeftScreen", AnimateSucces);
		}
		if(hasLeftScreenListener) {
			this.RemoveListener<string>("VictimLeftScreen", AnimateSuccess);
		}
		this.RemoveListener("FinishedPan", GoIntoView);
		this.RemoveListener<bool>("GiveHelp", QueueHintDisplay);
		this.RemoveListener<Vector3, float>("SnakeScare", GetRektBySnake);
		this.RemoveListener("AtticLampTurnedOn", EnableGhost);
		this.RemoveListener<FoodContainer.FoodType>("EatIt", Eat);
		this.RemoveListener("OpenMouth", OpenMouth);
		this.RemoveListener("CloseMouth", CloseMouth);
		this.RemoveListener("Switched Room", PostSwitchedRoom);
		this.RemoveListener("StartRunningOut", AfterBigScare);
		this.RemoveListener("NormalSnakeReaction", UnlockInputs);
		this.RemoveListener<CRoom>("Pre Switch Room", PreSwitchRoom);
		this.RemoveListener<bool>("DoneFading", TurnOnFloatParticlesAfterFade);
		this.RemoveListener("StartEatingProcess", OnEatingStart);
		this.RemoveListener("Listen", Listen);
		this.RemoveListener("VictimCompletelySpawned", ResetListen);
		depthComponent.RemoveFromList();
		touchInputParser.OnMove -= TryMove;
		touchInputParser.OnMove -= PlayMoveSound;
	}
	
	/// <summary>
	/// Movement and touch scaling are stepped on the physics timestep rather than once per rendered
	/// frame.
	/// </summary>
	void FixedUpdate () {
		movementComponent.MoveLoop();
		scaleOnTouch.ScaleLoop();
	}
	
	void Update() {
		// Handle the transisioning between displaying hints and not
		if(hintDisplayQueued) {
			// Shows the hint on the frame the ghost goes from visible to hidden, and hides it on
			// the frame it becomes visible again. This happens only once displayedHelp has been
			// recorded.
			if(!IsVisible() && wasVisibleLastFrame && displayedHelp) {
				Messenger.Broadcast("DisplayHint");
			}
			if(IsVisible() && !wasVisibleLastFrame && displayedHelp) {
				Messenger.Broadcast("HideHint");
			}
		}
		
		wasVisibleLastFrame = IsVisible();
		
		// The boo button follows the ghost every frame (far from the victim, close and visible, or
		// close and hidden), so it also follows the victim's nerves; it skips a state it is already in.
		if(containsScareRect != null) {
			PublicDelegate stateDelegate = !containsScareRect.Contains() ? FarFromVictim : (IsVisible() ? CloseToVictimAndVisible : CloseToVictimAndHidden);
			if(stateDelegate != null) {
				stateDelegate();
			}
		}
		
		// The mouth loop's sound stops as soon as any other animator becomes active.
		if(activeAnimator != openMouthAnimatorLoop && openMouthAudioSource.isPlaying) {
			openMouthAudioSource.Stop();
		}
	}
	
	/// <summary>
	/// The displayedHelp parameter shadows the field, and the field changes only in the hidden
	/// branch. For example, with help already shown and the ghost visible, nothing is broadcast and
	/// the field keeps its old value.
	/// </summary>
	private void QueueHintDisplay(bool displayedHelp) {
		hintDisplayQueued = true;
		// Make it so it doesn't display on the first room
		if(!displayedHelp) {
			Messenger.Broadcast("DisplayHint");
		} else if(!IsVisible()) {
			this.displayedHelp = displayedHelp;
			Messenger.Broadcast("DisplayHint");
		}
	}
	
	private void UnlockInputs() {
		touchInputParser.touchBusy = false;
	}
	
	private void AfterBigScare() {
		UnlockInputs();
		AnimateIdle();
	}
	
	private void LockInputs() {
		touchInputParser.touchBusy = true;
	}
	// Get spotted
	private void GetSpotted(Transform pos, float ignore) {
		ForceToFront();
		MoveSmoothToPos(pos.position, 10f);
	}
	
	// Booing

	private void MoveToBooPosition(bool hiddenBoo) {
		DoMoveToBooPosition();
		if(hiddenBoo) {
			LockInputs();
		}
	}
	
	/// <summary>
	/// Requires at least one object tagged "BooPosition", because the search starts from the first
	/// one. It picks the nearest, clamps it to the screen, and stops any pending door glide so that
	/// glide cannot override the boo move.
	/// </summary>
	private void DoMoveToBooPosition() {
		isBooing = true;
		GameObject[] objs = GameObject.FindGameObjectsWithTag("BooPosition");
		Transform targetTrans = objs[0].transform;
		// Try to find the closest boo position
		foreach(GameObject obj in objs) {
			Transform objTran = obj.transform;
			if(Vector3.Distance(myTransform.position, objTran.position) < Vector3.Distance(myTransform.position, targetTrans.position)) {
				targetTrans = objTran;
			}	
		}
		Vector2 targetPos = targetTrans.position;
		
		targetPos = ClampPositionInScreen(targetPos);
		
		StopCoroutine("GlideOutOfDoor");
		MoveSmoothToPos(targetPos, 10f);
	}
	
	/// <summary>
	/// screenBounds.x and .z are used as the left and right limits, .y as the top, and screenBottom
	/// as the bottom. A positive value is checked only against its upper limit and any other value
	/// only against its lower one. For example, with top 5 and bottom -5, y 7 becomes 5 and y -7
	/// becomes -5.
	/// </summary>
	private Vector2 ClampPositionInScreen(Vector2 position) {
		if(position.y > 0) {
			position.y = Mathf.Min(position.y, screenBounds.y);			
		} else {
			position.y = Mathf.Max(position.y, screenBottom);
		}
		if(position.x > 0) {
			position.x = Mathf.Min(position.x, screenBounds.z);
		} else {
			position.x = Mathf.Max(position.x, screenBounds.x);
		}
		return position;
	}
	
	void MoveToPostSpotPosition(Transform pos, float delay) {
		// Waits three quarters of the given delay. For example, a delay of 2 starts the move after
		// 1.5 seconds.
		StartCoroutine(MoveOutOfGreetPos(pos.position, delay * 0.75f));
	}
	
	/// <summary>
	/// The float is ignored. The method resets the transition flags, places the ghost at the named
	/// door through MoveToTransform, and then glides out after afterFadeDelay. It is started by
	/// name so DoMoveToBooPosition can stop it.
	/// </summary>
	void ForceToDoor(float ignore) {
		// Move out of a door
		if(moveToDoor != null) {
			transitioning = false;
			listenReady = true;
			moveToDoor.MoveToTransformOfName(moveToTransformName);
			StartCoroutine("GlideOutOfDoor", afterFadeDelay);
		}
	}
	
	IEnumerator GlideOutOfDoor(float delay) {
		yield return new WaitForSeconds(delay);
		// For example, "HallwayNorth.Right" looks up "HallwayNorth.RightFinish". If no such object
		// exists, the ghost simply stays at the door.
		GameObject doorFinishObject = GameObject.Find(moveToTransformName + "Finish");
		if(doorFinishObject == null) {
			yield break;
		}
		MoveSmoothToPos(doorFinishObject.transform.position, doorTransitionSpeed);
	}
	
	private void StartRoomTransition(Vector3 moveTo, float speed) {
		transitioning = true;
		listenReady = false;
		depthComponent.InitDepth();
		MoveSmoothToPos(moveTo, speed);
	}
	
	/// <summary>
	/// Touch locks immediately. With a delay of 0.5 and returnAfterSnakeScareTime of 5, the ghost
	/// flees at 0.5 seconds, glides out of the closet door at 5.5 and is unlocked at 6.5.
	/// </summary>
	private void GetRektBySnake(Vector3 goToPosition, float delay) {
		touchInputParser.touchBusy = true;
		StartCoroutine(GetRektDelayed(goToPosition, delay));
	}
	
	private IEnumerator GetRektDelayed(Vector3 goToPosition, float delay) {
		yield return new WaitForSeconds(delay);
		MoveSmoothToPos(goToPosition, scaredBySnakeSpeed);
		moveToTransformName = "Closet.Right";
		StartCoroutine("GlideOutOfDoor", returnAfterSnakeScareTime);
		yield return new WaitForSeconds(returnAfterSnakeScareTime + 1);
		UnlockInputs();
	}
	
	private void MoveSmoothToPos(Vector3 moveTo, float speed) {
		// Ends any forced tilt first, so tilting follows the movement again.
		tiltGhost.StopForceTilt();
		movementComponent.ForceMovePos(moveTo, speed);
	}
	
	/// <summary>
	/// Locks input, marks the ghost hidden at once, and moves it to the front and toward the
	/// hotspot. The renderers are hidden 0.3 seconds later. A broadcasting animation started within
	/// that window stops HideRendererDelayed.
	/// </summary>
	private void GoToHotSpot(Transform hotSpotTran, bool tutorialHotspot) {
		listenReady = false;
		LockInputs();
		StopCoroutine("SetHiddenFalseDelayed");
		hidden = true;
		ForceToFront();
		MoveSmoothToPos(hotSpotTran.position, moveSpeed);
		hotSpotTransform = hotSpotTran;
		tutorialHotSpot = tutorialHotspot;
		StartCoroutine("HideRendererDelayed", 0.3f);
	}
	
	private IEnumerator HideRendererDelayed(float delay) {
		yield return new WaitForSeconds(delay);
		// Tutorial hotspots keep touch locked. Other hotspots unlock it once the ghost has
		// arrived.
		if(!tutorialHotSpot) {
			UnlockInputs();
		}
		hideGhost.Hide(GetComponentsInChildren<Renderer>());
		touchInputParser.overrideOtherTouches = false;
		// Snaps the ghost onto the hotspot, whether or not the glide finished, before reporting
		// the position.
		myTransform.position = hotSpotTransform.position;
		Messenger.Broadcast<Vector2>("ReachedHotSpot", myTransform.position);
		listenReady = true;
	}
	
	private void EnableGhost() {
		ShowGhost();
		// This is only relevant in the attic
		UnlockInputs();
		PostSwitchedRoom();
	}
	
	/// <summary>
	/// Does nothing unless the ghost is hidden. Restarting SetHiddenFalseDelayed by name cancels
	/// any earlier pending one. If food is already touching the ghost, its mouth opens straight
	/// away.
	/// </summary>
	private void ShowGhost() {
		if(hidden) {
			StopCoroutine("SetHiddenFalseDelayed");
			StartCoroutine("SetHiddenFalseDelayed", 0.1f);
			touchInputParser.overrideOtherTouches = true;
			showGhost.Show(GetComponentsInChildren<Renderer>());
			Messenger.Broadcast("ShowGhost");
			if(FoodContainer.touchingFoods.Count > 0) {
				OpenMouth();
			}
		}
	}
	
	private IEnumerator SetHiddenFalseDelayed(float delay) {
		yield return new WaitForSeconds(delay);
		hidden = false;
	}
	
	public void UpdateDoorName(string name) {
		moveToTransformName = name;
	}
	
	private void UpdateScareArea(GameObject ignore) {
		if(containsScareRect == null) {
			containsScareRect = new ContainsCBArea(myTransform, GetCBArea("BooArea"), "Victim", "ScareArea");
		}
		containsScareRect.UpdateAreas();
	}
	
	/// <summary>
	/// ClampPositionInScreen works on a Vector2, which would drop z, so the original depth is saved
	/// and put back after clamping.
	/// </summary>
	private IEnumerator MoveOutOfGreetPos(Vector3 pos, float delay) {
		yield return new WaitForSeconds(delay);
		
		float zPos = pos.z;		
		
		pos = ClampPositionInScreen(pos);
		pos.z = zPos;
		
		MoveSmoothToPos(pos, moveOutOfGreetSpeed);
		// These lines undo what CheckVisibleWhenSpotted locked. "AfterSpotted" and the depth
		// release follow afterSpotDisableButtonDelay later.
		movementComponent.movementAllowed = true;
		UnlockInputs();
		VirtualTouch.inputBusy = false;
		yield return new WaitForSeconds(afterSpotDisableButtonDelay);
		Messenger.Broadcast("AfterSpotted");
		StopForcingDepth();
	}
	
	private void ReleaseGhost(VirtualTouch.VTouch touch, bool ignore) {
		Messenger.Broadcast<VirtualTouch.VTouch>("ReleaseGhost", touch);
		PeekOut();
		// Cancels a hold scale that is still pending, so it cannot replace the default scale after
		// the release.
		StopCoroutine("SetHoldScaleDelayed");
		scaleOnTouch.SetScale(defaultScale);
	}
	
	private void ForceReleaseGhost(VirtualTouch.VTouch ignore, bool ignoreAgain) {
		Messenger.Broadcast("GhostForceReleased");
		// Back to its normal size as on a release, also over a hold scale still pending.
		StopCoroutine("SetHoldScaleDelayed");
		scaleOnTouch.SetScale(defaultScale);
	}
	
	/// <summary>
	/// Runs when MoveSmooth nearly reaches its goal and on release. It returns at once while
	/// transitioning or while still touched.
	/// </summary>
	private void PeekOut() {
		if(transitioning || touchInputParser.IsTouching()) {
			return;
		}
		
		DepthHandler originHandler = depthComponent.GetOrigoBehindHandler();
		// Acts only when the ghost's origin is behind a solid object whose area completely covers
		// the visibility-check area. In that case the ghost moves to that object's nearest left,
		// right or top point to peek out.
		if(depthComponent.IsOrigoBehindOther() && originHandler != null && !originHandler.IsTransparent() && originHandler.GetAreaTest().OverlapsCompletely(checkVisibilityArea)) {
			CBArea area = originHandler.GetAreaTest();			
			if(area.myTransform == null) {
				return;
			}
			Vector2[] corners = new Vector2[]{area.GetLeft(), area.GetRight(), area.GetTop()};
			Vector2 dest = new Vector2();
			float leastDistance = float.MaxValue;
			// The strict < means that on a tie the first of left, right and top wins. For example,
			// distances of 2, 5 and 3 choose the left point.
			foreach(Vector2 nextPos in corners) {
				float distance = Vector2.Distance(myTransform.position, nextPos);
				if(distance < leastDistance) {
					leastDistance = distance;
					dest = nextPos;
				}
			}
			// The sides tilt toward the edge and move with ForceMovePos directly, which keeps that
			// tilt. The top case goes through MoveSmoothToPos, which clears the forced tilt.
			if(dest == area.GetLeft()) {
				tiltGhost.TiltSmooth(tiltMax);
				movementComponent.ForceMovePos(dest + new Vector2(peekOffSet, 0), moveSpeed);
			} else if(dest == area.GetRight()) {
				tiltGhost.TiltSmooth(-tiltMax);
				movementComponent.ForceMovePos(dest - new Vector2(peekOffSet, 0), moveSpeed);
			} else if(dest == area.GetTop()) {
				MoveSmoothToPos(dest - new Vector2(0, peekOffSet), moveSpeed);
			}
		}
	}
	
	public bool IsAnimationBusy() {
		return animationBusy;
	}
	
	// Animations
	public void AnimateIdle() {
		// Never interrupts a busy chain or a giggle that is playing.
		if(animationBusy || giggleAnimator.IsPlaying()) {
			return;
		}
		float animationDuration;
		// A giggle needs a device that is not low-memory, the ghost hidden behind something, and
		// the cooldown elapsed. Anything else plays an idle clip.
		if(!RoomsHandler.isLowMemoryDevice && depthComponent.IsOrigoBehindOther() && timeSinceGiggle >= giggleAgainAfterTime) {
			timeSinceGiggle = 0;
			StopCoroutine("Giggle");
			StartCoroutine("Giggle");
			animationDuration = flyAnimator.AnimateIfNotMoving(giggleAnimator);
		} else {
			animationDuration = flyAnimator.AnimateIfNotMoving(idleAnimator);
		}
		// A duration of 0 or less ends the idle loop. Otherwise AnimateIdle schedules itself again
		// once the clip ends.
		if(animationDuration > 0) {
			PostAnimationDelegate = AnimateIdle;
			activeAnimator = idleAnimator;
			StopCoroutine("Animating");
			StartCoroutine("Animating", animationDuration);
		}
	}
	
	/// <summary>
	/// timeSinceGiggle only advances while this runs, counting up from the reset to zero. For
	/// example, with giggleAgainAfterTime at 10, the next giggle becomes possible 10 seconds later.
	/// </summary>
	private IEnumerator Giggle() {
		while(timeSinceGiggle < giggleAgainAfterTime) {
			timeSinceGiggle += Time.deltaTime;
			yield return null;
		}
	}
	
	#region Listen
	
	private void Listen() {
		listening = true;
		// A boo this cuts short never reaches its own end, which would clear isBooing.
		isBooing = false;
		// Releases the touch and stops the ghost where it is. The renderers are shown without
		// clearing hidden, so ResetListenDelayed can hide them again.
		touchInputParser.ForceRelease();
		MoveSmoothToPos(myTransform.position, moveSpeed);
		showGhost.Show(GetComponentsInChildren<Renderer>());
		zoomComponent.ZoomOnListen();
		PostAnimationDelegate = BroadcastSpawn;
		StartAnimationCoroutine(listenAnimator, false);
	}
	
	/// <summary>
	/// Only a ghost that is listening reacts when a victim finishes spawning.
	/// </summary>
	private void ResetListen() {
		if(listening) {
			StartCoroutine(ResetListenDelayed());
		}
	}
	
	private IEnumerator ResetListenDelayed() {
		yield return new WaitForSeconds(1);
		listening = false;
		// Hidden was never cleared during listening, so a ghost that was hidden before goes back
		// to hidden.
		if(IsHidden()) {
			hideGhost.Hide(GetComponentsInChildren<Renderer>());
		}
		zoomComponent.Reset();
		PostAnimationDelegate = AnimateIdle;
		StartAnimationCoroutine(listenEndAnimator, false);
	}
	
	private void BroadcastSpawn() {
		// creakingDoorClips must hold at least one clip.
		AudioSource.PlayClipAtPoint(creakingDoorClips[Random.Range(0, creakingDoorClips.Length)], myTransform.position);
		// Keeps the chain marked busy with no timer, so idle cannot restart until the listen-end
		// chain starts.
		StayAnimationBusy();
		Resources.UnloadUnusedAssets();
		Messenger.Broadcast("DoAutoSpawn");
	}
	
	#endregion
	
	#region Eat
	
	/// <summary>
	/// Stops touch and movement. PostEat restores both.
	/// </summary>
	public void OnEatingStart() {
		touchInputParser.ForceRelease();
		LockInputs();
		movementComponent.movementAllowed = false;
	}
	
	private void Eat(FoodContainer.FoodType foodType) {
		if(activeAnimator == booMediumAnimator) {
			return;
		}
		eating = true;
		Messenger.Broadcast("OmNomNom");
		zoomComponent.ZoomOnEat();
		// This runs before foodstate is overwritten, so it stops the particles of the previous
		// food.
		TurnOffFloatParticles();
		PostAnimationDelegate = PostEat;
		foodstate = foodType;
		if(foodstate != FoodContainer.FoodType.PLUM) {
			// Don't turn them on from the start with plums
			TurnOnFloatParticles();
		}
		// Only the three foods have eat clips. PostEat runs when the clip's "Animating" finishes.
		switch(foodType) {
		case FoodContainer.FoodType.CHILI:
			StartAnimationCoroutine(eatChiliAnimator, false);
			break;
		case FoodContainer.FoodType.PLUM:
			StartAnimationCoroutine(eatPlumAnimator, false);
			break;
		case FoodContainer.FoodType.SODA:
			StartAnimationCoroutine(eatSodaAnimator, false);
			break;
		}
	}
	
	private void PostEat() {
		eating = false;
		movementComponent.movementAllowed = true;
		UnlockInputs();
		zoomComponent.Reset();
		AnimateIdle();
	}
	
	/// <summary>
	/// Eating is allowed unless the ghost is mid medium boo, hidden, transitioning or listening.
	/// </summary>
	public bool IsEatReady() {
		return activeAnimator != booMediumAnimator && !hidden && !transitioning && !listening;
	}
	
	#endregion
	
	#region Particles
	
	/// <summary>
	/// Float particles resume only once a fade has returned to clear.
	/// </summary>
	private void TurnOnFloatParticlesAfterFade(bool isBlack) {
		if(!isBlack) {
			TurnOnFloatParticles();
		}
	}
	
	/// <summary>
	/// Renderers are re-enabled one by one because hiding the ghost may have disabled them. On
	/// low-memory devices the chili and soda arrays are empty.
	/// </summary>
	private void TurnOnFloatParticles() {
		if(floatParticlesDictionary[foodstate] != null) {
			foreach(ParticleSystem particle in floatParticlesDictionary[foodstate]) {
				particle.gameObject.SetActive(true);
				Renderer[] ren = particle.GetComponentsInChildren<Renderer>();
				foreach(Renderer nextren in ren) {
					nextren.enabled = true;
				}
				particle.Play();
			}
		}
	}
	
	/// <summary>
	/// Needs at least one plum particle. It puts the emitter on the trailing side: moving right
	/// places it at x -1 turned to 270 degrees, and moving left at x 1 turned to 90.
	/// </summary>
	private void OnChangeHorizontalDirection(MoveSmooth.HorizontalDirection newDirection) {
		Vector3 particleTrans = plumFloatParticles[0].transform.localPosition;
		if(newDirection == MoveSmooth.HorizontalDirection.RIGHT) {
			particleTrans.x = -1;
			plumFloatParticles[0].transform.localPosition = particleTrans;
			plumFloatParticles[0].transform.localEulerAngles = new Vector3(0, 270, 0);
		} else {
			particleTrans.x = 1;
			plumFloatParticles[0].transform.localPosition = particleTrans;
			plumFloatParticles[0].transform.localEulerAngles = new Vector3(0, 90, 0);
		}
	}
	
	/// <summary>
	/// Each soda move event may start one of these, so several can wait at once. The check after
	/// the wait lets only the first to finish play a clip.
	/// </summary>
	private IEnumerator PlayRandomClip(AudioSource source, AudioClip[] clips, float min, float max) {
		if(!source.isPlaying) {
			yield return new WaitForSeconds(Random.Range(min, max));
			// Another move event's clip may have started meanwhile; it is not cut off.
			if(source.isPlaying) {
				yield break;
			}
			source.clip = clips[Random.Range(0, clips.Length)];
			source.Play();
		}
	}
	
	/// <summary>
	/// With plums, the first frame above 20 starts the particles and every frame at or below 20
	/// re-arms the latch. For example, frames 18, 21, 22, 5, 25 trigger at 21 and again at 25.
	/// </summary>
	private void Fart(int animationFrame) {
		if(foodstate == FoodContainer.FoodType.PLUM && animationFrame > 20 && !recentlyFarted) {
			TurnOnFloatParticles();
			recentlyFarted = true;
		} else if(animationFrame <= 20){
			recentlyFarted = false;
		}
	}
	
	#endregion
	
	#region Mouth
	/// <summary>
	/// A hidden ghost never opens its mouth. During a medium boo the opening is deferred by making
	/// it that boo's follow-up.
	/// </summary>
	private void OpenMouth() {
		if(IsHidden()) {
			return;
		}
		if(activeAnimator == booMediumAnimator) {
			PostAnimationDelegate = OpenMouth;
			return;
		}
		PostAnimationDelegate = KeepMouthOpen;
		StartAnimationCoroutine(openMouthAnimatorStart, false);
	}
	
	/// <summary>
	/// Loops by naming itself as its own follow-up. It continues until CloseMouth or another
	/// animation replaces PostAnimationDelegate.
	/// </summary>
	private void KeepMouthOpen() {
		if(IsHidden()) {
			return;
		}
		if(!openMouthAudioSource.isPlaying) {
			openMouthAudioSource.Play();
		}
		PostAnimationDelegate = KeepMouthOpen;
		StartAnimationCoroutine(openMouthAnimatorLoop, false);
	}
	
	/// <summary>
	/// Acts only while a mouth clip is the active one. It clears the busy flag so AnimateIdle can
	/// take over.
	/// </summary>
	private void CloseMouth() {
		if(activeAnimator == openMouthAnimatorStart || activeAnimator == openMouthAnimatorLoop) {
			animationBusy = false;
			AnimateIdle();
		}
	}
	#endregion
	// Used only if there are animations that interrupt other animations(like spotted)
	private void StayAnimationBusy() {
		animationBusy = true;
	}
	
	private void AnimateSpotted() {
		PostAnimationDelegate = AnimateIdle;
		StartAnimationCoroutine(spottedAnimator, false);
	}
	
	/// <summary>
	/// Skipped while another animation is busy. Between PreSwitchRoom and PostSwitchedRoom,
	/// successAnimator is null and the chain goes straight to idle.
	/// </summary>
	private void AnimateSucces() {
		if(animationBusy){ return; }
		PostAnimationDelegate = AnimateIdle;
		StartAnimationCoroutine(successAnimator, false);
	}
	
	/// <summary>
	/// Adapter that lets the string-carrying "VictimLeftScreen" message reach AnimateSucces.
	/// </summary>
	private void AnimateSuccess(string ignore) {
		AnimateSucces();
	}
	
	/// <summary>
	/// Touch stays locked until a snake reaction unlocks it. The boo button is signalled to return
	/// after smallBooInactivateButtonTime, which is independent of the clip length.
	/// </summary>
	private void AnimateDistantBoo() {
		touchInputParser.touchBusy = true;
		Messenger.Broadcast<Transform>("SmallBoo", myTransform);
		PostAnimationDelegate = AfterDistantBoo;
		StartCoroutine(BroadcastDelayed("SmallBooFinished", smallBooInactivateButtonTime));
		StartAnimationCoroutine(booSmallAnimator, true);
	}
	
	private void AfterDistantBoo() {
		isBooing = false;
		AnimateIdle();
	}
	
	private IEnumerator BroadcastDelayed(string message, float delay) {
		yield return new WaitForSeconds(delay);
		Messenger.Broadcast(message);
	}
	
	private void AnimateMediumBoo() {
		PostAnimationDelegate = AfterMediumBoo;
		StartAnimationCoroutine(booMediumAnimator, true);
	}
	
	/// <summary>
	/// Turns off the food particles, bursts bubbles after soda, and silences the music. It then
	/// plays the food-specific boo, or the plain big boo when there is no food. foodstate is reset
	/// afterward, so each food powers one boo.
	/// </summary>
	private void AnimateBigBoo() {
		PostAnimationDelegate = AfterBigBoo;
		if(RoomsHandler.CurrentRoomName() != "Attic") {
			hintDisplayQueued = false;
		}
		TurnOffFloatParticles();
		if(foodstate == FoodContainer.FoodType.SODA) {
			bubbleBurstParticles.Play();
		}
		Messenger.Broadcast("KillMusic");
		if(foodstate == FoodContainer.FoodType.NONE) {
			StartAnimationCoroutine(booBigAnimator, true);
		} else {
			StartAnimationCoroutine(booAnimatorDictionary[foodstate], true);
		}
		foodstate = FoodContainer.FoodType.NONE;
	}
	
	/// <summary>
	/// Drops the per-room animators; PostSwitchedRoom loads them again for the new room.
	/// </summary>
	private void PreSwitchRoom(CRoom ignore) {
		booBigAnimator = null;
		successAnimator = null;
		TurnOffFloatParticles();
	}
	
	private void TurnOffFloatParticles() {
		if(foodstate != FoodContainer.FoodType.NONE) {
			foreach(ParticleSystem particle in floatParticlesDictionary[foodstate]) {
				particle.Stop();
				particle.Clear();
				particle.gameObject.SetActive(false);
			}
		}
	}
	
	private void DisableArrayOfParticles(ParticleSystem[] particles) {
		foreach(ParticleSystem particle in particles) {
			particle.gameObject.SetActive(false);
		}
	}
	
	private void AfterCloseBoo() {
		isBooing = false;
		StopForcingDepth();
	}
	
	/// <summary>
	/// Low-memory devices skip the after-boo clip and do not start idle here.
	/// </summary>
	private void AfterMediumBoo() {
		AfterCloseBoo();
		if(!RoomsHandler.isLowMemoryDevice) {
			PostAnimationDelegate = AnimateIdle;
			StartAnimationCoroutine(afterMediumBooAnimator, false);
		}
	}
	
	private void AfterBigBoo() {
		AfterCloseBoo();
		if(!RoomsHandler.isLowMemoryDevice) {
			PostAnimationDelegate = AnimateIdle;
			StartAnimationCoroutine(afterBigBooAnimator, false);
		}
	}
	
	/// <summary>
	/// Hallways keep their forced depth value.
	/// </summary>
	private void StopForcingDepth() {
		if(!RoomsHandler.IsHallway()) {
			depthComponent.StopForcingDepth();
		}
	}
	// Do the animation
	private void StartAnimationCoroutine(LightAnimationComponent animator, bool broadcast) {
		animationBusy = true;
		if(animator != null) {
			activeAnimator = animator;
			animator.Animate(0);
			// If the clip has nothing to play, this returns with animationBusy still true and no
			// "Animating" scheduled, so the chain stops here.
			if(!animator.HasAnimationToPlay()) {
				return;
			}
		}
		// A null animator (nulled by PreSwitchRoom) plays nothing and the chain goes on at once.
		float duration = animator != null ? animator.AnimationToPlayDuration() : 0;
		// Broadcasting boos announce their duration and cancel a pending hotspot hide.
		if(broadcast) {
			Messenger.Broadcast<float>("AnimatingGhost", duration);
			StopCoroutine("HideRendererDelayed");
		}
		// Restarting by name cancels an earlier "Animating", so only the newest follow-up runs.
		StopCoroutine("Animating");
		StartCoroutine("Animating", duration);
	}
	
	/// <summary>
	/// For example, a 1.2-second clip clears the busy flag 1.2 seconds later and then calls the
	/// stored follow-up.
	/// </summary>
	private IEnumerator Animating(float delay) {
		yield return new WaitForSeconds(delay);
		animationBusy = false;
		if(PostAnimationDelegate != null) {
			PostAnimationDelegate();
		}
	}

	// Handling usermovement
	private void SetMaxScale(VirtualTouch.VTouch touch, bool insideTouchArea) {
		scaleOnTouch.SetScale(touchScale);
		StartCoroutine("SetHoldScaleDelayed");
		ShowGhost();
	}
	
	private IEnumerator SetHoldScaleDelayed() {
		yield return new WaitForSeconds(scaleBounceTime);
		scaleOnTouch.SetScale(holdScale);
	}
	
	private void TryMove(VirtualTouch.VTouch touch, bool insideTouchArea) {
		
		// Nothing happens unless MoveSmooth accepts the touch. Dragging cuts a spotted clip short
		// and frees the forced depth and tilt.
		if(!movementComponent.TryMove(touch)) {
			return;
		}
		if(activeAnimator == spottedAnimator) {
			animationBusy = false;
		}
		StopForcingDepth();	
		tiltGhost.StopForceTilt();		
		if(MovementDelegator != null) {
			MovementDelegator(touch);
		}
	}
	
	/// <summary>
	/// Flight sounds play only while the soda is in effect, after a random delay of 0.6 to 0.9
	/// seconds.
	/// </summary>
	private void PlayMoveSound(VirtualTouch.VTouch touch, bool insideTouchArea) {
		if(foodstate == FoodContainer.FoodType.SODA) {
			StartCoroutine(PlayRandomClip(powerUpAudioSource, sodaFlySounds, 0.6f, 0.9f));
		}
	}
	
	private void OnBooButtonPressed(bool isVictim) {
		// No victim yet (none spawned in this session) counts as no victim in reach.
		if(!isVictim || containsScareRect == null || !containsScareRect.Contains()) {
			// A locked or hidden ghost stays as it is; the boo button comes back as after a small boo.
			if(isVictim && (touchInputParser.touchBusy || hidden)) {
				StartCoroutine(BroadcastDelayed("SmallBooFinished", smallBooInactivateButtonTime));
				return;
			}
			MoveToBooPosition(false);
			AnimateDistantBoo();
			// Only the snake's reactions unlock a distant boo; a press with no victim in reach does not wait for one.
			if(isVictim) {
				UnlockInputs();
			}
		} else {
			// A victim is in reach here. A visible ghost with no food, or any ghost in a hallway,
			// does a medium boo. Otherwise it does a hidden big boo with touch locked, for example
			// when the ghost is behind furniture after eating chili.
			if(containsScareRect.Contains()) {
				if(RoomsHandler.IsNormalRoom()) {
					ForceToFront();
				}
				if((IsVisible() && foodstate == FoodContainer.FoodType.NONE) || RoomsHandler.IsHallway()) {
					Messenger.Broadcast("VisibleBigBoo");
					MoveToBooPosition(false);
					ShowGhost();
					AnimateMediumBoo();
				} else {
					Messenger.Broadcast("HiddenBigBoo");
					MoveToBooPosition(true);
					ShowGhost();
					AnimateBigBoo();
				}
				
			}
		}
	}
	
	private void ForceToFront() {
		depthComponent.ForceToAbsoluteFront();
	}
	
	/// <summary>
	/// Visible means not hidden and with the origin not behind another object.
	/// </summary>
	private bool IsVisible() {
		return !hidden && !depthComponent.IsOrigoBehindOther();
	}
	
	public void CheckVisibleWhenSpotted() {
		// Only a ghost that is visible and idle can be caught. Touch, global input and movement
		// all lock until MoveOutOfGreetPos releases them.
		if(IsVisible() && !isBooing && !transitioning && !eating) {
			AnimateSpotted();
			Messenger.Broadcast("Ghost Spotted");
			touchInputParser.ForceRelease();
			LockInputs();
			VirtualTouch.inputBusy = true;
			movementComponent.movementAllowed = false;
		}
	}
	
	// Attic handling
	private void GoIntoView() {
		// From here on, the attic also reacts to ordinary victims leaving; the flag lets OnDisable
		// remove this listener.
		Messenger.AddListener<string>("VictimLeftScreen", AnimateSuccess);
		hasLeftScreenListener = true;
		// Checks the first child renderer's bounds against the camera frustum. Only when the ghost
		// is off-camera is it shown and brought to the attic camera's x at height 0.
		if(!GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main), GetComponentInChildren<Renderer>().bounds)) {
			ShowGhost();
			MoveSmoothToPos(new Vector3(AtticCameraContainer.moveToX, 0, myTransform.position.z), moveSpeed);
		}
	}
	
	private AnimateQueued LoadAnimator(MeshAnimationAsset[] animations, string[] referenceNames){
		if( animations == null || animations.Length == 0){//failed to load MAA statically, just choose a random string and load it dynamically
			// referenceNames must be non-empty whenever the static animations are missing.
			string loadThis = referenceNames[Random.Range(0, referenceNames.Length)];
			AnimationReferenceObject refObj = Resources.Load<AnimationReferenceObject>(loadThis);
			return new AnimateQueued(refObj.animToLoad, myTransform);
		}
		else{
			return new AnimateQueued(animations, myTransform);
		}
	}
	
	private void PostSwitchedRoom() {
		if(booBigAnimator == null){
			booBigAnimator = LoadAnimator(ghostAnimInstance.booBigAnimations, ghostAnimInstance.booBigAnimStrings);
		}
		if(successAnimator == null){
			successAnimator = LoadAnimator(ghostAnimInstance.successAnimations, ghostAnimInstance.successAnimStrings);
		}
		// Turn off depth collision in other rooms(bad coding for foods)
		if(RoomsHandler.CurrentRoomName() == "StairsEast") {
			depthComponent.ForceToValue(-2.2f);
		} else if(RoomsHandler.IsHallway()) {
			depthComponent.ForceToValue(-1.8f);
		} else {
			StopForcingDepth();
		}
		// Movement bounds depend on the room, so they are set after the switch.
		SetMovementBounds();
		if(FoodContainer.touchingFoods.Count == 0) {
			CloseMouth();
		}
		// When the session ends in a normal room, all activity stops, the end prefab appears at a
		// fixed point, touch locks and the scared list is cleared.
		if(RoomsHandler.sessionEnding && RoomsHandler.IsNormalRoom()) {
			Messenger.Broadcast("EndAllThings");
			Instantiate(sessionEndPrefab, new Vector3(-6, 0, -2.5f), Quaternion.identity);
			LockInputs();
			scaredVictims = new List<string>();
			Messenger.Broadcast("GhostAsleep");
		}
		listenReady = true;
	}
	
	/// <summary>
	/// The attic sets only the maximum y and an unlimited maximum x, the closet only the minimum x,
	/// and StairsEast all but its maximum x from the camera. This method leaves every other limit
	/// untouched. The viewport points (0,0) and (1,1) give the world-space bottom-left and
	/// top-right corners.
	/// </summary>
	private void SetMovementBounds() {
		if(RoomsHandler.GetCurrentRoom().name == "Attic") {
			movementComponent.SetMaxY(GameObject.FindGameObjectWithTag("GhostBound").transform.position.y);
			movementComponent.SetMaxX(float.MaxValue);
		} else if(RoomsHandler.GetCurrentRoom().name == "Closet") {
			movementComponent.SetMinX(GameObject.FindGameObjectWithTag("GhostBound").transform.position.x);
		} else if(RoomsHandler.GetCurrentRoom().name == "StairsEast") {
			movementComponent.SetMaxX(GameObject.FindGameObjectWithTag("GhostBound").transform.position.x);
			movementComponent.SetMinY(Camera.main.ViewportToWorldPoint(Vector3.zero).y);
			movementComponent.SetMaxY(Camera.main.ViewportToWorldPoint(Vector3.one).y);
			movementComponent.SetMinX(Camera.main.ViewportToWorldPoint(Vector3.zero).x);
		} else {
			movementComponent.SetMinY(Camera.main.ViewportToWorldPoint(Vector3.zero).y);
			movementComponent.SetMaxY(Camera.main.ViewportToWorldPoint(Vector3.one).y);
			movementComponent.SetMinX(Camera.main.ViewportToWorldPoint(Vector3.zero).x);
			movementComponent.SetMaxX(Camera.main.ViewportToWorldPoint(Vector3.one).x);
		}
	}
	
	public DepthHandler GetDepthHandler() {
		return depthComponent;
	}

	public float GetTouchOffset() {
		return movementComponent.GetScreenAndHeightRelativeOffset();
	}
	
	public bool IsHidden() {
		return hidden;
	}
	
	/// <summary>
	/// The attic never records victims, and a name is added only once.
	/// </summary>
	public void AddScaredVictim(string victimName) {
		if(RoomsHandler.GetCurrentRoom().name == "Attic") {
			return;
		}
		if(!scaredVictims.Contains(victimName)) {
			scaredVictims.Add(victimName);
		}
	}
	
	internal bool IsListening()
	{
		return listening;
	}
}
