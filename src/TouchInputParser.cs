using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Touch input for one object, through VirtualTouch's two passes. In the test pass it bids for each
/// new touch that begins inside its touch area; in the callback pass the winning object holds the
/// touch and reports it through the delegate fields until the finger lifts.
/// Of the bidders, an overrideOtherTouches parser wins, then the one in front (lowest z), then the
/// one whose area center is closest to the touch, then the one lower on screen. Parsers on the
/// winner's object that were hit too get the touch as well.
/// </summary>
public class TouchInputParser : MonoBehaviour {
	public delegate void TouchDelegatePublic(VirtualTouch.VTouch touch, bool insideTouchArea);

	/// <summary>
	/// Move reports everything. Release is a tap parser: it leaves out OnRelease for a touch that
	/// became a drag, so an object with one parser of each tells taps from swipes.
	/// </summary>
	public enum ParseType {
		Move,
		Release
	}

	public ParseType TouchParseType = ParseType.Move;
	/// <summary>
	/// The CBArea on this object used until SetTouchArea is called.
	/// </summary>
	public string touchAreaName = "TouchArea";
	/// <summary>
	/// While true the parser takes no new touch and reports nothing for the one it holds (that one
	/// is still dropped when it ends).
	/// </summary>
	public bool touchBusy;
	public bool overrideOtherTouches;

	/// <summary>A touch began inside the area and this object won it.</summary>
	public TouchDelegatePublic OnPick;
	/// <summary>Each frame the held touch stays put, once it is a drag or has been held holdDelay.</summary>
	public TouchDelegatePublic OnHold;
	/// <summary>Each frame the held touch moves, once it has moved further than a tap does.</summary>
	public TouchDelegatePublic OnMove;
	/// <summary>The held touch ended, inside the area or not (the bool says which).</summary>
	public TouchDelegatePublic OnRelease;
	/// <summary>ForceRelease dropped the held touch; OnRelease is not called for it.</summary>
	public TouchDelegatePublic OnForceRelease;
	/// <summary>The held touch ended after a mostly horizontal drag to the left; before OnRelease.</summary>
	public TouchDelegatePublic OnSwipeLeft;
	public TouchDelegatePublic OnSwipeRight;

	private const float holdDelay = 0.25f;
	private const float dragInches = 0.1f;
	private const float swipeInches = 0.3f;

	private CBArea touchArea;
	private bool touchAreaLookedUp;

	private bool holding;
	private int heldIndex;
	private VirtualTouch.VTouch lastTouch;
	private bool lastInside;
	private Vector2 startPosition;
	private float holdStartTime;
	private bool dragging;

	// The new touch this parser hit in this frame's test pass.
	private VirtualTouch.VTouch bidTouch;
	// The touch handed over by MyTouchFunctionNextFrame.
	private VirtualTouch.VTouch handedTouch;

	private class Bid {
		public VirtualTouch.VTouch touch;
		public TouchInputParser winner;
	}

	// The best bid for each finger, for the VTouch of the current frame.
	private static Dictionary<int, Bid> bids = new Dictionary<int, Bid>();

	void OnEnable() {
		VirtualTouch.AddDelegates(TestTouch, TouchCallback);
	}

	/// <summary>
	/// Also runs when the object is destroyed. A held touch is dropped without a callback.
	/// </summary>
	void OnDisable() {
		VirtualTouch.RemoveDelegates(TestTouch, TouchCallback);
		holding = false;
		bidTouch = null;
		handedTouch = null;
	}

	public void SetTouchArea(CBArea area) {
		touchArea = area;
	}

	public CBArea GetTouchArea() {
		if(touchArea == null && !touchAreaLookedUp) {
			touchAreaLookedUp = true;
			touchArea = Container.GetCBAreaForTransform(touchAreaName, transform);
		}
		return touchArea;
	}

	public bool IsTouching() {
		return holding;
	}

	/// <summary>
	/// Drops the held touch (and any handed-over one) and calls OnForceRelease for the held one.
	/// </summary>
	public void ForceRelease() {
		handedTouch = null;
		if(!holding) {
			return;
		}
		holding = false;
		Report(OnForceRelease, lastTouch, lastInside);
	}

	/// <summary>
	/// Takes over a touch already in progress (picked by another object this frame): from the next
	/// frame it is held here as a drag, starting with OnPick.
	/// </summary>
	public void MyTouchFunctionNextFrame(VirtualTouch.VTouch touch) {
		handedTouch = touch;
	}

