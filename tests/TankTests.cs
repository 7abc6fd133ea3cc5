// Jobs T1-T7, T11-T19: the tank, from scene 0 through the game's own code, against the server stand-in.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using creature;
using data;
using item;
using UnityEngine;
using util;
using Xunit;

public class TankTests
{
	/// <summary>
	/// Same as StartTests.Str: a node's text, or "" when the node is missing.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";
	/// <summary>
	/// Parses with the invariant culture, so "1.5" reads as 1.5 on any machine; a missing node
	/// gives "", and double.Parse throws on it.
	/// </summary>
	static double Num(JsonNode n) => double.Parse(Str(n), System.Globalization.CultureInfo.InvariantCulture);

	/// <summary>
	/// Starts a new player's game and closes its tutorial, so later touches reach the tank; the
	/// caller disposes the returned harness with using.
	/// </summary>
	static GameHarness InTank()
	{
		var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.CloseTutorial();
		return game;
	}

	/// <summary>
	/// Distance in the x-y plane only, ignoring z: (3,4,9) against (0,0) gives 5.
	/// </summary>
	static float Flat(Vector3 a, Vector2 b) => new Vector3(a.x - b.x, a.y - b.y, 0).magnitude;

	/// <summary>
	/// The conversion to Vector2 drops the depth that WorldToScreenPoint returns.
	/// </summary>
	static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	// A screen point on the fish: the middle of its collider's shape.
	internal static Vector2 OnFish(BirdController fish)
	{
		GameObject go = fish.getGameObject();
		MeshCollider mesh = go.GetComponent<MeshCollider>();
		// Without a MeshCollider, the object's own origin is used as the point.
		Vector3 local = mesh != null ? mesh.sharedMesh.bounds.center : Vector3.zero;
		return ScreenOf(go.transform.TransformPoint(local));
	}

	// A finger pressed on a screen point for a frame, then lifted.
	internal static void Touch(Vector2 at)
	{
		// The press and the release fall on separate frames, so the game sees a finger down and
		// then a finger up.
		Input.SetMouse(at, true); Engine.Step();
		Input.SetMouse(at, false); Engine.Step();
	}

	/// <summary>
	/// Searches the parrots of every cage, not only the first; First throws when no fish has the
	/// id.
	/// </summary>
	JsonObject ServerFish(GameHarness game, string userBirdId) =>
		game.ServerPlayer(game.PlayerId)["cages"].AsArray().SelectMany(c => c["parrots"].AsArray())
			.First(f => Str(f["user_parrot_id"]) == userBirdId).AsObject();

	[Fact]
	public void T1_EnterTheTank()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(Str(me["coin"]), tank.coinsLabel.text);
		Assert.Equal(Str(me["feather"]), tank.feathersLabel.text);
		Assert.Equal(Str(me["level"]), tank.userLevelLabel.text);
		// The experience label reads the player's experience, "/", and leveling[1], e.g. "0/100".
		Assert.Equal(Str(me["experience"]) + "/" + game.Data.userData.configData.leveling[1], tank.expValueLabel.text);
		Assert.True(game.Data.background.activeInHierarchy);
		Assert.Contains(game.Data.itemObjects, o => o.GetComponent<ChestItem>() != null && o.activeInHierarchy);
		// Each item other than the chest must stand on the floor: its position, mapped onto the
		// z=0 plane, must have y within the bottom collider's range, with 0.01 to spare on each
		// side.
		foreach (GameObject o in game.Data.itemObjects.Where(o => o.GetComponent<ChestItem>() == null))
		{
			ItemData d = o.GetComponent<ItemController>().itemData;
			Assert.InRange(Util.GetWorldPositionOnPlane(new Vector3(d.x, d.y, 0), 0).y, tank.bottomColliderMinY - 0.01f, tank.bottomColliderMaxY + 0.01f);
		}
		// 30 frames let the fish start swimming; then every fish must have moved within the next
		// 90 frames.
		Engine.Run(30);
		Vector3[] before = game.Data.birdObjects.Select(b => b.getGameObject().transform.position).ToArray();
		Engine.Run(90);
		// Each fish is paired with its index so it is compared with its own earlier position.
		Assert.All(game.Data.birdObjects.Select((b, i) => (b, i)), p => Assert.NotEqual(before[p.i], p.b.getGameObject().transform.position));

