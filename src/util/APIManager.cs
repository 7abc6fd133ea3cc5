using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using loader;
using manager;

namespace util {
	/// <summary>
	/// Downloads the cross-promotion ad's pictures into a folder, through the game's download queue,
	/// and keeps their textures by file path.
	/// </summary>
	public class APIManager {

		private static APIManager instance;

		public IDictionary<string, Texture2D> textures = new Dictionary<string, Texture2D> ();

		public static APIManager GetInstance () {
			if (instance == null) {
				instance = new APIManager ();
			}
			return instance;
		}

		public static void ClearInstance () {
			instance = null;
		}

		/// <summary>
		/// onDone gets the saved file's path, the key of its texture; it is not called when the picture
		/// could not be had.
		/// </summary>
		public void Download (string url, string dir, Action<string> onDone) {
			if (!Directory.Exists (dir)) {
				Directory.CreateDirectory (dir);
			}
			HttpClientManager.getInstance ().Download (url, dir, false, path => {
				Texture2D texture;
				if (DataLoader.getInstance ().textures.TryGetValue (path, out texture) && texture != null) {
					textures [path] = texture;
					onDone (path);
				}
			});
		}
	}
}
