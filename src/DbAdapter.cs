/*
 * Keeps goals in an in-memory dictionary filled from a text file and writes it back on a
 * background timer; it also holds column names and table definitions for other game data.
 * GetInstance creates one adapter, whose constructor makes the goal directory and starts a
 * System.Threading.Timer that calls SaveFile every 3000 ms. The first call to any of the three
 * getters loads the file into the cache. CreateOrUpdateGoal and DeleteGoal change the cache under
 * goalsLock and flag it, and the next tick writes every goal as one "@@@"-separated line.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using UnityEngine;

using data;
using util;

public class DbAdapter {
	/// <summary>
	/// Column names for the table definitions below; several tables share "_id" as row key, and
	/// "synched" is spelled that way in both the keys and the SQL.
	/// </summary>
	public static readonly string KEY_THEME_ROW_ID = "_id";
	public static readonly string KEY_THEME_HAS_THEME = "has_theme";

	public static readonly string KEY_GOALS_ROW_ID = "_id";
	public static readonly string KEY_GOALS_TITLE = "title";
	public static readonly string KEY_GOALS_DESCRIPTION = "description";
	public static readonly string KEY_GOALS_VALUE = "value";
	public static readonly string KEY_GOALS_COUNT = "count";
	public static readonly string KEY_GOALS_TYPE = "type";
	public static readonly string KEY_GOALS_REWARD = "reward";
	public static readonly string KEY_GOALS_IMG_URL = "img_url";
	public static readonly string KEY_GOALS_MAX_LEVEL = "max_level";
	public static readonly string KEY_GOALS_POSITION = "position";
	public static readonly string KEY_GOALS_MIN_LEVEL = "min_level";
	public static readonly string KEY_GOALS_CAGE = "cage";
	public static readonly string KEY_GOALS_HINT = "hint";
	public static readonly string KEY_GOALS_RELEASED = "released";
	public static readonly string KEY_GOALS_STATISTICS = "statistics";
	public static readonly string KEY_GOALS_CUR_COUNT = "cur_count";
	public static readonly string KEY_GOALS_STATUS = "status";
	public static readonly string KEY_GOALS_SYNCED = "synched";

	/// <summary>
	/// The wallpaper columns are the only keys that a CREATE string is built from; the other CREATE
	/// strings repeat the names literally, so renaming a key means changing both places.
	/// </summary>
	public static readonly string KEY_WALLPAPER_FLAG_ISCHANGED = "ischanged";
	public static readonly string KEY_WALLPAPER_FLAG_ISWALLPAPERSET = "iswallpaperset";

	public static readonly string KEY_COLLECTIONS_ROW_ID = "_id";
	public static readonly string KEY_COLLECTIONS_NAME = "name";
	public static readonly string KEY_COLLECTIONS_PRICE = "price";
	public static readonly string KEY_COLLECTIONS_POSITION = "position";
	public static readonly string KEY_COLLECTIONS_MIN_LEVEL = "min_level";
	public static readonly string KEY_COLLECTIONS_MAX_LEVEL = "max_level";
	public static readonly string KEY_COLLECTIONS_REWARD = "reward";
	public static readonly string KEY_COLLECTIONS_IMG_URL = "img_url";
	public static readonly string KEY_COLLECTIONS_RELEASED = "released";
	public static readonly string KEY_COLLECTIONS_CLAIMED_COUNT = "claimed_count";
	public static readonly string KEY_COLLECTIONS_SYNCED = "synched";

	public static readonly string KEY_COLLECTION_ITEMS_ROW_ID = "_id";
	public static readonly string KEY_COLLECTION_ITEMS_NAME = "name";
	public static readonly string KEY_COLLECTION_ITEMS_PRICE = "price";
	public static readonly string KEY_COLLECTION_ITEMS_COLLECTION_ID = "collection_id";
	public static readonly string KEY_COLLECTION_ITEMS_IMG_URL = "img_url";
	public static readonly string KEY_COLLECTION_ITEMS_RELEASED = "released";
	public static readonly string KEY_COLLECTION_ITEMS_COUNT = "count";
	public static readonly string KEY_COLLECTION_ITEMS_MAX_COUNT = "max_count";
	public static readonly string KEY_COLLECTION_ITEMS_SYNCED = "synched";
	public static readonly string KEY_COLLECTION_ITEMS_POSITION = "position";
	public static readonly string KEY_COLLECTION_ITEMS_PROBABILITY = "probability";

	public static readonly string KEY_ROULETTE_GOODS_ROW_ID = "_id";
	public static readonly string KEY_ROULETTE_GOODS_GOOD_ID = "good_id";
	public static readonly string KEY_ROULETTE_GOODS_TYPE = "type";
	public static readonly string KEY_ROULETTE_GOODS_COUNT = "count";
	public static readonly string KEY_ROULETTE_GOODS_PROBABILITY = "probability";
	public static readonly string KEY_ROULETTE_GOODS_SYNCED = "synched";

	public static readonly string KEY_UNLOCKED_GOODS_ROW_ID = "_id";
	public static readonly string KEY_UNLOCKED_GOODS_GOOD_ID = "good_id";
	public static readonly string KEY_UNLOCKED_GOODS_TYPE = "type";

	public static readonly string KEY_NOTIFICATIONS_ROWID = "_id";
	public static readonly string KEY_NOTIFICATIONS_NAME = "name";
	public static readonly string KEY_NOTIFICATIONS_MESSAGE = "message";

	/// <summary>
	/// Taken candy, Christmas toy and sent Easter egg rows use the owner or receiver id as primary
	/// key, allowing one row per id, whereas sent_gift rows have their own _id and may repeat a
	/// receiver.
	/// </summary>
	public static readonly string KEY_TAKENCANDY_OWNER_ID = "vase_owner_id";
	public static readonly string KEY_TAKENCANDY_DATE_TAKEN = "date_taken";

	public static readonly string KEY_CHRISTMASTOY_OWNER_ID = "bag_owner_id";
	public static readonly string KEY_CHRISTMASTOY_DATE_TAKEN = "date_taken";

	public static readonly string KEY_SENTGIFTS_ROWID = "_id";
	public static readonly string KEY_SENTGIFTS_RECEIVER_ID = "receiver_id";
	public static readonly string KEY_SENTGIFTS_DATE_SENT = "date_sent";

	public static readonly string KEY_SENTEASTEREGGS_RECEIVER_ID = "receiver_id";
	public static readonly string KEY_SENTEASTEREGGS_DATE_SENT = "date_sent";

	/// <summary>
	/// Only the goals definition uses "if not exists". Columns declared with "default 0", such as
	/// synched and cur_count, start at zero when an insert leaves them out.
	/// </summary>
	private static readonly string CREATE_GOALS =
		"create table if not exists goals (_id integer primary key, title text, description text, value integer, count integer not null, type integer not null, reward text not null, img_url text, max_level integer not null, position integer not null, min_level integer not null, cage integer, hint text, released integer, statistics text, cur_count integer default 0, status integer, synched integer default 0);";
	private static readonly string CREATE_COLLECTIONS =
		"create table collection (_id integer primary key, name text, price integer, reward text not null, img_url text,released integer, claimed_count integer default 0, position integer, min_level integer not null, max_level integer not null, synched integer default 0);";
	private static readonly string CREATE_COLLECTION_ITEMS =
		"create table collection_item (_id integer primary key, name text, price integer, collection_id integer not null, img_url text,released integer, count integer default 0, max_count integer, position integer, probability integer, synched integer default 0);";
	private static readonly string CREATE_NOTIFICATIONS =
		"create table notification (_id integer primary key, name text, message text);";
	private static readonly string CREATE_SENT_GIFTS =
		"create table sent_gift (_id integer primary key, receiver_id text, date_sent integer);";
	private static readonly string CREATE_SENT_EASTER_EGGS =
		"create table sent_easter_eggs (receiver_id text primary key, date_sent integer);";
	private static readonly string CREATE_UNLOCKED_GOODS =
		"create table unlocked_good (_id integer primary key, good_id integer, type text);";
	private static readonly string CREATE_ROULETTE_GOODS =
		"create table roulette_good (_id integer primary key, good_id integer, type text, probability integer, count integer, synched integer default 0);";
	private static readonly string CREATE_TAKEN_CANDY =
		"create table taken_candy (vase_owner_id text primary key, date_taken integer);";
	private static readonly string CREATE_CHRISTMAS_TOY =
		"create table christmas_toy (bag_owner_id text primary key, date_taken integer);";

	/// <summary>
	/// Database name and table names; each table name must match the name inside its CREATE
	/// statement.
	/// </summary>
	private static readonly string DATABASE_NAME = "data";

	private static readonly string TABLE_GOALS = "goals";
	private static readonly string TABLE_COLLECTIONS = "collection";
	private static readonly string TABLE_COLLECTION_ITEMS = "collection_item";
	private static readonly string TABLE_WALLPAPER = "wallpaper";
	private static readonly string TABLE_SENT_GIFTS = "sent_gift";
	private static readonly string TABLE_SENT_EASTER_EGGS = "sent_easter_eggs";
	private static readonly string TABLE_UNLOCKED_GOODS = "unlocked_good";
	private static readonly string TABLE_ROULETTE_GOOD = "roulette_good";
	private static readonly string TABLE_TAKEN_CANDY = "taken_candy";
	private static readonly string TABLE_TAKEN_TOY = "christmas_toy";
	private static readonly string TABLE_NOTIFICATIONS = "notification";

	private static readonly string CREATE_WALLPAPER =
		"create table " + TABLE_WALLPAPER + " (" + KEY_WALLPAPER_FLAG_ISCHANGED + " integer, " + KEY_WALLPAPER_FLAG_ISWALLPAPERSET + " integer);";
	
	private static int DATABASE_VERSION = 15;

	private bool isInitialized = false;
	private string connection;
	
	private static DbAdapter instance;

	/// <summary>
	/// Private, so GetInstance is the way to get an adapter; constructing one starts the save timer
	/// at once.
	/// </summary>
	private DbAdapter ()
	{
		Start ();
	}

	/// <summary>
	/// Creates the adapter on the first call and returns the same one afterwards.
	/// </summary>
	public static DbAdapter GetInstance ()
	{
		if (instance == null)
			instance = new DbAdapter ();
		return instance;
	}

	/// <summary>
	/// Makes sure the goal directory exists before the first save; the timer first fires 3000 ms
	/// after this call and then every 3000 ms.
	/// </summary>
	public void Start () {
		if (!Directory.Exists(Constants.GOAL_DATA_PATH)) {
			Directory.CreateDirectory(Constants.GOAL_DATA_PATH);
		}	

		// The callback runs on a thread-pool thread, not on Unity's main thread, so it copies the
		// goals under goalsLock, which the game's changes also take.
		timer = new System.Threading.Timer(SaveFile, null, DbAdapter.SAVE_FILE_TIME_MILLISECONDS, DbAdapter.SAVE_FILE_TIME_MILLISECONDS);
	}

	#region goals
	private static readonly long SAVE_FILE_TIME_MILLISECONDS = 3000;
	/// <summary>
	/// Joins a goal's fields into one line when saving and splits them when loading; lines on disk
	/// are read with whatever the constant holds at load time.
	/// </summary>
	private static readonly string GOAL_DATA_SEPARATOR = "@@@";
	/// <summary>
	/// Cache of every goal, keyed by GoalData.Id. It stays null until a getter reads the file, and
	/// after that it is what the saves write out.
	/// </summary>
	private IDictionary<long, GoalData> goalsToWrite;
	/// <summary>
	/// Set by each change and by a failed save; cleared once a save has copied the goals.
	/// </summary>
	private bool dataChanged;
	private bool isSaving;
	/// <summary>
	/// Kept in a field so the timer stays referenced; an unreferenced System.Threading.Timer can be
	/// collected and stop firing.
	/// </summary>
	private System.Threading.Timer timer;
	/// <summary>
	/// Taken by CreateOrUpdateGoal, DeleteGoal and the copy step in SaveFile.
	/// </summary>
	private readonly object goalsLock = new object ();

	/// <summary>
	/// Writes one line per goal, replacing the whole file. isSaving stops a tick from starting a
	/// write while an earlier tick is still writing. dataChanged is cleared with the copy, so a
	/// change made after it is written on the next tick; a failed write is tried again then.
	/// </summary>
	private void SaveFile(System.Object state) {
		if (dataChanged && !isSaving) {
			isSaving = true;
			try {
				// Lines are built under the lock, but the file write below runs outside it, so
				// game code waits only for the conversion.
				IList<string> output = new List<string>();
				lock (goalsLock) {
					// Throws if goalsToWrite is still null, which is the case until one of the getters
					// has loaded the file.
					foreach (long id in goalsToWrite.Keys) {
						GoalData data = goalsToWrite[id];
						output.Add(data.ConvertDataToString(GOAL_DATA_SEPARATOR));
					}
					dataChanged = false;
				}
				Util.WriteLinesToFile(Constants.GOAL_DATA_FILE_PATH, output);
			} catch (Exception e) {
				dataChanged = true;
				Debug.Log (e.StackTrace);
			} finally {
				// Reset in finally so that a failed write does not block every later tick.
				isSaving = false;
			}
		}
	}

	/// <summary>
	/// Needs the cache loaded by a getter first, or the lookup throws. The dictionary keeps the
	/// caller's object itself, so later edits to that object reach the file at the next save after
	/// any change is flagged.
	/// </summary>
	public long CreateOrUpdateGoal (GoalData data) {
		lock (goalsLock) {
			if (goalsToWrite.ContainsKey(data.Id)) {
				goalsToWrite[data.Id] = data;
			}
			else {
				goalsToWrite.Add(data.Id, data);
			}
			dataChanged = true;
		}
		return data.Id;
	}

	/// <summary>
	/// Removing an Id that is not cached changes nothing but still flags a save; the result is
	/// always true.
	/// </summary>
	public bool DeleteGoal (long id)
	{
		lock (goalsLock) {
			goalsToWrite.Remove(id);
			dataChanged = true;
		}
		return true;
	}

	/// <summary>
	/// Reads the file only on the first getter call; later calls filter the cache. A goal is
	/// returned when its MinLevel is at most the player's level and it is not claimed, so at level
	/// 3 a goal with MinLevel 5 is skipped. Returns null when there are no goals at all, but an
	/// empty list when goals exist and none qualify.
	/// </summary>
	public List<GoalData> getAllActiveGoals ()
	{
		List<GoalData> goalDatas = null;
		if (goalsToWrite == null) {
			goalsToWrite = new Dictionary<long, GoalData>();
			IList<string> lines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i = 0; i < lines.Count; i++) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();

				int level = DataManager.GetInstanse ().userData.level;
				GoalData data = new GoalData(lines[i], GOAL_DATA_SEPARATOR);
				// Add throws on a duplicate Id in the file, leaving the cache non-null with only
				// the goals read so far, and later calls then use that cache.
				goalsToWrite.Add(data.Id, data);
				if (data.MinLevel <= level && !data.Status.Equals(GoalData.STATUS_CLAIMED))
					goalDatas.Add (data);
			}
		} else {
			foreach (long id in goalsToWrite.Keys) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();
				GoalData data = goalsToWrite[id];
				int level = DataManager.GetInstanse ().userData.level;
				if (data.MinLevel <= level && !data.Status.Equals(GoalData.STATUS_CLAIMED))
					goalDatas.Add (data);
			}
		}
		return goalDatas;
	}

	/// <summary>
	/// Uses the same load-or-cache path as getAllActiveGoals but keeps claimed goals whose Synced
	/// is 0, with the same null-versus-empty result.
	/// </summary>
	public List<GoalData> getNotSynchedClaimedGoals ()
	{
		List<GoalData> goalDatas = null;
		if (goalsToWrite == null) {
			goalsToWrite = new Dictionary<long, GoalData>();
			IList<string> lines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i = 0; i < lines.Count; i++) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();

				GoalData data = new GoalData(lines[i], GOAL_DATA_SEPARATOR);
				goalsToWrite.Add(data.Id, data);
				if (data.Status.Equals(GoalData.STATUS_CLAIMED) && data.Synced == 0)
					goalDatas.Add (data);
			}
		} else {
			foreach (long id in goalsToWrite.Keys) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();
				GoalData data = goalsToWrite[id];
				if (data.Status.Equals(GoalData.STATUS_CLAIMED) && data.Synced == 0)
					goalDatas.Add (data);
			}
		}
		return goalDatas;

	}
	
	/// <summary>
	/// Returns every goal, loading the file on first use; null when there are none.
	/// </summary>
	public List<GoalData> GetAllGoals()
	{
		List<GoalData> goalDatas = null;
		if (goalsToWrite == null) {
			goalsToWrite = new Dictionary<long, GoalData>();
			IList<string> lines = Util.ReadLinesFromFile(Constants.GOAL_DATA_FILE_PATH);
			for (int i = 0; i < lines.Count; i++) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();
				GoalData data = new GoalData(lines[i], GOAL_DATA_SEPARATOR);
				goalsToWrite.Add(data.Id, data);
				goalDatas.Add (data);
			}
		} else {
			foreach (long id in goalsToWrite.Keys) {
				if (goalDatas == null)
					goalDatas = new List<GoalData> ();
				GoalData data = goalsToWrite[id];
				goalDatas.Add (data);
			}
		}
		return goalDatas;
	}

	/// <summary>
	/// Removes the goal directory and its file, then makes the directory again for the timed saves.
	/// The in-memory cache stays as it is, so the next timed save after a change recreates the file
	/// from the cache. If the directory is already gone, this throws.
	/// </summary>
	public void ClearGoals () {
		// The recursive delete removes everything in the directory, not just the goals file.
		Directory.Delete (Constants.GOAL_DATA_PATH, true);
		Directory.CreateDirectory (Constants.GOAL_DATA_PATH);
	}

	#endregion

	private void OpenDB () {}

	public void CreateTables () {}
}
