/*
 * Keeps each setting and progress value of the player under its own PlayerPrefs key, read and
 * written through small getters and setters, most of them on the object from getInstance and a few
 * static. PlayerPrefs holds only ints, floats and strings, so booleans are stored as the ints 1 or
 * 0 and longs as decimal text, through the private GetBool, SetBool, GetLong and SetLong helpers.
 * Two keys get a suffix per item: the ad id or the receiver id. Only SetUserId, saveUserData and
 * ClearUserData call PlayerPrefs.Save themselves; the other setters change PlayerPrefs without
 * calling Save.
 */
using UnityEngine;

namespace manager {
	/// <summary>
	/// The player's settings and progress kept on the device (PlayerPrefs), one key per value.
	/// Times are milliseconds since the Unix epoch unless told otherwise; longs are kept as text.
	/// </summary>
	public class PreferenceManager {
		/// <summary>
		/// The one shared object. It has no instance fields, so any object of this class reads the
		/// same PlayerPrefs keys.
		/// </summary>
		private static PreferenceManager instance;

		/// <summary>
		/// These strings are the names stored on the device, so changing one makes the value saved
		/// under the old string read back as its default.
		/// </summary>
		private static readonly string USER_ID = "user_id";
		private static readonly string SOCIALIN_USER_ID = "socialin_user_id";
		private static readonly string COINS = "coins";
		private static readonly string FEATHER = "feather";
		private static readonly string EXPERIENCE = "experience";
		private static readonly string HAS_NAME = "has_name";
		private static readonly string MUSIC = "music";
		private static readonly string SOUND = "sound";
		private static readonly string TUTORIAL_PASSED = "tutorial_passed";
		private static readonly string CRAFT_BET_TUTORIAL_PASSED = "craft_bet_tutorial_passed";
		private static readonly string CRAFT_COUNTER_TUTORIAL_PASSED = "craft_counter_tutorial_passed";
		private static readonly string GOOGLE_PLUS_CONNECT_DIALOG_VIEWED = "google_plus_connect_dialog_viewed";
		private static readonly string GOOGLE_PLUS_RESTORE_DIALOG_VIEWED = "google_plus_restore_dialog_viewed";
		private static readonly string JUST_CONNECTED = "just_connected";
		private static readonly string NOTIFICATIONS_ENABLED = "notifications_enabled";
		private static readonly string PLAY_START_TIME = "play_start_time";
		private static readonly string LAST_PLAY_TIME = "last_play_time";
		private static readonly string LAST_MAIL_SEND_DATE = "last_mail_send_date";
		private static readonly string LAST_MESSAGES_DATE = "last_messages_date";
		private static readonly string LAST_NEWS_RELEASED_DATE = "last_news_released_date";
		private static readonly string GOAL_VERSION = "goal_version";
		private static readonly string SHOP_ITEMS_VERSION = "shop_items_version";
		private static readonly string RATE_DIALOG_SHOWED_COUNT = "rate_dialog_showed_count";
		/// <summary>
		/// A prefix with the ad id appended, so ad 3 is kept under "interstatial_ad_count_3".
		/// </summary>
		private static readonly string INTERSTATIAL_AD_COUNT = "interstatial_ad_count_";
		/// <summary>
		/// Also a prefix: receiver "42" is kept under "sent_gift_by_receiver_42".
		/// </summary>
		private static readonly string SENT_GIFT_BY_RECEIVER = "sent_gift_by_receiver_";
		private static readonly string UNLOCKED_GOODS_SYNCHED = "unlocked_goods_synched";
		private static readonly string ROULETTE_GOODS_SYNCHED = "roulette_goods_synched";

		/// <summary>
		/// Creates the object on the first call and returns that same one until ClearInstance.
		/// </summary>
		public static PreferenceManager getInstance () {
			if (instance == null) {
				instance = new PreferenceManager ();
			}
			return instance;
		}

		/// <summary>
		/// Drops only the object. The values stay in PlayerPrefs, and the next getInstance builds a
		/// new object that reads them again.
		/// </summary>
		public static void ClearInstance () {
			instance = null;
		}

		public static void SetUserId (string userId) {
			PlayerPrefs.SetString (USER_ID, userId);
			// PlayerPrefs.Save writes the id to disk at once, instead of leaving it for a later
			// save.
			PlayerPrefs.Save ();
		}

		public static string GetUserID () {
			// An id that was never set reads as string.Empty, so CheckUserId returns false.
			return PlayerPrefs.GetString (USER_ID, string.Empty);
		}

		/// <summary>
		/// Whether this device already has a player.
		/// </summary>
		public static bool CheckUserId () {
			return GetUserID () != string.Empty;
		}

