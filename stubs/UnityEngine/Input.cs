// Stand-in for Unity's UnityEngine.Input: touches, mouse and keys that the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static Touch[] touchList = new Touch[0];
		static Vector3 mouse;
		static bool button, lastButton;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
		public static Vector3 mousePosition { get { return mouse; } }
		// Only the left button (0) is ever pressed, as on a touch device.
		public static bool GetMouseButton(int b) { return b == 0 && button; }
		public static bool GetMouseButtonDown(int b) { return b == 0 && button && !lastButton; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && !button && lastButton; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		// ---- host API ----
		public static void SetMouse(Vector3 position, bool pressed) { mouse = position; button = pressed; }
		/// <summary>The touches of the coming frames; the first one is mirrored into the mouse, as on a device.</summary>
		public static void SetTouches(params Touch[] list)
		{
			touchList = list;
			if (list.Length > 0) SetMouse(list[0].position, list[0].phase != TouchPhase.Ended && list[0].phase != TouchPhase.Canceled);
			else button = false;
		}
		public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }

		internal static void EndFrame() { lastButton = button; lastKeys.Clear(); lastKeys.UnionWith(keys); }
		internal static void Reset() { touchList = new Touch[0]; mouse = Vector3.zero; button = lastButton = false; keys.Clear(); lastKeys.Clear(); }
	}
}
