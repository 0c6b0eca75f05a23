/*
 * On each FadeToClear message, plays one of two animation queues, depending on
 * RoomsHandler.finishedTutorial. The first time the flag is false it plays the close animation,
 * sets the flag, increments the timesStarted preference and broadcasts StartGame. Every later
 * FadeToClear, while the flag stays set, plays only the closed animation.
 */
using IxneTro;
using UnityEngine;

public class RoofHatchContainer : Container
{
    private AnimateQueued closeAnimator;

    public MeshAnimationAsset[] closeAnimations;

    private AnimateQueued closedAnimator;

    public MeshAnimationAsset[] closedAnimations;

    private void OnEnable()
    {
        this.myTransform = base.GetComponent<Transform>();
        Messenger.AddListener<float>("FadeToClear", new Callback<float>(this.Animate));
        this.closeAnimator = new AnimateQueued(this.closeAnimations, this.myTransform);
        this.closedAnimator = new AnimateQueued(this.closedAnimations, this.myTransform);
    }

    private void OnDisable()
    {
        this.RemoveListener<float>("FadeToClear", new Callback<float>(this.Animate));
    }

    private void Animate(float ignore)
    {
        if (!RoomsHandler.finishedTutorial)
        {
            RoomsHandler.finishedTutorial = true;
            // A missing key counts as 0, so the first start stores 1.
            PlayerPrefs.SetInt("timesStarted", PlayerPrefs.GetInt("timesStarted", 0) + 1);
            this.closeAnimator.Animate(0);
            Messenger.Broadcast("StartGame");
        }
        else
        {
            this.closedAnimator.Animate(0);
        }
    }
}
