using System;
using UnityEngine;

namespace util {
	/// <summary>
	/// The game's constants and settings. The server address is a setting: GAME_SERVER_URL in the
	/// environment (for example "http://127.0.0.1:8080/?") or assigning SERVER_URL moves the game
	/// and every address below to another server. Requests are SERVER_URL + "t=" + command.
	/// </summary>
	public class Constants {

		public static string SERVER_URL = Environment.GetEnvironmentVariable ("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/?";

		/// <summary>
		/// The server's root, SERVER_URL without its query mark; the addresses below are under it.
		/// </summary>
		private static string SERVER_ROOT { get { return SERVER_URL.TrimEnd ('?'); } }

		public static string EXCEPTION_HANDLING_URL { get { return SERVER_ROOT + "crash_log"; } }
		/// <summary>
		/// News images are NEWS_URL + news id + "/" + card number + ".png".
		/// </summary>
		public static string NEWS_URL { get { return SERVER_ROOT + "news/"; } }
		/// <summary>
		/// Shop previews: birds and items are id + ".png", backgrounds id + ".jpg".
		/// </summary>
		public static string SHOP_BIRDS_URL { get { return SERVER_ROOT + "shop/birds/"; } }
		public static string SHOP_ITEMS_URL { get { return SERVER_ROOT + "shop/items/"; } }
		public static string SHOP_BACKGROUNDS_URL { get { return SERVER_ROOT + "shop/backgrounds/"; } }

		public static readonly string GOOGLE_PLAY_MARKET_URL = AdConstants.GOOGLE_PLAY_MARKET_URL;
		public static readonly string AMAZON_APP_STORE_URL = AdConstants.AMAZON_APP_STORE_URL;

		/// <summary>
		/// Store builds: CONFIG_VERSION (a setting) tells which store this build is for.
		/// </summary>
		public static string CONFIG_VERSION = AdConstants.CONFIG_VERSION;
		public static readonly string GOOGLE_CONFIG_VERSION = AdConstants.GOOGLE_VERSION.ToString ();
		public static readonly string AMAZON_CONFIG_VERSION = AdConstants.AMAZON_VERSION.ToString ();
		/// <summary>
		/// Whole number; the server's updateVersion above it asks for an update.
		/// </summary>
		public static readonly string APP_VERSION = "1";

		public static readonly string GOAL_DATA_PATH = Application.persistentDataPath + "/goals";
		public static readonly string GOAL_DATA_FILE_PATH = GOAL_DATA_PATH + "/goals.txt";
		public static readonly string NEWS_PATH = Application.persistentDataPath + "/news";
		public static readonly string SCREENSHOT_PATH = Application.persistentDataPath + "/screenshots";
		public static readonly string SHOP_BIRD_PATH = Application.persistentDataPath + "/shop_birds";
		public static readonly string SHOP_ITEM_PATH = Application.persistentDataPath + "/shop_items";
		public static readonly string SHOP_BACKGROUND_PATH = AdConstants.SHOP_BACKGROUND_PATH;

		/// <summary>
		/// The player's rate state (userData.appRateState), as sent with CheckReviewState.
		/// </summary>
		public static readonly int APP_CAN_RATE = 0;
		public static readonly int APP_RATED = 1;
		public static readonly int NEVER_SHOW_RATE = 2;

		/// <summary>
		/// Player levels at which the buttons open.
		/// </summary>
		public static readonly int FRIENDS_BUTTON_LEVEL = 2;
		public static readonly int CAGES_BUTTON_LEVEL = 3;
		public static readonly int EGG_BUTTONS_LEVEL = 3;
		public static readonly int FEATURED_BUTTON_LEVEL = 4;
		public static readonly int CHAT_BUTTON_LEVEL = 5;

		public static readonly int BIRD_MAX_COUNT = 20;
		public static readonly int FRIENDS_LIMIT = 50;

		/// <summary>
		/// Seconds a toast stays on screen.
		/// </summary>
		public static readonly float TOAST_TIME = 2f;
		public static readonly float TOAST_TIME_SLOW = 3f;
		public static readonly float TOAST_TIME_LONG = 4f;

		/// <summary>
		/// Away this many seconds, the game reloads the tank on resume.
		/// </summary>
		public static readonly long PASSED_TIME_SECONDS_REALOAD = 300;

		/// <summary>
		/// Where eggs settle in the tank, in world units.
		/// </summary>
		public static readonly float NEST_X = -0.75f;
		public static readonly float NEST_Y = -1.6f;

		/// <summary>
		/// Screen diagonals in inches; fish are scaled by SCALE_FOR_BIG_DISPLAYS above a phone's.
		/// </summary>
		public static readonly float MINI_TABLET_DIAGONAL = 6.5f;
		public static readonly float TABLET_DIAGONAL = 9f;
		public static readonly float SCALE_FOR_BIG_DISPLAYS = 0.8f;

		public static readonly string VALENTINE_THEME_ID = "14";

		public static readonly string[] MALE_PARROT_NAMES = {"Bubbles", "Finn", "Nemo", "Captain", "Splash", "Gill", "Marlin", "Oscar", "Rocky", "Sharky"};
		public static readonly string[] FEMALE_PARROT_NAMES = {"Coral", "Pearl", "Marina", "Goldie", "Shelly", "Dory", "Ariel", "Bella", "Wanda", "Sunny"};
	}
}
