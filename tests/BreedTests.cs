// Jobs B1-B7, E1-E2, G1-G3: breeding, elixirs, goals and levels from the tank, against the server stand-in.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using util;
using Xunit;

public class BreedTests
{
	static string Str(JsonNode n) => n?.ToString() ?? "";

	// A new player starts with the two clownfish (Nemo, Coral) and, here, an angelfish male too.
	static GameHarness StartWithAngelfish()
	{
		var game = new GameHarness();
		game.Server.Content["config"]["new_player"]["parrots"].AsArray().Add(new JsonObject { ["parrot_id"] = "2", ["name"] = "Angel", ["gender"] = 1 });
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		return game;
	}

	static GameHarness Start(int level = 1, System.Action<JsonObject> client = null)
	{
		var game = new GameHarness();
		client?.Invoke(game.Server.Content["config"]["client"].AsObject());
		JsonObject start = game.Server.Content["config"]["new_player"].AsObject();
		start["level"] = level;
		start["experience"] = game.Server.Content["config"]["client"]["leveling"][level - 1].DeepClone();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.CloseTutorial();
		return game;
	}

	static string[] Toasts() => Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>()
		.Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	static List<BreedLabItem> Items(UIGrid grid) =>
		grid.transform.Cast<Transform>().Select(t => t.GetComponent<BreedLabItem>()).ToList();

	static BreedLabItem Item(UIGrid grid, string name) => Items(grid).First(i => i.birdName.text == name);

	// Opens the lab as its button does and picks the two clownfish.
	static BreedLabDialog OpenLabAndPick(GameHarness game)
	{
		BreedLabDialog lab = game.Tank.breedLabScript;
		game.Tank.InitBreedLab();
		game.WaitFor(() => lab.IsOpen && lab.IsReady, "the breed lab");
		GameHarness.Click(Item(lab.femaleGrid, "Coral"));
		GameHarness.Click(Item(lab.maleGrid, "Nemo"));
		return lab;
	}

	[Fact]
	public void B1_OpenTheBreedLab()
	{
		using var game = StartWithAngelfish();
		GameHarness.Click(game.Tank.birdButton);
		Engine.Run(5);
		BirdListDialog list = game.Tank.birdListDialog;
		Assert.True(list.IsOpen);
		Assert.Equal("2", list.maleCountLbl.text);
		Assert.Equal("1", list.femaleCountLbl.text);
		Assert.Equal(3, list.grid.transform.childCount);
		list.Hide();

		BreedLabDialog lab = game.Tank.breedLabScript;
		game.Tank.InitBreedLab();
		game.WaitFor(() => lab.IsOpen && lab.IsReady, "the breed lab");
		Assert.Equal(new[] { "Coral" }, Items(lab.femaleGrid).Select(i => i.birdName.text));
		Assert.Equal(new[] { "Angel", "Nemo" }, Items(lab.maleGrid).Select(i => i.birdName.text).OrderBy(n => n));
		Assert.All(Items(lab.femaleGrid).Concat(Items(lab.maleGrid)), i => Assert.False(i.isBlocked || i.timerLabel.gameObject.activeSelf));
		Assert.False(lab.breedBtn.enabled);

		GameHarness.Click(Item(lab.femaleGrid, "Coral"));
		Assert.False(Item(lab.maleGrid, "Angel").gameObject.activeSelf);
		Assert.True(Item(lab.maleGrid, "Nemo").gameObject.activeSelf);
		Assert.Equal("Coral", lab.selectedFemaleName.text);
		Assert.False(lab.breedBtn.enabled);

		GameHarness.Click(Item(lab.maleGrid, "Nemo"));
		Assert.Equal("Nemo", lab.selectedMaleName.text);
		Assert.True(lab.breedBtn.enabled);
		Assert.True(lab.breedPriceContainer.activeSelf);
		Assert.Equal("Breed for 50", lab.breedBriceLabel.text);
	}

