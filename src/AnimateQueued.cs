using UnityEngine;
using System.Collections.Generic;
using IxneTro;

/// <summary>
/// A set of variants of one animation for the "Animator" child. Each Animate plays the next
/// variant in list order (wrapping), with the Light and Face animation of the same index on the
/// matching animators. A null or empty set plays nothing and leaves animationToPlay null.
/// </summary>
public class AnimateQueued : LightAnimationComponent {
	private List<MeshAnimationAsset> anims;
	private List<MeshAnimationAsset> anims_Light;
	private List<MeshAnimationAsset> anims_Face;
	private bool loop;
	private int nextIndex;
	private int playingIndex;

	public AnimateQueued(MeshAnimationAsset[] anims, Transform transform) : this(anims, transform, false, 1) {
	}

	public AnimateQueued(MeshAnimationAsset[] anims, Transform transform, bool loop) : this(anims, transform, loop, 1) {
	}

	public AnimateQueued(MeshAnimationAsset[] anims, Transform transform, bool loop, float speedMultiplier) : base(transform) {
		this.anims = anims == null ? new List<MeshAnimationAsset>() : new List<MeshAnimationAsset>(anims);
		this.loop = loop;
		this.speedMultiplier = speedMultiplier;
	}

	public AnimateQueued(MeshAnimationAsset anim, Transform transform, bool loop) : this(anim == null ? null : new MeshAnimationAsset[] { anim }, transform, loop, 1) {
	}

	/// <summary>
	/// The Light and Face lists may be null; their entries go with the main entry of the same index.
	/// </summary>
	public AnimateQueued(List<MeshAnimationAsset> anims, List<MeshAnimationAsset> anims_Light, List<MeshAnimationAsset> anims_Face, Transform transform, bool loop) : base(transform) {
		this.anims = anims == null ? new List<MeshAnimationAsset>() : new List<MeshAnimationAsset>(anims);
		this.anims_Light = anims_Light == null ? null : new List<MeshAnimationAsset>(anims_Light);
		this.anims_Face = anims_Face == null ? null : new List<MeshAnimationAsset>(anims_Face);
		this.loop = loop;
	}

	public override void Animate(int frame = 0) {
		if (!HasAnimations()) {
			animationToPlay = null;
			return;
		}
		playingIndex = nextIndex;
		nextIndex = (nextIndex + 1) % anims.Count;
		Play(frame, speedMultiplier);
	}

	/// <summary>
	/// Plays the current variant backwards (the first one if none has played yet) from its last
	/// frame.
	/// </summary>
	public void AnimateReversed() {
		AnimateReversed(-1);
	}

	/// <summary>
	/// Plays the current variant backwards from the given frame (-1: its last frame).
	/// </summary>
	public void AnimateReversed(int frame) {
		if (!HasAnimations()) {
			animationToPlay = null;
			return;
		}
		if (animationToPlay == null) {
			playingIndex = nextIndex;
			nextIndex = (nextIndex + 1) % anims.Count;
		}
		if (frame < 0 && anims[playingIndex] != null) {
			myMeshAnimator.Animation = anims[playingIndex];
			frame = myMeshAnimator.FrameCount - 1;
		}
		Play(frame, -speedMultiplier);
	}

	private void Play(int frame, float speed) {
		animationToPlay = anims[playingIndex];
		if (animationToPlay == null) {
			return;
		}
		PlayFromFrame(animationToPlay, loop, frame, speed, Pick(anims_Light), Pick(anims_Face));
	}

	private MeshAnimationAsset Pick(List<MeshAnimationAsset> list) {
		if (list == null || playingIndex >= list.Count) {
			return null;
		}
		return list[playingIndex];
	}

	public int currentFrame() {
		return myMeshAnimator.Frame;
	}

	public int AnimationsCount() {
		return anims.Count;
	}

	public bool HasAnimations() {
		return anims.Count > 0;
	}

	/// <summary>
	/// The longest variant's duration at this speed, 0 for an empty set.
	/// </summary>
	public float LongestAnimationLength() {
		float longest = 0;
		foreach (MeshAnimationAsset anim in anims) {
			if (anim != null) {
				longest = Mathf.Max(longest, anim.Duration / speedMultiplier);
			}
		}
		return longest;
	}

	/// <summary>
	/// True while the animator still plays the variant this set started last.
	/// </summary>
	public bool IsPlaying() {
		return animationToPlay != null && myMeshAnimator.Animation == animationToPlay && myMeshAnimator.IsPlaying;
	}

	public bool isLooping() {
		return loop;
	}

	public void Show() {
		SetRenderersEnabled(true);
	}

	public void Hide() {
		SetRenderersEnabled(false);
	}

	private void SetRenderersEnabled(bool enabled) {
		myMeshAnimator.renderer.enabled = enabled;
		if (matchingAnimatorLight != null) {
			matchingAnimatorLight.renderer.enabled = enabled;
		}
		if (matchingAnimatorFace != null) {
			matchingAnimatorFace.renderer.enabled = enabled;
		}
	}

	public void GetAnims(out List<MeshAnimationAsset> anims, out List<MeshAnimationAsset> anims_Light, out List<MeshAnimationAsset> anims_Face) {
		anims = this.anims;
		anims_Light = this.anims_Light;
		anims_Face = this.anims_Face;
	}
}