		public void SetSocialinUserId (string userId) {
			PlayerPrefs.SetString (SOCIALIN_USER_ID, userId);
		}

		/// <summary>
		/// Keeps the player's coins, seastars and experience (those flagged), sent with
		/// get_user_info; -1 when none are kept.
		/// </summary>
		public void saveUserData (bool coins, bool feather, bool experience) {
			// Takes the values DataManager's userData holds at the moment of the call, not values
			// passed in.
			if (coins) {
				PlayerPrefs.SetInt (COINS, DataManager.GetInstanse ().userData.coin);
			}
			if (feather) {
				PlayerPrefs.SetInt (FEATHER, DataManager.GetInstanse ().userData.feather);
			}
			if (experience) {
				// Experience is kept as text, so getExperience returns a string and its missing
				// value is "-1" rather than -1.
				PlayerPrefs.SetString (EXPERIENCE, DataManager.GetInstanse ().userData.experience.ToString ());
			}
			// Save runs once after the flagged writes. With all three flags false it still runs
			// but writes nothing new.
			PlayerPrefs.Save ();
		}

		public int getCoins () {
			// -1 means no coins were kept, which tells an empty key apart from a real balance of
			// 0.
			return PlayerPrefs.GetInt (COINS, -1);
		}

		public int getFeather () {
			return PlayerPrefs.GetInt (FEATHER, -1);
		}

		public string getExperience () {
			return PlayerPrefs.GetString (EXPERIENCE, "-1");
		}

		/// <summary>
		/// After this, getCoins and getFeather return -1 and getExperience returns "-1" until
		/// saveUserData runs again.
		/// </summary>
		public void ClearUserData () {
			PlayerPrefs.DeleteKey (COINS);
			PlayerPrefs.DeleteKey (FEATHER);
			PlayerPrefs.DeleteKey (EXPERIENCE);
			PlayerPrefs.Save ();
		}

		public bool HasName () {
			// A missing key reads false, so on a new device the player has no name yet.
			return GetBool (HAS_NAME, false);
		}

		public void SetHasName (bool hasName) {
			SetBool (HAS_NAME, hasName);
		}

		public int GetMusic () {
			// A missing key gives 1. The int is stored as passed, with no range check.
			return PlayerPrefs.GetInt (MUSIC, 1);
		}

		public void SetMusic (int music) {
			PlayerPrefs.SetInt (MUSIC, music);
		}

		public int GetSound () {
			return PlayerPrefs.GetInt (SOUND, 1);
		}

		public void SetSound (int sound) {
			PlayerPrefs.SetInt (SOUND, sound);
		}

		public bool IsTutorialPassed () {
			return GetBool (TUTORIAL_PASSED, false);
		}

		public void SetTutorialPassed (bool passed) {
			SetBool (TUTORIAL_PASSED, passed);
		}

		public bool IsCraftBetTutorialPassed () {
			return GetBool (CRAFT_BET_TUTORIAL_PASSED, false);
		}

		public void SetCraftBetTutorialPassed (bool passed) {
			SetBool (CRAFT_BET_TUTORIAL_PASSED, passed);
		}

		public bool IsCraftCounterTutorialPassed () {
			return GetBool (CRAFT_COUNTER_TUTORIAL_PASSED, false);
		}

		public void SetCraftCounterTutorialPassed (bool passed) {
			SetBool (CRAFT_COUNTER_TUTORIAL_PASSED, passed);
		}

		public bool IsGooglePlusConnectDialogViewed () {
			return GetBool (GOOGLE_PLUS_CONNECT_DIALOG_VIEWED, false);
		}

		public void SetGooglePlusConnectDialogViewed (bool viewed) {
			SetBool (GOOGLE_PLUS_CONNECT_DIALOG_VIEWED, viewed);
		}

		public void SetGooglePlusRestoreDialogViewed (bool viewed) {
			SetBool (GOOGLE_PLUS_RESTORE_DIALOG_VIEWED, viewed);
		}

		/// <summary>
		/// Set after the player connected an account, until the goals have been synced.
		/// </summary>
		public bool IsJustConnected () {
			return GetBool (JUST_CONNECTED, false);
		}

		public void SetJustConnected (bool justConnected) {
			SetBool (JUST_CONNECTED, justConnected);
		}

		public bool IsNotificationsEnabled () {
			// Unlike the other flags, this one defaults to true: notifications count as on until
			// they are turned off.
			return GetBool (NOTIFICATIONS_ENABLED, true);
		}

		public void SetNotificationsEnabled (bool enabled) {
			SetBool (NOTIFICATIONS_ENABLED, enabled);
		}

