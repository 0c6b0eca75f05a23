using UnityEngine;

namespace IxneTro
{
	/// <summary>
	/// The game's art comes from Resources rather than asset bundles, so flushing means letting
	/// the engine unload the assets nothing references any more.
	/// </summary>
	public class AssetBundleManager {

		static AssetBundleManager s_Instance;

		public static AssetBundleManager Instance {
			get {
				if (s_Instance == null)
					s_Instance = new AssetBundleManager ();
				return s_Instance;
			}
		}

		public void Flush () {
			Resources.UnloadUnusedAssets ();
		}
	}
}
