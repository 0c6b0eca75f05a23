using UnityEngine;

/// <summary>
/// Follows the dragged ghost over an area: TouchEnteredCallback when the point where the ghost is
/// drawn (the touch in world space, lifted by the ghost's touch offset) comes into the area,
/// TouchExitedCallback when it leaves it.
/// </summary>
public class ContainsTouch {
	public Callback TouchEnteredCallback;
	public Callback TouchExitedCallback;

	private CBArea area;
	private GhostContainer ghost;
	private bool touchInside;

	/// <summary>
	/// The area carries its own transform; the owner's transform is not needed for the test.
	/// </summary>
	public ContainsTouch(Transform owner, CBArea area, GhostContainer ghost) {
		this.area = area;
		this.ghost = ghost;
	}

	public void CheckTouchInside(VirtualTouch.VTouch touch) {
		Vector3 point = Camera.main.ScreenToWorldPoint(touch.position) + new Vector3(0f, ghost.GetTouchOffset(), 0f);
		bool inside = area.Contains(point);
		if(inside == touchInside) {
			return;
		}
		touchInside = inside;
		if(inside) {
			if(TouchEnteredCallback != null) {
				TouchEnteredCallback();
			}
		} else if(TouchExitedCallback != null) {
			TouchExitedCallback();
		}
	}

	/// <summary>
	/// Forgets that the touch was inside, without calling back.
	/// </summary>
	public void Reset() {
		touchInside = false;
	}
}
