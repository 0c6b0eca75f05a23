/*
 * Makes a food item that can be dragged by touch and fed to the ghost or, in the "StairsWest"
 * room, to the dog. The TouchInputParser callbacks wired in Start drive MoveSmooth. The static
 * touchingFoods list tracks held items so that "OpenMouth" and "CloseMouth" fire only for the
 * first and last one. On release the item moves to an eater in its feeding area and destroys
 * itself there, or gets its Rigidbody2D back and falls. Several messages, and leaving the camera
 * view, force a release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FoodContainer : Container
{
    public enum FoodType { CHILI, PLUM, SODA, NONE }
    public FoodType foodType;

    /// <summary>
    /// Shared by all food items; adding the first item broadcasts "OpenMouth", and removing the
    /// last one broadcasts "CloseMouth".
    /// </summary>
    public static List<FoodContainer> touchingFoods = new List<FoodContainer>();
    MoveSmooth movementComponent;

    public float moveSpeed;
    public float destinationReachedOffset;
    public float gravityScale;
    public float mass;

    public float scaleOnTouchSpeed;
    ScaleOnTouch scaleOnTouch;

    public Vector3 touchScale;
    public Vector3 holdScale;
    Vector3 defaultScale;
    public float scaleBounceTime = 0.2f;

    public float onHoldOffsetMax;
    public float onHoldOffsetMin;

    TouchInputParser touchInputParser;

    void OnEnable()
    {
        StartCoroutine(FindGhost());
        Messenger.AddListener<Transform, float>("SpotPosition", ForceRelease);
        Messenger.AddListener("VisibleBigBoo", ForceRelease);
        Messenger.AddListener("HiddenBigBoo", ForceRelease);
        Messenger.AddListener("OmNomNom", ForceRelease);
        Messenger.AddListener("Listen", ForceRelease);
    }

    void OnDisable()
    {
        RemoveListener<Transform, float>("SpotPosition", ForceRelease);
        RemoveListener("VisibleBigBoo", ForceRelease);
        RemoveListener("HiddenBigBoo", ForceRelease);
        RemoveListener("OmNomNom", ForceRelease);
        RemoveListener("Listen", ForceRelease);

        if (touchingFoods.Contains(this))
        {
            touchingFoods.Remove(this);
        }
    }

    IEnumerator FindGhost()
    {
        // Checks GhostContainer.instance every 0.1 seconds until it is set; OnRelease reads ghost.
        while (ghost == null)
        {
            ghost = GhostContainer.instance;

            yield return new WaitForSeconds(0.1f);
        }
    }

    void Start()
    {
        myTransform = GetComponent<Transform>();
        scaleOnTouch = new ScaleOnTouch(myTransform, scaleOnTouchSpeed);
        defaultScale = myTransform.localScale;

        feedingArea = GetCBArea("FeedArea");
        AddRigidBody();

        movementComponent = new MoveSmooth(myTransform, moveSpeed, destinationReachedOffset,
            onHoldOffsetMax, onHoldOffsetMin);

        touchInputParser = GetComponent<TouchInputParser>();
        touchInputParser.OnPick = SetMaxScale;
        // Holding and moving both go through TryMove, so every touch update can move the item.
        touchInputParser.OnHold = TryMove;
        touchInputParser.OnMove = TryMove;
        touchInputParser.OnRelease = OnNormalRelease;
        touchInputParser.OnForceRelease = OnForceRelease;
    }

    void OnNormalRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        OnRelease(touch, insideTouchArea, false);
    }

    void OnForceRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        OnRelease(touch, insideTouchArea, true);
    }

    void OnRelease(VirtualTouch.VTouch ignore, bool ignoreAgain, bool forceRelease)
    {
        touchingFoods.Remove(this);

        if (touchingFoods.Count == 0)
        {
            Messenger.Broadcast("CloseMouth");
        }

        // A forced release never feeds, so it always falls through to the drop below.
        if (feedingArea.Contains(ghost.GetTransform().position) && ghost.IsEatReady() && !forceRelease)
        {
            GhostContainer.listenReady = false;
            movementComponent.ForceMovePos(ghost.GetTransform().position);
            // Set after ForceMovePos, so the item is destroyed only once MoveSmooth reports it has
            // nearly reached the ghost.
            movementComponent.OnDestinationKindOfReached = GetEaten;
            Messenger.Broadcast("StartEatingProcess");
            return;
        }

        if (RoomsHandler.CurrentRoomName() == "StairsWest" && !forceRelease)
        {
            // Found by tag; the dog is fed only if its position lies inside this item's feeding
            // area.
            GameObject dog = GameObject.FindGameObjectWithTag("Dog");
            if (dog != null && feedingArea.Contains(dog.transform.position))
            {
                movementComponent.ForceMovePos(dog.transform.position);
                movementComponent.OnDestinationKindOfReached = GetEatenByDog;
                return;
            }
        }

        // Neither eater was reached, so physics is restored and the item drops at its normal size;
        // a hold scale still pending from the pick is dropped.
        AddRigidBody();
        StopCoroutine("SetHoldScaleDelayed");
        scaleOnTouch.SetScale(defaultScale);
        // Clears an eat callback left from an earlier release, so the item is not eaten after it
        // drops.
        movementComponent.OnDestinationKindOfReached = null;
    }

    void GetEatenByDog()
    {
        Messenger.Broadcast("DogTreat");
        Destroy(gameObject);
    }

    void GetEaten()
    {
        Messenger.Broadcast<FoodContainer.FoodType>("EatIt", foodType);
        Destroy(gameObject);
    }

    void AddRigidBody()
    {
        // TryMove destroys the body while dragging; Unity's destroyed objects compare equal to
        // null, so this rebuilds it with the configured gravityScale and mass.
        if (myRigidbody == null)
        {
            myRigidbody = gameObject.AddComponent<Rigidbody2D>();
            myRigidbody.gravityScale = gravityScale;
            myRigidbody.mass = mass;
        }
    }

    void TryMove(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        // Nothing changes if MoveSmooth refuses this touch.
        if (!movementComponent.TryMove(touch))
            return;

        if (touchingFoods.Count == 0)
        {
            Messenger.Broadcast("OpenMouth");
        }

        if (!touchingFoods.Contains(this))
        {
            touchingFoods.Add(this);
        }

        // Removes physics while dragging so gravity does not fight the touch-driven movement.
        Destroy(myRigidbody);
    }

    public void TryMoveNextFrame(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        StartCoroutine(TryMoveNextFrameRoutine(touch, insideTouchArea));
    }

    IEnumerator TryMoveNextFrameRoutine(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        yield return new WaitForEndOfFrame();
        TryMove(touch, insideTouchArea);
    }

    void SetMaxScale(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        scaleOnTouch.SetScale(touchScale);
        // Started by name so that OnRelease can stop it; touchScale shows for scaleBounceTime
        // seconds (0.2 by default), then holdScale takes over.
        StartCoroutine("SetHoldScaleDelayed");
    }

    IEnumerator SetHoldScaleDelayed()
    {
        yield return new WaitForSeconds(scaleBounceTime);
        scaleOnTouch.SetScale(holdScale);
    }

    CBArea feedingArea;
    Rigidbody2D myRigidbody;
    GhostContainer ghost;

    void Update()
    {
        if (Camera.main == null)
            return;
        //position check
        if (!GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main),
                GetComponentInChildren<Renderer>().bounds))
        {
            OnRelease(null, false, true);
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        // Movement and scaling step in FixedUpdate, at the physics rate.
        movementComponent.MoveLoop();
        scaleOnTouch.ScaleLoop();
    }

    void ForceRelease()
    {
        touchInputParser.ForceRelease();
    }

    /// <summary>
    /// Matches the "SpotPosition" message signature; both arguments are ignored.
    /// </summary>
    void ForceRelease(Transform ignore, float ignoreAgain)
    {
        ForceRelease();
    }
}
