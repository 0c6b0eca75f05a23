/*
 * Makes a hotspot that a dragged ghost can be released into. While enabled it listens to game
 * messages and polls for the ghost singleton, then builds a ContainsTouch that reports touch enter
 * and exit as the ghost moves. Animations run one at a time through StartAnimationCoroutine, and
 * when its wait ends, PostAnimationDelegate chains the next step: hide start to hide loop, stop
 * reveal to reset, reveal to a still-there check. The containsGhost, touchInside and
 * disabledRelease flags decide which transitions happen.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class HotSpotContainer : Container {

	delegate void HotSpotDelegate();
	public delegate void PublicHotSpotDelegate();

	public PublicHotSpotDelegate GhostInsideHotspotDelegate;
	public PublicHotSpotDelegate GhostLeftHotspotDelegate;

	/// <summary>
	/// Step run when the current animation's wait ends; each assignment replaces the previous one,
	/// and null ends the chain.
	/// </summary>
	HotSpotDelegate PostAnimationDelegate;

	private AnimateQueued hideGhostStartAnimator;
	public MeshAnimationAsset[] hideGhostStartAnimations;

	private AnimateQueued hideGhostAnimator;
	public MeshAnimationAsset[] hideGhostAnimations;

	private AnimateQueued resetAnimator;
	public MeshAnimationAsset[] resetAnimations;

	private AnimateQueued stopRevealAnimator;
	public MeshAnimationAsset[] stopRevealAnimations;

	private AnimateQueued revealHotSpotAnimator;
	public MeshAnimationAsset[] revealHotSpotAnimations;

	private AnimateQueued revealMaxAnimator;
	public MeshAnimationAsset[] revealMaxAnimations;

	private Transform ghostSpot;
	
	CBArea releaseArea;
	public float speedMultiplier = 1;
	GhostContainer ghost;

	TouchInputParser interactTouch;
	DepthObjectContainer depthObjectContainer;

	bool containsGhost = false;
	public bool canEnterFromBehind = false;
	public bool tutorialhotspot = false;

	ContainsTouch containsTouch;

	bool disabledRelease = false;
	
	bool touchInside;

	void Awake(){
		myTransform = GetComponent<Transform>();
		releaseArea = GetCBArea("CBArea");
		hideGhostStartAnimator = new AnimateQueued(hideGhostStartAnimations, myTransform, false, speedMultiplier);
		hideGhostAnimator = new AnimateQueued(hideGhostAnimations, myTransform, true, speedMultiplier);
		resetAnimator = new AnimateQueued(resetAnimations, myTransform, true, speedMultiplier);
		revealHotSpotAnimator = new AnimateQueued(revealHotSpotAnimations, myTransform, false, speedMultiplier);

		// revealMaxAnimator may stay null; AnimateReavealMax checks for that and falls back to the
		// normal reveal.
		if(revealMaxAnimations != null){
			revealMaxAnimator = new AnimateQueued(revealMaxAnimations, myTransform, false, speedMultiplier);
		}
		stopRevealAnimator = new AnimateQueued(stopRevealAnimations, myTransform, false, speedMultiplier);

		ghostSpot = myTransform.FindChild("GhostSpot");
		if(ghostSpot == null){
			Debug.LogError("Hotspot "+myTransform.name+" is missing it's GhostSpot");
		}
		interactTouch = GetComponent<TouchInputParser>();
		depthObjectContainer = GetComponent<DepthObjectContainer>();
	}

	void OnEnable(){
		myTransform = GetComponent<Transform>();
		if(containsTouch != null){
			containsTouch.Reset();
		}
		Messenger.AddListener<VirtualTouch.VTouch>("ReleaseGhost", CheckGhostInside);
		Messenger.AddListener<Vector2>("ReachedHotSpot", AnimateHideGhost);

		Messenger.AddListener("ShowGhost", OnShowGhost);
		Messenger.AddListener("HiddenBigBoo", OnHiddenBoo);
		Messenger.AddListener<float>("AnimatingGhost", DisableForTime);

		StartCoroutine(FindGhost());
	}

	IEnumerator FindGhost () {
		// Polls every 0.1 s until the singleton exists; containsTouch and the movement hook exist
		// only after this loop ends.
		while(ghost == null){
			ghost = GhostContainer.instance;
			yield return new WaitForSeconds(.1f);
		}
		ghost.MovementDelegator += CheckContainsTouch;
		containsTouch = new ContainsTouch(myTransform, releaseArea, ghost);
		containsTouch.TouchEnteredCallback = AnimateRevealHotSpot;
		containsTouch.TouchExitedCallback = TouchExited;
	}

	void OnDisable(){
		this.RemoveListener<VirtualTouch.VTouch>("ReleaseGhost",	CheckGhostInside);
		this.RemoveListener<Vector2>("ReachedHotSpot",	AnimateHideGhost);
		RemoveListener("ShowGhost", OnShowGhost);
		RemoveListener("HiddenBigBoo", OnHiddenBoo);
		this.RemoveListener<float>("AnimatingGhost", DisableForTime);

		// The ghost may still be null if the object is disabled before FindGhost found it.
		if(ghost != null){
			ghost.MovementDelegator -= CheckContainsTouch;
		}
	}

	void OnShowGhost(){
		if(containsGhost){
			ReleaseGhost();
			AnimateReavealMax();
		}
	}

	void OnHiddenBoo(){
		AnimateStopReveal();
	}

	void CheckContainsTouch(VirtualTouch.VTouch touch){
		containsTouch.CheckTouchInside(touch);
	}

	void CheckGhostInside(VirtualTouch.VTouch touch){
		if(Camera.main == null){
			return;
		}
		if(releaseArea == null){
			return;
		}
		if(touch == null){
			return;
		}
		if(ghost == null){
			return;
		}
		// The release point goes to world space and is raised by the ghost's touch offset before
		// the area test.
		if(releaseArea.Contains(Camera.main.ScreenToWorldPoint(touch.position)+new Vector3(0,ghost.GetTouchOffset(),0))){
			OnGhostInside();
		}
	}

	public void OnGhostInside() {
		// Release is refused while the ghost is behind this hotspot in depth or during a
		// DisableForTime window.
		if(!IsGhostBehindHotspot() && !disabledRelease){
			containsGhost = true;
			Messenger.Broadcast("GoToHotSpot", ghostSpot, tutorialhotspot);
			if(tutorialhotspot){
				tutorialhotspot = false; // Don't let it trigger again
				StartCoroutine(BroadCastDelayed("GhostInTutorialHotspot"));
			}
			if(interactTouch != null){
				interactTouch.touchBusy = true;
			}
			if(GhostInsideHotspotDelegate != null){
				GhostInsideHotspotDelegate();
			}
		}
	}

	IEnumerator BroadCastDelayed(string messageToBroadcast) {
		yield return new WaitForSeconds(2f);
		Messenger.Broadcast(messageToBroadcast);
	}

	void AnimateHideGhost(Vector2 position){
		// Only the hotspot whose GhostSpot matches the reached position reacts; all others return
		// here.
		if(position != (Vector2)ghostSpot.position){ // comparison with different ends of the unity spectrum, v3 has accuracy while the v2 ignores z
			return;
		}
		
		// Set before starting, so the start animation chains into the loop; with no start
		// animations the loop begins at once.
		PostAnimationDelegate = AnimateHideGhostLoop;
		if(hideGhostStartAnimator.HasAnimations()){
			StartAnimationCoroutine(hideGhostStartAnimator);
		} else {
			AnimateHideGhostLoop();
		}
	}

	void AnimateHideGhostLoop(){
		PostAnimationDelegate = null;
		// If the ghost was released during the start animation, the loop is not started and the
		// chain stops.
		if(containsGhost){
			StartAnimationCoroutine(hideGhostAnimator);
		}
	}

	void AnimateStopReveal (){
		// Empties the hotspot and frees touch input, then plays stop-reveal followed by reset, or
		// reset alone when no stop-reveal animations exist.
		ReleaseGhost();
		PostAnimationDelegate = null;
		if(interactTouch != null){
			interactTouch.touchBusy = false;
		}
		if(stopRevealAnimator.HasAnimations()){
			PostAnimationDelegate = AnimateReset;
			StartAnimationCoroutine(stopRevealAnimator);
		} else {
			StartAnimationCoroutine(resetAnimator);
		}

		if(GhostLeftHotspotDelegate != null){
			GhostLeftHotspotDelegate();
		}
	}

	void AnimateReset(){
		PostAnimationDelegate = null;
		StartAnimationCoroutine(resetAnimator);
	}
	
	void AnimateRevealHotSpot(){
		if(!IsGhostBehindHotspot() && !containsGhost){
			touchInside = true;
		}

		// A reveal already playing is not restarted; when it finishes, CheckGhostStillThere
		// decides whether to undo it.
		if(!IsGhostBehindHotspot() && !containsGhost && activeAnimator != revealHotSpotAnimator){
			PostAnimationDelegate = CheckGhostStillThere;
			StartAnimationCoroutine(revealHotSpotAnimator);
		}
	}
	
	void AnimateReavealMax(){
		if(revealMaxAnimator == null || !revealMaxAnimator.HasAnimations()){
			AnimateRevealHotSpot();
			return;
		}
		touchInside = true;
		PostAnimationDelegate = CheckGhostStillThere;
		StartAnimationCoroutine(revealMaxAnimator);
	}

	void CheckGhostStillThere () {
		if(!touchInside || IsGhostBehindHotspot()){ // Player moved the finger off the screen durring the reveal, reset
			AnimateStopReveal();
		}
	}
	bool IsGhostBehindHotspot () {
		if(depthObjectContainer == null || canEnterFromBehind){
			return false;
		}
		// Needs ghost to be set; Update checks for that before calling.
		return ghost.GetDepthHandler().IsDepthAreaBehindOther(depthObjectContainer.GetDepthHandler());
	}

	public bool ContainsGhost(){
		return containsGhost;
	}

	LightAnimationComponent activeAnimator;
	/// <summary>
	/// Stopping the named Animating coroutine cancels the previous wait, so only the newest
	/// animation's follow-up runs; the string form of StartCoroutine is needed for StopCoroutine by
	/// name.
	/// </summary>
	void StartAnimationCoroutine(LightAnimationComponent animator){
		animator.Animate(0);
		StopCoroutine("Animating");
		StartCoroutine("Animating", animator.AnimationToPlayDuration());
		activeAnimator = animator;
	}
	IEnumerator Animating(float delay){
		yield return new WaitForSeconds(delay);
		// activeAnimator is cleared before the follow-up runs, so the delegate can start a new
		// animation.
		activeAnimator = null;
		if(PostAnimationDelegate != null){
			PostAnimationDelegate();
		}
	}

	public void ReleaseGhost(){
		containsGhost = false;
	}

	void DisableForTime (float time) {
		StartCoroutine(Disable(time));
	}

	IEnumerator Disable (float time) {
		disabledRelease = true;
		yield return new WaitForSeconds(time);
		disabledRelease = false;
	}

	void TouchExited(){
		// An exit during the reveal animation doesn't stop it here; clearing touchInside makes
		// CheckGhostStillThere reset it once the reveal ends.
		if(activeAnimator != revealHotSpotAnimator && touchInside){
			AnimateStopReveal();
		}
		touchInside = false;
	}
	void Update () {
		// Checked every frame, so a ghost moving behind the hotspot makes the pending still-there
		// check undo the reveal.
		if(ghost != null && IsGhostBehindHotspot()){
			touchInside = false;
		}
	}
}