	[Fact]
	public void B2_PickAnElixir()
	{
		using (var game = Start())
		{
			BreedLabDialog lab = OpenLabAndPick(game);
			Assert.True(lab.elixirLockedContainer.activeSelf);
			Assert.False(lab.elixirContainer.activeSelf);
			Assert.Equal("2", lab.unlockLabel.text);
		}
		using (var game = Start(2))
		{
			BreedLabDialog lab = OpenLabAndPick(game);
			Assert.True(lab.elixirContainer.activeSelf);
			Assert.False(lab.elixirLockedContainer.activeSelf);
			// The strip holds every elixir of the game with the player's count; tapping one (its toggle, then its button) picks it.
			Assert.Equal(new[] { "1", "0" }, lab.elixirItemList.Select(e => e.count.text));
			ElixirItem red = lab.elixirItemList[0];
			red.GetComponent<UIToggle>().value = true;
			red.OnElixirChange();
			red.SelectElixir();
			Assert.Equal(1, lab.selectedElixirID);
			Assert.True(red.bgChecked.gameObject.activeSelf);
			red.GetComponent<UIToggle>().value = false; // a second tap unpicks it
			red.OnElixirChange();
			red.SelectElixir();
			Assert.Equal(-1, lab.selectedElixirID);
			Assert.False(red.bgChecked.gameObject.activeSelf);

			// With elixirs owned, the breed button opens the inventory to choose the breed's elixir.
			GameHarness.Click(lab.breedBtn);
			ElixirInventoryDialog inventory = game.Tank.elixirInventoryDialog;
			Engine.Run(5);
			Assert.True(inventory.IsOpen);
			Assert.Equal("Select Elixir to apply", inventory.title.text);
			var cells = inventory.gridView.transform.Cast<Transform>().Select(t => t.GetComponent<ElixirPrefabScript>()).ToList();
			Assert.Equal("1", Assert.Single(cells).count.text);
			lab.selectedElixirID = -1;
			GameHarness.Click(cells[0]);
			Assert.Equal(1, lab.selectedElixirID);
		}
	}

