namespace IxneTro
{
	/// <summary>
	/// One animator of a MeshSet, found under the key that is its path below the set, e.g.
	/// "Body/Arm".
	/// </summary>
	public class MeshSetElement {

		public string Key { get; private set; }
		public MeshAnimator Animator { get; private set; }

		public MeshSetElement (string key, MeshAnimator animator) {
			Key = key;
			Animator = animator;
		}

		/// <summary>
		/// Shows or hides the animator's object; a hidden element is stopped first.
		/// </summary>
		public void Toggle (bool visible) {
			if (!Animator)
				return;
			if (!visible)
				Animator.Stop ();
			Animator.gameObject.SetActive (visible);
		}
	}
}
