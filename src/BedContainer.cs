using UnityEngine;
using System.Collections;
using IxneTro;

/// <summary>
/// The bed. A tap makes it (on) and lures the victim there nervousDelay seconds later; on the bed's
/// last interact spot the victim lies down ("StartSleepInteract"). A tap on the made bed switches it
/// off; with the victim asleep that wakes it ("SitUp") and it gets up from the side
/// riseAfterSeconds later ("Rise"). A boo while it sleeps switches the bed off quietly.
/// It needs a TouchInputParser and an "Animator" child, as the lures do.
/// </summary>
public class BedContainer : InteractiveObjectContainer {

	public MeshAnimationAsset[] switchedOnAnimations;
	public MeshAnimationAsset[] switchedOffAnimations;

	private OnOffState state;
	private AnimateQueued onAnimator;
	private AnimateQueued offAnimator;

	void OnEnable() {
		myTransform = GetComponent<Transform>();
		if (state == null) {
			state = new OnOffState();
		}
		onAnimator = new AnimateQueued(switchedOnAnimations, myTransform, true);
		offAnimator = new AnimateQueued(switchedOffAnimations, myTransform, true);
		touchInputParser = GetComponent<TouchInputParser>();
		touchInputParser.OnRelease = OnRelease;
		Messenger.AddListener<Vector2>("Reached", Sleep);
		Messenger.AddListener("VisibleBigBoo", ResetSleeping);
		Messenger.AddListener("HiddenBigBoo", ResetSleeping);
		Messenger.AddListener("EndAllThings", DisableTouch);
		UpdateInteractSpots();
	}

	void OnDisable() {
		this.RemoveListener<Vector2>("Reached", Sleep);
		RemoveListener("VisibleBigBoo", ResetSleeping);
		RemoveListener("HiddenBigBoo", ResetSleeping);
		RemoveListener("EndAllThings", DisableTouch);
		state.SetTurnedOn(false);
		victimInteractingOnMe = InteractType.NONE;
	}

	void Start() {
		if (state.IsTurnedOn()) {
			onAnimator.Animate(0);
		} else {
			offAnimator.Animate(0);
		}
	}

	public override void StartOn() {
		state.SetTurnedOn(true);
		onAnimator.Animate(0);
	}

	public override bool IsTurnedOn() {
		return state.IsTurnedOn();
	}

	public override bool IsCosmetic() {
		return false;
	}

	public override bool IsLuring() {
		return true;
	}

	void OnRelease(VirtualTouch.VTouch ignore, bool insideTouchArea) {
		if (insideTouchArea) {
			SwitchState();
		}
	}

	void SwitchState() {
		if (state.SwitchState()) {
			onAnimator.Animate(0);
			StartCoroutine("LureDelayed", nervousDelay);
			return;
		}
		offAnimator.Animate(0);
		StopCoroutine("LureDelayed");
		Messenger.Broadcast<Transform[]>("StopLure", currentInteractSpots);
		if (victimInteractingOnMe == InteractType.SLEEP) {
			Messenger.Broadcast("SitUp");
			RiseAfterSeconds();
		}
	}

	IEnumerator LureDelayed(float delay) {
		yield return new WaitForSeconds(delay);
		UpdateInteractSpots();
		Messenger.Broadcast<InteractiveObjectContainer>("Lure", this);
	}

	/// <summary>
	/// Every arrival reaches all objects; only the made bed whose last spot it is reacts.
	/// </summary>
	void Sleep(Vector2 position) {
		if (!state.IsTurnedOn() || (Vector2)GetFinalInteractSpot().position != position) {
			return;
		}
		victimInteractingOnMe = InteractType.SLEEP;
		Messenger.Broadcast("StartSleepInteract");
		Messenger.Broadcast<Transform[]>("StopLure", currentInteractSpots);
	}

	/// <summary>
	/// The victim lies on its side, so it rises from the side.
	/// </summary>
	protected override void RiseAfterSeconds() {
		StopCoroutine("RiseAfterSecondsCoroutine");
		StartCoroutine("RiseAfterSecondsCoroutine", riseAfterSeconds);
	}

	IEnumerator RiseAfterSecondsCoroutine(float delay) {
		yield return new WaitForSeconds(delay);
		victimInteractingOnMe = InteractType.NONE;
		Messenger.Broadcast<bool>("Rise", true);
	}

	void ResetSleeping() {
		if (victimInteractingOnMe != InteractType.SLEEP) {
			return;
		}
		victimInteractingOnMe = InteractType.NONE;
		StopCoroutine("RiseAfterSecondsCoroutine");
		if (state.IsTurnedOn()) {
			SwitchState();
		}
	}

	void DisableTouch() {
		touchInputParser.touchBusy = true;
	}
}
