using UnityEngine;
using System.Collections;

namespace IxneTro
{
	/// <summary>
	/// One queued load of a Resources asset, run by MeshLoader one at a time.
	/// </summary>
	public class MeshLoadOperation {

		MeshLoader Loader { get; set; }
		public string AssetPath { get; set; }
		public int Priority { get; set; }
		public float Timestamp { get; set; }
		public MeshLoadOperationState State { get; set; }
		public Object Asset { get; private set; }

		/// <summary>
		/// Each Load request for the path counts once; an operation still waiting with no
		/// reference left is cancelled by the loader.
		/// </summary>
		public int ReferenceCount { get; private set; }

		public MeshLoadOperation (MeshLoader loader) {
			Loader = loader;
		}

		internal void AddReference () {
			ReferenceCount++;
		}

		public void Cancel () {
			State = MeshLoadOperationState.Cancelled;
		}

		/// <summary>
		/// Higher priority first, then the older request.
		/// </summary>
		public int CompareTo (MeshLoadOperation other) {
			if (Priority != other.Priority)
				return other.Priority.CompareTo (Priority);
			return Timestamp.CompareTo (other.Timestamp);
		}

		/// <summary>
		/// Ends Done with the asset, or Cancelled when it was cancelled meanwhile or no asset is
		/// at the path.
		/// </summary>
		public IEnumerator Run () {
			if (State != MeshLoadOperationState.Unknown)
				yield break;
			State = MeshLoadOperationState.Running;
			ResourceRequest request = Resources.LoadAsync (AssetPath, typeof(Object));
			yield return request;
			if (State == MeshLoadOperationState.Cancelled)
				yield break;
			if (request.asset == null) {
				Debug.LogWarning ("MeshLoader: no asset at " + AssetPath);
				State = MeshLoadOperationState.Cancelled;
				yield break;
			}
			Asset = request.asset;
			State = MeshLoadOperationState.Done;
		}
	}
}
