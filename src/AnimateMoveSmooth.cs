using UnityEngine;
using IxneTro;

/// <summary>
/// The ghost's fly animation, fed by every move delta. While the ghost moves and no other ghost
/// animation is busy, it loops flyRight or flyLeft; a turn switches to the other one at the same
/// frame. When movement has stopped for stopDelay seconds it hands back to the ghost's idle.
/// </summary>
public class AnimateMoveSmooth : LightAnimationComponent {
	public delegate void AnimateSmoothDelegate(int frame);

	/// <summary>
	/// Hears the fly animation's current frame on every move step while it shows.
	/// </summary>
	public AnimateSmoothDelegate JumpToFrameDelegate;

	private GhostContainer ghost;
	private MeshAnimationAsset flyRight;
	private MeshAnimationAsset flyLeft;
	private float moveThreshold;
	private float stopDelay;
	private bool moving;
	private bool facingRight = true;
	private float lastMoveTime;

	/// <param name="moveThreshold">The smallest move per step that counts as flying.</param>
	/// <param name="stopDelay">Seconds without such a move before the ghost goes back to idle.</param>
	public AnimateMoveSmooth(Transform transform, GhostContainer ghost, MeshAnimationAsset flyRight, MeshAnimationAsset flyLeft, float moveThreshold, float stopDelay) : base(transform) {
		this.ghost = ghost;
		this.flyRight = flyRight;
		this.flyLeft = flyLeft;
		this.moveThreshold = moveThreshold;
		this.stopDelay = stopDelay;
	}

	/// <summary>
	/// The delta is old position minus new, so a negative x means flying right.
	/// </summary>
	public void AnimateSmooth(Vector3 delta) {
		if (new Vector2(delta.x, delta.y).magnitude > moveThreshold) {
			moving = true;
			lastMoveTime = Time.time;
			bool turned = false;
			if (delta.x < 0 && !facingRight) {
				facingRight = true;
				turned = true;
			} else if (delta.x > 0 && facingRight) {
				facingRight = false;
				turned = true;
			}
			if (ghost.IsAnimationBusy()) {
				return;
			}
			if (!IsFlyShowing()) {
				Animate(0);
			} else if (turned) {
				Animate(myMeshAnimator.Frame);
			}
		} else if (moving && Time.time - lastMoveTime >= stopDelay) {
			moving = false;
			// Whatever is not a busy ghost animation (the fly, or nothing after an idle request
			// refused while moving) gives way to idle.
			if (!ghost.IsAnimationBusy()) {
				ghost.AnimateIdle();
			}
			return;
		}
		if (JumpToFrameDelegate != null && IsFlyShowing()) {
			JumpToFrameDelegate(myMeshAnimator.Frame);
		}
	}

	/// <summary>
	/// Plays anim and returns its duration, or returns 0 while the ghost flies (the fly animation
	/// keeps the animator).
	/// </summary>
	public float AnimateIfNotMoving(AnimateQueued anim) {
		if (moving) {
			return 0;
		}
		anim.Animate(0);
		return anim.AnimationToPlayDuration();
	}

	/// <summary>
	/// Loops the fly animation of the current direction from the given frame.
	/// </summary>
	public override void Animate(int frame = 0) {
		animationToPlay = facingRight ? flyRight : flyLeft;
		if (animationToPlay == null) {
			return;
		}
		PlayFromFrame(animationToPlay, true, frame, speedMultiplier);
	}

	private bool IsFlyShowing() {
		MeshAnimationAsset shown = myMeshAnimator.Animation;
		return shown != null && (shown == flyRight || shown == flyLeft) && myMeshAnimator.IsPlaying;
	}
}
