/*
 * Drives a snake that loops an idle clip and reacts to boo and treat events. Every clip goes
 * through StartAnimationCoroutine, which restarts one "Animating" coroutine that waits the clip's
 * duration and then calls PostAnimationDelegate. Idle sets that delegate to itself so it keeps
 * looping, while reactions and eating set it to Reset, which frees touch input and returns to
 * idle. A touch release marks input busy and broadcasts a boo press.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class SnakeContainer : Container
{
    private delegate void SnakeDelegate();
    
    /// <summary>
    /// Called when the current clip's duration has passed; each new clip replaces it, so only the
    /// latest choice runs.
    /// </summary>
    SnakeDelegate PostAnimationDelegate;

    private TouchInputParser touchInputParser;

    private AnimateQueued reactionAnimator;
    public MeshAnimationAsset[] reactionAnimations;

    private AnimateQueued reactionAnimator2;
    public MeshAnimationAsset[] reactionAnimations2;

    private AnimateQueued scareGhostAnimator;
    public MeshAnimationAsset[] scareGhostAnimations;

    private AnimateQueued idleAnimator;
    public MeshAnimationAsset[] idleAnimations;

    private AnimateQueued intAnimator;
    public MeshAnimationAsset[] intAnimations;
    public ParticleSystem intPart;

    public Transform postScareTransform;
    public float bigScareChance = 0.3f;
    public float scareDelay = 1f;

    private int timesScared;

    private void OnEnable()
    {
        Messenger.AddListener("SmallBooFinished", React);
        Messenger.AddListener("DogTreat", Eat);

        // OnEnable runs before Start, so on the first enable Reset returns early because its
        // fields are still null; later enables return to idle.
        Reset();
    }

    private void OnDisable()
    {
        RemoveListener("SmallBooFinished", React);
        RemoveListener("DogTreat", Eat);
    }

    private void Start()
    {
        myTransform = GetComponent<Transform>();
        touchInputParser = GetComponent<TouchInputParser>();
        touchInputParser.OnRelease = OnRelease;


        reactionAnimator = new AnimateQueued(reactionAnimations, myTransform);
        reactionAnimator2 = new AnimateQueued(reactionAnimations2, myTransform);

        idleAnimator = new AnimateQueued(idleAnimations, myTransform);

        scareGhostAnimator = new AnimateQueued(scareGhostAnimations, myTransform);

        intAnimator = new AnimateQueued(intAnimations, myTransform);

        AnimateIdle();
    }

    void OnRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
    {
        touchInputParser.touchBusy = true;
        Messenger.Broadcast<bool>("BooButtonPressed", false);
    }

    void React()
    {
        PostAnimationDelegate = Reset;

        // With no second reaction clips, every boo plays the normal reaction and timesScared is
        // left unchanged.
        if (reactionAnimations2.Length == 0)
        {
            Messenger.Broadcast("NormalSnakeReaction");
            StartAnimationCoroutine(reactionAnimator);
            return;
        }

        timesScared++;

        // Cycles 1 to the ghost scare, 2 to the second reaction, 3 to the first reaction and back
        // to 0, so the fourth boo plays the ghost scare again.
        switch (timesScared)
        {
            case 3:
                Messenger.Broadcast("NormalSnakeReaction");
                StartAnimationCoroutine(reactionAnimator);
                timesScared = 0;
                break;
            case 2:
                Messenger.Broadcast("NormalSnakeReaction");
                StartAnimationCoroutine(reactionAnimator2);
                break;
            case 1:
                StartAnimationCoroutine(scareGhostAnimator);
                Messenger.Broadcast<Vector3, float>("SnakeScare", postScareTransform.position, scareDelay);
                break;
        }
    }

    void Reset()
    {
        if (touchInputParser == null || idleAnimator == null)
        {
            return;
        }

        if (intPart != null)
        {
            intPart.Stop();
            intPart.gameObject.SetActive(false);
        }
      touchInputParser.touchBusy = false;
      AnimateIdle();
    }

    void Eat()
    {
        intPart.gameObject.SetActive(true);
        intPart.Play();
        PostAnimationDelegate = Reset;
        touchInputParser.touchBusy = true;
        StartAnimationCoroutine(intAnimator);
    }

    void AnimateIdle()
    {
        PostAnimationDelegate = AnimateIdle;
        StartAnimationCoroutine(idleAnimator);
    }

    void StartAnimationCoroutine(LightAnimationComponent animator)
    {
        animator.Animate(0); 
        // Stopping by name works because the coroutine is started by name; it cancels the previous
        // clip's pending callback so it can't cut into the new clip.
        StopCoroutine("Animating");
        StartCoroutine("Animating", animator.AnimationToPlayDuration());
    }

    IEnumerator Animating(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (PostAnimationDelegate != null)
        {
            PostAnimationDelegate();
        }
    }
}
