// Stand-in for Unity's UnityEngine.Resources: loads the app's own resource files that the start ships (a "Resources" folder
// beside the app; a path names a file without its extension) as text assets; the rest are not written, so loads give
// placeholders (see Placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string file = type == typeof(Object) || type == typeof(TextAsset) ? File(path) : null; // only text assets are shipped
			if (type == typeof(Object)) type = file != null ? typeof(TextAsset) : typeof(GameObject);
			if (!loaded.TryGetValue((path, type), out Object asset) || asset == null)
				loaded[(path, type)] = asset = file != null ? new TextAsset(System.IO.File.ReadAllBytes(file)) { name = Path.GetFileName(path) }
					: Placeholders.Asset(type, path.Substring(path.LastIndexOf('/') + 1));
			return asset;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			return Enumerable.Range(0, Placeholders.FolderSize).Select(i => Load<T>(path + "/" + i)).ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		internal static void Reset() { loaded.Clear(); }

		// The shipped file at path (its name without the extension), or null.
		static string File(string path)
		{
			string dir = Path.GetDirectoryName(Path.Combine(folder, path));
			return Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
		}
	}
}
