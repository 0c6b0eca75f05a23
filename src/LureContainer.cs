/*
 * Runs an object that the player switches on and off by tap or swipe. Each switch flips a room
 * light contribution, plays mesh animations and broadcasts messages such as Lure, GetNervous,
 * DoTheDANCE or Rise, chosen by the interaction kind. OnEnable registers Messenger listeners and
 * touch-parser delegates for that kind and builds four animators: on, start, stop and off. Start
 * builds the depth and renderer helpers and shows the off state. SwitchState runs either the start
 * animation followed by the on state, or the stop animation followed by the off state. The
 * Animating coroutine times each animation and then calls whatever PostAnimationDelegate holds, so
 * later steps chain through that field.
 */
using System.Collections;
using IxneTro;
using UnityEngine;

public class LureContainer : InteractiveObjectContainer
{
    /// <summary>
    /// Parameterless signature shared by the post-animation step and the combined lure hook.
    /// </summary>
    public delegate void SimpleLureContainerDelegate();

    /// <summary>
    /// Seconds sent with StartLoopingInteract for LOOPING; for DANCE, the delay after switching on
    /// before the object switches itself off again.
    /// </summary>
    public float interactTime = 5f;

    /// <summary>
    /// Seconds after a timed rise before an object that is still on broadcasts SlowLure.
    /// </summary>
    public float timeAfterRiseLure = 5f;

    /// <summary>
    /// Run by Animating when the current animation's duration has elapsed; each animate step
    /// reassigns it, and player input clears it before switching so that a pending follow-up is
    /// dropped.
    /// </summary>
    public LureContainer.SimpleLureContainerDelegate PostAnimationDelegate;

    /// <summary>
    /// Invoked after each switch caused by a tap or a swipe, but not after switches caused by
    /// timers or messages.
    /// </summary>
    public LureContainer.SimpleLureContainerDelegate CombinedLureDelegate;

    /// <summary>
    /// Selects which listeners are registered, whether the object lures, and what switching on
    /// broadcasts.
    /// </summary>
    public LureContainer.Interaction interaction;

    /// <summary>
    /// When true, Start builds a DepthHandler from the area named depthAreaTestName,
    /// groundedObject, collisionThickness and transparent.
    /// </summary>
    public bool depthObject = true;

    public string depthAreaTestName = "DepthArea";

    public float collisionThickness = 0.05f;

    public bool groundedObject = true;

    /// <summary>
    /// When set, a left swipe only turns the object on and a right swipe only turns it off;
    /// otherwise a release inside the touch area toggles it.
    /// </summary>
    public bool leftSwipeToTurnOnRightSwipeToTurnOff;

    public string bucketSplashAreaName;

    public string advancedAnimationName;

    /// <summary>
    /// Swaps the on/off and start/stop animation sets and the starting sign of affectLightLevel.
    /// </summary>
    public bool invertStates;

    /// <summary>
    /// Passed to the current room's UpdateLightLevel on every switch, with its sign flipped each
    /// time. With magnitude 0.3 and no inversion it is stored as -0.3, so the first switch passes
    /// +0.3 and the next passes -0.3.
    /// </summary>
    public float affectLightLevel;

    /// <summary>
    /// When set, finishing the on animation switches the object back off, unless a ghost in the hot
    /// spot cancels this.
    /// </summary>
    public bool switchStateOnAnimationFinished;

    public bool transparent;

    private DepthHandler depthComponent;

    /// <summary>
    /// Sent with StartSimpleInteract; it is true only for LOW.
    /// </summary>
    private bool lowInteraction;

    private DisableRenderers disableRenders;

    private EnableRenderers enableRenderers;

    private AnimateQueued onAnimator;

    public MeshAnimationAsset[] switchedOnAnimations;

    private AnimateQueued startAnimator;

    public MeshAnimationAsset[] startAnimations;

    private AnimateQueued stopAnimator;

    public MeshAnimationAsset[] stopAnimations;

    private AnimateQueued offAnimator;

    public MeshAnimationAsset[] switchedOffAnimations;

    /// <summary>
    /// Created by Start or OnEnable, whichever runs first.
    /// </summary>
    private OnOffState state;

    /// <summary>
    /// When set, forceDepthValue is passed to the DepthHandler.
    /// </summary>
    public bool forceDepth;

    public float forceDepthValue;

    private CalterelEvents calterelEvents;

    private HotSpotContainer hotSpot;

    public float timeForQuickFinish;

    /// <summary>
    /// Seconds after the start animation (interruptStartTime) or stop animation (interruptStopTime)
    /// begins at which touch comes back early. A value of 0 or less keeps touch blocked until the
    /// chained step re-enables it.
    /// </summary>
    public float interruptStartTime;

    public float interruptStopTime;

    /// <summary>
    /// Passed with every start-interaction broadcast that Interact sends.
    /// </summary>
    public bool inactivateVictimLightCollision;

    /// <summary>
    /// When assigned, the TouchInputParser on this transform is used instead of this object's own
    /// parsers.
    /// </summary>
    public Transform externalTouchInputParser;

