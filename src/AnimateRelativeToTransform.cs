using UnityEngine;
using IxneTro;

/// <summary>
/// Plays one of two animations by the side the object tagged tagToFind is on: slot 0 when it is
/// left of this transform, slot 1 when right. Then tells the matching delegate the position on
/// that side and the animation's length.
/// </summary>
public class AnimateRelativeToTransform : LightAnimationComponent {
	public delegate void AnimationDelegate(Transform position, float animationLength);

	public AnimationDelegate StartLeftOftTransformAnimation;
	public AnimationDelegate StartRightOftTransformAnimation;

	private string tagToFind;
	private MeshAnimationAsset[] anims;
	private MeshAnimationAsset[] anims_Light;
	private MeshAnimationAsset[] anims_Face;
	private Transform leftPosition;
	private Transform rightPosition;

	public AnimateRelativeToTransform(Transform transform, string tagToFind, MeshAnimationAsset[] anims, MeshAnimationAsset[] anims_Light, MeshAnimationAsset[] anims_Face, Transform leftPosition, Transform rightPosition) : base(transform) {
		this.tagToFind = tagToFind;
		this.anims = anims;
		this.anims_Light = anims_Light;
		this.anims_Face = anims_Face;
		this.leftPosition = leftPosition;
		this.rightPosition = rightPosition;
	}

	/// <summary>
	/// Plays nothing (animationToPlay null) when no object has the tag or the side has no
	/// animation.
	/// </summary>
	public override void Animate(int frame = 0) {
		animationToPlay = null;
		GameObject target = GameObject.FindWithTag(tagToFind);
		if (target == null) {
			return;
		}
		bool left = target.transform.position.x < myTransform.position.x;
		int slot = left ? 0 : 1;
		animationToPlay = InSlot(anims, slot);
		if (animationToPlay == null) {
			return;
		}
		PlayFromFrame(animationToPlay, false, frame, speedMultiplier, InSlot(anims_Light, slot), InSlot(anims_Face, slot));
		if (left) {
			if (StartLeftOftTransformAnimation != null) {
				StartLeftOftTransformAnimation(leftPosition, AnimationToPlayDuration());
			}
		} else {
			if (StartRightOftTransformAnimation != null) {
				StartRightOftTransformAnimation(rightPosition, AnimationToPlayDuration());
			}
		}
	}
}
