/*
 * Base for objects that drive a main MeshAnimator under a child named "Animator", plus optional
 * matching animators under "MatchingAnimatorLight" and "MatchingAnimatorFace". The constructor
 * looks all of these up. Subclasses set animationToPlay and implement Animate. The protected
 * helpers set the loop mode and start playback from a frame, passing the same asset, or a given
 * one, with the same speed and frame to whichever matching animators exist, so they stay in step
 * with the main one.
 */
using UnityEngine;
using IxneTro;

public abstract class LightAnimationComponent {
    protected IxneTro.MeshAnimationAsset animationToPlay;
    protected MeshAnimator myMeshAnimator;
    /// <summary>
    /// Null when its child is absent; every helper checks before using it.
    /// </summary>
    protected MatchingMeshAnimator matchingAnimatorLight;
    public MatchingMeshAnimator matchingAnimatorFace;
    protected Transform myTransform;
    /// <summary>
    /// Divides the duration reported by AnimationToPlayDuration; defaults to 1.
    /// </summary>
    protected float speedMultiplier = 1;
    public LightAnimationComponent(Transform transform) {
        this.myTransform = transform;
        this.GetMeshAnimator();
        this.GetMatchingAnimator();
    }
    public Transform GetMatchingLightAnimatorTransform() {
        if (this.matchingAnimatorLight != null) {
            return this.matchingAnimatorLight.transform;
        }
        return null;
    }
    protected void GetMeshAnimator() {
        this.myMeshAnimator = this.myTransform.Find("Animator").GetComponentInChildren<MeshAnimator>();
        // The log is reached only when the Animator child exists but has no MeshAnimator beneath
        // it.
        if (this.myMeshAnimator == null) {
            UnityEngine.Debug.LogError("MyMeshAnimator may not be null");
        }
    }
    protected void GetMatchingAnimator() {
        Transform matchingTransform;
        matchingTransform = myTransform.Find("MatchingAnimatorLight");
        // A missing child is allowed and leaves the field null; a child without a
        // MatchingMeshAnimator is logged.
        if (matchingTransform != null) {
            this.matchingAnimatorLight = matchingTransform.GetComponentInChildren<MatchingMeshAnimator>();
            if (this.matchingAnimatorLight == null) {
                UnityEngine.Debug.LogError("matchinAnimatorTransform has no MatchingMeshAnimator");
            }
        }
        matchingTransform = myTransform.Find("MatchingAnimatorFace");
        if (matchingTransform != null) {
            this.matchingAnimatorFace = matchingTransform.GetComponentInChildren<MatchingMeshAnimator>();
            if (this.matchingAnimatorFace == null) {
                UnityEngine.Debug.LogError("matchinAnimatorTransform has no MatchingMeshAnimator");
            }
        }
    }
    protected void SetLoop(bool loop) {
        if (loop) {
            this.myMeshAnimator.Loop = -1;
        } else {
            this.myMeshAnimator.Loop = 0;
        }
    }
    protected void SetMatchingAnimation(MeshAnimationAsset anim_Light = null, MeshAnimationAsset anim_Face = null) {
        if (this.matchingAnimatorLight != null) {
            // Without an explicit asset, the matching animator gets the name of the main
            // animator's current animation, so the main Animation must already be set.
            if (anim_Light != null) {
                this.matchingAnimatorLight.SetMatchingAnimation(anim_Light);
            } else {
                this.matchingAnimatorLight.SetMatchingAnimation(this.myMeshAnimator.Animation.name);
            }
        }
        if (this.matchingAnimatorFace != null) {
            if (anim_Face != null) {
                this.matchingAnimatorFace.SetMatchingAnimation(anim_Face);
            } else {
                this.matchingAnimatorFace.SetMatchingAnimation(this.myMeshAnimator.Animation.name);
            }
        }
    }
    protected void PlayMatchingAnimation(bool loop, MeshAnimationAsset anim_Light = null, MeshAnimationAsset anim_Face = null, float speedMultiplier = 1, int frame = 0) {
        if (this.matchingAnimatorLight != null) {
            // Uses the same fallback as SetMatchingAnimation and passes loop, frame and speed
            // unchanged to each matching animator.
            if (anim_Light != null) {
                this.matchingAnimatorLight.PlayMatchingAnimation(anim_Light, loop, frame, speedMultiplier);
            } else {
                this.matchingAnimatorLight.PlayMatchingAnimation(this.myMeshAnimator.Animation.name, loop, frame, speedMultiplier);
            }
        }
        if (this.matchingAnimatorFace != null) {
            if (anim_Face != null) {
                this.matchingAnimatorFace.PlayMatchingAnimation(anim_Face, loop, frame, speedMultiplier);
            } else {
                this.matchingAnimatorFace.PlayMatchingAnimation(this.myMeshAnimator.Animation.name, loop, frame, speedMultiplier);
            }
        }
    }
    /// <summary>
    /// Plays the asset on the main animator from the given frame, and the matching ones with it.
    /// </summary>
    protected void PlayFromFrame(MeshAnimationAsset anim, bool loop, int frame, float speed, MeshAnimationAsset anim_Light = null, MeshAnimationAsset anim_Face = null) {
        // Assigned first, because PlayMatchingAnimation reads its name for any matching animator
        // that has no explicit asset.
        this.myMeshAnimator.Animation = anim;
        this.SetLoop(loop);
        this.myMeshAnimator.Stop(frame);
        this.myMeshAnimator.Play(speed);
        this.PlayMatchingAnimation(loop, anim_Light, anim_Face, speed, frame);
    }
    /// <summary>
    /// The asset in that slot of a list, or null when the list is null or shorter.
    /// </summary>
    protected static MeshAnimationAsset InSlot(MeshAnimationAsset[] list, int slot) {
        return (list == null || slot >= list.Length) ? null : list[slot];
    }
    public void SetSpeedMultiplier(float speedMultiplier) {
        this.speedMultiplier = speedMultiplier;
    }
    public bool HasAnimationToPlay() {
        return (this.animationToPlay != null);
    }
    public float AnimationToPlayDuration() {
        // Example: Duration 2 with speedMultiplier 0.5 gives 4; -1 means no animation is set.
        return (this.animationToPlay != null) ? this.animationToPlay.Duration / this.speedMultiplier : -1;
    }
    public string AnimationToPlayName() {
        return (this.animationToPlay != null) ? this.animationToPlay.name : string.Empty;
    }
    public void Stop() {
        // Also stops each matching animator that exists, through its own myMeshanimator.
        this.myMeshAnimator.Stop();
        if (this.matchingAnimatorFace != null) {
            this.matchingAnimatorFace.myMeshanimator.Stop();
        }
        if (this.matchingAnimatorLight != null) {
            this.matchingAnimatorLight.myMeshanimator.Stop();
        }
    }
    /// <summary>
    /// Implemented by subclasses; frame defaults to 0.
    /// </summary>
    public abstract void Animate(int frame = 0);
}
