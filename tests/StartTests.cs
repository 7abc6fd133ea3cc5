// Jobs S1-S6: the game from scene 0 into the tank, through the example's scenes, against the server stand-in.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using util;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Str gives the node's text, or "" for a missing key or null node, so a comparison with a
	/// label's text fails as an assertion instead of throwing; a JSON number 5 gives "5".
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	// What the player sees in the tank matches the server's record of the player and of the first tank.
	static void AssertTankShows(GameHarness game, JsonObject me)
	{
		GameScene tank = game.Tank;
		Assert.Equal(Str(me["coin"]), tank.coinsLabel.text);
		Assert.Equal(Str(me["feather"]), tank.feathersLabel.text);
		Assert.Equal(Str(me["level"]), tank.userLevelLabel.text);
		// Only the first cage is compared with the tank; if the record has no cages, the indexer
		// throws before any assertion runs.
		JsonObject cage = me["cages"][0].AsObject();
		// Both id lists are sorted so their order doesn't matter, but their counts and any
		// repeated ids must still match.
		Assert.Equal(cage["parrots"].AsArray().Select(f => Str(f["user_parrot_id"])).OrderBy(x => x),
			game.Data.birdObjects.Select(b => b.birdData.userBirdId).OrderBy(x => x));
		Assert.All(game.Data.birdObjects, b => Assert.True(b.getGameObject().activeInHierarchy));
		var items = game.Data.itemObjects.Select(o => o.GetComponent<item.ItemController>().itemData.userItemId).ToList();
		// The game's item list has one entry that the server's cage lacks, so that id is added to
		// the server side before both lists are sorted and compared; a missing or extra item on
		// either side fails.
		Assert.Equal(cage["items"].AsArray().Select(i => Str(i["user_item_id"])).Append("-1").OrderBy(x => x), items.OrderBy(x => x)); // "-1": the chest
		// The tank's background id must equal the cage's current_theme, as text.
		Assert.Equal(Str(cage["current_theme"]), game.Data.backGroundId);
	}

	[Fact]
	public void S1_NewPlayerEntersTheTank()
	{
		using var game = new GameHarness();
		// The count is read before the first start, so the later check proves that this start
		// added exactly one player record.
		int before = game.ServerPlayerCount;
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		Assert.Equal(before + 1, game.ServerPlayerCount);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.NotNull(me);
		// The new record carries this device's id, which lets the next start find the same player.
		Assert.Equal(Util.getDeviceId(), Str(me["device"]));
		AssertTankShows(game, me);
	}

	[Fact]
	public void S2_ReturningPlayerReadsTheSamePlayer()
	{
		using var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank at the first start");
		string id = game.PlayerId;
		int players = game.ServerPlayerCount;

		// A second start in the same harness, with its stored data kept, must load the stored
		// player instead of creating one.
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank at the next start");
		Assert.Equal(id, game.PlayerId);
		// An unchanged count shows the second start created no record.
		Assert.Equal(players, game.ServerPlayerCount);
		AssertTankShows(game, game.ServerPlayer(id));
	}

	[Fact]
	public void S3_RestoreOrNewGame()
	{
		using var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank of the first game");
		string first = game.PlayerId;

		// A fresh install on the same device: the server knows the device's game.
		game.ClearData();
		game.StartGame();
		// With the local data cleared, the start shows an alert instead of reaching the tank,
		// because the server already holds a game for this device.
		game.WaitFor(() => game.Alert != null, "the restore alert");
		Assert.Equal(StringsConstants.restoreDesc, game.Alert.descriptionLabel.text);
		Assert.Equal(StringsConstants.restore, game.Alert.okLabel.text);
		Assert.Equal(StringsConstants.newGame, game.Alert.cancelLabel.text);
		// The ok button is the restore choice, so the same player id must come back.
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => game.InTank, "the restored tank");
		Assert.Equal(first, game.PlayerId);
		AssertTankShows(game, game.ServerPlayer(first));

		game.ClearData();
		game.StartGame();
		game.WaitFor(() => game.Alert != null, "the restore alert again");
		// The count is taken once the alert is up, so the +1 below can only come from choosing a
		// new game.
		int players = game.ServerPlayerCount;
		// Cancel is the new-game choice: a fresh player with a different id is created.
		GameHarness.Click(game.Alert.cancelButton);
		game.WaitFor(() => game.InTank, "the new game's tank");
		Assert.NotEqual(first, game.PlayerId);
		Assert.Equal(players + 1, game.ServerPlayerCount);
		AssertTankShows(game, game.ServerPlayer(game.PlayerId));
	}

	[Fact]
	public void S4_ForcedUpdate()
	{
		using var game = new GameHarness();
		// The config is changed before StartGame, so the client reads the changed values while it
		// starts.
		JsonObject config = game.Server.Content["config"]["client"].AsObject();
		// The required version is one above the app's own, e.g. APP_VERSION "12" gives 13, which
		// makes the start show the update dialog; APP_VERSION must parse as an integer.
		config["update_version"] = int.Parse(Constants.APP_VERSION) + 1;
		config["update_dialog_text"] = "A new version is out";
		config["update_dialog_url"] = "https://example.org/update";
		game.StartGame();
		game.WaitFor(() => game.Alert != null, "the update dialog");
		Assert.Equal("A new version is out", game.Alert.descriptionLabel.text);
		Assert.Equal(StringsConstants.update, game.Alert.okLabel.text);
		GameHarness.Click(game.Alert.okButton);
		// A few frames let the click's handler open the link.
		Engine.Run(5);
		Assert.Equal("https://example.org/update", Engine.LastOpenedUrl);
		// The tank never loads while the update is required.
		Assert.Null(game.Tank);
	}

	[Fact]
	public void S5_GoogleSignInNotSignedInGoesOnAsNewPlayer()
	{
		using var game = new GameHarness();
		// The Google config version is set before the start, so the start takes the Google sign-in
		// path; with no account signed in, a new player is still created.
		Constants.CONFIG_VERSION = Constants.GOOGLE_CONFIG_VERSION;
		int before = game.ServerPlayerCount;
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		Assert.Equal(before + 1, game.ServerPlayerCount);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		// Str also returns "" for a missing or null google_id, so this check passes whether the
		// key is absent or empty.
		Assert.Equal("", Str(me["google_id"]));
		AssertTankShows(game, me);
	}

	[Fact]
	public void S6_RestartAndQuit()
	{
		using var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		string id = game.PlayerId;

		// The restart goes back through scene 0, so Loading must appear before the tank is awaited
		// again.
		GlobalScene.RestartGame();
		game.WaitFor(() => game.Loading != null, "scene 0 again");
		game.WaitFor(() => game.InTank, "the tank after the restart");
		Assert.Equal(id, game.PlayerId);

		// The fish got hungry since the start; Back sends the tank's state to the server before asking to quit.
		creature.BirdController fish = game.Data.birdObjects[0];
		// Hunger is set to 1, a value that can then be looked for in the server's record.
		fish.birdData.hunger = 1;
		GameHarness.PressBack();
		game.WaitFor(() => game.Alert != null, "the quit alert");
		// This polls the server's copy of the same fish, matched by user_parrot_id in the first
		// cage, until its hunger reads "1"; First throws if that fish is missing.
		game.WaitFor(() => Str(game.ServerPlayer(id)["cages"][0]["parrots"].AsArray()
			.First(f => Str(f["user_parrot_id"]) == fish.birdData.userBirdId)["hunger"]) == "1", "the synced tank");
		Assert.Equal(StringsConstants.exitGameMessage, game.Alert.descriptionLabel.text);
		Assert.Equal(StringsConstants.quit, game.Alert.okLabel.text);
		GameHarness.Click(game.Alert.okButton);
		// Confirming the quit alert ends the engine.
		game.WaitFor(() => Engine.HasQuit, "the end of the game");
	}
}
