using UnityEngine;
using System.Collections;

/// <summary>
/// Walks a transform through points, x and y each at their own speed, as coroutines its owner
/// starts. A running move ends at its next step once StopMoving is called or another move of the
/// same Move starts.
/// </summary>
public class Move : LightComponentBase {

	public delegate void MoveDelegate(float speedMultiplier);

	/// <summary>
	/// Called with the current speed multiplier when the walking direction changes: Up is away from
	/// the viewer (y grows), Down towards.
	/// </summary>
	public MoveDelegate MovingUp, MovingDown, MovingLeft, MovingRight;
	/// <summary>
	/// Called with the new position after every step.
	/// </summary>
	public Callback<Vector3> Moving;
	/// <summary>
	/// Called with each point of DoMove when it is reached, the last one included.
	/// </summary>
	public Callback<Vector2> OnSubGoalReached;
	public Callback ReachedDestination;
	public Callback ReachedFinalPathPoint;
	/// <summary>
	/// Called at a panting path point; the path move waits until SetPanting(false).
	/// </summary>
	public Callback PantingDelegate;
	public MoveDelegate ChangeSpeedMultiplierDelegate;

	/// <summary>
	/// When set, the end of DoMove broadcasts "Reached" with the exact last point.
	/// </summary>
	public bool shouldSendReachedMessage;
	/// <summary>
	/// The room's ground height, for the owner's targets.
	/// </summary>
	public float fixedYValue;

	enum Direction { NONE, UP, DOWN, LEFT, RIGHT }

	private float speedX, speedY, speedXMultiplier, speedYMultiplier, pantingChance;
	private float speedMultiplier = 1;
	private int moveIndex;
	private bool moving;
	private bool panting;
	private Direction lastDirection;

	public Move(Transform tran, float speedX, float speedY, float speedXMultiplier, float speedYMultiplier)
		: this(tran, speedX, speedY, speedXMultiplier, speedYMultiplier, 0, 0) {
	}

	/// <summary>
	/// fixedY is the first fixedYValue; pantingChance (0 to 1) is the chance to stop at each
	/// panting point of a path.
	/// </summary>
	public Move(Transform tran, float speedX, float speedY, float speedXMultiplier, float speedYMultiplier, float fixedY, float pantingChance)
		: base(tran) {
		this.speedX = speedX;
		this.speedY = speedY;
		this.speedXMultiplier = speedXMultiplier;
		this.speedYMultiplier = speedYMultiplier;
		this.fixedYValue = fixedY;
		this.pantingChance = pantingChance;
	}

	public bool IsMoving() {
		return moving;
	}

	public void StopMoving() {
		moveIndex++;
		moving = false;
		panting = false;
	}

	public void SetFixedY(float y) {
		fixedYValue = y;
	}

	public void SetMoveSpeedX(float speed) {
		speedX = speed;
	}

	public void SetPanting(bool panting) {
		this.panting = panting;
	}

	/// <summary>
	/// Replaces the multiplier of the running move; a change is passed on to
	/// ChangeSpeedMultiplierDelegate.
	/// </summary>
	public void OverrideSpeedMultiplier(float multiplier) {
		if (multiplier == speedMultiplier) {
			return;
		}
		speedMultiplier = multiplier;
		if (ChangeSpeedMultiplierDelegate != null) {
			ChangeSpeedMultiplierDelegate(multiplier);
		}
	}

	public IEnumerator DoMove(Vector2[] points) {
		return DoMove(points, 1);
	}

	/// <summary>
	/// Goes through the points in order. It always waits a frame before the first step, so
	/// delegates set right after StartCoroutine are in place when it ends. At the end:
	/// ReachedDestination, then "Reached" with the last point.
	/// </summary>
	public IEnumerator DoMove(Vector2[] points, float multiplier) {
		int myMove = BeginMove(multiplier);
		for (int i = 0; i < points.Length; i++) {
			do {
				UpdateDirection(points[i]);
				yield return null;
				if (myMove != moveIndex) {
					yield break;
				}
			} while (!Step(points[i]));
			// Not moving any more before the last callback, so it may start the next move.
			if (i == points.Length - 1) {
				moving = false;
			}
			if (OnSubGoalReached != null) {
				OnSubGoalReached(points[i]);
			}
			if (myMove != moveIndex) {
				yield break;
			}
		}
		moving = false;
		if (points.Length == 0) {
			yield break;
		}
		if (ReachedDestination != null) {
			ReachedDestination();
		}
		if (shouldSendReachedMessage) {
			Messenger.Broadcast<Vector2>("Reached", points[points.Length - 1]);
		}
	}