    /// <summary>
    /// For NERVOSITY, also broadcasts GetNervous switchOffNervousDelay seconds after switching off.
    /// </summary>
    public bool nervousOnOff;

    public float switchOffNervousDelay;

    /// <summary>
    /// True for the kinds whose switch-on broadcasts Lure and which need interact spots.
    /// </summary>
    private bool luringObject;

    /// <summary>
    /// Set in Start so that later OnEnable calls redo the off-state setup, which Start handles on
    /// the first enable.
    /// </summary>
    private bool started;

    /// <summary>
    /// Seconds between the victim reaching the spot and the object switching.
    /// </summary>
    private float interactionDelay = 1f;

    /// <summary>
    /// Cleared while a hold or move is under way on the swipe parser, so a finished swipe does not
    /// also count as a tap.
    /// </summary>
    private bool tappingEnabled = true;

    /// <summary>
    /// Set when an animation starts and cleared when its timer ends. If an animation is already
    /// running when Start runs, Start skips its off-state setup.
    /// </summary>
    private bool animationBusy;

    private AudioSource myAudio;

    private CBArea bucketSplashArea;

    /// <summary>
    /// While true, taps, swipes and LockTap are ignored; touchBusy on the parsers is a separate
    /// block.
    /// </summary>
    private bool overrideTouchDisabled;

    private TouchInputParser alternativeTouchInputParser;

    /// <summary>
    /// The animator started most recently; StopInteract checks it so that touch stays blocked
    /// during start and stop animations.
    /// </summary>
    private LightAnimationComponent activeAnimator;

    private void Start()
    {
        this.started = true;
        // Side sitting is also sent with every Rise broadcast.
        if (this.interaction == LureContainer.Interaction.SIT_PROFILE)
        {
            base.sitFromSide = true;
        }
        else if (this.interaction == LureContainer.Interaction.LOW)
        {
            this.lowInteraction = true;
        }
        // OnEnable normally creates the state already; this covers either call order.
        if (this.state == null)
        {
            this.state = new OnOffState();
        }
        this.disableRenders = new DisableRenderers(this.myTransform);
        this.enableRenderers = new EnableRenderers();
        if (this.interaction == LureContainer.Interaction.BUCKET)
        {
            this.bucketSplashArea = this.GetCBArea(this.bucketSplashAreaName);
        }
        if (this.depthObject)
        {
            if (this.forceDepth)
            {
                this.depthComponent = new DepthHandler(this.myTransform, this.GetCBArea(this.depthAreaTestName), this.groundedObject, this.collisionThickness, null, false, this.forceDepthValue, this.transparent);
            }
            else
            {
                this.depthComponent = new DepthHandler(this.myTransform, this.GetCBArea(this.depthAreaTestName), this.groundedObject, this.collisionThickness, this.transparent);
            }
        }
        // Keeps Start from overwriting an animation, such as one from StartOn, that began before
        // it.
        if (!this.animationBusy)
        {
            this.AnimateOffState();
            this.DisableHotSpot();
        }
        this.UpdateInteractSpots();
    }

    private void DisableHotSpot()
    {
        if (this.hotSpot != null)
        {
            this.hotSpot.enabled = false;
        }
    }

    /// <summary>
    /// Runs on Pre Switch Room. Sets the stored light value to the sign used for the off state:
    /// negative normally, positive when inverted.
    /// </summary>
    private void AffectInitLight(CRoom goingToRoom)
    {
        this.affectLightLevel = Mathf.Abs(this.affectLightLevel);
        // A zero level sends nothing.
        if (this.affectLightLevel == 0f)
        {
            return;
        }
        // An inverted object's off state uses the on animations, so its positive value is passed
        // to the room being entered right away.
        if (this.invertStates)
        {
            goingToRoom.UpdateLightLevel(this.affectLightLevel);
        }
        else
        {
            this.affectLightLevel *= -1f;
        }
    }

    /// <summary>
    /// Restarting the named coroutine means repeated calls do not stack: the block lifts delay
    /// seconds after the latest call.
    /// </summary>
    public void DisableTouchEntirelyForAwhile(float delay)
    {
        base.StopCoroutine("OverrideDisableTouch");
        base.StartCoroutine("OverrideDisableTouch", delay);
    }

    private IEnumerator OverrideDisableTouch(float delay)
    {
        this.overrideTouchDisabled = true;
        yield return new WaitForSeconds(delay);
        this.overrideTouchDisabled = false;
        yield break;
    }

