/*
 * Keeps one persistent loader object that queues mesh load operations by asset path and runs them
 * one at a time from a coroutine. Load reuses a cached operation if its weak reference is still
 * alive, or creates one. Either way it raises the priority, refreshes the timestamp, adds a
 * reference and queues the operation unless its asset is already present. Each pass of Main drops
 * finished or cancelled operations, sorts the rest with their own CompareTo, waits on the first
 * one's Run and then flushes the AssetBundleManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace IxneTro
{
	// WARRING: Currently the MeshLoader is not thread safe!

	public class MeshLoader : MonoBehaviour {

		private static MeshLoader s_Instance;

		public static MeshLoader Instance {

			get { 

				// Only the access that first sets the instance, by finding or creating it, marks
				// it to survive scene loads.
				bool isAlreadyHaveInstance = s_Instance != null;

				if (s_Instance == null) {
					s_Instance = FindObjectOfType(typeof(MeshLoader)) as MeshLoader;
				}
				if (s_Instance == null) {
					GameObject go = new GameObject();
					go.name = "MeshLoader";
					s_Instance = go.AddComponent<MeshLoader>();
				}
				if (!isAlreadyHaveInstance) {
					DontDestroyOnLoad(s_Instance.gameObject);
				}

				return s_Instance; 
			}
		}

		public static void UnloadUnusedAssets () {

			// Remove all dead assets from the Mesh Loader's cache...

			MeshLoader ml = s_Instance;
			if (ml) {
				List<string> remove = new List<string>();
				foreach (KeyValuePair<string, System.WeakReference> item in ml.Cache) {
					// An entry counts as dead when its operation was collected or holds no
					// references.
					MeshLoadOperation operation = item.Value.IsAlive ? item.Value.Target as MeshLoadOperation : null;
					if (operation == null || operation.ReferenceCount == 0)
						remove.Add(item.Key);
				}
				// Keys are removed in a second loop because changing a Dictionary during foreach
				// throws.
				foreach (string key in remove) {
					ml.Cache.Remove(key);
				}

				if (AssetBundleManager.Instance != null)
					AssetBundleManager.Instance.Flush ();
			}
		}

		/// <summary>
		/// The cache holds weak references, so it never keeps an operation alive by itself; List
		/// holds the pending operations strongly.
		/// </summary>
		internal Dictionary<string, System.WeakReference> Cache { get; set; }
		internal List<MeshLoadOperation> List { get; set; }

		void Awake ()
		{
			// A second loader destroys only this component and returns before Cache and List are
			// created.
			if (Instance != this) {
				DestroyObject (this);
				return;
			}

			Cache = new Dictionary<string, System.WeakReference> ();
			List = new List<MeshLoadOperation> ();
			StartCoroutine (Main ());
		}

		IEnumerator Main() {
			while (true) {
				if (List.Count == 0) {
					// With nothing queued, the coroutine waits one frame and checks again.
					yield return null;
				} else {
					CleanupList ();

					SortList ();

					MeshLoadOperation operation = List [0];
					// The loop does not move on until whatever Run returns has finished.
					yield return operation.Run ();
					operation = null;
				}

				CleanupList ();

				if (AssetBundleManager.Instance != null)
					AssetBundleManager.Instance.Flush ();
			}
		}

		void SortList () {
			List.Sort ((a, b) => {
				return a.CompareTo(b);
			});
		}


		void CleanupList() {
			int i = List.Count;
			// Walking backward keeps RemoveAt from shifting entries not yet visited.
			while (i-- > 0) {
				MeshLoadOperation operation = List [i];
				if (operation.Asset != null) {
					operation.State = MeshLoadOperationState.Done;
				}
				if (operation.State == MeshLoadOperationState.Done) {
					List.RemoveAt (i);
				}

				// A pending operation that nobody references any more is cancelled.
				if (operation.State == MeshLoadOperationState.Unknown && operation.ReferenceCount == 0) {
					operation.Cancel ();
				}

				if (operation.State == MeshLoadOperationState.Cancelled) {
					List.RemoveAt (i);
				}
			}
		}

		public MeshLoadOperation Find (string assetPath) {
			if (Cache.ContainsKey(assetPath)) {
				if (Cache [assetPath].IsAlive) {
					return Cache [assetPath].Target as MeshLoadOperation;
				}
				// A collected entry is removed so that Load can Add the path again without a
				// duplicate-key exception.
				Cache.Remove (assetPath);
			}
			return null;
		}

		public MeshLoadOperation Load (string assetPath) {
			return Load (assetPath, 0);
		}

		public MeshLoadOperation Load (string assetPath, int priority) {
			MeshLoadOperation operation = Find (assetPath);

			if (operation != null) {
				// A repeated request can only raise priority: existing 2 with request 5 gives 5,
				// while request 1 keeps 2.
				operation.Priority = System.Math.Max (operation.Priority, priority);
				operation.Timestamp = Time.realtimeSinceStartup;
			} else {
				operation = new MeshLoadOperation (this);
				operation.AssetPath = assetPath;
				operation.Priority = priority;
				operation.Timestamp = Time.realtimeSinceStartup;

				Cache.Add (assetPath, new System.WeakReference(operation));
			}
			operation.AddReference ();

			// An already loaded asset is returned without being queued.
			if (operation.Asset != null || operation.State == MeshLoadOperationState.Done) {
				operation.State = MeshLoadOperationState.Done;
				return operation;
			}

			// A cancelled operation is revived so it is queued and run again.
			if (operation.State == MeshLoadOperationState.Cancelled) {
				operation.State = MeshLoadOperationState.Unknown;
			}

			if (!List.Contains (operation)) {
				List.Add (operation);
			}

			return operation;
		}
	}
}