	/// <summary>
	/// Runs the path from path[startIndex] on. It first places the transform offset units along the
	/// leg from path[startIndex - 1] to path[startIndex] (a negative offset is behind that first
	/// point, e.g. still behind its door). Stops to pant at panting points (not the last) at
	/// pantingChance; calls ReachedFinalPathPoint at the end.
	/// </summary>
	public IEnumerator DoPathMove(float offset, PathPoint[] path, int startIndex) {
		int myMove = BeginMove(1);
		if (path == null || path.Length == 0) {
			moving = false;
			yield break;
		}
		startIndex = Mathf.Clamp(startIndex, 1, path.Length);
		Vector2 origin = path[startIndex - 1].transform.position;
		Vector2 start = origin;
		if (startIndex < path.Length) {
			Vector2 leg = (Vector2)path[startIndex].transform.position - origin;
			if (leg.magnitude > 0) {
				start = origin + leg / leg.magnitude * offset;
			}
		}
		Vector3 position = myTransform.position;
		position.x = start.x;
		position.y = start.y;
		myTransform.position = position;
		if (Moving != null) {
			Moving(position);
		}
		for (int i = startIndex; i < path.Length; i++) {
			Vector2 target = path[i].transform.position;
			do {
				UpdateDirection(target);
				yield return null;
				if (myMove != moveIndex) {
					yield break;
				}
			} while (!Step(target));
			if (path[i].pantingPoint && i < path.Length - 1 && PantingDelegate != null && pantingChance > 0 && Random.value <= pantingChance) {
				panting = true;
				PantingDelegate();
				while (panting) {
					yield return null;
					if (myMove != moveIndex) {
						yield break;
					}
				}
				// The panting animation replaced the run; send the direction again.
				lastDirection = Direction.NONE;
			}
		}
		moving = false;
		if (ReachedFinalPathPoint != null) {
			ReachedFinalPathPoint();
		}
	}

	int BeginMove(float multiplier) {
		moveIndex++;
		moving = true;
		panting = false;
		speedMultiplier = multiplier;
		lastDirection = Direction.NONE;
		return moveIndex;
	}

	/// <summary>
	/// One frame's step towards target, each axis at its own speed. True once exactly there.
	/// </summary>
	bool Step(Vector2 target) {
		Vector3 position = myTransform.position;
		position.x = Mathf.MoveTowards(position.x, target.x, GetSpeedX() * Time.deltaTime);
		position.y = Mathf.MoveTowards(position.y, target.y, GetSpeedY() * Time.deltaTime);
		myTransform.position = position;
		if (Moving != null) {
			Moving(position);
		}
		return position.x == target.x && position.y == target.y;
	}

	/// <summary>
	/// The direction is the axis that takes longer to cover.
	/// </summary>
	void UpdateDirection(Vector2 target) {
		Vector3 position = myTransform.position;
		float dx = target.x - position.x;
		float dy = target.y - position.y;
		if (dx == 0 && dy == 0) {
			return;
		}
		Direction direction;
		if (dx != 0 && Mathf.Abs(dx) / GetSpeedX() >= Mathf.Abs(dy) / GetSpeedY()) {
			direction = dx > 0 ? Direction.RIGHT : Direction.LEFT;
		} else {
			direction = dy > 0 ? Direction.UP : Direction.DOWN;
		}
		if (direction == lastDirection) {
			return;
		}
		lastDirection = direction;
		MoveDelegate moveDelegate = MovingRight;
		if (direction == Direction.LEFT) {
			moveDelegate = MovingLeft;
		} else if (direction == Direction.UP) {
			moveDelegate = MovingUp;
		} else if (direction == Direction.DOWN) {
			moveDelegate = MovingDown;
		}
		if (moveDelegate != null) {
			moveDelegate(speedMultiplier);
		}
	}

	float GetSpeedX() {
		return speedX * speedXMultiplier * speedMultiplier;
	}

	float GetSpeedY() {
		return speedY * speedYMultiplier * speedMultiplier;
	}
}