    /// <summary>
    /// Registers listeners for the interaction kind, picks the touch parsers, builds the animators
    /// and, on a re-enable, resets the object to off.
    /// </summary>
    private void OnEnable()
    {
        this.myTransform = base.GetComponent<Transform>();
        this.hotSpot = (base.GetComponent(typeof(HotSpotContainer)) as HotSpotContainer);
        if (this.hotSpot != null)
        {
            this.hotSpot.GhostInsideHotspotDelegate = new HotSpotContainer.PublicHotSpotDelegate(this.OnGhostInHotSpot);
            this.hotSpot.GhostLeftHotspotDelegate = new HotSpotContainer.PublicHotSpotDelegate(this.OnGhostLeftHotspot);
        }
        this.myAudio = (base.GetComponent(typeof(AudioSource)) as AudioSource);
        this.overrideTouchDisabled = false;
        // NERVOSITY, COSMETIC and BUCKET are the kinds that do not lure.
        if (this.interaction == LureContainer.Interaction.SIMPLE_LURE || this.interaction == LureContainer.Interaction.LOW || this.interaction == LureContainer.Interaction.SIT || this.interaction == LureContainer.Interaction.SIT_PROFILE || this.interaction == LureContainer.Interaction.ADVANCED_ANIMATION || this.interaction == LureContainer.Interaction.DANCE || this.interaction == LureContainer.Interaction.LOOPING)
        {
            this.luringObject = true;
        }
        if (this.luringObject && this.interactSpots.Length < 1)
        {
            Debug.LogError("Interactive lure object " + this.myTransform.name + " is missing interact spot");
        }
        this.calterelEvents = (base.GetComponentInChildren(typeof(CalterelEvents)) as CalterelEvents);
        if (this.calterelEvents == null)
        {
            Debug.LogError("calterelEvents may not be null!");
        }
        Messenger.AddListener<CRoom>("Pre Switch Room", new Callback<CRoom>(this.AffectInitLight));
        // Every luring object hears every Reached; the sit kinds sit there instead of calling
        // Interact.
        if (this.luringObject && this.interaction != LureContainer.Interaction.SIT && this.interaction != LureContainer.Interaction.SIT_PROFILE)
        {
            Messenger.AddListener<Vector2>("Reached", new Callback<Vector2>(this.Interact));
        }
        if (this.interaction == LureContainer.Interaction.SIT || this.interaction == LureContainer.Interaction.SIT_PROFILE)
        {
            Messenger.AddListener<Vector2>("Reached", new Callback<Vector2>(this.Sit));
            Messenger.AddListener("VisibleBigBoo", new Callback(this.ResetSitting));
            Messenger.AddListener("HiddenBigBoo", new Callback(this.ResetSitting));
        }
        // DANCE objects ignore Lure, so a pending switch-off is not cancelled by another object
        // luring.
        if (this.interaction != LureContainer.Interaction.DANCE)
        {
            Messenger.AddListener<InteractiveObjectContainer>("Lure", new Callback<InteractiveObjectContainer>(this.StopInteract));
        }
        if (this.interaction == LureContainer.Interaction.LOOPING)
        {
            Messenger.AddListener<float>("StartInteractLoop", new Callback<float>(this.SwitchStateDelayed));
        }
        if (this.interaction == LureContainer.Interaction.DANCE)
        {
            Messenger.AddListener("HiddenBigBoo", new Callback(this.OnDancingBoo));
            Messenger.AddListener("VisibleBigBoo", new Callback(this.OnDancingBoo));
        }
        // Every kind releases a ghost held in its hot spot when HiddenBigBoo arrives.
        Messenger.AddListener("HiddenBigBoo", new Callback(this.LetGhostOut));
        Messenger.AddListener("Scared", new Callback(this.StopSwitchStateDelayed));
        Messenger.AddListener<LureContainer>("DoTheDANCE", new Callback<LureContainer>(this.ShowObject));
        if (this.interaction == LureContainer.Interaction.ADVANCED_ANIMATION)
        {
            Messenger.AddListener("AdvancedInteractFinished", new Callback(this.ShowObject));
            Messenger.AddListener("AdvancedInteractStart", new Callback(this.HideObject));
            Messenger.AddListener("Scared", new Callback(this.ShowObject));
            Messenger.AddListener("WakeUp", new Callback(this.ShowObject));
        }
        Messenger.AddListener("EndAllThings", new Callback(this.DisableTouch));
        // Start builds this later, so it is null on the first enable; on each later enable the
        // handler that OnDisable removed is added again.
        if (this.depthComponent != null)
        {
            this.depthComponent.AddToList();
        }
        if (this.externalTouchInputParser != null)
        {
            this.touchInputParser = (this.externalTouchInputParser.GetComponent(typeof(TouchInputParser)) as TouchInputParser);
        }
        else
        {
            TouchInputParser[] components = base.GetComponents<TouchInputParser>();
            // With a single parser it handles everything. With several, the Move parser becomes
            // the main one and the Release parser the alternative.
            if (components.Length == 1)
            {
                this.touchInputParser = components[0];
            }
            else
            {
                foreach (TouchInputParser parser in components)
                {
                    if (parser.TouchParseType == TouchInputParser.ParseType.Move)
                    {
                        this.touchInputParser = parser;
                    }
                    else if (parser.TouchParseType == TouchInputParser.ParseType.Release)
                    {
                        this.alternativeTouchInputParser = parser;
                    }
                }
            }
        }
        // In swipe mode the main parser handles swipes. When an alternative parser exists, holding
        // or moving on the main parser locks tapping until release, and taps come from the
        // alternative parser's release.
        if (this.leftSwipeToTurnOnRightSwipeToTurnOff)
        {
            this.touchInputParser.OnSwipeLeft = new TouchInputParser.TouchDelegatePublic(this.TurnOnFromSwipe);
            this.touchInputParser.OnSwipeRight = new TouchInputParser.TouchDelegatePublic(this.TurnOffFromSwipe);
            if (this.alternativeTouchInputParser != null)
            {
                this.touchInputParser.OnHold = new TouchInputParser.TouchDelegatePublic(this.LockTap);
                this.touchInputParser.OnMove = new TouchInputParser.TouchDelegatePublic(this.LockTap);
                this.touchInputParser.OnRelease = new TouchInputParser.TouchDelegatePublic(this.UnlockTap);
                this.alternativeTouchInputParser.OnRelease = new TouchInputParser.TouchDelegatePublic(this.OnRelease);
            }
        }
        else
        {
            this.touchInputParser.OnRelease = new TouchInputParser.TouchDelegatePublic(this.OnRelease);
        }
        // When inverted, the on and off animation sets trade places, and so do the start and stop
        // sets.
        if (this.invertStates)
        {
            this.onAnimator = new AnimateQueued(this.switchedOffAnimations, this.myTransform, this.interaction != LureContainer.Interaction.NERVOSITY);
            this.startAnimator = new AnimateQueued(this.stopAnimations, this.myTransform, false);
            this.stopAnimator = new AnimateQueued(this.startAnimations, this.myTransform, false);
            this.offAnimator = new AnimateQueued(this.switchedOnAnimations, this.myTransform, true);
        }
        else
        {
            this.onAnimator = new AnimateQueued(this.switchedOnAnimations, this.myTransform, this.interaction != LureContainer.Interaction.NERVOSITY);
            this.startAnimator = new AnimateQueued(this.startAnimations, this.myTransform, false);
            this.stopAnimator = new AnimateQueued(this.stopAnimations, this.myTransform, false);
            this.offAnimator = new AnimateQueued(this.switchedOffAnimations, this.myTransform, true);
        }
        if (this.state == null)
        {
            this.state = new OnOffState();
        }
        // Start does not run again after a re-enable, so this repeats its off-state setup and
        // AffectInitLight's sign rule.
        if (this.started)
        {
            this.AnimateOffState();
            this.DisableHotSpot();
            this.affectLightLevel = Mathf.Abs(this.affectLightLevel);
            if (!this.invertStates)
            {
                this.affectLightLevel *= -1f;
            }
        }
    }

