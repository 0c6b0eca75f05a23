/*
 * Collects the MeshAnimator objects beneath this object, keyed by their path relative to it, and
 * switches which one is shown. Awake keeps the first self-active animator shown and stops and
 * hides the others. Activate hides every other element after running a deactivate callback on it,
 * which stops its animator by default. It then shows the chosen element and runs the activate
 * callback. Jump, Play and Stop are Activate calls with different activate callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IxneTro
{
	public class MeshSet : MonoBehaviour {

		public delegate void Block (MeshSetElement element);

		public MeshSetElement ActiveElement { get; private set; }
		private Dictionary<string, MeshSetElement> Elements { get; set; }

		public void Activate (string key, Block activate) {
			Activate (key, activate, delegate(MeshSetElement element) {
				if (element.Animator)
					element.Animator.Stop ();
			});
		}

		public void Activate (string key, Block activate, Block deactivate) {
			Activate (Find(key), activate, deactivate);
		}

		public void Activate (MeshSetElement element, Block activate) {
			Activate (element, activate, delegate(MeshSetElement other) {
				if (other.Animator)
					other.Animator.Stop ();
			});
		}

		public void Activate (MeshSetElement element, Block activate, Block deactivate) {
			foreach (MeshSetElement other in Elements.Values) {
				// The chosen element is skipped, so it is neither hidden nor deactivated.
				if (other == element) {
					continue;
				}
				deactivate (other);
				other.Toggle (false);
			}
			// An unknown key gives null, which still hides every element and leaves ActiveElement
			// unchanged.
			if (element != null) {
				element.Toggle (true);
				activate (element);
				ActiveElement = element;
			}
		}

		public void Each (Block action) {
			foreach (MeshSetElement element in Elements.Values)
				action (element);
		}

		public MeshSetElement Find (string key) {
			if (Elements.ContainsKey (key)) {
				return Elements [key];
			}
			return null;
		}

		public MeshAnimator FindAnimator (string key) {
			MeshSetElement element = Find (key);
			if (element != null) {
				return element.Animator;
			}
			return null;
		}

		public void Jump (string key, int frame) {
			Activate (key, delegate(MeshSetElement element) {
				if (element.Animator) {
					element.Animator.Jump (frame);
				}
			});
		}

		public void Play (string key) {
			Activate (key, delegate(MeshSetElement element) {
				if (element.Animator) {
					element.Animator.Play (1.0f);
				}
			});
		}

		public void Play (string key, int frame) {
			Activate (key, delegate(MeshSetElement element) {
				if (element.Animator)
				{
					element.Animator.Jump (frame);
					// Jumping first makes playback start from the given frame.
					element.Animator.Play (1.0f);
				}
			});
		}

		public void Stop (string key) {
			Activate (key, delegate(MeshSetElement element) {
				if (element.Animator) {
					element.Animator.Stop ();
				}
			});
		}

		string GetKey (Component component) {
			string key = null;
			// Builds the path upward, e.g. an animator on Body under Rig under the set gives
			// "Rig/Body"; on the set itself the loop never runs and null is returned.
			while (component != null && component.GetComponent<Transform>() != GetComponent<Transform>()) {
				if (key == null) {
					key = component.name;
				} else {
					key = component.name + "/" + key;
				}
				component = component.GetComponent<Transform> ().parent;
			}
			return key;
		}

		public void Awake () {
			MeshSetElement first = null;
			Dictionary<string, MeshSetElement> elements = new Dictionary<string, MeshSetElement>();
			// Passing true includes inactive children.
			foreach (MeshAnimator animator in gameObject.GetComponentsInChildren<MeshAnimator>(true)) {
				MeshSetElement element = new MeshSetElement (GetKey (animator), animator);
				// An animator on the set's own object has no path and is not one of its elements.
				if (element.Key == null)
					continue;
				// activeSelf ignores parents, so the first element whose own object is active
				// stays shown.
				if (first == null && element.Animator.gameObject.activeSelf) {
					first = element;
				} else {
					if (element.Animator) {
						element.Animator.Stop ();
					}
					element.Toggle (false);
				}
				// Two animators with the same path would make Add throw.
				elements.Add (element.Key, element);
			}
			Elements = elements;
		}
	}
}
