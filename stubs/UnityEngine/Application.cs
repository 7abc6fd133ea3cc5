// Stand-in for Unity's UnityEngine.Application: scene loading, quit, platform, data folder, URLs.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		/// <summary>A folder under the temp dir, or where UNITY_PERSISTENT_DATA_PATH points.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void LoadLevel(string name) { Engine.RequestScene(Engine.SceneIndex(name)); }
		public static void LoadLevel(int index) { Engine.RequestScene(index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(Engine.SceneIndex(name)); }

		public static void Quit() { Engine.RequestQuit(); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); Engine.LastOpenedUrl = url; }
	}
}

// Only imported by the game; nothing in it is used.
namespace UnityEngine.SceneManagement
{
	public struct Scene { }
}
