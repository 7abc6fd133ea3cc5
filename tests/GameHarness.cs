// Shared start-up of the game tests: the game server stand-in on a free port, a fresh data folder and preferences, the
// engine reset and the example's scenes registered; then scene 0 is loaded and frames stepped until a test's condition.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using manager;
using UnityEngine;
using util;
using Xunit;

// The game keeps its state in statics (managers, engine, settings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameHarness : IDisposable
{
	static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "fishtank-tests-" + Environment.ProcessId);

	public readonly GameServer.Server Server = new GameServer.Server();

	public GameHarness()
	{
		// First, as the game's paths are read from the data folder when their classes are first touched.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataFolder);
		Server.Start(0);
		Constants.SERVER_URL = AdConstants.AD_ROTATOR_SERVER_URL = Server.BaseAddress + "?";
		// The cross-promo ad opens over the game by itself 5 s after the start and takes the taps: off, but in its own test.
		Server.Content["config"]["client"]["show_ads"] = 0;
		Constants.CONFIG_VERSION = AdConstants.CONFIG_VERSION;
		ClearData();
	}

	/// <summary>Statics that only a new process of the app starts afresh (Engine.Reset and ClearManagers leave them): the
	/// goals file's pending save, unsent earnings, the store.</summary>
	static void NewProcess()
	{
		const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic, statics = BindingFlags.Static | BindingFlags.NonPublic;
		object db = typeof(DbAdapter).GetField("instance", statics).GetValue(null);
		if (db != null)
		{
			typeof(DbAdapter).GetField("dataChanged", fields).SetValue(db, false);
			typeof(DbAdapter).GetField("goalsToWrite", fields).SetValue(db, null);
		}
		typeof(ActionManager).GetField("instance", statics).SetValue(null, null);
		foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
			typeof(Purchaser).GetField(field, statics).SetValue(null, null);
	}

	/// <summary>Empties the data folder and the preferences, as on a fresh install on the same device.</summary>
	public void ClearData()
	{
		NewProcess();
		// A reply of the last run may still be writing there: try again a little later.
		for (int i = 0; Directory.Exists(DataFolder); i++)
			try { Directory.Delete(DataFolder, true); } catch (IOException) when (i < 20) { System.Threading.Thread.Sleep(50); }
		PlayerPrefs.DeleteAll();
		Directory.CreateDirectory(Constants.GOAL_DATA_PATH); // DbAdapter made it once, for its timed saves
	}

	/// <summary>Starts the game as the device does: nothing left of an earlier run but the data folder, then scene 0.</summary>
	public void StartGame()
	{
		Engine.Reset();
		GlobalScene.ClearManagers();
		Scenes.Register();
		Engine.LoadScene(0);
	}

	/// <summary>Steps frames until the condition holds; fails with the scripts' exceptions when it does not.</summary>
	public void WaitFor(Func<bool> condition, string what, int maxFrames = 6000)
	{
		Assert.True(Engine.RunUntil(condition, maxFrames),
			"never reached: " + what + " (" + State + ")\n" + string.Join("\n", Engine.Exceptions.Select(e => e.ToString())));
	}

	/// <summary>Where the game stands, for a failure's message.</summary>
	public string State => (Tank != null ? "tank scene" : Loading != null ? "loading scene" : "no scene") + ", alert: " + (Alert?.descriptionLabel.text ?? "none")
		+ ", player: " + (Data.userData == null ? "none" : Data.userData.id + ", fish " + Data.birdObjects.Count + "/" + Data.userData.cageData.birdDataList.Count)
		+ ", items " + Data.itemObjects.Count + ", background " + (Data.background == null ? "none" : Data.background.activeSelf ? "shown" : "hidden");

	public GameScene Tank => Camera.main?.GetComponent<GameScene>();
	public LoadingScene Loading => Camera.main?.GetComponent<LoadingScene>();
	public DataManager Data => DataManager.GetInstanse();

	/// <summary>The tank scene is up with its background, fish and items, the chest among them.</summary>
	public bool InTank => Tank != null && Data.userData != null && Data.background != null && Data.background.activeSelf
		&& Data.birdObjects.Count == Data.userData.cageData.birdDataList.Count && Data.itemObjects.Count > 0;

	/// <summary>The alert of the scene shown now (restore, update, quit...), or null while none is open.</summary>
	public AlertDialog Alert
	{
		get
		{
			AlertDialog a = Tank != null ? Tank.alertDialogScript : Loading?.alertDialogScript;
			return a != null && a.IsOpen ? a : null;
		}
	}

	/// <summary>A new player's first tank shows the tutorial, and closing it the gift box's card: the player closes the one
	/// by its button (CloseDialog), the other by a tap on the water.</summary>
	public void CloseTutorial()
	{
		WaitFor(() => Tank.tutorialDialogScript.IsOpen, "the tutorial");
		Tank.tutorialDialogScript.CloseDialog();
		WaitFor(() => Tank.giftContentDialogScript.IsReady, "the gift box's card");
		Engine.Tap(new Vector2(Screen.width / 2, Screen.height * 3 / 4));
		Assert.False(Tank.giftContentDialogScript.IsOpen);
	}

	public static void Click(Component button) { UIClick.Click(button.gameObject); }

	/// <summary>The device's Back key: pressed for one frame, then released.</summary>
	public static void PressBack()
	{
		Input.SetKey(KeyCode.Escape, true); Engine.Step();
		Input.SetKey(KeyCode.Escape, false); Engine.Step();
	}

	public string PlayerId => PreferenceManager.GetUserID();

	/// <summary>Changes the player's record on the server as another device would: the game running ends first, and its last
	/// requests (a sync on the way) are answered before the change, so none undoes it.</summary>
	public void ChangePlayer(Action<JsonObject> change)
	{
		Engine.Reset();
		Server.WaitQuiet();
		lock (Server.State) change(Server.State["players"][PlayerId].AsObject());
	}

	/// <summary>A copy of the server's record of a player (null when unknown).</summary>
	public JsonObject ServerPlayer(string id)
	{
		lock (Server.State) return Server.State["players"][id]?.DeepClone().AsObject();
	}

	public int ServerPlayerCount { get { lock (Server.State) return Server.State["players"].AsObject().Count; } }

	public void Dispose()
	{
		Engine.Reset();
		Server.Stop();
	}
}