		public void SetPlayStartTime (long time) {
			SetLong (PLAY_START_TIME, time);
		}

		public long GetLastPlayTime () {
			// Returns 0, the Unix epoch itself, when no time was ever saved.
			return GetLong (LAST_PLAY_TIME, 0);
		}

		public void SetLastPlayTime (long time) {
			SetLong (LAST_PLAY_TIME, time);
		}

		/// <summary>
		/// Seconds since the Unix epoch of the last support mail.
		/// </summary>
		public void SetLastMailSendDate (int seconds) {
			// Kept as an int of seconds, not as text like the millisecond times.
			PlayerPrefs.SetInt (LAST_MAIL_SEND_DATE, seconds);
		}

		/// <summary>
		/// dateSent of the newest message log entry already seen.
		/// </summary>
		public long GetLastMessagesDate () {
			return GetLong (LAST_MESSAGES_DATE, 0);
		}

		public void SetLastMessagesDate (long date) {
			SetLong (LAST_MESSAGES_DATE, date);
		}

		/// <summary>
		/// dateReleased of the newest news already shown.
		/// </summary>
		public long GetPLastNewsReleaseedDate () {
			return GetLong (LAST_NEWS_RELEASED_DATE, 0);
		}

		public void SetLastNewsReleasedDate (long date) {
			SetLong (LAST_NEWS_RELEASED_DATE, date);
		}

		/// <summary>
		/// Version of the cached goals, -1 when none are cached.
		/// </summary>
		public int GetGoalVersion () {
			return PlayerPrefs.GetInt (GOAL_VERSION, -1);
		}

		public void SetGoalVersion (int version) {
			PlayerPrefs.SetInt (GOAL_VERSION, version);
		}

		/// <summary>
		/// Version of the cached shop items, -1 when none are cached.
		/// </summary>
		public int GetShopItemsVersion () {
			return PlayerPrefs.GetInt (SHOP_ITEMS_VERSION, -1);
		}

		public void SetShopItemsVersion (int version) {
			PlayerPrefs.SetInt (SHOP_ITEMS_VERSION, version);
		}

		public int GetRateDialogShowedCount () {
			return PlayerPrefs.GetInt (RATE_DIALOG_SHOWED_COUNT, 0);
		}

		public void SetRateDialogShowedCount (int count) {
			PlayerPrefs.SetInt (RATE_DIALOG_SHOWED_COUNT, count);
		}

		/// <summary>
		/// How often the full-screen ad with this id has been shown.
		/// </summary>
		public int GetInterstatialAdCount (int adId) {
			// Each ad id has its own key, and an id that was never shown reads 0.
			return PlayerPrefs.GetInt (INTERSTATIAL_AD_COUNT + adId, 0);
		}

		public void SetInterstatialAdCount (int adId, int count) {
			PlayerPrefs.SetInt (INTERSTATIAL_AD_COUNT + adId, count);
		}

		/// <summary>
		/// When a gift was last put in this friend's tank, -1 when never.
		/// </summary>
		public long GetSentGifByReceiver (string receiverId) {
			// When the key is missing, -1 becomes "-1" through ToString, and GetLong parses it
			// back to -1.
			return GetLong (SENT_GIFT_BY_RECEIVER + receiverId, -1);
		}

		public void SetSentGiftByReceiver (string receiverId, long seconds) {
			SetLong (SENT_GIFT_BY_RECEIVER + receiverId, seconds);
		}

		public bool isUnlockedGoodSynched () {
			return GetBool (UNLOCKED_GOODS_SYNCHED, false);
		}

		public bool isRouletteGoodsSynched () {
			return GetBool (ROULETTE_GOODS_SYNCHED, false);
		}

		private static bool GetBool (string key, bool defaultValue) {
			// Any nonzero stored int reads true. The default is passed in as 1 or 0, so a missing
			// key returns defaultValue.
			return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) != 0;
		}

		private static void SetBool (string key, bool value) {
			// Writes exactly 1 or 0, the values GetBool expects.
			PlayerPrefs.SetInt (key, value ? 1 : 0);
		}

		private static long GetLong (string key, long defaultValue) {
			// The stored text must be a whole number within long's range for long.Parse to
			// succeed. The default goes through the same parse.
			return long.Parse (PlayerPrefs.GetString (key, defaultValue.ToString ()));
		}

		private static void SetLong (string key, long value) {
			// Stored as decimal text because millisecond timestamps are far above int's limit of
			// 2147483647, and PlayerPrefs has no long type.
			PlayerPrefs.SetString (key, value.ToString ());
		}
	}
}