    /// <summary>
    /// Removes the same listeners OnEnable added, using the same conditions on the interaction
    /// kind.
    /// </summary>
    private void OnDisable()
    {
        this.RemoveListener<CRoom>("Pre Switch Room", new Callback<CRoom>(this.AffectInitLight));
        if (this.luringObject && this.interaction != LureContainer.Interaction.SIT && this.interaction != LureContainer.Interaction.SIT_PROFILE)
        {
            this.RemoveListener<Vector2>("Reached", new Callback<Vector2>(this.Interact));
        }
        if (this.interaction == LureContainer.Interaction.SIT || this.interaction == LureContainer.Interaction.SIT_PROFILE)
        {
            this.RemoveListener<Vector2>("Reached", new Callback<Vector2>(this.Sit));
            this.RemoveListener("VisibleBigBoo", new Callback(this.ResetSitting));
            this.RemoveListener("HiddenBigBoo", new Callback(this.ResetSitting));
        }
        if (this.interaction != LureContainer.Interaction.DANCE)
        {
            this.RemoveListener<InteractiveObjectContainer>("Lure", new Callback<InteractiveObjectContainer>(this.StopInteract));
        }
        if (this.interaction == LureContainer.Interaction.LOOPING)
        {
            this.RemoveListener<float>("StartInteractLoop", new Callback<float>(this.SwitchStateDelayed));
        }
        if (this.interaction == LureContainer.Interaction.DANCE)
        {
            this.RemoveListener("HiddenBigBoo", new Callback(this.OnDancingBoo));
            this.RemoveListener("VisibleBigBoo", new Callback(this.OnDancingBoo));
        }
        this.RemoveListener("HiddenBigBoo", new Callback(this.LetGhostOut));
        this.RemoveListener("Scared", new Callback(this.StopSwitchStateDelayed));
        this.RemoveListener<LureContainer>("DoTheDANCE", new Callback<LureContainer>(this.ShowObject));
        if (this.interaction == LureContainer.Interaction.ADVANCED_ANIMATION)
        {
            this.RemoveListener("AdvancedInteractFinished", new Callback(this.ShowObject));
            this.RemoveListener("AdvancedInteractStart", new Callback(this.HideObject));
            this.RemoveListener("Scared", new Callback(this.ShowObject));
            this.RemoveListener("WakeUp", new Callback(this.ShowObject));
        }
        this.RemoveListener("EndAllThings", new Callback(this.DisableTouch));
        if (this.depthComponent != null)
        {
            this.depthComponent.RemoveFromList();
        }
        // Leaves the object off and not animating, so the next OnEnable starts cleanly from the
        // off state.
        this.animationBusy = false;
        this.state.SetTurnedOn(false);
    }

