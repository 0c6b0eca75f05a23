/*
 * Abstract base for objects a victim can interact with, holding inspector settings for start
 * behaviour, scare level and interaction spots. Subclasses supply the on, cosmetic and luring
 * queries and may override RiseAfterSeconds, which Sit calls last. Sit marks the victim as
 * sitting, broadcasts start-sit and stop-lure messages with the current spots, and can block touch
 * input.
 */
using UnityEngine;

public abstract class InteractiveObjectContainer : Container {

	public enum InteractType {
		NONE,
		SIT,
		SLEEP
	}

	public enum OnStart {
		NONE,
		INTERACT,
		LURE,
	}
	public OnStart onStart = OnStart.NONE;

	public enum ScareLevel {
		NONE,
		SMALL,
		MEDIUM
	}
	public ScareLevel scareLevel;

	public Transform[] interactSpots;

	public Transform[] interactSpotsToTheRight;
	public float nervousDelay;
	public bool disableTouchOnSit;
	public float riseAfterSeconds;
	
	protected bool sitFromSide = false;

	protected Transform[] currentInteractSpots;
	protected InteractiveObjectContainer.InteractType victimInteractingOnMe = InteractiveObjectContainer.InteractType.NONE;

	protected TouchInputParser touchInputParser;

	public bool scareOnLure = true;


	public Transform GetFinalInteractSpot () {
		// Always the last entry of interactSpots, even when the right-side spots are current; an
		// empty array throws.
		return interactSpots[interactSpots.Length-1];
	}

	/// <summary>
	/// Returns the spots chosen by the last UpdateInteractSpots call; null before the first call.
	/// </summary>
	public Transform[] GetInteractSpots(){
		return currentInteractSpots;
	}

	protected void Sit(Vector2 position){
		if((Vector2)GetFinalInteractSpot().position != position){ // comparison with different ends of the unity spectrum, v3 has accuracy while the v2 ignores z
			return;
		}
		Sit();
	}

	protected void Sit(){
		victimInteractingOnMe = InteractiveObjectContainer.InteractType.SIT;
		Messenger.Broadcast("StartSitInteract", sitFromSide);
		Messenger.Broadcast("StopLure", currentInteractSpots);
		if(disableTouchOnSit){
			// A subclass must assign touchInputParser when disableTouchOnSit is set.
			touchInputParser.touchBusy = true;
		}
		RiseAfterSeconds();
	}

	protected void UpdateInteractSpots() {
		GameObject victim = GameObject.FindGameObjectWithTag("Victim");
		if(victim == null){
			currentInteractSpots = interactSpots;
		} else if(interactSpotsToTheRight != null && interactSpotsToTheRight.Length > 0 && myTransform.position.x < victim.transform.position.x) {
			currentInteractSpots = interactSpotsToTheRight;
		} else {
			currentInteractSpots = interactSpots;
		}
	}

	public Transform[] UpdateAndGetInteractSpots () {
		UpdateInteractSpots();
		return currentInteractSpots;
	}

	public abstract void StartOn ();

	public abstract bool IsTurnedOn ();

	public abstract bool IsCosmetic ();
	
	public abstract bool IsLuring ();

	virtual protected void RiseAfterSeconds () {}
}
