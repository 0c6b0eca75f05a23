using UnityEngine;
using IxneTro;

/// <summary>
/// An asset holding several lists of mesh animations (the ghost intro: intro, boo, fly left, fly
/// right, second boo).
/// </summary>
public class AnimationListObject : ScriptableObject {
	public MeshAnimationAsset[] animationList;
	public MeshAnimationAsset[] animationList0;
	public MeshAnimationAsset[] animationList2;
	public MeshAnimationAsset[] animationList3;
	public MeshAnimationAsset[] animationList4;
}
