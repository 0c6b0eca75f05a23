// Stand-in for the Unity 4 engine (UnityEngine): Resources, served from the assets the host registers (EngineHost.RegisterAsset / AssetResolver).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> resolved = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (EngineHost.assets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset) && asset) return asset;
			string key = path + "|" + systemTypeInstance.FullName; // the resolver's answers are kept, so a path gives the same object each time
			if (!resolved.TryGetValue(key, out asset) && EngineHost.AssetResolver != null)
				resolved[key] = asset = EngineHost.AssetResolver(path, systemTypeInstance);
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
