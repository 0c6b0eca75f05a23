using UnityEngine;
using IxneTro;

/// <summary>
/// An asset pointing at mesh animations that are loaded only when it is loaded.
/// </summary>
public class AnimationReferenceObject : ScriptableObject {
	public MeshAnimationAsset[] animToLoad;
}
