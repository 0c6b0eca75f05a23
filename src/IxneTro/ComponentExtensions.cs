/*
 * Extensions that walk a component's transform chain upward, to find the nearest component of a
 * type or to join object names into a path.
 */
using UnityEngine;

namespace IxneTro
{
	public static class ComponentExtensions
	{
		public static T GetComponentInAncestors<T>(this Component component)
			where T : Component
		{
			T t = null;
			for (Transform parent = component.GetComponent<Transform>(); t == null && null != parent; parent = parent.parent)
				t = parent.GetComponent<T>();
			return t;
		}

		public static string GetPathInHierarchy (this Component component)
		{
			// Names are prepended, so the root comes first, e.g. "Root/Arm/Hand".
			string path = null;
			for (Transform parent = component.GetComponent<Transform>(); null != parent; parent = parent.parent)
				if (null == path)
					path = parent.name;
				else
					path = string.Format("{0}/{1}", parent.name, path);
			return path;
		}
	}
}
