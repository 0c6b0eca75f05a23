/*
 * Runs a spider that may drop into a room after a switch: with chance entryChance it shows, waits
 * a random time, then lets its 2D rigidbody fall on a spring joint while a line is drawn up to
 * webBase. A touch pick enlarges it, then it settles to a hold scale; a release, or the hidden big
 * boo event while falling, cuts the rope by disabling the joint and playing the press clip. Each
 * pre-switch event hides it, makes it kinematic at its starting position and stops its coroutines.
 * After "EndAllThings" it no longer enters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxneTro;
using UnityEngine;

public class SpiderContainer : Container
{
    private MeshAnimator animator; 
    private TouchInputParser touchInputparser;
    public float moveSpeed;
    public float fallSpeed;
    public float entryChance = 0.1f;
    public float entryTimeMin = 3f;
    public float entryTimeMax = 10f;
    public float crawlDelay = 5f;
    public float scaleOnTouchSpeed = 10f;

    public Transform webBase;
    private Vector3 defaultPosition;

    private LineRenderer lineRenderer;
    private SpringJoint2D springJoint;

    /// <summary>
    /// Set only by Disable and not cleared anywhere here, so entries stay blocked from then on.
    /// </summary>
    private bool disabled;
    private ScaleOnTouch scaleOnTouch;
    private Vector3 defaultScale;
    public Vector3 touchScale;
    public float scaleBounceTime;
    public Vector3 holdScale;

    private bool updateScale;

    public MeshAnimationAsset idleAnimation;
    public MeshAnimationAsset pressAnimation;

    void Start()
    {
        myTransform = GetComponent<Transform>();
        defaultScale = myTransform.localScale;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.enabled = false;
        springJoint = GetComponent<SpringJoint2D>();
       
        defaultPosition = myTransform.position;
        touchInputparser = GetComponent<TouchInputParser>();
        touchInputparser.OnRelease = OnRelease;
        touchInputparser.OnPick = SetMaxScale;


        scaleOnTouch = new ScaleOnTouch(myTransform, scaleOnTouchSpeed);

        animator = GetComponentInChildren<MeshAnimator>(); 
    }

    private void OnEnable()
    {
        Messenger.AddListener("Switched Room", DyanimcEntry);
        Messenger.AddListener<CRoom>("Pre Switch Room", Reset);
        Messenger.AddListener("EndAllThings", Disable);
        Messenger.AddListener("HiddenBigBoo", StopFall);

    }

    private void OnDisable()
    {
        RemoveListener("Switched Room", DyanimcEntry);
        RemoveListener<CRoom>("Pre Switch Room", Reset);
        RemoveListener("EndAllThings", Disable);
        RemoveListener("HiddenBigBoo", StopFall);
    }
    
	void Update () 
    {
        // Keeps the web line's two ends on the spider and its anchor each frame.
        lineRenderer.SetPosition(0, myTransform.position);
        lineRenderer.SetPosition(1, webBase.position);
    }

    IEnumerator FallDelayed()
    {
        // Waits between entryTimeMin and entryTimeMax seconds, 3 to 10 by default; the sound
        // starts a third of a second after the fall begins.
        yield return new WaitForSeconds(UnityEngine.Random.Range(entryTimeMin, entryTimeMax));
        updateScale = true;
        // Turning kinematic off hands the body to physics, so it drops and hangs from the spring
        // joint.
        rigidbody2D.isKinematic = false;
        animator.Animation = idleAnimation;
        animator.Loop = -1;
        animator.Play(1f);
        yield return new WaitForSeconds(0.33f);
        audio.Play();
    }
    
    void StopFall()
    {
        // Cancels a fall that is still waiting; a spider already falling is non-kinematic, so its
        // rope is cut instead.
        StopCoroutine("FallDelayed");
        if (!rigidbody2D.isKinematic)
        {
            CutTheRope();
        }
    }

    void DyanimcEntry()
    {
        // Never enters in the Attic or StairsEast rooms; with entryChance 0.1, about one switch in
        // ten shows the spider.
        if (disabled || RoomsHandler.CurrentRoomName() == "Attic" || RoomsHandler.CurrentRoomName() == "StairsEast")
        {
            return;
        }

        if (UnityEngine.Random.value < entryChance)
        {
            SetRenderersEnabled(true);
            lineRenderer.enabled = true;
            StartCoroutine("FallDelayed");
        } 
    }

    /// <summary>
    /// The optional room argument lets this match the pre-switch listener signature; its value is
    /// ignored.
    /// </summary>
    void Reset(CRoom goingToRoom = null)
    {
        rigidbody2D.position = defaultPosition;
        rigidbody2D.isKinematic = true;

        SetRenderersEnabled(false);
        touchInputparser.touchBusy = false;
        springJoint.enabled = true;
        lineRenderer.enabled = false;
        updateScale = false;
        // Also cancels a pending fall and a pending hold-scale change.
        StopAllCoroutines();
    }

    void SetRenderersEnabled(bool enabled)
    {
        foreach (var childRenderer in GetComponentsInChildren<Renderer>())
        {
            childRenderer.enabled = enabled;
        }

    }

    void OnRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        CutTheRope();
    }

    void CutTheRope()
    {
        touchInputparser.touchBusy = true;
        springJoint.enabled = false;
        lineRenderer.enabled = false;
        // Resets to default scale, overriding the pick and hold scales, also a hold scale still pending.
        StopCoroutine("SetHoldScaleDelayed");
        scaleOnTouch.SetScale(defaultScale);
        animator.Stop(0);
        animator.Animation = pressAnimation;
        animator.Loop = 0;
        animator.Play(1f);
    }

    void SetMaxScale(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        scaleOnTouch.SetScale(touchScale);
        // Started by name so CutTheRope can stop it by name before it overrides the default scale.
        StartCoroutine("SetHoldScaleDelayed");
    }

    IEnumerator SetHoldScaleDelayed()
    {
        yield return new WaitForSeconds(scaleBounceTime);
        scaleOnTouch.SetScale(holdScale);
    }

    void Disable()
    {
        disabled = true;
    }

    private void FixedUpdate()
    {
        // True only from the start of a fall until the next Reset, so scale easing runs only while
        // the spider is out.
        if (updateScale)
        {
            scaleOnTouch.ScaleLoop();
        }
    }
}
