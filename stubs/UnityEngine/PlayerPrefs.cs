// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value preferences kept in a JSON file under
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new();
			public Dictionary<string, float> floats { get; set; } = new();
			public Dictionary<string, string> strings { get; set; } = new();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		// Loads lazily, and again whenever persistentDataPath points at another folder.
		static Store Prefs
		{
			get
			{
				string path = FilePath;
				if (store == null || path != loadedFrom)
				{
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
					loadedFrom = path;
				}
				return store;
			}
		}

		public static void Save()
		{
			Store s = Prefs;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(s));
		}

		// A key holds one value; setting it with another type replaces the old one.
		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			Remove(key);
			into[key] = value;
			// Every set writes the whole file at once, while Unity keeps changes in memory until
			// Save or quit.
			Save();
		}

		static void Remove(string key)
		{
			Prefs.ints.Remove(key);
			Prefs.floats.Remove(key);
			Prefs.strings.Remove(key);
		}

		public static void SetInt(string key, int value) => Set(Prefs.ints, key, value);
		public static void SetFloat(string key, float value) => Set(Prefs.floats, key, value);
		public static void SetString(string key, string value) => Set(Prefs.strings, key, value);

		public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue;

		public static bool HasKey(string key) => Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
	}
}
