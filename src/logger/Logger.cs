using UnityEngine;

namespace logger {
	/// <summary>
	/// The game's debug log. globalScene is the running scene, set by GlobalScene.Start.
	/// </summary>
	public class Logger {
		private static Logger instance;

		public GlobalScene globalScene;

		public static Logger GetInstance () {
			if (instance == null) {
				instance = new Logger ();
			}
			return instance;
		}

		public void DebugLog (string message) {
			Debug.Log (message);
		}
	}
}
