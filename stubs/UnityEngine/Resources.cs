// Stand-in for the Unity 4 engine (UnityEngine): Resources, served from the assets the host registers (EngineHost.RegisterAsset).
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			EngineHost.assets.TryGetValue(path, out asset);
			return asset && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>Done at once; a coroutine yielding it goes on the next frame.</summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f };
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}
