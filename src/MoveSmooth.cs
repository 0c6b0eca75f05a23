/*
 * Eases a transform toward a target point, covering a fixed fraction of the remaining distance on
 * each MoveLoop call. TryMove sets the target from a touch, raised by a height-dependent offset
 * and optionally clamped to bounds. ForceMovePos sets the target directly with an optional speed,
 * and ForcePosition jumps there at once. Every target keeps the transform's z, and MoveLoop
 * reports each step through its delegates.
 */
using UnityEngine;

public class MoveSmooth : LightComponentBase {
	public enum HorizontalDirection {
		RIGHT,
		LEFT

	
	}

	public delegate void MoveDelegate(Vector3 move);
	public delegate void DirectionDelegate(HorizontalDirection newDirection);
	public delegate void MoveDelegateEmpty();

	/// <summary>
	/// Starts as RIGHT, the enum's default, so a first move to the left raises a change and a first
	/// move to the right does not.
	/// </summary>
	private HorizontalDirection horizontalDirection;

	public MoveDelegate OnMovedToPos;
	public MoveDelegate OnMovedDelta;
	public DirectionDelegate ChangedHorizontalDirectionDelegate;
	public MoveDelegateEmpty OnDestinationKindOfReached;

	private Vector3 moveToPos;
	private float moveSpeedDynamic;

	#region Variables
	private float moveSpeed = 5f;
	
	public bool movementAllowed = true;
	
	private float closeEnough;

	private float screenBottom;
	private float screenTop;
	private float dpiOffSet;

	private float maxY = Camera.main.ViewportToWorldPoint(Vector3.one).y;
	private float minY = Camera.main.ViewportToWorldPoint(Vector3.zero).y;
	private float maxX = Camera.main.ViewportToWorldPoint(Vector3.one).x;
	private float minX = Camera.main.ViewportToWorldPoint(Vector3.zero).x;

	private float onHoldOffsetMax;
	private float onHoldOffsetMin;

	private bool limitBounds;
	#endregion

	public MoveSmooth(Transform setTransform, float moveSpeed, float closeEnough, float onHoldOffsetMax, float onHoldOffsetMin, bool limitBounds = true) : base(setTransform) {
		screenBottom = Camera.main.ViewportToWorldPoint(Vector3.zero).y;
		screenTop = Camera.main.ViewportToWorldPoint(Vector3.one).y;
		
		float dpi = Screen.dpi == 0 ? 160 : Screen.dpi;
		// Screen DPI per pixel of screen height, with a reported DPI of 0 treated as 160; for
		// example, 160 on a 1600-pixel-high screen gives 0.1.
		dpiOffSet = (dpi / Screen.height);
		
		this.onHoldOffsetMax = onHoldOffsetMax;
		this.onHoldOffsetMin = onHoldOffsetMin;
		
		this.moveSpeed = moveSpeed;
		this.closeEnough = closeEnough;
		this.limitBounds = limitBounds;
	}

	public void ForcePosition(Vector3 newPos) {
		moveToPos = newPos;
		moveToPos.z = myTransform.position.z;
		myTransform.position = moveToPos;
	}

	/// <summary>
	/// Tries the move.
	/// </summary>
	/// <returns><c>true</c>, if the movement is allowed and performed, <c>false</c> if the movement isn't allowed</returns>
	/// <param name="touch">Move touch.</param>
	public bool TryMove(VirtualTouch.VTouch touch) {
		if (!movementAllowed)
			return false;
		
		moveSpeedDynamic = moveSpeed;
		Vector3 tempMove = Camera.main.ScreenToWorldPoint(touch.position);
		tempMove.y += GetScreenAndHeightRelativeOffset();
		
		if (limitBounds) {
			tempMove.y = Mathf.Min(tempMove.y, maxY);
			tempMove.y = Mathf.Max(tempMove.y, minY);
			
			tempMove.x = Mathf.Min(tempMove.x, maxX);
			tempMove.x = Mathf.Max(tempMove.x, minX);
		}
		
		moveToPos = tempMove;
		moveToPos.z = myTransform.position.z;

		if (ChangedHorizontalDirectionDelegate != null) {
			if (tempMove.x > myTransform.position.x && horizontalDirection == HorizontalDirection.LEFT) {
				horizontalDirection = HorizontalDirection.RIGHT;
				ChangedHorizontalDirectionDelegate(horizontalDirection);
			} else if (tempMove.x < myTransform.position.x && horizontalDirection == HorizontalDirection.RIGHT) {
				horizontalDirection = HorizontalDirection.LEFT;
				ChangedHorizontalDirectionDelegate(horizontalDirection);
			}
		}
		return true;
	}

	/// <summary>
	/// Sets a target to ease toward rather than jumping to it; a newSpeed of 0 or below, such as
	/// the default -1, falls back to the base moveSpeed.
	/// </summary>
	public void ForceMovePos(Vector3 newPos, float newSpeed = -1) {
		if (newSpeed > 0f)
			moveSpeedDynamic = newSpeed;
		else
			moveSpeedDynamic = moveSpeed;
		moveToPos = newPos;
		moveToPos.z = myTransform.position.z;
	}

	public void MoveLoop () {	
		Vector3 movedFrom = myTransform.position;
		// Lerp clamps its fraction to 1, so with fixedDeltaTime 0.02 and speed 5 each call covers
		// 10% of the remaining gap; the target is approached ever more slowly and never overshot.
		myTransform.position = Vector3.Lerp(myTransform.position, moveToPos, Time.fixedDeltaTime * moveSpeedDynamic);
		
		if (OnMovedDelta != null)
			OnMovedDelta(movedFrom - myTransform.position);
		
		if (OnMovedToPos != null)
			OnMovedToPos(myTransform.position);
		
		// Distance is measured in x and y only, and the callback fires on every call made while
		// within closeEnough, not just once.
		if (Vector2.Distance(myTransform.position, moveToPos) < closeEnough && OnDestinationKindOfReached != null)
			OnDestinationKindOfReached();
	}

	public float GetScreenAndHeightRelativeOffset() {
		float t = (screenTop - screenBottom);
		float y = (screenTop - myTransform.position.y);
		// This is 0 at screenTop and 1 at screenBottom, and Lerp clamps outside that range; with
		// top 5 and bottom -5, a transform at y 0 gets the midpoint of the two hold offsets.
		float screenYRelative = y / t;
		float offsetAmount = Mathf.Lerp(onHoldOffsetMax, onHoldOffsetMin, screenYRelative);
		return offsetAmount * dpiOffSet * Camera.main.orthographicSize / 2;
	}

	public void SetMinX(float x) {
		minX = x;
	}

	public void SetMaxX(float x) {
		maxX = x;
	}

	public void SetMaxY(float y) {
		maxY = y;
	}

	public void SetMinY(float y) {
		minY = y;
	}
}
