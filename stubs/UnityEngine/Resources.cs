// Stand-in for Unity's UnityEngine.Resources: the resource folders are not written, so loads give placeholders (see Placeholders).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (!loaded.TryGetValue((path, type), out Object asset) || asset == null)
				loaded[(path, type)] = asset = Placeholders.Asset(type, path.Substring(path.LastIndexOf('/') + 1));
			return asset;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Enumerable.Range(0, Placeholders.FolderSize).Select(i => Load<T>(path + "/" + i)).ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		internal static void Reset() { loaded.Clear(); }
	}
}