		// The item-position timer sends a moved item within its 10 seconds.
		ItemController shell = game.Data.itemObjects.Select(o => o.GetComponent<ItemController>()).First(i => i.itemData.itemId == "102");
		shell.isPositionChanged = true; // as a drag in the item mode marks it
		// Waits up to 400 for the server's position text of this item to contain "x:" followed by
		// the truncated x, e.g. x 3.7 gives "x:3".
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["cages"][0]["items"].AsArray().First(i => Str(i["user_item_id"]) == shell.itemData.userItemId)["position"]).Contains("x:" + (int)shell.itemData.x), "the item's position on the server", 400);

		// Now and then a fish plays one of its random animations, the last one too (half a second a frame).
		float step = Engine.FrameStep;
		// Half a second per frame lets the random animations come round within the wait; the old
		// step is restored in finally, even if the wait fails.
		Engine.FrameStep = 0.5f;
		// The as cast gives null for a fish that isn't a SpineBird, so such fish never match.
		try { game.WaitFor(() => game.Data.birdObjects.Any(b => (b as SpineBird)?.playerAnim.AnimationName == "random2"), "a fish playing random2", 2000); }
		finally { Engine.FrameStep = step; }
	}

	[Fact]
	public void T2_ChooseATool()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		// Each tool handler sets the static gameMode; they are checked one after another, ending
		// back on the hand.
		tank.onFeedChange();
		Assert.Equal(GameScene.GameMode.game_mode_feeding, GameScene.gameMode);
		tank.onCleanChange();
		Assert.Equal(GameScene.GameMode.game_mode_clean_cage, GameScene.gameMode);
		tank.onItemChange();
		Assert.Equal(GameScene.GameMode.game_mode_edit_item, GameScene.gameMode);
		tank.onBirdChange();
		Assert.Equal(GameScene.GameMode.game_mode_edit_bird, GameScene.gameMode);
		tank.onHandChange();
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
		// The right selector opens with the feeding tool and gives the former tool back when the world is touched.
		tank.initRightSelector();
		Assert.True(tank.isSelectorOpen);
		Assert.Equal(GameScene.GameMode.game_mode_feeding, GameScene.gameMode);
		Engine.Run(30);
		// A touch in the water away from the selector closes it.
		Touch(new Vector2(400, 300));
		Assert.False(tank.isSelectorOpen);
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
	}

	[Fact]
	public void T3_FeedTheFish()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		Engine.Run(30);
		// After 30 frames each fish must show its hunger bubble; the ?. and == true turn a missing
		// bubble into a failed assertion instead of an exception.
		Assert.All(game.Data.birdObjects, b => Assert.True(b.getGameObject().GetComponent<FishAI>().hungerBubble?.activeSelf == true));
		tank.onFeedChange();
		Engine.Tap(new Vector2(400, 300));
		// Exactly four pieces of food must come from the first tap.
		Assert.Equal(4, tank.foodList.Count); // one pinch a tap, though the device mirrors the touch into the mouse
		Engine.Tap(new Vector2(300, 300));
		// The second tap must bring the count to at least eight.
		Assert.True(tank.foodList.Count >= 8);
		// Every fish must reach full hunger by eating; the wait allows up to 3000.
		game.WaitFor(() => game.Data.birdObjects.All(b => b.birdData.hunger == b.birdData.maxValue), "the fish fed", 3000);
		Engine.Run(5);
		// Five more frames let the bubbles hide once the fish are full.
		Assert.All(game.Data.birdObjects, b => Assert.False(b.getGameObject().GetComponent<FishAI>().hungerBubble.activeSelf));
	}

	[Fact]
	public void T3_HungerAndHappinessFallWithTime()
	{
		using var game = InTank();
		BirdController fish = game.Data.birdObjects[0];
		fish.birdData.hunger = fish.birdData.maxValue;
		fish.birdData.happy = fish.birdData.maxValue;
		// The slower of the two rates, treated as hours, so both values have had time to fall.
		float hours = Math.Max(game.Data.userData.configData.hungerSpeed, game.Data.userData.configData.happySpeed);
		float step = Engine.FrameStep;
		Engine.FrameStep = 60f;
		// Each frame is 60 seconds, so hours * 60 frames cover that many hours, plus 2 spare
		// frames: 3 hours gives 182 frames; the old step is restored even on failure.
		try { Engine.Run((int)(hours * 60) + 2); } finally { Engine.FrameStep = step; }
		Assert.True(fish.birdData.hunger < fish.birdData.maxValue);
		Assert.True(fish.birdData.happy < fish.birdData.maxValue);
	}

	[Fact]
	public void T4_ScareAndPet()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		tank.onHandChange();
		BirdController fish = game.Data.birdObjects[0];
		// Happiness starts at 1, so the pet's rise to the maximum is plain to see.
		fish.birdData.happy = 1;
		long exp = game.Data.userData.experience;
		Touch(OnFish(fish));
		Assert.Equal(fish.birdData.maxValue, fish.birdData.happy);
		Assert.True(game.Data.userData.experience > exp);
		// The label shows the new experience at once, in the same form as T1's.
		Assert.Equal(game.Data.userData.experience + "/" + game.Data.userData.configData.leveling[1], tank.expValueLabel.text);

		// A tap in the water a little way off makes the fish swim away from it.
		Engine.Run(60);
		Vector3 p = fish.getGameObject().transform.position;
		// On the side of the fish away from the middle, so its flight is not cut short at the tank's edges.
		Vector2 tap = ScreenOf(p + new Vector3(p.x < 0 ? -0.8f : 0.8f, p.y < 0 ? -0.3f : 0.3f, 0));
		Vector2 tapWorld = Util.GetWorldPositionOnPlane(tap, 0);
		// The distance before the tap is measured in the plane, so the fish's z plays no part.
		float before = Flat(p, tapWorld);
		Engine.Tap(tap);
		Engine.Run(20);
		// After 20 frames the fish must be farther from the tap point than before.
		Assert.True(Flat(fish.getGameObject().transform.position, tapWorld) > before);
	}

	[Fact]
	public void T5_InspectAndT6_RenameAFish()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		tank.onBirdChange();
		BirdController fish = game.Data.birdObjects[0];
		Touch(OnFish(fish));
		BirdDialog card = tank.birdDialogScript;
		Assert.True(card.IsOpen);
		Assert.Equal(fish.birdData.name, card.birdName.text);
		Assert.Equal(fish.birdData.getAgeAsString(), card.ageLbl.text);
		// The bars show each value as a fraction of the maximum, e.g. hunger 50 of 100 gives 0.5.
		Assert.Equal(fish.birdData.hunger / fish.birdData.maxValue, card.hungerProgressBar.value);
		Assert.Equal(fish.birdData.happy / fish.birdData.maxValue, card.happyProgressBar.value);

		GameHarness.Click(card.renameBtn);
		RenameBird rename = tank.renameBirdScript;
		Assert.True(rename.IsOpen);
		Assert.Equal(fish.birdData.name, rename.input.value);
		// A name with a space and an ampersand checks that the game and the server keep such
		// characters.
		rename.input.value = "Bubbles & Co";
		GameHarness.Click(rename.okBtn);
		game.WaitFor(() => !rename.IsOpen, "the rename done");
		Assert.Equal("Bubbles & Co", fish.birdData.name);
		Assert.Equal("Bubbles & Co", Str(ServerFish(game, fish.birdData.userBirdId)["name"]));
		// Opening the card again must show the new name.
		Touch(OnFish(fish));
		Assert.True(card.IsOpen);
		Assert.Equal("Bubbles & Co", card.birdName.text);
	}

	// Starts the game once, changes the player's record on the server, then starts again into the tank the server now tells of.
	static GameHarness InTankAfter(Action<JsonObject> change)
	{
		// Unlike InTank, this leaves the tutorial as it is.
		var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		// ChangePlayer edits the server's record between the two starts, so the second start loads
		// the changed player.
		game.ChangePlayer(change);
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank again");
		return game;
	}

	/// <summary>
	/// Only ToastLabels named "Toast" are read; others, such as the "MoneyLabel" ones in T12, are
	/// left out.
	/// </summary>
	static string[] Toasts() => UnityEngine.Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>().Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	/// <summary>
	/// First throws if no item in the tank has that item id.
	/// </summary>
	static ItemController Item(GameHarness game, string itemId) =>
		game.Data.itemObjects.Select(o => o.GetComponent<ItemController>()).First(i => i.itemData.itemId == itemId);

	static JsonObject ServerItem(GameHarness game, string userItemId) =>
		game.ServerPlayer(game.PlayerId)["cages"].AsArray().SelectMany(c => c["items"].AsArray()).First(i => Str(i["user_item_id"]) == userItemId).AsObject();

	// A screen point on the item that no other item covers (items stand at random on the floor, and may overlap).
	internal static Vector2 OnItem(ItemController item)
	{
		// The collider's box in world space: its offset is moved through the transform, and its
		// size is scaled by the absolute local scale, so a flipped item still gives a positive
		// size.
		static (Vector2 min, Vector2 max) Box(GameObject o)
		{
			BoxCollider2D c = o.GetComponent<BoxCollider2D>();
			Vector3 s = o.transform.localScale, m = o.transform.TransformPoint(c.offset);
			Vector2 h = new Vector2(Math.Abs(c.size.x * s.x) / 2, Math.Abs(c.size.y * s.y) / 2);
			return (new Vector2(m.x - h.x, m.y - h.y), new Vector2(m.x + h.x, m.y + h.y));
		}
		// The boxes of all the other items, to keep the touch off them.
		var others = DataManager.GetInstanse().itemObjects.Where(o => o != item.gameObject).Select(Box).ToList();
		var (min, max) = Box(item.gameObject);
		// Rows go from half height downward in steps of 0.1, and each row from left to right; the
		// first point inside no other box wins, e.g. a box from (0,0) to (2,1) tries (0.2,0.5)
		// first.
		for (float fy = 0.5f; fy > 0; fy -= 0.1f)
			for (float fx = 0.1f; fx < 1; fx += 0.1f)
			{
				Vector2 p = new Vector2(min.x + (max.x - min.x) * fx, min.y + (max.y - min.y) * fy);
				if (!others.Any(b => p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y)) return ScreenOf(p);
			}
		// If every point is covered, the item's own position is used.
		return ScreenOf(item.transform.position);
	}

	// The sponge rubbed over the tank: the finger down, then drawn along rows across the water, then lifted.
	static void Rub(int passes)
	{
		// The finger goes down first, so the rows below are a drag with the button held.
		Input.SetMouse(new Vector2(100, 100), true); Engine.Step();
		// Each pass covers 7 rows (y 60 to 420) of 18 points (x 60 to 740), which is 126 frames
		// with the button held.
		for (int n = 0; n < passes; n++)
			for (int y = 60; y <= 420; y += 60)
				for (int x = 60; x <= 740; x += 40) { Input.SetMouse(new Vector2(x, y), true); Engine.Step(); }
		Input.SetMouse(new Vector2(100, 100), false); Engine.Step();
	}

	[Fact]
	public void T7_CleanTheTank()
	{
		// A cleaned_at of 0 on the server makes the tank dirty at the second start.
		using var game = InTankAfter(me => me["cages"][0]["cleaned_at"] = 0);
		GameScene tank = game.Tank;
		Assert.True(game.Data.userData.cageData.isDirty);
		int dirt = game.Data.dirts.Count;
		Assert.True(dirt > 5);
		Assert.All(game.Data.dirts, d => Assert.True(d.activeInHierarchy));

		// Rubbing with the hand removes nothing.
		Rub(1);
		Engine.Run(30);
		Assert.Equal(dirt, game.Data.dirts.Count);

		int coins = game.Data.userData.coin;
		long exp = game.Data.userData.experience;
		tank.onCleanChange();
		// Up to 20 passes, stopping once no dirt is left; 20 frames after each pass let the
		// removals finish.
		for (int i = 0; i < 20 && game.Data.dirts.Count > 0; i++) { Rub(1); Engine.Run(20); }
		Assert.Empty(game.Data.dirts);
		Assert.True(tank.allCleanDialogScript.IsOpen);
		Assert.False(game.Data.userData.cageData.isDirty);
		// The reward is read from the server's config, and the coins and experience must rise by
		// exactly that much, once.
		JsonObject reward = game.Server.Content["config"]["client"]["action_rewards"]["ACTION_CAGE_CLEAN"].AsObject();
		Assert.Equal(coins + (int)Num(reward["coin"]), game.Data.userData.coin);
		Assert.Equal(exp + (long)Num(reward["experience"]), game.Data.userData.experience);
		Assert.Equal(game.Data.userData.coin.ToString(), tank.coinsLabel.text);
		// The server's cleaned_at must become positive.
		game.WaitFor(() => Num(game.ServerPlayer(game.PlayerId)["cages"][0]["cleaned_at"]) > 0, "clean_cage on the server");
	}

	[Fact]
	public void T11_RefillAFeeder()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		FeederItem feeder = (FeederItem)Item(game, "101");
		float max = feeder.itemData.maxFullness;
		// The feeder is set to a quarter full; the cost is the ceiling of feederMoney times the
		// missing fullness: max 100 and feederMoney 0.3 give 0.3 * 75 = 22.5, so 23 coins.
		feeder.setFullness(max / 4);
		int coins = game.Data.userData.coin;
		int cost = Mathf.CeilToInt(game.Data.userData.configData.feederMoney * (max - max / 4));
		Touch(OnItem(feeder));
		Assert.Equal(max, feeder.itemData.currentFullness);
		Assert.Equal(coins - cost, game.Data.userData.coin);
		Assert.Equal((coins - cost).ToString(), tank.coinsLabel.text);

		// Without the coins a toast says so and the feeder stays as it is.
		feeder.setFullness(0);
		// The coins are set to 1, so the refill can't be paid for, and the feeder and coins must
		// stay as they were.
		game.Data.userData.coin = 1;
		Touch(OnItem(feeder));
		Assert.Equal(0, feeder.itemData.currentFullness);
		Assert.Equal(1, game.Data.userData.coin);
		Assert.Contains(StringsConstants.HAVE_NOT_MONEY_FEEDER, Toasts());
	}

	[Fact]
	public void T12_OpenTheChest()
	{
		using var game = new GameHarness();
		// The content is changed before StartGame, so the new player is created at level 2 and
		// every craft elixir has a chest probability of 100.
		game.Server.Content["config"]["new_player"]["level"] = 2;
		foreach (JsonNode e in game.Server.Content["elixirs"].AsArray()) if (Num(e["is_craft"]) == 1) e["chest_probability"] = 100;
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.CloseTutorial();
		GameScene tank = game.Tank;
		ChestItem chest = game.Data.itemObjects.Select(o => o.GetComponent<ChestItem>()).First(c => c != null);
		int before = game.Data.userData.elixirDataList.Sum(e => e.count);
		int coins = game.Data.userData.coin;
		Touch(OnItem(chest));
		Assert.True(game.Data.userData.cageData.isChestEmpty);
		Assert.Equal(coins + (int)Num(game.Server.Content["config"]["client"]["action_rewards"]["ACTION_CHEST"]["coin"]), game.Data.userData.coin);
		// Exactly two elixir kinds come from the chest.
		Assert.Equal(2, tank.addedElixirList.Count);
		int added = tank.addedElixirList.Sum(e => e.addedElixirCount);
		// The elixir total rises by exactly the amounts the tank added.
		Assert.Equal(before + added, game.Data.userData.elixirDataList.Sum(e => e.count));
		game.WaitFor(() => Num(game.ServerPlayer(game.PlayerId)["cages"][0]["chest_opened_at"]) > 0, "set_open_chest on the server");
		// The server's elixir total must reach the same sum.
		game.WaitFor(() => game.ServerPlayer(game.PlayerId)["elixirs"].AsArray().Sum(e => (int)Num(e["count"])) == before + added, "the elixirs on the server");

		// The popups fly out; a tap on one that has landed claims it.
		Assert.Equal(2, tank.userElixirsList.Count);
		// Each popup must report isReady before it is tapped.
		game.WaitFor(() => tank.userElixirsList.All(p => p.GetComponent<ElixirPopupPrefab>().isReady), "the popups landed", 200);
		// A copy is walked, because claiming a popup removes it from userElixirsList.
		foreach (GameObject popup in tank.userElixirsList.ToList()) Touch(ScreenOf(popup.transform.position));
		// One more frame lets the last claim finish.
		Engine.Step();
		Assert.Empty(tank.userElixirsList);
		// Each claimed popup leaves one "MoneyLabel" toast, so there are two.
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>().Count(t => t.name == "MoneyLabel"));
	}

	[Fact]
	public void T13_ProducerBox()
	{
		using var game = new GameHarness();
		game.Server.Content["config"]["new_player"]["items"].AsArray().Add("105");
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		// The server's state is edited under a lock on it, setting the box's claimed_at to 0, so
		// the next start loads the box with a claim time of 0.
		lock (game.Server.State) game.Server.State["players"][game.PlayerId]["cages"][0]["items"].AsArray().First(i => Str(i["item_id"]) == "105")["claimed_at"] = 0;
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank with a ready box");
		GameScene tank = game.Tank;
		ProducerItem box = (ProducerItem)Item(game, "105");
		Assert.Equal(0, box.itemData.claimTime);
		int feathers = game.Data.userData.feather;
		Touch(OnItem(box));
		// A claim gives one feather and restarts the box's countdown at oysterProduceTime.
		Assert.Equal(feathers + 1, game.Data.userData.feather);
		Assert.Equal(game.Data.userData.configData.oysterProduceTime, box.itemData.claimTime);
		game.WaitFor(() => Num(ServerItem(game, box.itemData.userItemId)["claimed_at"]) > 0, "claim_pearl on the server");

		// While it counts down a tap shows the time left.
		Touch(OnItem(box));
		Assert.True(tank.producerItemDialog.IsOpen);
		Assert.False(string.IsNullOrEmpty(tank.producerItemDialog.timerLbl.text));
		tank.producerItemDialog.Hide();
		Engine.Run(20);

		// An expired box says so.
		box.itemData.expireTime = 0;
		Touch(OnItem(box));
		Assert.Contains(Toasts(), t => t.Contains("expired"));
	}

	[Fact]
	public void T15_HatchAndGrow()
	{
		// An egg laid nearly five minutes ago (its egg period) hatches within seconds.
		using var game = InTankAfter(me =>
		{
			JsonObject f = me["cages"][0]["parrots"][0].AsObject();
			f["stage"] = "egg";
			// The egg was laid its period ago, less 2 seconds: an egg_period of 5 gives now −
			// 300000 + 2000 ms, so 2 seconds are left.
			f["stage_at"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)Num(f["egg_period"]) * 60000 + 2000;
		});
		BirdController egg = game.Data.birdObjects.First(b => b.birdData.age == BirdData.egg);
		string id = egg.birdData.userBirdId;
		// The tank counts a young fish's time by the clock (CountAgeChangeTimeSeconds), so frames are stepped at its pace here.
		game.WaitFor(() => { System.Threading.Thread.Sleep(30); return game.Data.birdObjects.Any(b => b.birdData.userBirdId == id && b.birdData.age == BirdData.teenage); }, "the egg hatched", 300);
		// The sync pushes the new stage, which the server must then report.
		game.Tank.callSyncCage();
		game.WaitFor(() => Str(ServerFish(game, id)["stage"]) == "teenage", "the server's stage");

		// When the young fish's time is up it grows up, and the server follows.
		game.WaitFor(() => game.Data.birdObjects.Any(b => b.birdData.userBirdId == id && b.getGameObject().GetComponent<SpineEggBird>() == null), "the young fish out of its egg", 60);
		BirdController young = game.Data.birdObjects.First(b => b.birdData.userBirdId == id);
		// A growth time of 0 makes the fish due to grow up at once.
		young.birdData.ageChangeTimeSeconds = 0;
		game.WaitFor(() => young.birdData.age == BirdData.adult, "the fish grown up", 60);
		game.Tank.callSyncCage();
		game.WaitFor(() => Str(ServerFish(game, id)["stage"]) == "adult", "the server's stage of the grown fish");
	}

	[Fact]
	public void T15_HatchAnEggForSeastars()
	{
		using var game = InTankAfter(me =>
		{
			JsonObject f = me["cages"][0]["parrots"][0].AsObject();
			f["stage"] = "egg";
			// An egg period of 600, counted from now, keeps the egg from hatching by itself; 500
			// feathers pay for the instant hatch.
			f["egg_period"] = 600;
			me["feather"] = 500;
			f["stage_at"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		});
		GameScene tank = game.Tank;
		BirdController egg = game.Data.birdObjects.First(b => b.birdData.age == BirdData.egg);
		string id = egg.birdData.userBirdId;
		// A tap on the egg opens its dialog.
		SpineEggBird eggBird = egg.getGameObject().GetComponent<SpineEggBird>();
		// The touch goes to the middle of the egg's BoxCollider2D.
		Vector2 onEgg = ScreenOf(eggBird.transform.TransformPoint(eggBird.GetComponent<BoxCollider2D>().offset));
		Touch(onEgg);
		Assert.True(tank.eggDialogScript.IsOpen);
		// The price is read from the label, so that text must be a whole number.
		int price = int.Parse(tank.eggDialogScript.instantHatchPriceLabel.text);
		int feathers = game.Data.userData.feather;

		// Too few seastars: the seastar shop opens.
		game.Data.userData.feather = price - 1;
		GameHarness.Click(tank.eggDialogScript.instantHatchButton);
		Assert.True(tank.buyFeathersDialog.IsOpen);
		tank.buyFeathersDialog.Hide();
		game.Data.userData.feather = feathers;

		Touch(onEgg);
		GameHarness.Click(tank.eggDialogScript.instantHatchButton);
		game.WaitFor(() => game.Data.birdObjects.Any(b => b.birdData.userBirdId == id && b.birdData.age == BirdData.teenage), "the egg hatched", 300);
		// Exactly the shown price is taken, and the label shows the rest.
		Assert.Equal(feathers - price, game.Data.userData.feather);
		Assert.Equal(game.Data.userData.feather.ToString(), tank.feathersLabel.text);
	}

	[Fact]
	public void T16_SyncBeforeQuitting()
	{
		using var game = new GameHarness();
		game.Server.Content["config"]["client"]["action_rewards"]["ACTION_FEED"] = new JsonObject { ["goal"] = 12 }; // a refill counts for "First purchase" (id 1)
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.CloseTutorial();
		// Waits until the goal button is shown and enabled before the refill that completes the
		// goal.
		game.WaitFor(() => game.Tank.goalButton.activeSelf && game.Tank.goalButton.GetComponent<UIButton>().isEnabled, "the goal button");
		FeederItem feeder = (FeederItem)Item(game, "101");
		// Emptying the feeder makes the touch a paid refill.
		feeder.setFullness(0);
		Touch(OnItem(feeder));
		GoalCompleteDialog done = game.Tank.goalCompleteDialogScript;
		game.WaitFor(() => done.IsOpen, "the goal complete dialog");
		// The goal is claimed before Back, so claimed_goals can be checked after the sync.
		GameHarness.Click(done.ClaimBtn);
		BirdController fish = game.Data.birdObjects[0];
		// Values that no other step sets, to find in the server's copy of the fish.
		fish.birdData.hunger = 42;
		fish.birdData.happy = 17;
		GameHarness.PressBack();
		game.WaitFor(() => game.Alert != null, "the quit alert");
		// Once the hunger of 42 is on the server, the rest of the record is checked without
		// waiting again.
		game.WaitFor(() => Num(ServerFish(game, fish.birdData.userBirdId)["hunger"]) == 42, "the synced tank");
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(game.Data.userData.coin, (int)Num(me["coin"]));
		Assert.Equal(game.Data.userData.experience, (long)Num(me["experience"]));
		Assert.Equal(game.Data.userData.feather, (int)Num(me["feather"]));
		JsonObject f = ServerFish(game, fish.birdData.userBirdId);
		// The server's key for happiness is "happiness", and the value must be the 17 set above.
		Assert.Equal(17, Num(f["happiness"]));
		Assert.Equal("adult", Str(f["stage"]));
		Assert.Equal(feeder.itemData.maxFullness, Num(ServerItem(game, feeder.itemData.userItemId)["fullness"]));
		Assert.Contains(me["claimed_goals"].AsArray(), g => Str(g) == "1");
	}

	[Fact]
	public void T17_ScreenShot()
	{
		using var game = InTank();
		string file = Constants.SCREENSHOT_PATH + "/screenshot.png";
		// The old file is deleted, so its presence afterwards shows that this call wrote it.
		if (System.IO.File.Exists(file)) System.IO.File.Delete(file);
		game.Tank.ScreenShot();
		Assert.True(System.IO.File.Exists(file));
		Assert.True(game.Tank.screenShotDialogScript.IsOpen);
		// The photo's texture is as wide as the screen.
		Assert.Equal(Screen.width, game.Tank.screenShotDialogScript.photo.mainTexture.width);
	}

	[Fact]
	public void T18_PauseAndResume()
	{
		using var game = InTank();
		GameObject fish = game.Data.birdObjects[0].getGameObject();
		// A pause and resume with no time passed must keep the same fish object.
		Engine.Pause(true);
		Engine.Pause(false);
		Engine.Run(10);
		Assert.Same(fish, game.Data.birdObjects[0].getGameObject());

		// Away longer than the reload time: the tank is loaded anew.
		Engine.Pause(true);
		// The stored last play time is moved back by the reload time plus one second, in
		// milliseconds: a reload time of 600 moves it back 601000 ms.
		manager.PreferenceManager.getInstance().SetLastPlayTime(manager.PreferenceManager.getInstance().GetLastPlayTime() - (Constants.PASSED_TIME_SECONDS_REALOAD + 1) * 1000);
		Engine.Pause(false);
		// The reload shows when the first fish is a different object.
		game.WaitFor(() => game.InTank && game.Data.birdObjects.Count > 0 && game.Data.birdObjects[0].getGameObject() != fish, "the tank reloaded");
		// Unity's == null is true for a destroyed object, so the old fish is either destroyed or
		// inactive.
		Assert.True(fish == null || !fish.activeInHierarchy);
	}

	[Fact]
	public void T14_FishHouses()
	{
		using var game = new GameHarness();
		// An extra item "104" is added to the new player's items before the start.
		game.Server.Content["config"]["new_player"]["items"].AsArray().Add("104");
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.CloseTutorial();
		BirdHouseItem house = (BirdHouseItem)Item(game, "104");
		// Waits up to 20000 for some fish to swim into the house.
		game.WaitFor(() => house.birdsInside.Count > 0, "a fish in the house", 20000);
		GameObject inside = house.birdsInside[0];
		Assert.True(inside.GetComponent<FishAI>().inFishHouse);
		// A tap on the house lets out every fish inside; each becomes active again and is no
		// longer marked as in the house.
		Touch(OnItem(house));
		Assert.Empty(house.birdsInside);
		Assert.True(inside.activeSelf);
		Assert.False(inside.GetComponent<FishAI>().inFishHouse);
	}

	[Fact]
	public void T19_BackClosesTheTopDialog()
	{
		using var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		// Five frames let the tutorial appear.
		Engine.Run(5);
		GameScene tank = game.Tank;

		// A new player's first tank shows the tutorial: Back closes it, and the gift box's card it opens next, and asks nothing more.
		Assert.True(tank.tutorialDialogScript.IsOpen);
		GameHarness.PressBack();
		Assert.False(tank.tutorialDialogScript.IsOpen);
		Assert.True(tank.giftContentDialogScript.IsOpen);
		GameHarness.PressBack();
		Assert.False(tank.giftContentDialogScript.IsOpen);
		Assert.Null(game.Alert);

		// The shop showing a category goes back to its menu first, then closes.
		ShopDialog shop = tank.ShopDialogScript;
		shop.Show();
		// Steps after Show and after the click let the shop's mode change take effect.
		Engine.Step();
		GameHarness.Click(shop.decorButton);
		Engine.Step();
		Assert.Equal(ShopDialog.ShopMode.content, shop.CurrentMode);
		GameHarness.PressBack();
		Assert.True(shop.IsOpen);
		Assert.Equal(ShopDialog.ShopMode.menu, shop.CurrentMode);
		GameHarness.PressBack();
		Assert.False(shop.IsOpen);

		// The fish's card opened over the tank is closed by Back.
		tank.onBirdChange();
		Touch(OnFish(game.Data.birdObjects[0]));
		Assert.True(tank.birdDialogScript.IsOpen);
		GameHarness.PressBack();
		Assert.False(tank.birdDialogScript.IsOpen);

		// A spinning breed roulette is not closed by Back (its button is shaken instead).
		tank.breedLabScript.Show();
		Engine.Step();
		// Spin mode is set directly, without spinning.
		tank.breedLabScript.isSpinMode = true;
		GameHarness.PressBack();
		Assert.True(tank.breedLabScript.IsOpen);
		tank.breedLabScript.isSpinMode = false;
		GameHarness.PressBack();
		Assert.False(tank.breedLabScript.IsOpen);

		// With no dialog open, Back asks to quit.
		GameHarness.PressBack();
		game.WaitFor(() => game.Alert != null, "the quit alert");
		Assert.Equal(StringsConstants.exitGameMessage, game.Alert.descriptionLabel.text);
	}

	[Fact]
	public void T2_FriendsTankRefusesTheItemAndFishToolsAndT16_SyncOnSwitching()
	{
		// Adding "2" to neighbors makes a friend with id "2" appear in the player's friends list.
		using var game = InTankAfter(me => me["neighbors"].AsArray().Add("2"));
		GameScene tank = game.Tank;
		BirdController fish = game.Data.birdObjects[0];
		string fishId = fish.birdData.userBirdId;
		fish.birdData.hunger = 33;

		// Going to a neighbour's tank (the visit button's handler) sends the own tank's state first.
		FriendData friend = game.Data.userData.friendsDataList.First(f => f.Id == "2");
		// The owner id is set before setCage, in the same order as the visit button's handler.
		manager.HttpClientManager.getInstance().cageOwnerId = friend.Id;
		tank.setCage(friend, null);
		game.WaitFor(() => Global.currentViewMode == Global.ViewMode.viewModeFriend && game.InTank, "the friend's tank");
		// The own fish's hunger of 33 must reach the server once the friend's tank is shown.
		game.WaitFor(() => Num(ServerFish(game, fishId)["hunger"]) == 33, "the fish's hunger on the server");

		// In a friend's tank the item and fish tools leave the hand in place and show a toast;
		// feeding is still allowed.
		tank.onItemChange();
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
		Assert.Contains(StringsConstants.cantDragInFriendsCage, Toasts());
		tank.onBirdChange();
		Assert.Equal(GameScene.GameMode.game_mode_interaction, GameScene.gameMode);
		Assert.Contains(StringsConstants.cantSeeBirdsFriendsCage, Toasts());
		tank.onFeedChange();
		Assert.Equal(GameScene.GameMode.game_mode_feeding, GameScene.gameMode);
	}
}
