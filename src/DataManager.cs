using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using creature;
using data;
using manager;
using texturePacker;
using util;

/// <summary>
/// Singleton holding what the running game shares: the loaded player, the objects in the shown tank,
/// where the downloaded resources lie and their texture atlases.
/// </summary>
public class DataManager
{
	/// <summary>
	/// Seconds between two sync_cage requests of the game scene.
	/// </summary>
	public static readonly float SYNC_PERIOD_SECONDS = 30f;

	private static DataManager instance;

	/// <summary>
	/// The player, as get_user_info returned it.
	/// </summary>
	public UserData userData;

	public GlobalScene scene;

	// What stands in the shown tank.
	public IList<BirdController> birdObjects = new List<BirdController> ();
	public IList<GameObject> itemObjects = new List<GameObject> ();
	public IList<GameObject> dirts = new List<GameObject> ();
	public GameObject background;
	public string backGroundId;

	// Folders of the downloaded resources.
	public string backgroundPath;
	public string birdPackPath;
	public string birdXmlPath;
	public string itemPackPath;
	public string itemXmlPath;

	/// <summary>
	/// Atlases already read, by bird id and by item pack id.
	/// </summary>
	public Dictionary<string, TextureAtlas> birdsTextureList = new Dictionary<string, TextureAtlas> ();
	public Dictionary<string, TextureAtlas> itemsTextureList = new Dictionary<string, TextureAtlas> ();

	public ItemsData itemsData;

	/// <summary>
	/// The tank level the last breeding reached.
	/// </summary>
	public CageLevelData cageLevelData;

	private DataManager ()
	{
	}

	public static DataManager GetInstanse ()
	{
		if (instance == null) {
			instance = new DataManager ();
		}
		return instance;
	}

	public static void ClearInstance ()
	{
		instance = null;
	}

	/// <summary>
	/// The player's own tank that is current, whichever tank is shown.
	/// </summary>
	public CageData GetUserCurCage ()
	{
		if (userData == null || userData.curCage >= userData.cages.Count) {
			return null;
		}
		return userData.cages [userData.curCage];
	}

	/// <summary>
	/// The highest tank level (of the config's cage_levels) whose experience the current tank reaches
	/// with exp more; null when none.
	/// </summary>
	public CageLevelData GetCageLevelData (int exp)
	{
		CageLevelData result = null;
		int cageExp = GetUserCurCage ().exp + exp;
		foreach (CageLevelData levelData in userData.configData.cageLevels) {
			if (levelData.exp <= cageExp && (result == null || levelData.level > result.level)) {
				result = levelData;
			}
		}
		return result;
	}

	/// <summary>
	/// Forgets the player, in memory and the copy kept on the device, before another one is loaded.
	/// </summary>
	public void clearUserData ()
	{
		userData.clear ();
		PreferenceManager.getInstance ().ClearUserData ();
	}

	/// <summary>
	/// Syncs the shown tank with the server now and then every SYNC_PERIOD_SECONDS while the game
	/// scene runs.
	/// </summary>
	public void SendSyncRequest ()
	{
		GameScene gameScene = (GameScene)scene;
		util.Timer syncTimer = new util.Timer (SYNC_PERIOD_SECONDS, true, true);
		syncTimer.completeTimerHandler += gameScene.callSyncCage;
		gameScene.AddUpdateable (syncTimer);
		gameScene.callSyncCage ();
	}

	/// <summary>
	/// A reply's "events": what the server itself changed for the player, as coin, feather and
	/// experience amounts (e.g. the price of a bought item). They are applied on the main thread and
	/// not sent back with the next sync.
	/// </summary>
	public void HandleEvents (IDictionary events)
	{
		scene.RunOnMainThread (() => ActionManager.getInstanse ().AddReward (events, false));
	}
}
