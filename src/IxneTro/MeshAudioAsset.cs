using UnityEngine;

namespace IxneTro
{
	/// <summary>
	/// The sound asset a MeshAnimationAsset can point at (MeshAnimationAsset.Audio).
	/// </summary>
	public class MeshAudioAsset : ScriptableObject {
	}
}
