// The placeholder rule. Engine scenes and prefabs are not written, so what they would have held is made when the code
// reaches for it: an object looked up by name that no code created (GameObject.Find, Transform.Find), the component asked
// of such an object (GetComponent adds it the first time), a prefab or asset named to Resources.Load, and the null
// serialized fields (public or [SerializeField], not [HideInInspector]) of engine and UI types on a game script of a
// scene, as the scene file would have set them. A placeholder holding a script of the game is given no other one. A clone
// of a placeholder is a placeholder. Objects the code makes with `new GameObject` are not placeholders.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Placeholders
	{
		// A resource folder (Resources.LoadAll) holds this many blank assets; a blank texture is 100x100 pixels.
		internal const int FolderSize = 10;

		internal static GameObject Root(string name) { return new GameObject(name) { placeholder = true }; }

		internal static Transform Child(Transform parent, string name)
		{
			GameObject go = Root(name);
			go.transform.SetParent(parent, false);
			return go.transform;
		}

		// A prefab: an object kept outside the scene (not active, not found by name) that Instantiate copies into it.
		internal static GameObject Prefab(string name) { return new GameObject(name) { placeholder = true, asset = true }; }

		// The types each placeholder was given once: one destroyed later is not made again.
		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, System.Collections.Generic.HashSet<Type>> given = new();

		// A placeholder that holds a script of the game is that script's object: it is given no other script of the game.
		internal static Component ComponentFor(GameObject go, Type type)
		{
			if (!go.placeholder || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)
				|| IsGameScript(type) && go.components.Any(c => IsGameScript(c.GetType())) || !given.GetOrCreateValue(go).Add(type)) return null;
			return Engine.AddComponent(go, type, FillSerializedFields);
		}

		internal static Object Asset(Type type, string name)
		{
			if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
			if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Prefab(name).GetComponent(type);
			if (type.IsAbstract) return null;
			var asset = type == typeof(Texture2D) ? new Texture2D(100, 100) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute));
		}

		static bool IsGameScript(Type t) { return t.Assembly.GetName().Name == "Game"; }

		internal static void FillSerializedFields(Component c)
		{
			for (Type t = c.GetType(); IsGameScript(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f) && !f.IsDefined(typeof(HideInInspector)) && typeof(Object).IsAssignableFrom(f.FieldType)
						&& ReferenceEquals(f.GetValue(c), null))
						f.SetValue(c, Make(f.FieldType, f.Name, c.transform));
		}

		// A field named as a prefab holds a prefab; a game script the scene already has is that one; others get a scene object of their own,
		// in a container of its own under the script's object (the scene holds a script's widgets in its hierarchy, each in its group).
		static Object Make(Type type, string name, Transform script)
		{
			bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
			if (prefab || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return Asset(type, name);
			if (type == typeof(GameObject)) return Child(Child(script, name + " (group)"), name).gameObject;
			if (type.IsAbstract) return null;
			if (IsGameScript(type))
			{
				Object existing = Object.FindObjectsOfType(type).FirstOrDefault();
				if (existing != null) return existing;
			}
			return Child(Child(script, name + " (group)"), name).gameObject.GetComponent(type);
		}
	}
}
