using UnityEngine;

namespace IxneTro
{
	/// <summary>
	/// Empty virtual implementations of the animator callbacks, so a subclass attached to an object
	/// overrides only those it needs.
	/// </summary>
	public class MeshAnimatorDelegate : MonoBehaviour, IMeshAnimatorDelegate {

		public virtual void OnMeshAnimatorFrame (MeshAnimator animator)
		{
		}

		public virtual void OnMeshAnimatorPlay (MeshAnimator animator)
		{
		}

		public virtual void OnMeshAnimatorStop (MeshAnimator animator)
		{
		}
	}

}
