using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The interact-spot arrays of the objects luring the victim, at normal and at low priority. The
/// newest normal one is the active one; low priority ones ("SlowLure", after the victim has risen)
/// count only when no normal one is left.
/// </summary>
public class StoreTransforms {

	private List<Transform[]> transforms = new List<Transform[]>();
	private List<Transform[]> lowPrioTransforms = new List<Transform[]>();

	/// <summary>
	/// Storing an array again makes it the newest, at the new priority.
	/// </summary>
	public void StoreTransform(Transform[] spots) {
		Remove(spots);
		transforms.Add(spots);
	}

	public void StoreTransformLowPrio(Transform[] spots) {
		Remove(spots);
		lowPrioTransforms.Add(spots);
	}

	/// <summary>
	/// True when the array was stored.
	/// </summary>
	public bool RemoveTransform(Transform[] spots) {
		return Remove(spots);
	}

	public void ClearTransforms() {
		transforms.Clear();
		lowPrioTransforms.Clear();
	}

	public bool HasActiveTransforms() {
		return GetActiveTransforms() != null;
	}

	/// <summary>
	/// The spots to walk to now, or null. Arrays whose spots were destroyed are dropped.
	/// </summary>
	public Transform[] GetActiveTransforms() {
		DropDestroyed(transforms);
		DropDestroyed(lowPrioTransforms);
		if (transforms.Count > 0) {
			return transforms[transforms.Count - 1];
		}
		if (lowPrioTransforms.Count > 0) {
			return lowPrioTransforms[lowPrioTransforms.Count - 1];
		}
		return null;
	}

	public int GetTransformListSize() {
		return transforms.Count + lowPrioTransforms.Count;
	}

	bool Remove(Transform[] spots) {
		bool removed = false;
		for (int i = transforms.Count - 1; i >= 0; i--) {
			if (SameSpots(transforms[i], spots)) {
				transforms.RemoveAt(i);
				removed = true;
			}
		}
		for (int i = lowPrioTransforms.Count - 1; i >= 0; i--) {
			if (SameSpots(lowPrioTransforms[i], spots)) {
				lowPrioTransforms.RemoveAt(i);
				removed = true;
			}
		}
		return removed;
	}

	static bool SameSpots(Transform[] a, Transform[] b) {
		if (a == b) {
			return true;
		}
		if (a == null || b == null || a.Length != b.Length) {
			return false;
		}
		for (int i = 0; i < a.Length; i++) {
			if (a[i] != b[i]) {
				return false;
			}
		}
		return true;
	}

	static void DropDestroyed(List<Transform[]> list) {
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list[i] == null || list[i].Length == 0) {
				list.RemoveAt(i);
				continue;
			}
			foreach (Transform spot in list[i]) {
				if (spot == null) {
					list.RemoveAt(i);
					break;
				}
			}
		}
	}
}