	[Fact]
	public void B3_Roulette()
	{
		using var game = Start();
		BreedLabDialog lab = OpenLabAndPick(game);
		lab.AnimateLeftContainer();
		Engine.Run(5);
		Assert.True(lab.isSpinMode);
		Assert.Equal("450", game.Tank.coinsLabel.text);
		// Clownfish are of breed category 1: 10% mixed colours (2 segments), 25% coloured (5), the rest the parents' (13).
		Assert.Equal(13, lab.parentSegments.Count);
		Assert.Equal(6, lab.greenSegments.Count);

		lab.AnimateRouletteContainer();
		Assert.False(lab.spinCost.gameObject.activeSelf); // the first spin is free
		lab.OnSpinButtonClicked();
		game.WaitFor(() => lab.respinIndex == 1, "the first spin");
		lab.AnimateRouletteContainer();
		Assert.Equal("2", lab.spinCost.text);
		lab.OnSpinButtonClicked();
		lab.OnSpinButtonClicked(); // a second tap while the segments open: ignored, nothing charged
		game.WaitFor(() => lab.respinIndex == 2, "the respin");
		Assert.Equal(11, lab.parentSegments.Count);
		Assert.Equal(8, lab.greenSegments.Count);
		Engine.Run(60);
		Assert.Equal("8", game.Tank.feathersLabel.text);

		lab.OnSpinButtonClicked(); // 4 seastars
		game.WaitFor(() => lab.respinIndex == 3, "the second respin");
		Assert.Equal(7, lab.parentSegments.Count);
		lab.OnSpinButtonClicked(); // 8 seastars, 4 left
		Assert.True(game.Tank.buyFeathersDialog.IsOpen);

		game.Tank.callSyncCage();
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["feather"]) == "4", "the seastars on the server");
	}

	[Fact]
	public void B3_RespinsRaiseTheColouredChance()
	{
		// At level 3 the roll counts: the first coloured egg has 5% (one segment), the paid respin opens 90% more.
		using var game = Start(3, c =>
		{
			JsonObject clownfish = c["breed_categories"][0].AsObject();
			clownfish["egg_colored_prob1"] = 5;
			clownfish["egg_colored_prob2"] = 0;
			clownfish["egg_colored_prob3"] = 0;
			clownfish["spin_prices"] = new JsonArray(0, 1);
			clownfish["respin_expand_percents"] = new JsonArray(0, 90);
		});
		BreedLabDialog lab = OpenLabAndPick(game);
		lab.AnimateLeftContainer();
		lab.OnSpinButtonClicked();
		game.WaitFor(() => lab.respinIndex == 1, "the first spin");
		var rolls = new List<int>();
		for (int i = 0; i < 10; i++) // 10 seastars, one a respin
		{
			lab.OnSpinButtonClicked();
			rolls.Add(lab.breedType);
			game.WaitFor(() => !lab.isSpinning, "the respin");
		}
		Assert.Equal(1, lab.parentSegments.Count);
		Assert.Equal(0, game.Data.userData.feather);
		Assert.True(rolls.Count(t => t == manager.BreedManager.BREED_TYPE_COLORED3) >= 6, string.Join(",", rolls)); // 95% each
	}

	// Picks the clownfish and breeds them with the red elixir chosen in the inventory (a level 2 player).
	static BreedLabDialog BreedWithElixir(GameHarness game)
	{
		BreedLabDialog lab = OpenLabAndPick(game);
		GameHarness.Click(lab.breedBtn);
		ElixirInventoryDialog inventory = game.Tank.elixirInventoryDialog;
		Engine.Run(5);
		GameHarness.Click(inventory.gridView.transform.GetChild(0).GetComponent<ElixirPrefabScript>());
		GameHarness.Click(inventory.breedBtn);
		game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
		return lab;
	}

	[Fact]
	public void B4_Breed()
	{
		using var game = Start(2);
		// The lab opened and closed twice before: its handlers, added on every Show, still run once a tap.
		for (int i = 0; i < 2; i++)
		{
			game.Tank.InitBreedLab();
			game.WaitFor(() => game.Tank.breedLabScript.IsOpen && game.Tank.breedLabScript.IsReady, "the breed lab");
			GameHarness.Click(game.Tank.breedLabScript.closeBtn);
			game.WaitFor(() => !game.Tank.breedLabScript.IsOpen, "the breed lab closed");
		}
		BreedLabDialog lab = BreedWithElixir(game);

		Assert.Equal(string.Format(StringsConstants.breedNote, "Coral", "Nemo"), game.Tank.breedCompletedScript.descriptionLbl.text);
		Assert.False(lab.IsOpen);
		Assert.Equal(3, game.Data.birdObjects.Count);
		data.BirdData egg = game.Data.birdObjects[2].birdData;
		Assert.Equal(data.BirdData.egg, egg.age);
		Assert.Equal("0", egg.specie);
		// The elixir's egg (egg type 3): the parents' colours mixed, the first the red elixir's, glowing.
		Assert.Equal(3, egg.eggType);
		Assert.Equal(new object[] { "FF0000FF", "FFFFFFFF" }, egg.colours.Cast<object>());
		Assert.Equal(new[] { 1, 0 }, egg.coloursPlpl);
		Assert.All(game.Data.birdObjects.Take(2), b => Assert.False(b.birdData.canBreed));
		Assert.Equal(0, game.Data.userData.elixirDataList.First(e => e.id == 1).count);
		Engine.Run(60);
		Assert.Equal("450", game.Tank.coinsLabel.text);

		JsonObject me = game.ServerPlayer(game.PlayerId);
		JsonArray fish = me["cages"][0]["parrots"].AsArray();
		Assert.Equal(3, fish.Count);
		Assert.Equal(3, game.Data.birdObjects.Count);
		Assert.Equal("egg", Str(fish.First(f => Str(f["user_parrot_id"]) == egg.userBirdId)["stage"]));
		Assert.Equal("0", Str(me["elixirs"].AsArray().First(e => Str(e["id"]) == "1")["count"]));
		game.Tank.callSyncCage();
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["coin"]) == "450", "the coins on the server");

		// The parents wait before they may breed again.
		lab.Show();
		Assert.True(Item(lab.femaleGrid, "Coral").isBlocked);
		Assert.StartsWith(StringsConstants.NEXT_BREED_TEXT, Item(lab.femaleGrid, "Coral").timerLabel.text);
		GameHarness.Click(Item(lab.femaleGrid, "Coral"));
		Assert.Contains(StringsConstants.CANT_BREED_OFTEN, Toasts());
	}

	[Fact]
	public void BreedIsRefusedInAFullTankOrWithoutCoins()
	{
		var game = new GameHarness();
		JsonArray fish = game.Server.Content["config"]["new_player"]["parrots"].AsArray();
		for (int i = fish.Count; i < Constants.BIRD_MAX_COUNT; i++) fish.Add(new JsonObject { ["parrot_id"] = "4", ["name"] = "Guppy" + i, ["gender"] = 1 });
		using (game)
		{
			game.StartGame();
			game.WaitFor(() => game.InTank, "the full tank");
			BreedLabDialog lab = OpenLabAndPick(game);
			GameHarness.Click(lab.breedBtn);
			Assert.Contains(string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Toasts());
			Assert.True(lab.IsOpen);
			Assert.Equal(Constants.BIRD_MAX_COUNT, game.Data.birdObjects.Count);
		}
		using (game = Start())
		{
			game.Data.userData.coin = 40;
			BreedLabDialog lab = OpenLabAndPick(game);
			GameHarness.Click(lab.breedBtn);
			Assert.True(game.Tank.buyCoinsDialogScript.IsOpen);
			Assert.Equal(2, game.Data.birdObjects.Count);
		}
	}

	// After a breed: the completed dialog closed, the lab shows its log, whose entries' fish files are downloaded again.
	static void OpenLog(GameHarness game, BreedLabDialog lab)
	{
		game.Tank.breedCompletedScript.Hide();
		lab.Show();
		lab.ChangeToLogView();
		game.WaitFor(() => lab.logsGrid.transform.childCount > 0, "the breed log");
		Engine.Run(120); // the log's fish files are downloaded again
	}

	[Fact]
	public void B5_BreedLog()
	{
		using var game = Start(2);
		BreedLabDialog.isRequestSentFlag = false; // the log is fetched once a run of the game
		BreedLabDialog lab = BreedWithElixir(game);
		string egg = game.Data.birdObjects[2].birdData.name;
		OpenLog(game, lab);
		Assert.Equal(1, lab.logsGrid.transform.childCount);
		BreedLogItem entry = lab.logsGrid.transform.GetChild(0).GetComponent<BreedLogItem>();
		Assert.True(entry.isEgg);
		Engine.Step();
		GameHarness.Click(entry.toggle);
		Assert.Equal("Nemo", lab.logSelectedMaleName.text);
		Assert.Equal("Coral", lab.logSelectedFemaleName.text);
		Assert.Equal(egg, lab.logSelectedChildName.text);
		Assert.True(lab.elixirLogImage.gameObject.activeSelf);
		Assert.Equal(BreedLabDialog.colorString + "1", lab.elixirLogMiddleImage.spriteName);
	}

	[Fact]
	public void B6_EggTypesAndRouletteEggs()
	{
		using var game = Start();
		BreedLabDialog lab = OpenLabAndPick(game);
		lab.InitEggTypesDialog();
		EggTypesDialog types = game.Tank.eggTypesDialog;
		Assert.True(types.IsOpen);
		Assert.Equal("Fish will look identhical to the one of the parents", types.desc.text);
		types.Egg4Handler();
		Assert.Equal("Fish will have exotic colors unrelated to it's parents", types.desc.text);
		types.Hide();

		// The roulette's eggs tell their chance from the odds of the male's breed category (1: 25, 10, 4, the rest the parents').
		lab.AnimateLeftContainer();
		Engine.Run(5);
		Transform wheel = lab.roulette.transform.Find("Bg");
		foreach (var (egg, chance) in new[] { ("Colored1 Egg", "25%"), ("Colored2 Egg", "10%"), ("Colored3 Egg", "4%"), ("Parent Egg", "61%") })
		{
			UILabel label = wheel.Find(egg + "/Label").GetComponent<UILabel>(); // the egg's name on the wheel
			label.text = egg;
			game.Tank.ShowRouletteEggDialog(label, wheel.Find(egg).gameObject);
			Assert.True(game.Tank.rouletteEggDialogScript.IsOpen);
			Assert.Equal(egg, game.Tank.rouletteEggDialogScript.titleLbl.text);
			Assert.Equal(chance, game.Tank.rouletteEggDialogScript.chanceLbl.text);
		}

		// The roulette hides the breed button; its finish button breeds (Breed) the spin's outcome: at level 1, egg 2 (each colour one parent's).
		game.Tank.rouletteEggDialogScript.Hide();
		lab.OnSpinButtonClicked();
		game.WaitFor(() => lab.respinIndex == 1, "the spin");
		Assert.Equal(manager.BreedManager.BREED_TYPE_COLORED2, lab.breedType);
		Assert.False(lab.breedBtn.gameObject.activeSelf);
		lab.Breed();
		game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
		Assert.Equal(450, game.Data.userData.coin); // the price, paid once as the roulette opened
		data.BirdData bred = game.Data.birdObjects[2].birdData;
		Assert.Equal(2, bred.eggType);
		Assert.Equal(new object[] { "FF8000FF", "FFFFFFFF" }, bred.colours.Cast<object>());
		JsonNode onServer = game.ServerPlayer(game.PlayerId)["cages"][0]["parrots"].AsArray().First(f => Str(f["user_parrot_id"]) == bred.userBirdId);
		Assert.Equal("2", Str(onServer["properties"]["egg_type"]));
	}

	[Fact]
	public void B6_AnExoticColoursEgg()
	{
		// At level 3 the breed's roll counts; the clownfish's category here lands every roll on the exotic colours (breed type 6).
		using var game = Start(3, c =>
		{
			JsonObject clownfish = c["breed_categories"][0].AsObject();
			clownfish["egg_colored_prob1"] = 0;
			clownfish["egg_colored_prob2"] = 0;
			clownfish["egg_colored_prob3"] = 100;
		});
		BreedLabDialog.isRequestSentFlag = false; // the log is fetched once a run of the game
		BreedLabDialog lab = OpenLabAndPick(game);
		GameHarness.Click(lab.breedBtn);
		Engine.Run(5);
		GameHarness.Click(game.Tank.elixirInventoryDialog.breedBtn); // no elixir chosen
		game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
		Assert.Equal(manager.BreedManager.BREED_TYPE_COLORED6, lab.breedType);
		data.BirdData egg = game.Data.birdObjects[2].birdData;
		Assert.Equal(3, egg.eggType);
		Assert.True(game.Data.birdObjects[2].getGameObject().activeInHierarchy);
		Assert.Empty(Engine.Exceptions);

		OpenLog(game, lab);
		BreedLogItem entry = lab.logsGrid.transform.GetChild(0).GetComponent<BreedLogItem>();
		Assert.True(entry.isEgg);
		GameHarness.Click(entry.toggle);
		Assert.Equal(egg.name, lab.logSelectedChildName.text);
	}

	[Fact]
	public void B7_SkipTheBreedWait()
	{
		using var game = Start();
		BreedLabDialog lab = OpenLabAndPick(game);
		GameHarness.Click(lab.breedBtn);
		game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
		game.Tank.breedCompletedScript.Hide();
		var parents = game.Data.birdObjects.Take(2).Select(b => b.birdData).ToList();
		Assert.All(parents, p => Assert.False(p.canBreed));

		// The notice comes once the wait left costs nothing; its button skips the wait.
		game.WaitFor(() => game.Tank.breedInfoSprite.gameObject.activeSelf, "the breed notice");
		game.Tank.SkipBreeding();
		Assert.All(parents, p => Assert.True(p.canBreed));
		Assert.False(game.Tank.breedInfoSprite.gameObject.activeSelf);
		game.WaitFor(() => game.ServerPlayer(game.PlayerId)["cages"][0]["parrots"].AsArray()
			.Where(f => parents.Any(p => p.userBirdId == Str(f["user_parrot_id"]))).All(f => Str(f["can_breed"]) == "1"), "the parents' state on the server");
		Assert.Equal("10", Str(game.ServerPlayer(game.PlayerId)["feather"]));
		lab.Show();
		Assert.False(Item(lab.femaleGrid, "Coral").isBlocked);
	}

	static Transform GoalRow(GameHarness game, string title) => game.Tank.goalsDialogScript.goalsGrid.transform.Cast<Transform>()
		.First(r => r.Find("Title").GetComponent<UILabel>().text == title);

	static string Progress(GameHarness game, string title) => GoalRow(game, title).Find("Progress").GetComponent<UILabel>().text;

	// Closing a new player's first-run tutorial brings in the goal button.
	static void WaitForGoalButton(GameHarness game) =>
		game.WaitFor(() => game.Tank.goalButton.activeSelf && game.Tank.goalButton.GetComponent<UIButton>().isEnabled, "the goal button");

	[Fact]
	public void G1_GoalsAdvance()
	{
		using var game = Start();
		WaitForGoalButton(game);
		game.WaitFor(() => System.IO.File.Exists(Constants.GOAL_DATA_FILE_PATH), "the goals kept on the device");
		GameHarness.Click(game.Tank.goalButton.GetComponent<UIButton>());
		GoalsDialog goals = game.Tank.goalsDialogScript;
		Assert.True(goals.IsOpen);
		Assert.Equal(new[] { "First purchase", "Fish lover", "Spender" },
			goals.goalsGrid.transform.Cast<Transform>().Select(r => r.Find("Title").GetComponent<UILabel>().text));
		Assert.Equal("0/500", Progress(game, "Spender"));
		goals.Hide();

		// Breeding spends 50 coins: the spending goal advances, and the goal list shows it.
		BreedLabDialog lab = OpenLabAndPick(game);
		GameHarness.Click(lab.breedBtn);
		game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
		game.Tank.breedCompletedScript.Hide();
		GameHarness.Click(game.Tank.goalButton.GetComponent<UIButton>());
		Assert.Equal("50/500", Progress(game, "Spender"));
		Assert.Contains("Spender", System.IO.File.ReadAllText(Constants.GOAL_DATA_FILE_PATH));
	}

	[Fact]
	public void G2_ClaimAGoal()
	{
		var game = new GameHarness();
		game.Server.Content["goals"].AsArray().First(g => Str(g["id"]) == "3")["count"] = 50;
		using (game)
		{
			game.StartGame();
			game.WaitFor(() => game.InTank, "the tank");
			game.CloseTutorial();
			WaitForGoalButton(game);
			BreedLabDialog lab = OpenLabAndPick(game);
			GameHarness.Click(lab.breedBtn);
			game.WaitFor(() => game.Tank.breedCompletedScript.IsOpen, "the breed completed dialog");
			game.Tank.breedCompletedScript.Hide();

			GoalCompleteDialog done = game.Tank.goalCompleteDialogScript;
			game.WaitFor(() => done.IsOpen, "the goal complete dialog");
			Assert.Equal(string.Format(StringsConstants.rewardNote, "Spender"), done.titleLbl.text);
			Assert.Equal("2", done.featherLbl.text);
			GameHarness.Click(done.ClaimBtn);
			Assert.False(done.IsOpen);
			Engine.Run(60);
			Assert.Equal("12", game.Tank.feathersLabel.text);

			game.Tank.callSyncCage();
			game.WaitFor(() => game.ServerPlayer(game.PlayerId)["claimed_goals"].AsArray().Any(g => Str(g) == "3"), "the claimed goal on the server");
			Assert.Equal("12", Str(game.ServerPlayer(game.PlayerId)["feather"]));
		}
	}

	[Fact]
	public void G3_LevelUp()
	{
		using var game = Start(2);
		// Past the bound of level 3, the craft unlock level: the level-up dialog, then the craft intro.
		ActionManager.getInstanse().AddReward(new Dictionary<string, object> { ["experience"] = 200 }, true);
		LevelUpDialog levelUp = game.Tank.levelUpDialogScript;
		game.WaitFor(() => levelUp.IsOpen, "the level-up dialog");
		Assert.Equal("3", levelUp.level.text);
		Assert.Equal("3", game.Tank.userLevelLabel.text);
		GameHarness.Click(levelUp.okButton);
		Assert.True(game.Tank.craftIntroDialog.IsOpen);
		Assert.True(game.Tank.craftButton.gameObject.activeSelf);
		game.Tank.craftIntroDialog.Hide();

		// Level 5 asks to rate the game; level 7 opens the rate dialog.
		ActionManager.getInstanse().AddReward(new Dictionary<string, object> { ["experience"] = 1200 }, true);
		game.WaitFor(() => levelUp.IsOpen, "the level-up dialog at level 5");
		GameHarness.Click(levelUp.okButton);
		Assert.NotNull(game.Alert);
		Assert.Equal(StringsConstants.RATING_NOTE, game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.cancelButton);
		ActionManager.getInstanse().AddReward(new Dictionary<string, object> { ["experience"] = 4500 }, true);
		game.WaitFor(() => levelUp.IsOpen, "the level-up dialog at level 7");
		GameHarness.Click(levelUp.okButton);
		Assert.True(game.Tank.rateDialogScript.IsOpen);

		game.Tank.callSyncCage();
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["level"]) == "7", "the level on the server");
	}

	[Fact]
	public void E2_ElixirInventoryAndInfo()
	{
		using var game = Start(3);
		// The craft view's inventory button: the player's elixirs with their counts, nothing to choose.
		game.Tank.elixirInventoryDialog.isInfo = true;
		game.Tank.ShowElixirInventory();
		ElixirInventoryDialog inventory = game.Tank.elixirInventoryDialog;
		Assert.True(inventory.IsOpen);
		Assert.Equal("MY ELIXIRS", inventory.title.text);
		Assert.False(inventory.breedBtn.gameObject.activeSelf);
		ElixirPrefabScript cell = Assert.Single(inventory.gridView.transform.Cast<Transform>()).GetComponent<ElixirPrefabScript>();
		Assert.Equal("Red Elixir", cell.elixirName.text);
		Assert.Equal("1", cell.count.text);
		inventory.Hide();

		// The crafted elixirs by group with their rarity: the golden elixir's group (2), in the epic colour.
		game.Tank.elixirInfoDialog.Show();
		ElixirInfoItem group = Assert.Single(game.Tank.elixirInfoDialog.elixirInfoList);
		Assert.Equal("Epic", group.name.text);
		Assert.Equal(1, group.elixirsGrid.transform.childCount);
	}
	[Fact]
	public void E1_CraftAnElixir()
	{
		var game = new GameHarness();
		JsonObject start = game.Server.Content["config"]["new_player"].AsObject();
		start["level"] = 3;
		start["experience"] = game.Server.Content["config"]["client"]["leveling"][2].DeepClone();
		start["elixirs"] = new JsonArray(new JsonObject { ["id"] = 1, ["count"] = 12 });
		using (game)
		{
			game.StartGame();
			game.WaitFor(() => game.InTank, "the tank");
			game.Tank.ShowElixirCraftDialog();
			ElixirCraftDialog craft = game.Tank.elixirCraftDialog;
			Engine.Run(5);
			ElixirCraftItem red = craft.elixirItemList.First(e => e.elixirData.id == 1);
			// At most 10 of one elixir go in: the eleventh tap is refused with a toast.
			for (int i = 0; i < 11; i++) red.CountUp(); // its up arrow (the prefab wires the arrow to CountUp)
			Assert.Equal("2", red.count.text);
			Assert.Equal("10", craft.curCount.text);
			Assert.Contains(string.Format(StringsConstants.current_selected_max_elixir, "Red Elixir"), Toasts());
			Engine.Run(60);
			craft.InfoLabelAnimOnFinish(); // the info panel's tween, once slid away, calls this (the scene wires it): the craft button shows
			Assert.True(craft.craftButton.gameObject.activeInHierarchy);
			GameHarness.Click(craft.craftButton);
			// The crafted elixir of the only crafted group, the golden one, flies in and the claim dialog shows it.
			game.WaitFor(() => game.Tank.elixirClaimDialog.IsOpen, "the elixir claim dialog");
			Assert.Equal("Golden Elixir", game.Tank.elixirClaimDialog.mainTitle.text);
			Assert.Equal(2, game.Data.userData.elixirDataList.First(e => e.id == 1).count);
			Assert.Equal(1, game.Data.userData.elixirDataList.First(e => e.id == 3).count);
			game.WaitFor(() => game.ServerPlayer(game.PlayerId)["elixirs"].AsArray().Any(e => Str(e["id"]) == "3" && Str(e["count"]) == "1"), "the crafted elixir on the server");
			Assert.Equal("2", Str(game.ServerPlayer(game.PlayerId)["elixirs"].AsArray().First(e => Str(e["id"]) == "1")["count"]));
		}
	}
}
