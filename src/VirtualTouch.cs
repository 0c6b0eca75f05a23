using UnityEngine;

// VirtualTouch handler
// The idea is to do a tryHit or what not on every touch, and send the result to PRIREREN
// PRIREREN/echalon will determine whether a game hit happened.  Echalon can then properly
// choose to throw out the virtual touches that missed.
// This should simplify touch handling for incidence-based games, while preserving them for actions.
// Inside the VTTestCallback, Objects and checks can be used.  All that matters with this callback is that,
// given a touch, they are able to determine a distance in that implementation.

// Tough design decision.  Callbacks only? Or OnTouch(Touch touch) implementation with mandated calleds
// Callbacks are good, since it allows for very easy integration and disabling of touch handling if
// necessary (through detach)

// But we lose the whole OnTouch(Touch touch) aspect of Monobehavior
// since OnTouch pre-supposes MonoBehavior

public class VirtualTouch : MonoBehaviour {
    
    /// <summary>
    /// Single live handler; Awake destroys any second instance so touches are dispatched once per
    /// frame.
    /// </summary>
    private static VirtualTouch VTHandler;
    /// <summary>
    /// While true, only Ended and Canceled touches reach listeners, so holders still see fingers
    /// lift.
    /// </summary>
    public static bool inputBusy = false;
	
    public class VTouch {
		public Vector3 position;
		public Vector3 rawPosition;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
		// inside testTouch, the virtual controller can write a "fingerId" of the selected vehicle - 
		// a real controller's fingerId should not be >= 100, and should not be negative.
		// ALSO: there can only be so many real finger IDs: up to between 10 and 20, depending on the hardware.
		public int touchIndex;
		/// <summary>
		/// The three test fields start at infinity so any real hit-test result is smaller and wins
		/// a comparison.
		/// </summary>
		public float testHeight;
		public float testDepth;
		public float testDistSqr;
		public bool touchOverridden;

		public VTouch(Touch value){
			// Screen position is 2D; the cast leaves z at zero.
			position = (Vector3)value.position;
			rawPosition = (Vector3)value.position;
			deltaPosition = value.deltaPosition;
			deltaTime = value.deltaTime;
			phase = value.phase;
			touchIndex = value.fingerId;
			testHeight = Mathf.Infinity;
			testDepth = Mathf.Infinity;
			testDistSqr = Mathf.Infinity;
			touchOverridden = false;
		}
		
		/// <summary>
		/// Blank touch for the mouse path: index -1 and Canceled until Update fills it in.
		/// </summary>
		public VTouch(){
			position = Vector3.zero;
			rawPosition = Vector3.zero;
			deltaPosition = Vector3.zero;
			deltaTime = 0;
			phase = TouchPhase.Canceled;
			touchIndex = -1;
			testHeight = Mathf.Infinity;
			testDepth = Mathf.Infinity;
			testDistSqr = Mathf.Infinity;
			touchOverridden = false;
		}
		
		/// <summary>
		/// Lets Input.touches entries be assigned straight into the VTouch array, making a fresh
		/// copy each frame.
		/// </summary>
		public static implicit operator VTouch(Touch value){
			return new VTouch(value);
		}
	}
    
    /// <summary>
    /// Rebuilt every frame, or null when nothing is touching; listeners should not keep it across
    /// frames.
    /// </summary>
    protected static VTouch[] VTouches = null;


    public delegate void VirtualTouchInput(VTouch touch);
	protected static event VirtualTouchInput VTTestCallback;
	protected static event VirtualTouchInput VirtualTouchCallback;
    
    /// <summary>
    /// Returns false when there are no touches this frame, as well as when the index is absent.
    /// </summary>
    public static bool HasTouchIndex(int touchIndexTest){
        if(VTouches == null){
            return false;
        }
        foreach(VTouch thisTouch in VTouches){
            if(thisTouch.touchIndex == touchIndexTest){
                return true;
            }
        }
        return false;
    }
    
    // mouse testing
    private bool hasMouseTouch = false;
	private Vector3 prevMousePos = new Vector3();
	
