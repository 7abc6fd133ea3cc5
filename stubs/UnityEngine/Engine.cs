// The host side of the engine stand-in (Unity's player): scenes, the player loop, destroy, clone; used by the start and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Seconds of game time per frame. A frame also lets 1 ms of real time pass, so the game's network
		/// threads answer within a bounded number of frames.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>Exceptions thrown by scripts (logged and swallowed, as Unity does).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool HasQuit { get; private set; }
		/// <summary>The last URL the game asked to open (Application.OpenURL).</summary>
		public static string LastOpenedUrl { get; internal set; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static int pendingScene = -1;
		static AsyncOperation pendingOp;
		static bool quitRequested;
		static List<Component> building; // components added while a scene is built; woken when it is complete

		internal static int loadedLevel = -1;
		internal static int mainThread; // the thread that loaded the first scene: the player loop's
		internal static string loadedLevelName = "";

		// ---- host API ----
		public static void RegisterScene(int index, string name, Action builder) { scenes[index] = (name, builder); }

		/// <summary>Loads a registered scene now (the first scene), as the player does at start.</summary>
		public static void LoadScene(int index)
		{
			if (!scenes.ContainsKey(index)) throw new ArgumentException("no scene " + index);
			mainThread = Environment.CurrentManagedThreadId;
			foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.asset).ToList()) DestroyNow(go);
			loadedLevel = index;
			loadedLevelName = scenes[index].name;
			building = new List<Component>();
			try
			{
				scenes[index].build();
				for (int done = 0; done < building.Count; done++) Placeholders.FillSerializedFields(building[done]);
			}
			finally
			{
				List<Component> added = building;
				building = null;
				foreach (Component c in added) Sync(c);
			}
		}

		/// <summary>One frame of the player loop.</summary>
		public static void Step()
		{
			if (HasQuit) return;
			Time.Advance(FrameStep);
			MouseEvents.Send();
			// Scripts added while others start (a scene part reached for in Start) start in this frame too.
			for (List<MonoBehaviour> toStart; (toStart = Behaviours().Where(b => b.live && !b.started).ToList()).Count > 0;)
				foreach (MonoBehaviour b in toStart)
				{
					if (!b.live || b.started) continue;
					b.started = true;
					if (Messages.Call(b, "Start", null) is IEnumerator e) b.StartCoroutine(e);
				}
			foreach (MonoBehaviour b in Behaviours()) if (b.live && b.started) Messages.Call(b, "Update", null);
			foreach (MonoBehaviour b in Behaviours()) if (!b.destroyed && b.owner.activeInHierarchy) b.RunScheduled();
			foreach (MonoBehaviour b in Behaviours()) if (b.live && b.started) Messages.Call(b, "LateUpdate", null);
			EndOfFrame();
			System.Threading.Thread.Sleep(1);
		}

		public static void Run(int frames) { for (int i = 0; i < frames && !HasQuit; i++) Step(); }

		/// <summary>Steps frames until the condition holds (true) or maxFrames have run or the game quit (false).</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !HasQuit; i++) { if (condition()) return true; Step(); }
			return condition();
		}

		/// <summary>A tap at a screen point: a frame with the touch begun, one with it ended, then one without touches.</summary>
		public static void Tap(Vector2 screenPosition)
		{
			Input.SetTouches(new Touch(screenPosition, TouchPhase.Began)); Step();
			Input.SetTouches(new Touch(screenPosition, TouchPhase.Ended)); Step();
			Input.SetTouches(); Step();
		}

		/// <summary>Sends OnApplicationPause(paused) to every script, as the device does on leaving or returning to the game.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		/// <summary>Destroys every object and clears scenes, time, input and state, so the next test starts afresh.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
			objects.Clear(); toDestroy.Clear(); scenes.Clear(); Exceptions.Clear();
			pendingScene = -1; pendingOp = null; quitRequested = false; HasQuit = false; building = null;
			loadedLevel = -1; loadedLevelName = ""; LastOpenedUrl = null;
			Time.Reset(); Input.Reset(); MouseEvents.Reset(); Resources.Reset();
		}

		// ---- engine internals ----
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed).ToList(); }
		static List<MonoBehaviour> Behaviours() { return objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList(); }

		internal static void Broadcast(string message, object value)
		{
			foreach (MonoBehaviour b in Behaviours()) if (b.live) Messages.Send(b, message, value);
		}

		internal static Component AddComponent(GameObject go, Type type, Action<Component> beforeAwake)
		{
			// Like Unity, a script with only constructors that take arguments is made without running one; the nearest base's runs (the engine's part).
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			Type made = type;
			while (made.GetConstructor(all, null, Type.EmptyTypes, null) == null) made = made.BaseType;
			var c = (Component)(made == type ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
			if (made != type) made.GetConstructor(all, null, Type.EmptyTypes, null).Invoke(c, null);
			c.owner = go;
			go.components.Add(c);
			beforeAwake?.Invoke(c);
			if (building != null) building.Add(c); else Sync(c);
			return c;
		}

		// Brings a component in line with its object's active flag and its enabled flag: Awake, OnEnable, OnDisable.
		static void Sync(Component c)
		{
			if (c.destroyed || building != null) return;
			bool active = c.owner.activeInHierarchy;
			if (active && !c.awoken) { c.awoken = true; Messages.Call(c, "Awake", null); if (c.destroyed) return; }
			bool live = active && (!(c is Behaviour b) || b.enabled);
			if (live == c.live) return;
			c.live = live;
			Messages.Call(c, live ? "OnEnable" : "OnDisable", null);
			if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		internal static void EnabledChanged(Behaviour b) { Sync(b); }
		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (was == go.activeInHierarchy) return;
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) Sync(c);
		}

		internal static void ScheduleDestroy(Object obj, float delay) { toDestroy.Add((obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) Kill(c);
				go.transform.parent?.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { Kill(c); c.owner.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.live) { c.live = false; Messages.Call(c, "OnDisable", null); }
			if (c.awoken) Messages.Call(c, "OnDestroy", null);
			if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
			c.destroyed = true;
		}

		static void EndOfFrame()
		{
			foreach (var d in toDestroy.Where(d => d.at <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.obj); }
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
				if (pendingOp != null) { pendingOp.isDone = true; pendingOp = null; }
			}
			if (quitRequested)
			{
				Broadcast("OnApplicationQuit", null);
				HasQuit = true;
			}
			Input.EndFrame();
		}

		// ---- called by Application ----
		internal static AsyncOperation RequestScene(int index)
		{
			if (!scenes.ContainsKey(index)) { Debug.LogError("Scene " + index + " is not registered"); return new AsyncOperation { isDone = true }; }
			pendingScene = index;
			return pendingOp = new AsyncOperation();
		}
		internal static int SceneIndex(string name)
		{
			foreach (var s in scenes) if (s.Value.name == name) return s.Key;
			return -1;
		}
		internal static void RequestQuit() { quitRequested = true; }

		// ---- Instantiate: a copy of the object tree; fields copied, references into the tree remapped ----
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.CopyAsset();
			var map = new Dictionary<Object, Object>();
			List<Component> added = building;
			building = new List<Component>();
			GameObject copy;
			try
			{
				copy = CopyTree(source, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			}
			finally
			{
				List<Component> cloned = building;
				building = added;
				foreach (Component c in cloned) if (added != null) added.Add(c); else Sync(c);
			}
			copy.name = source.name + "(Clone)";
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, placeholder = source.placeholder };
			go.activeFlag = source.activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = AddComponent(go, c.GetType(), null);
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		// Engine and library parts keep all their state; game scripts copy what Unity serializes (public or [SerializeField]).
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool all = t.Assembly.GetName().Name != "Game";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (all || Placeholders.IsSerialized(f))
						f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
			if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o && map.TryGetValue(o, out Object mapped)) return mapped;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
