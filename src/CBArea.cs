using UnityEngine;

/// <summary>
/// A named 2D test area on an object (an object may have several, told apart by areaName): a box
/// whose bottom-left corner is an offset from the transform, or a circle whose center is. Every
/// query is in world space and follows the object as it moves; scale and rotation are not applied.
/// </summary>
public class CBArea : MonoBehaviour {
	public enum AreaTestType {
		Box,
		Radius
	}

	public string areaName;
	public AreaTestType TestType = AreaTestType.Box;
	/// <summary>
	/// Corner offset from the transform and size, in world units.
	/// </summary>
	public Exts.Rectangle boxTestRect = new Exts.Rectangle(Vector2.zero, Vector2.one);
	/// <summary>
	/// Center offset from the transform and radius, in world units.
	/// </summary>
	public Exts.Circle radiusTestCircle = new Exts.Circle(Vector2.zero, 0.5f);

	[HideInInspector]
	public Transform myTransform;

	void Awake() {
		myTransform = transform;
	}

	public bool Contains(Vector3 position) {
		if(TestType == AreaTestType.Box) {
			return WorldRect().Contains(position);
		}
		return WorldCircle().Contains(position);
	}

	/// <summary>
	/// True when the two areas share at least one point.
	/// </summary>
	public bool Overlaps(CBArea other) {
		if(TestType == AreaTestType.Box && other.TestType == AreaTestType.Box) {
			Exts.Rectangle a = WorldRect();
			Exts.Rectangle b = other.WorldRect();
			return a.blPos.x <= b.blPos.x + b.size.x && b.blPos.x <= a.blPos.x + a.size.x
				&& a.blPos.y <= b.blPos.y + b.size.y && b.blPos.y <= a.blPos.y + a.size.y;
		}
		if(TestType == AreaTestType.Radius && other.TestType == AreaTestType.Radius) {
			Exts.Circle a = WorldCircle();
			Exts.Circle b = other.WorldCircle();
			float reach = a.radius + b.radius;
			return a.GetDistSqr(b.center) <= reach * reach;
		}
		if(TestType == AreaTestType.Box) {
			return CircleTouchesRect(other.WorldCircle(), WorldRect());
		}
		return CircleTouchesRect(WorldCircle(), other.WorldRect());
	}

	/// <summary>
	/// True when the other area lies wholly inside this one.
	/// </summary>
	public bool OverlapsCompletely(CBArea other) {
		if(TestType == AreaTestType.Box) {
			Exts.Rectangle rect = WorldRect();
			if(other.TestType == AreaTestType.Box) {
				Exts.Rectangle inner = other.WorldRect();
				return rect.Contains(inner.blPos) && rect.Contains(inner.blPos + inner.size);
			}
			Exts.Circle circle = other.WorldCircle();
			Vector2 reach = new Vector2(circle.radius, circle.radius);
			return rect.Contains(circle.center - reach) && rect.Contains(circle.center + reach);
		}
		Exts.Circle outer = WorldCircle();
		if(other.TestType == AreaTestType.Box) {
			Exts.Rectangle inner = other.WorldRect();
			return outer.Contains(inner.blPos) && outer.Contains(inner.blPos + inner.size)
				&& outer.Contains(inner.blPos + new Vector2(inner.size.x, 0f)) && outer.Contains(inner.blPos + new Vector2(0f, inner.size.y));
		}
		Exts.Circle innerCircle = other.WorldCircle();
		float room = outer.radius - innerCircle.radius;
		return room >= 0f && outer.GetDistSqr(innerCircle.center) <= room * room;
	}

	public Vector2 GetCenter() {
		if(TestType == AreaTestType.Box) {
			return WorldRect().center;
		}
		return WorldCircle().center;
	}

	/// <summary>
	/// The middle of the left edge (the leftmost point of a circle).
	/// </summary>
	public Vector2 GetLeft() {
		if(TestType == AreaTestType.Box) {
			Exts.Rectangle rect = WorldRect();
			return new Vector2(rect.blPos.x, rect.center.y);
		}
		Exts.Circle circle = WorldCircle();
		return circle.center - new Vector2(circle.radius, 0f);
	}

	/// <summary>
	/// The middle of the right edge (the rightmost point of a circle).
	/// </summary>
	public Vector2 GetRight() {
		if(TestType == AreaTestType.Box) {
			Exts.Rectangle rect = WorldRect();
			return new Vector2(rect.blPos.x + rect.size.x, rect.center.y);
		}
		Exts.Circle circle = WorldCircle();
		return circle.center + new Vector2(circle.radius, 0f);
	}

	/// <summary>
	/// The middle of the top edge (the topmost point of a circle).
	/// </summary>
	public Vector2 GetTop() {
		if(TestType == AreaTestType.Box) {
			Exts.Rectangle rect = WorldRect();
			return new Vector2(rect.center.x, rect.blPos.y + rect.size.y);
		}
		Exts.Circle circle = WorldCircle();
		return circle.center + new Vector2(0f, circle.radius);
	}

	private Exts.Rectangle WorldRect() {
		return new Exts.Rectangle((Vector2)myTransform.position + boxTestRect.blPos, boxTestRect.size);
	}

	/// <summary>
	/// Built fresh, so a radius set directly on radiusTestCircle is never tested with a stale
	/// radiusSquared.
	/// </summary>
	private Exts.Circle WorldCircle() {
		return new Exts.Circle((Vector2)myTransform.position + radiusTestCircle.center, radiusTestCircle.radius);
	}

	private static bool CircleTouchesRect(Exts.Circle circle, Exts.Rectangle rect) {
		Vector2 nearest = new Vector2(Mathf.Clamp(circle.center.x, rect.blPos.x, rect.blPos.x + rect.size.x), Mathf.Clamp(circle.center.y, rect.blPos.y, rect.blPos.y + rect.size.y));
		return circle.Contains(nearest);
	}
}