	private void TestTouch(VirtualTouch.VTouch touch) {
		if(touch.phase != TouchPhase.Began) {
			return;
		}
		Bid bid;
		if(!bids.TryGetValue(touch.touchIndex, out bid)) {
			bid = new Bid();
			bids[touch.touchIndex] = bid;
		}
		if(bid.touch != touch) {
			bid.touch = touch;
			bid.winner = null;
		}
		// A new touch on a finger means the old one on it is over.
		if(holding && heldIndex == touch.touchIndex) {
			holding = false;
		}
		if(handedTouch != null && handedTouch.touchIndex == touch.touchIndex && handedTouch != touch) {
			handedTouch = null;
		}
		if(touchBusy || holding || !Inside(touch)) {
			return;
		}
		bidTouch = touch;
		Vector2 worldPoint = Camera.main.ScreenToWorldPoint(touch.position);
		float depth = transform.position.z;
		float distSqr = (worldPoint - GetTouchArea().GetCenter()).sqrMagnitude;
		float height = transform.position.y;
		if(Beats(touch, depth, distSqr, height)) {
			touch.touchOverridden = overrideOtherTouches;
			touch.testDepth = depth;
			touch.testDistSqr = distSqr;
			touch.testHeight = height;
			bid.winner = this;
		}
	}

	private bool Beats(VirtualTouch.VTouch touch, float depth, float distSqr, float height) {
		if(overrideOtherTouches != touch.touchOverridden) {
			return overrideOtherTouches;
		}
		if(depth != touch.testDepth) {
			return depth < touch.testDepth;
		}
		if(distSqr != touch.testDistSqr) {
			return distSqr < touch.testDistSqr;
		}
		return height < touch.testHeight;
	}

	private void TouchCallback(VirtualTouch.VTouch touch) {
		if(touch.phase == TouchPhase.Began) {
			if(touch == bidTouch) {
				bidTouch = null;
				if(WonBid(touch)) {
					StartHolding(touch, false);
					if(!touchBusy) {
						Report(OnPick, touch, true);
					}
				}
			}
			return;
		}
		if(handedTouch != null && handedTouch.touchIndex == touch.touchIndex && handedTouch != touch) {
			handedTouch = null;
			if(!holding) {
				// A touch in progress is already a drag.
				StartHolding(touch, true);
				if(!touchBusy) {
					Report(OnPick, touch, lastInside);
				}
			}
		}
		if(!holding || heldIndex != touch.touchIndex) {
			return;
		}
		lastTouch = touch;
		lastInside = Inside(touch);
		Vector2 travel = (Vector2)touch.position - startPosition;
		float dragDistance = Dpi() * dragInches;
		if(travel.sqrMagnitude > dragDistance * dragDistance) {
			dragging = true;
		}
		if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
			holding = false;
			if(touchBusy) {
				return;
			}
			if(dragging && Mathf.Abs(travel.x) >= Dpi() * swipeInches && Mathf.Abs(travel.x) > Mathf.Abs(travel.y)) {
				Report(travel.x < 0f ? OnSwipeLeft : OnSwipeRight, touch, lastInside);
			}
			if(TouchParseType == ParseType.Move || !dragging) {
				Report(OnRelease, touch, lastInside);
			}
			return;
		}
		if(touchBusy) {
			return;
		}
		if(touch.phase == TouchPhase.Moved && dragging) {
			Report(OnMove, touch, lastInside);
		} else if(dragging || Time.time - holdStartTime >= holdDelay) {
			Report(OnHold, touch, lastInside);
		}
	}

	/// <summary>
	/// Won when the best bid came from a parser on this object (this one or a sibling).
	/// </summary>
	private bool WonBid(VirtualTouch.VTouch touch) {
		Bid bid;
		return bids.TryGetValue(touch.touchIndex, out bid) && bid.touch == touch && bid.winner != null && bid.winner.gameObject == gameObject;
	}

	private void StartHolding(VirtualTouch.VTouch touch, bool asDrag) {
		holding = true;
		heldIndex = touch.touchIndex;
		lastTouch = touch;
		lastInside = Inside(touch);
		startPosition = touch.position;
		holdStartTime = Time.time;
		dragging = asDrag;
	}

	private bool Inside(VirtualTouch.VTouch touch) {
		CBArea area = GetTouchArea();
		if(area == null || Camera.main == null) {
			return false;
		}
		return area.Contains(Camera.main.ScreenToWorldPoint(touch.position));
	}

	private static float Dpi() {
		return Screen.dpi == 0 ? 160f : Screen.dpi;
	}

	private static void Report(TouchDelegatePublic callback, VirtualTouch.VTouch touch, bool insideTouchArea) {
		if(callback != null) {
			callback(touch, insideTouchArea);
		}
	}
}