    void Update(){
        // input processing
        if(Input.touchCount > 0 && Input.touchCount <= 11){
            VTouches = new VTouch[Input.touchCount];
            for(int i = 0; i < VTouches.Length; i++){
                VTouches[i] = Input.touches[i];
            }
        }
        else if(Application.platform != RuntimePlatform.IPhonePlayer && Input.GetMouseButtonDown(0)){
            hasMouseTouch = true;
        }
        else {
            // This clears touches while a mouse touch is held, but the mouse block below rebuilds
            // it the same frame.
            VTouches = null;
        }        
        
        if(hasMouseTouch){
            VTouches = new VTouch[1];
            VTouches[0] = new VTouch();
            VTouches[0].position = Input.mousePosition;
            // On the first pressed frame the delta runs from wherever the last mouse touch ended,
            // not from zero.
            VTouches[0].deltaPosition = VTouches[0].position - prevMousePos;
            VTouches[0].touchIndex = 0;
            prevMousePos = VTouches[0].position;
            VTouches[0].deltaTime = Time.deltaTime;
            
            if(Input.GetMouseButtonDown(0)){
                VTouches[0].phase = TouchPhase.Began;
            } else if(Input.GetMouseButtonUp(0)){
                VTouches[0].phase = TouchPhase.Ended;
            } else if(VTouches[0].deltaPosition != Vector2.zero){
                VTouches[0].phase = TouchPhase.Moved;
            } else {
                VTouches[0].phase = TouchPhase.Stationary;
            }
        }
        // invoke event to all those subscribing.
        if(VTouches != null){
    		foreach(VTouch thisVTouch in VTouches){
    		    if(inputBusy && thisVTouch.phase != TouchPhase.Ended && thisVTouch.phase != TouchPhase.Canceled){
    				continue;
    		    }
    		    if(VTTestCallback != null){
    				VTTestCallback(thisVTouch);
    			}
    		}
    		foreach(VTouch thisVTouch in VTouches){
    		    if(inputBusy && thisVTouch.phase != TouchPhase.Ended && thisVTouch.phase != TouchPhase.Canceled){
    				continue;
    		    }
    		    if(VirtualTouchCallback != null){
    				VirtualTouchCallback(thisVTouch);
    			}
    		}
        }
		// Runs after dispatch so the Ended mouse touch is delivered before the state is dropped.
		ResetMouseTouch();
    }
    
    void ResetMouseTouch(){
        if(hasMouseTouch && Input.GetMouseButtonUp(0)){
            hasMouseTouch = false;
            VTouches = null;
        }
    }

	/// <summary>
	/// Creates the handler on first use; listeners never need to place one in the scene.
	/// </summary>
	public static void AddDelegates(VirtualTouchInput newTouchTest, VirtualTouchInput newTouchCallback){
		if(VTHandler == null){
			VTHandler = new GameObject("VirtualTouchHandler").AddComponent<VirtualTouch>();
		}
		VTTestCallback += newTouchTest;
		VirtualTouchCallback += newTouchCallback;
	}
	
	/// <summary>
	/// Removing a delegate that was never added does nothing.
	/// </summary>
	public static void RemoveDelegates(VirtualTouchInput newTouchTest, VirtualTouchInput newTouchCallback){
		VTTestCallback -= newTouchTest;
		VirtualTouchCallback -= newTouchCallback;
	}
	
	/// <summary>
	/// Copies the invocation list first so removing entries does not disturb the loop.
	/// </summary>
	public static void ClearDelegates(){
		System.Delegate[] invokeArray;
		if(VTTestCallback != null){
			invokeArray = VTTestCallback.GetInvocationList();
			foreach(System.Delegate thisDelegate in invokeArray){
				VTTestCallback -= (VirtualTouchInput)thisDelegate;
			}
		}
		if(VirtualTouchCallback != null){
			invokeArray = VirtualTouchCallback.GetInvocationList();
			foreach(System.Delegate thisDelegate in invokeArray){
				VirtualTouchCallback -= (VirtualTouchInput)thisDelegate;
			}
		}
	}

	void Awake(){
		if(VTHandler != null){
			// duplicate cleanup
			Destroy(gameObject);
			return;
		}
		VTHandler = this;
		// Kept across scene loads so subscriptions outlive scene changes.
		DontDestroyOnLoad(gameObject);
	}
}
