using UnityEngine;

public class OnOffState : LightComponentBase {

	public delegate void StateChangedDelegate();

	private bool turnedOn;

	public StateChangedDelegate OnTurnedOn;
	public StateChangedDelegate OnTurnedOff;

	public OnOffState () {}

	/// <summary>
	/// Switches the state, 
	/// </summary>
	/// <returns><c>true</c>, if the state is on, <c>false</c> if it's off.</returns>
	public bool SwitchState () {
		turnedOn = !turnedOn;
		return turnedOn;
	}

	public bool IsTurnedOn () {
		return turnedOn;
	}
	
	public void SetTurnedOn (bool state) {
		turnedOn = state;
	}
}
