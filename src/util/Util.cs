using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using data;

namespace util {
	public class Util {
		/// <summary>
		/// Speeding up costs one seastar for each full five minutes left; the last five are free.
		/// </summary>
		private static readonly long SECONDS_PER_INSTANT_FEATHER = 5 * 60;

		/// <summary>
		/// The types AnimateMoney takes: what the reward is and which counter it flies to.
		/// </summary>
		private static readonly int MONEY_TYPE_COIN = 1;
		private static readonly int MONEY_TYPE_FEATHER = 2;

		/// <summary>
		/// The key's value as a number (the JSON may hold it as a number or as text), or
		/// defaultValue when the key is missing, null or not a number.
		/// </summary>
		public static int OptInt (IDictionary json, string key, int defaultValue = 0) {
			return (int)OptLong (json, key, defaultValue);
		}

		public static long OptLong (IDictionary json, string key, long defaultValue) {
			object value = json.Contains (key) ? json [key] : null;
			double number;
			if (value != null && double.TryParse (Convert.ToString (value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
				return (long)number;
			}
			return defaultValue;
		}

		public static string OptString (IDictionary json, string key, string defaultValue) {
			object value = json.Contains (key) ? json [key] : null;
			return value != null ? Convert.ToString (value, CultureInfo.InvariantCulture) : defaultValue;
		}

		/// <summary>
		/// Lower-case hex MD5 of the UTF-8 text.
		/// </summary>
		public static string Md5 (string text) {
			using (MD5 md5 = MD5.Create ()) {
				byte[] hash = md5.ComputeHash (Encoding.UTF8.GetBytes (text));
				StringBuilder builder = new StringBuilder ();
				for (int i = 0; i < hash.Length; i++) {
					builder.Append (hash [i].ToString ("x2"));
				}
				return builder.ToString ();
			}
		}

		/// <summary>
		/// Form encoding: a space becomes "+", other reserved characters %XX.
		/// </summary>
		public static string UrlEncode (string text) {
			return WebUtility.UrlEncode (text);
		}

		public static string URLDecode (string text) {
			return WebUtility.UrlDecode (text);
		}

		/// <summary>
		/// Milliseconds since the Unix epoch.
		/// </summary>
		public static long GetUnixTimestamp (DateTime date) {
			return (long)(date.ToUniversalTime () - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}

		/// <summary>
		/// For 3725 seconds gives "1h 2m 5s "; zero parts are left out, and 0 gives an empty string.
		/// </summary>
		public static string convertTimeInSecondsToString (long seconds) {
			string result = string.Empty;
			if (seconds / 3600 > 0) {
				result += seconds / 3600 + "h ";
			}
			if (seconds % 3600 / 60 > 0) {
				result += seconds % 3600 / 60 + "m ";
			}
			if (seconds % 60 > 0) {
				result += seconds % 60 + "s ";
			}
			return result;
		}

		/// <summary>
		/// "RRGGBB" or "RRGGBBAA", with or without a leading "#".
		/// </summary>
		public static Color HexToColor (string hex) {
			hex = hex.TrimStart ('#');
			byte r = byte.Parse (hex.Substring (0, 2), NumberStyles.HexNumber);
			byte g = byte.Parse (hex.Substring (2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse (hex.Substring (4, 2), NumberStyles.HexNumber);
			byte a = hex.Length >= 8 ? byte.Parse (hex.Substring (6, 2), NumberStyles.HexNumber) : (byte)255;
			return new Color (r / 255f, g / 255f, b / 255f, a / 255f);
		}

		/// <summary>
		/// The file's lines, or none when there is no file yet.
		/// </summary>
		public static IList<string> ReadLinesFromFile (string path) {
			if (!File.Exists (path)) {
				return new List<string> ();
			}
			return File.ReadAllLines (path);
		}

		/// <summary>
		/// Replaces the file with the lines.
		/// </summary>
		public static void WriteLinesToFile (string path, IList<string> lines) {
			File.WriteAllLines (path, lines);
		}

		public static string GetRandomMaleName () {
			return Constants.MALE_PARROT_NAMES [UnityEngine.Random.Range (0, Constants.MALE_PARROT_NAMES.Length)];
		}

		public static string GetRandomFemaleName () {
			return Constants.FEMALE_PARROT_NAMES [UnityEngine.Random.Range (0, Constants.FEMALE_PARROT_NAMES.Length)];
		}

		/// <summary>
		/// Sets the screen diagonal in inches and the resource size that goes with it. A screen that
		/// does not tell its dpi is taken at 160 dpi.
		/// </summary>
		public static void ComputeSize () {
			float dpi = Screen.dpi > 0 ? Screen.dpi : 160f;
			Global.SCREEN_DIAGONAL = Mathf.Sqrt (Screen.width * Screen.width + Screen.height * Screen.height) / dpi;
			if (Global.SCREEN_DIAGONAL > Constants.TABLET_DIAGONAL) {
				Global.sizeString = "large";
			} else if (Global.SCREEN_DIAGONAL > Constants.MINI_TABLET_DIAGONAL) {
				Global.sizeString = "medium";
			} else {
				Global.sizeString = "small";
			}
		}

		/// <summary>
		/// The world point under a screen position on the plane at depth z.
		/// </summary>
		public static Vector2 GetWorldPositionOnPlane (Vector3 screenPosition, float z) {
			Ray ray = Camera.main.ScreenPointToRay (screenPosition);
			float distance = (z - ray.origin.z) / ray.direction.z;
			return ray.origin + ray.direction * distance;
		}

		/// <summary>
		/// Shows the message on the UI for time seconds.
		/// </summary>
		public static void ShowToastMassage (string message, Color color, float time) {
			ToastLabel toast = CreateLabel ("Toast", message, color);
			toast.Invoke ("OnToastComleted", time);
		}

		/// <summary>
		/// A "+amount" label flies from the position to the counter of its type (1 coins, 2 seastars,
		/// otherwise elixirs, coloured as elixir goodId, to the breed lab button); on arrival the
		/// counters show the player's balance. fromWorld: the position is in the tank, not on the UI.
		/// delayed: the flight starts half a second later.
		/// </summary>
		public static void AnimateMoney (int amount, GameScene gameScene, bool fromWorld, Vector3 position, bool delayed, int type, int goodId) {
			Color color = type == MONEY_TYPE_COIN || type == MONEY_TYPE_FEATHER ? Color.white : GetElixirColor (goodId);
			ToastLabel moneyLabel = CreateLabel ("MoneyLabel", "+" + amount, color);
			if (fromWorld) {
				position = InputController.GetInstance ().uiCamera.ViewportToWorldPoint (Camera.main.WorldToViewportPoint (position));
			}
			moneyLabel.transform.position = position;
			Transform target = type == MONEY_TYPE_COIN ? gameScene.coinsLabel.transform
				: type == MONEY_TYPE_FEATHER ? gameScene.feathersLabel.transform : gameScene.breedLabBtn.transform;
			iTween.MoveTo (moneyLabel.gameObject, iTween.Hash ("x", target.position.x, "y", target.position.y, "time", 0.85f,
				"delay", delayed ? 0.5f : 0f, "oncomplete", "OnActionCompleted"));
		}

		private static ToastLabel CreateLabel (string name, string text, Color color) {
			GameObject labelObject = new GameObject (name);
			labelObject.transform.parent = GameObject.Find ("UI Root (2D)").transform;
			ToastLabel toastLabel = labelObject.AddComponent<ToastLabel> ();
			toastLabel.label = labelObject.AddComponent<UILabel> ();
			toastLabel.label.text = text;
			toastLabel.label.color = color;
			return toastLabel;
		}

		/// <summary>
		/// The elixir's tint: its configured hue (degrees) at full saturation and brightness.
		/// </summary>
		public static Color GetElixirColor (int elixirId) {
			return new HSBColor (GetElixirDataById (elixirId).hue / 360.0f, 1f, 1f, 1f).ToColor ();
		}

		/// <summary>
		/// The configured elixir with this id, or null.
		/// </summary>
		public static ElixirData GetElixirDataById (int elixirId) {
			IList<ElixirData> elixirs = DataManager.GetInstanse ().userData.configData.elixirDataList;
			for (int i = 0; i < elixirs.Count; i++) {
				if (elixirs [i].id == elixirId) {
					return elixirs [i];
				}
			}
			return null;
		}

		public static string GetElixirNameById (int elixirId) {
			return GetElixirDataById (elixirId).name;
		}

		public static string getAppVersion () {
			return Constants.APP_VERSION;
		}

		public static string getConfigVersion () {
			return Constants.CONFIG_VERSION;
		}

		public static string getDeviceId () {
			return SystemInfo.deviceUniqueIdentifier;
		}

		/// <summary>
		/// The club experience for exp: raised by the club-exp boost (percent) of the player's club
		/// level, unchanged without a club.
		/// </summary>
		public static int getClubExp (int exp) {
			UserData user = DataManager.GetInstanse ().userData;
			if (user.clanData != null) {
				for (int i = 0; i < user.clanLevelDataList.Count; i++) {
					if (user.clanLevelDataList [i].Level == user.clanData.clanLevel) {
						return exp + exp * user.clanLevelDataList [i].getBoostValueByType (ClubBoostData.BOOST_TYPE_CLUB_EXP) / 100;
					}
				}
			}
			return exp;
		}

		/// <summary>
		/// Seastars to finish a wait now; time is in seconds, or in milliseconds when inSeconds is
		/// false.
		/// </summary>
		public static int CalculateInstantGrowFeather (long time, bool inSeconds) {
			long seconds = inSeconds ? time : time / 1000;
			return (int)(seconds / SECONDS_PER_INSTANT_FEATHER);
		}

		/// <summary>
		/// Records a speed-up (what was sped up and the seastars paid) in the log.
		/// </summary>
		public static void SendSpeedupEvent (GameScene gameScene, string what, int feathers) {
			Debug.Log ("Speedup " + what + ": " + feathers + " seastars");
		}
	}
}
