using UnityEngine;
using IxneTro;

/// <summary>
/// A looping move animation per direction. Slots: 0 away (up), 1 towards (down), 2 right, 3 left;
/// the Light and Face arrays use the same slots and may be null or hold nulls.
/// </summary>
public class AnimateDependingOnDirection : LightAnimationComponent {
	private const int AWAY = 0, TOWARDS = 1, RIGHT = 2, LEFT = 3;

	private MeshAnimationAsset[] anims;
	private MeshAnimationAsset[] anims_Light;
	private MeshAnimationAsset[] anims_Face;
	private int currentSlot = -1;

	public AnimateDependingOnDirection(Transform transform, MeshAnimationAsset[] anims, MeshAnimationAsset[] anims_Light, MeshAnimationAsset[] anims_Face) : base(transform) {
		this.anims = anims;
		this.anims_Light = anims_Light;
		this.anims_Face = anims_Face;
	}

	public bool AnimateUp(float speedMultiplier) {
		return AnimateSlot(AWAY, speedMultiplier);
	}

	public bool AnimateDown(float speedMultiplier) {
		return AnimateSlot(TOWARDS, speedMultiplier);
	}

	public bool AnimateRight(float speedMultiplier) {
		return AnimateSlot(RIGHT, speedMultiplier);
	}

	public bool AnimateLeft(float speedMultiplier) {
		return AnimateSlot(LEFT, speedMultiplier);
	}

	/// <summary>
	/// Replays the last direction from the given frame; nothing before a direction was chosen.
	/// </summary>
	public override void Animate(int frame = 0) {
		if (currentSlot >= 0) {
			Play(currentSlot, frame);
		}
	}

	/// <summary>
	/// Counts the directions that have an animation.
	/// </summary>
	public int AnimationsCount() {
		int count = 0;
		if (anims != null) {
			foreach (MeshAnimationAsset anim in anims) {
				if (anim != null) {
					count++;
				}
			}
		}
		return count;
	}

	public void UpdateSpeedMultiplier(float speedMultiplier) {
		this.speedMultiplier = speedMultiplier;
		myMeshAnimator.SetSpeedMultiplier(speedMultiplier);
		if (matchingAnimatorLight != null) {
			matchingAnimatorLight.SetSpeedMultiplier(speedMultiplier);
		}
		if (matchingAnimatorFace != null) {
			matchingAnimatorFace.SetSpeedMultiplier(speedMultiplier);
		}
	}

	/// <summary>
	/// False when the direction has no animation. The direction already running is not
	/// restarted, only set to the new speed.
	/// </summary>
	private bool AnimateSlot(int slot, float speedMultiplier) {
		MeshAnimationAsset anim = InSlot(anims, slot);
		if (anim == null) {
			return false;
		}
		if (slot == currentSlot && myMeshAnimator.Animation == anim && myMeshAnimator.IsPlaying) {
			UpdateSpeedMultiplier(speedMultiplier);
			return true;
		}
		this.speedMultiplier = speedMultiplier;
		currentSlot = slot;
		Play(slot, 0);
		return true;
	}

	private void Play(int slot, int frame) {
		animationToPlay = InSlot(anims, slot);
		if (animationToPlay == null) {
			return;
		}
		PlayFromFrame(animationToPlay, true, frame, speedMultiplier, InSlot(anims_Light, slot), InSlot(anims_Face, slot));
	}
}