    /// <summary>
    /// Sets touchBusy on both parsers. EndAllThings calls this, and nothing in this object undoes
    /// it unless EnableTouch runs.
    /// </summary>
    private void DisableTouch()
    {
        this.touchInputParser.touchBusy = true;
        if (this.alternativeTouchInputParser != null)
        {
            this.alternativeTouchInputParser.touchBusy = true;
        }
    }

    /// <summary>
    /// A value of 0 means no timed rise. The coroutine is started by name so that switching off can
    /// stop it.
    /// </summary>
    protected override void RiseAfterSeconds()
    {
        if (this.riseAfterSeconds != 0f)
        {
            base.StartCoroutine("RiseAfterSecondsCoroutine", this.riseAfterSeconds);
        }
    }

    /// <summary>
    /// After the delay, the victim rises, the interact spots are released and touch returns. Then,
    /// after timeAfterRiseLure, an object that is still on lures again slowly.
    /// </summary>
    private IEnumerator RiseAfterSecondsCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Messenger.Broadcast<bool>("Rise", this.sitFromSide);
        this.victimInteractingOnMe = InteractiveObjectContainer.InteractType.NONE;
        Messenger.Broadcast<Transform[]>("StopLure", this.currentInteractSpots);
        this.EnableTouch();
        yield return new WaitForSeconds(this.timeAfterRiseLure);
        if (this.state.IsTurnedOn())
        {
            Messenger.Broadcast<InteractiveObjectContainer>("SlowLure", this);
        }
        yield break;
    }

    /// <summary>
    /// Every luring object receives every Reached. Comparing x and y with this object's final
    /// interact spot picks out the one the victim reached.
    /// </summary>
    private void Interact(Vector2 position)
    {
        if ((Vector2)this.GetFinalInteractSpot().position != position)
        {
            return;
        }
        // These kinds start a simple interaction and toggle the object after interactionDelay (1
        // s). For an object that lured while on, that toggle turns it off.
        if (this.interaction == LureContainer.Interaction.SIMPLE_LURE || this.interaction == LureContainer.Interaction.LOW || this.interaction == LureContainer.Interaction.DANCE)
        {
            Messenger.Broadcast<bool, bool>("StartSimpleInteract", this.inactivateVictimLightCollision, this.lowInteraction);
            this.SwitchStateDelayed(this.interactionDelay);
        }
        else if (this.interaction == LureContainer.Interaction.LOOPING)
        {
            Messenger.Broadcast<bool, float>("StartLoopingInteract", this.inactivateVictimLightCollision, this.interactTime);
        }
        else if (this.interaction == LureContainer.Interaction.ADVANCED_ANIMATION)
        {
            Messenger.Broadcast<bool, string>("StartAdvancedAnimation", this.inactivateVictimLightCollision, this.advancedAnimationName);
            this.SwitchStateDelayed(this.interactionDelay);
        }
        // Touch stays blocked during the interaction until a later step re-enables it.
        this.DisableTouch();
    }

    /// <summary>
    /// Adapter for the DoTheDANCE signature: any object's dance broadcast makes every listening
    /// LureContainer show its renderers.
    /// </summary>
    private void ShowObject(LureContainer ignore)
    {
        this.ShowObject();
    }

    private void ShowObject()
    {
        this.enableRenderers.Show(base.GetComponentsInChildren<Renderer>());
        this.EnableTouch();
    }

    /// <summary>
    /// Touch comes back only if the first renderer found on this object or its children is enabled,
    /// so a hidden object stays untouchable.
    /// </summary>
    private void EnableTouch()
    {
        if (base.GetComponentInChildren<Renderer>().enabled)
        {
            this.touchInputParser.touchBusy = false;
            if (this.alternativeTouchInputParser != null)
            {
                this.alternativeTouchInputParser.touchBusy = false;
            }
        }
    }

    /// <summary>
    /// Touch is blocked before the renderers are hidden.
    /// </summary>
    private void HideObject()
    {
        this.DisableTouch();
        this.disableRenders.Hide(base.GetComponentsInChildren<Renderer>());
    }

    /// <summary>
    /// Runs on any Lure broadcast, including this object's own. It cancels a pending delayed switch
    /// and re-enables touch unless a start or stop animation is running.
    /// </summary>
    private void StopInteract(InteractiveObjectContainer other)
    {
        base.StopCoroutine("SwitchStateDelayedCoroutine");
        if (this.activeAnimator != this.startAnimator && this.activeAnimator != this.stopAnimator)
        {
            this.EnableTouch();
        }
        // For the sit kinds, a victim sitting on this object while another object lures has its
        // sit cleared, and this object switches off. The sit is cleared first, so the off branch
        // does not broadcast Rise.
        if ((this.interaction == LureContainer.Interaction.SIT_PROFILE || this.interaction == LureContainer.Interaction.SIT) && other != this && this.victimInteractingOnMe == InteractiveObjectContainer.InteractType.SIT && this.state.IsTurnedOn())
        {
            this.victimInteractingOnMe = InteractiveObjectContainer.InteractType.NONE;
            this.SwitchState();
        }
    }

    /// <summary>
    /// Restarting by name keeps at most one delayed switch pending, and the newest delay wins.
    /// </summary>
    private void SwitchStateDelayed(float delay)
    {
        base.StopCoroutine("SwitchStateDelayedCoroutine");
        base.StartCoroutine("SwitchStateDelayedCoroutine", delay);
    }

    /// <summary>
    /// A DANCE object keeps its timed switch-off when Scared arrives.
    /// </summary>
    private void StopSwitchStateDelayed()
    {
        if (this.interaction != LureContainer.Interaction.DANCE)
        {
            base.StopCoroutine("SwitchStateDelayedCoroutine");
        }
    }

    private IEnumerator SwitchStateDelayedCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.SwitchState();
        yield break;
    }

    /// <summary>
    /// The ghost appearing or disappearing ends a dance early by switching off now.
    /// </summary>
    private void OnDancingBoo()
    {
        if (this.state.IsTurnedOn())
        {
            base.StopCoroutine("SwitchStateDelayedCoroutine");
            this.SwitchState();
        }
    }

    /// <summary>
    /// A tap toggles the object only when it is inside the touch area, tapping is not locked and
    /// the override block is off.
    /// </summary>
    private void OnRelease(VirtualTouch.VTouch ignore, bool insideTouchArea)
    {
        if (this.tappingEnabled && !this.overrideTouchDisabled && insideTouchArea)
        {
            this.SwitchStateFromInput();
        }
    }

    /// <summary>
    /// Clearing PostAnimationDelegate first lets an animation that is still running end without its
    /// old follow-up. SwitchState then sets the new chain.
    /// </summary>
    private void SwitchStateFromInput()
    {
        this.PostAnimationDelegate = null;
        base.StopCoroutine("SwitchStateDelayedCoroutine");
        this.SwitchState();
        if (this.CombinedLureDelegate != null)
        {
            this.CombinedLureDelegate();
        }
    }

    /// <summary>
    /// A right swipe acts only when the object is on, so a swipe that matches the current state
    /// does nothing.
    /// </summary>
    private void TurnOffFromSwipe(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        if (!this.overrideTouchDisabled && this.state.IsTurnedOn())
        {
            this.SwitchStateFromInput();
        }
    }

    /// <summary>
    /// A left swipe acts only when the object is off.
    /// </summary>
    private void TurnOnFromSwipe(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        if (!this.overrideTouchDisabled && !this.state.IsTurnedOn())
        {
            this.SwitchStateFromInput();
        }
    }

    /// <summary>
    /// Under the override block, holding does not lock tapping.
    /// </summary>
    private void LockTap(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        if (!this.overrideTouchDisabled)
        {
            this.tappingEnabled = false;
        }
    }

    private void UnlockTap(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        this.tappingEnabled = true;
    }

    /// <summary>
    /// Flips the light sign before toggling the state, so the value passed always belongs to the
    /// state being entered.
    /// </summary>
    private void SwitchState()
    {
        this.affectLightLevel *= -1f;
        RoomsHandler.GetCurrentRoom().UpdateLightLevel(this.affectLightLevel);
        // A true result means the object has just turned on.
        if (this.state.SwitchState())
        {
            this.TurnOffAudio();
            this.AnimateTurnOn();
            // Luring kinds other than DANCE broadcast Lure after nervousDelay. Restarting by name
            // keeps only one broadcast pending.
            if (this.luringObject && this.interaction != LureContainer.Interaction.DANCE)
            {
                base.StopCoroutine("BroadcastLureDelayed");
                base.StartCoroutine("BroadcastLureDelayed", this.nervousDelay);
            }
            else if (this.interaction == LureContainer.Interaction.NERVOSITY)
            {
                // NERVOSITY makes the victim nervous after nervousDelay.
                base.StopCoroutine("BroadcastNervousDelayed");
                base.StartCoroutine("BroadcastNervousDelayed", this.nervousDelay);
            }
            else if (this.interaction == LureContainer.Interaction.DANCE)
            {
                // DANCE starts the dance after nervousDelay and switches itself off after
                // interactTime.
                base.StopCoroutine("BroadcastDanceDelayed");
                base.StartCoroutine("BroadcastDanceDelayed", this.nervousDelay);
                this.SwitchStateDelayed(this.interactTime);
            }
            else if (this.interaction == LureContainer.Interaction.BUCKET)
            {
                // BUCKET splashes the victim at once if the victim's ScareArea overlaps the splash
                // area; otherwise the victim gets nervous after nervousDelay.
                GameObject victim = GameObject.FindGameObjectWithTag("Victim");
                if (victim != null && this.bucketSplashArea.Overlaps(Container.GetCBAreaForTransform("ScareArea", victim.transform)))
                {
                    Messenger.Broadcast("SplashVictim");
                }
                else
                {
                    base.StartCoroutine(this.BroadcastNervousDelayed(this.nervousDelay));
                }
            }
        }
        else
        {
            // Switching off.
            this.DisableHotSpot();
            this.TurnOffAudio();
            this.AnimateTurnOff();
            if (this.luringObject)
            {
                // A lure still waiting for its delay is dropped with the object switched off.
                base.StopCoroutine("BroadcastLureDelayed");
                Messenger.Broadcast<Transform[]>("StopLure", this.currentInteractSpots);
            }
            // A victim sitting here is made to rise before the sit is cleared.
            if (this.interaction == LureContainer.Interaction.SIT || this.interaction == LureContainer.Interaction.SIT_PROFILE)
            {
                // A timed rise still waiting is dropped with the object switched off.
                base.StopCoroutine("RiseAfterSecondsCoroutine");
                if (this.victimInteractingOnMe == InteractiveObjectContainer.InteractType.SIT)
                {
                    Messenger.Broadcast<bool>("Rise", this.sitFromSide);
                    this.victimInteractingOnMe = InteractiveObjectContainer.InteractType.NONE;
                }
            }
            if (this.interaction == LureContainer.Interaction.DANCE)
            {
                base.StopCoroutine("BroadcastDanceDelayed");
                Messenger.Broadcast("StopDance");
            }
            // With nervousOnOff, a NERVOSITY object makes the victim nervous on both switch-on and
            // switch-off.
            if (this.nervousOnOff && this.interaction == LureContainer.Interaction.NERVOSITY)
            {
                base.StopCoroutine("BroadcastNervousDelayed");
                base.StartCoroutine("BroadcastNervousDelayed", this.switchOffNervousDelay);
            }
        }
    }

    /// <summary>
    /// Started by name so that switching off can cancel a dance that has not yet begun.
    /// </summary>
    private IEnumerator BroadcastDanceDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        Messenger.Broadcast<LureContainer>("DoTheDANCE", this);
        yield break;
    }

    private IEnumerator BroadcastLureDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The spots are refreshed first, so listeners such as StopLure handlers get the current
        // ones.
        this.UpdateInteractSpots();
        Messenger.Broadcast<InteractiveObjectContainer>("Lure", this);
        yield break;
    }

    private IEnumerator BroadcastNervousDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        Messenger.Broadcast<Transform, InteractiveObjectContainer.ScareLevel>("GetNervous", this.myTransform, this.scareLevel);
        yield break;
    }

    private void EnableHotSpot()
    {
        if (this.hotSpot != null)
        {
            this.hotSpot.enabled = true;
        }
    }

    /// <summary>
    /// Without stop animations, the object goes straight to the off state. Otherwise the stop
    /// animation runs and AnimateOffState follows through PostAnimationDelegate.
    /// </summary>
    private void AnimateTurnOff()
    {
        this.DisableTouch();
        if (!this.stopAnimator.HasAnimations())
        {
            this.AnimateOffState();
            return;
        }
        if (this.interruptStopTime > 0f)
        {
            base.StartCoroutine(this.EnableTouchAfterSeconds(this.interruptStopTime));
        }
        this.PostAnimationDelegate = new LureContainer.SimpleLureContainerDelegate(this.AnimateOffState);
        // A ghost still inside the hot spot when the object closes is reported as locked in.
        if (this.hotSpot != null && this.hotSpot.ContainsGhost())
        {
            Messenger.Broadcast("GhostLockedIn");
        }
        this.StartAnimationCoroutine(this.stopAnimator);
    }

    /// <summary>
    /// Re-enables touch and ends the chain; after the off animation's timer, nothing further runs.
    /// </summary>
    private void AnimateOffState()
    {
        this.EnableTouch();
        this.PostAnimationDelegate = null;
        this.StartAnimationCoroutine(this.offAnimator);
    }

    /// <summary>
    /// Blocks touch, then either enters the on state directly or runs the start animation with
    /// AnimateOnState chained after it.
    /// </summary>
    private void AnimateTurnOn()
    {
        this.DisableTouch();
        if (this.interruptStartTime > 0f)
        {
            base.StartCoroutine(this.EnableTouchAfterSeconds(this.interruptStartTime));
        }
        if (!this.startAnimator.HasAnimations())
        {
            this.AnimateOnState();
        }
        else
        {
            this.PostAnimationDelegate = new LureContainer.SimpleLureContainerDelegate(this.AnimateOnState);
            this.StartAnimationCoroutine(this.startAnimator);
        }
    }

    private IEnumerator EnableTouchAfterSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        this.EnableTouch();
        yield break;
    }

    /// <summary>
    /// Plays the sound, re-enables touch and chains an automatic switch-off when
    /// switchStateOnAnimationFinished is set.
    /// </summary>
    private void AnimateOnState()
    {
        this.PlayOwnSound();
        this.EnableTouch();
        if (this.switchStateOnAnimationFinished)
        {
            this.PostAnimationDelegate = new LureContainer.SimpleLureContainerDelegate(this.SwitchState);
        }
        else
        {
            this.PostAnimationDelegate = null;
        }
        this.PlayOnOrHotSpotAnimation();
    }

    /// <summary>
    /// If a ghost is already in the hot spot, the hot spot's OnGhostInside runs instead of the on
    /// animation, and no new animation timer starts.
    /// </summary>
    private void PlayOnOrHotSpotAnimation()
    {
        this.EnableHotSpot();
        if (this.hotSpot != null && this.hotSpot.ContainsGhost())
        {
            this.hotSpot.OnGhostInside();
        }
        else
        {
            this.StartAnimationCoroutine(this.onAnimator);
        }
    }

    /// <summary>
    /// A ghost entering the hot spot cancels the automatic switch-off.
    /// </summary>
    private void OnGhostInHotSpot()
    {
        if (this.switchStateOnAnimationFinished)
        {
            this.PostAnimationDelegate = null;
        }
    }

    /// <summary>
    /// The automatic switch happens when the ghost leaves instead.
    /// </summary>
    private void OnGhostLeftHotspot()
    {
        if (this.switchStateOnAnimationFinished)
        {
            this.SwitchState();
        }
    }

    /// <summary>
    /// Releases the held ghost and switches the state together.
    /// </summary>
    private void LetGhostOut()
    {
        if (this.hotSpot != null && this.hotSpot.ContainsGhost())
        {
            this.hotSpot.ReleaseGhost();
            this.SwitchState();
        }
    }

    /// <summary>
    /// Plays the first queued animation and starts a timer for its duration. Restarting Animating
    /// by name drops the previous timer, so only the latest animation's follow-up runs.
    /// </summary>
    private void StartAnimationCoroutine(LightAnimationComponent animator)
    {
        this.animationBusy = true;
        if (animator != null)
        {
            this.activeAnimator = animator;
            animator.Animate(0);
        }
        base.StopCoroutine("Animating");
        base.StartCoroutine("Animating", animator.AnimationToPlayDuration());
    }

    /// <summary>
    /// Without its own AudioSource, the object asks CalterelEvents to stop audio.
    /// </summary>
    private void TurnOffAudio()
    {
        if (this.myAudio == null)
        {
            this.calterelEvents.TurnOffAudio();
        }
        else if (this.myAudio.isPlaying)
        {
            this.myAudio.Stop();
        }
    }

    private void PlayOwnSound()
    {
        if (this.myAudio != null)
        {
            this.myAudio.Play();
        }
    }

    /// <summary>
    /// The delegate is read only when the timer ends, so a reassignment made during the animation
    /// decides what runs.
    /// </summary>
    private IEnumerator Animating(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.animationBusy = false;
        if (this.PostAnimationDelegate != null)
        {
            this.PostAnimationDelegate();
        }
        yield break;
    }

    public override bool IsTurnedOn()
    {
        return this.state.IsTurnedOn();
    }

    /// <summary>
    /// When the ghost's visibility changes, a sitting victim's sit is cleared and the object
    /// switches off. Clearing first means the off branch sends no Rise.
    /// </summary>
    private void ResetSitting()
    {
        if (this.victimInteractingOnMe == InteractiveObjectContainer.InteractType.SIT && this.state.IsTurnedOn())
        {
            this.victimInteractingOnMe = InteractiveObjectContainer.InteractType.NONE;
            this.SwitchState();
        }
    }

    /// <summary>
    /// Starts the object on without a start animation or a light flip from SwitchState.
    /// </summary>
    public override void StartOn()
    {
        this.state.SetTurnedOn(true);
        this.AnimateOnState();
        this.EnableHotSpot();
        if (this.interaction == LureContainer.Interaction.DANCE)
        {
            this.SwitchStateDelayed(this.interactTime);
        }
        // Without inversion the value is stored as +magnitude and nothing is sent now, so the next
        // switch passes -magnitude. With inversion -magnitude is sent now, and the next switch
        // passes +magnitude.
        this.affectLightLevel = Mathf.Abs(this.affectLightLevel);
        if (this.invertStates)
        {
            this.affectLightLevel *= -1f;
            RoomsHandler.GetCurrentRoom().UpdateLightLevel(this.affectLightLevel);
        }
    }

    public override bool IsCosmetic()
    {
        return this.interaction == LureContainer.Interaction.COSMETIC;
    }

    public override bool IsLuring()
    {
        return this.luringObject;
    }

    public enum Interaction
    {
        SIMPLE_LURE,
        LOOPING,
        DANCE,
        LOW,
        SIT,
        SIT_PROFILE,
        NERVOSITY,
        ADVANCED_ANIMATION,
        COSMETIC,
        BUCKET
    }
}
