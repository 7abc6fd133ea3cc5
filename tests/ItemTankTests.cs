// Jobs T8-T10, T20, K1-K4: items and tanks, from scene 0 through the game's own code, against the server stand-in.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using data;
using item;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test makes its own GameHarness with `using`, so the engine is reset and the server stopped
/// when it ends. The tests share static game state and run one at a time.
/// </summary>
public class ItemTankTests
{
	/// <summary>
	/// Turns a JSON node into its text, so ids sent as numbers or as strings compare alike. A
	/// missing node gives "" instead of null, so a check such as Contains("flip:-1") on an item not
	/// yet saved is simply false and the wait goes on.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	// The tank of a new player; extraItems join the items a new player starts with.
	static GameHarness InTank(params string[] extraItems)
	{
		// A fresh harness empties the data folder and preferences, so the game starts as a new
		// player.
		var game = new GameHarness();
		// Ids are added to the server's new-player item list before the game starts, so the player
		// is made with them; the list is changed in place for this harness's server only.
		foreach (string id in extraItems) game.Server.Content["config"]["new_player"]["items"].AsArray().Add(id);
		game.StartGame();
		// This uses the default limit of 6000 frames, which also covers the new player's
		// registration and first load.
		game.WaitFor(() => game.InTank, "the tank");
		return game;
	}

	/// <summary>
	/// Finds the first placed item with this catalogue id, or null when none is in the tank shown.
	/// Tests wait for null to see an item leave. If two items share the id, only the first is
	/// returned.
	/// </summary>
	static ItemController Item(GameHarness game, string itemId) =>
		game.Data.itemObjects.Select(o => o.GetComponent<ItemController>()).FirstOrDefault(i => i.itemData.itemId == itemId);

	/// <summary>
	/// Searches the items of every tank in a deep copy of the server's record. It is null when the
	/// item is in no tank, as after a sale or a move to the inventory.
	/// </summary>
	static JsonObject ServerItem(GameHarness game, string userItemId) =>
		game.ServerPlayer(game.PlayerId)["cages"].AsArray().SelectMany(c => c["items"].AsArray())
			.FirstOrDefault(i => Str(i["user_item_id"]) == userItemId)?.AsObject();

	/// <summary>
	/// Reads the text of every live ToastLabel named "Toast", so a test can check a message shown
	/// to the player.
	/// </summary>
	static string[] Toasts() => UnityEngine.Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>()
		.Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	// The item's properties, as a long press on it in the item tool opens them.
	static ItemPropertiesDialog Properties(GameHarness game, ItemController item)
	{
		// Called before opening the dialog, as T8 also does before its long press.
		game.Tank.onItemChange();
		manager.DialogManager.GetInstance().ShowItemPropertiesDialog(item);
		// Runs fifteen frames so the dialog has opened before the caller reads it.
		Engine.Run(15);
		return game.Tank.itemPropertiesDialogScript;
	}

	// The player's data changed on the server (as on another device), then the game started again.
	static void OnServer(GameHarness game, Action<JsonObject> change)
	{
		// ChangePlayer ends the running game and waits until the server is quiet, so no late sync
		// writes over the change.
		game.ChangePlayer(change);
		// The restart loads the player from the changed server record.
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank at the next start");
	}

	// A second tank of the player, with copies of the first tank's first fish and (withItems) of its items.
	static void SecondTank(GameHarness game, int fish = 0, string name = "", bool withItems = false) => OnServer(game, me =>
	{
		// The cages array of the server record is changed in place, inside the lock that
		// ChangePlayer holds.
		JsonArray cages = me["cages"].AsArray();
		// Copies the first tank, so the new one carries its other fields.
		JsonObject tank = cages[0].DeepClone().AsObject();
		// This fixed id is the one K1 waits for when it switches tanks.
		tank["user_cage_id"] = "900000";
		// The order equals the old count, so the copy comes after all existing tanks; with one
		// tank its order is "1".
		tank["cage_order"] = cages.Count.ToString();
		tank["name"] = name;
		// Without withItems the copy has no items. With withItems the copied item ids are given a
		// "9" prefix so they are not the same as the first tank's, e.g. "1234" becomes "91234".
		if (!withItems) tank["items"] = new JsonArray();
		foreach (JsonNode i in tank["items"].AsArray()) i["user_item_id"] = "9" + Str(i["user_item_id"]);
		// Range(1, fish) makes fish copies of the first tank's first fish, with ids 900001 up to
		// 900000+fish; with fish = 0 the tank is empty.
		tank["parrots"] = new JsonArray(Enumerable.Range(1, fish).Select(i =>
		{
			JsonObject f = cages[0]["parrots"][0].DeepClone().AsObject();
			f["user_parrot_id"] = (900000 + i).ToString();
			return (JsonNode)f;
		}).ToArray());
		cages.Add(tank);
	});

	/// <summary>
	/// The index is the tank's place in the server's cages array; after MakeFirst, index 0 is the
	/// tank just moved to the front.
	/// </summary>
	static JsonObject ServerTank(GameHarness game, int index) => game.ServerPlayer(game.PlayerId)["cages"][index].AsObject();

	// The cells of a tanks dialog (the tanks list or the switch panel).
	static CageCell[] Cells(CagesDialog dialog) =>
		Enumerable.Range(0, dialog.grid.transform.childCount).Select(i => dialog.grid.transform.GetChild(i).GetComponent<CageCell>()).ToArray();

	[Fact]
	public void T8_MoveFlipAndZoomAnItem()
	{
		using var game = InTank();
		// The shell's position is set on the server before the test, so x, facing and size start
		// at known values: x 300, flip 1, zoom 0.
		OnServer(game, me => me["cages"][0]["items"].AsArray().First(i => Str(i["item_id"]) == "102")["position"] = "dir:1,x:300,y:60,onOff:false,flip:1,zoom:0");
		ItemController shell = Item(game, "102");
		string id = shell.itemData.userItemId;
		game.Tank.onItemChange();
		// The finger takes the item just above its foot and drags it right and up, beyond the back of the floor: it stops there.
		Vector3 at = new Vector3(shell.itemData.x, shell.itemData.y + 2, 0);
		// The press lands two pixels above the item's foot, so the touch hits the item itself.
		Input.SetMouse(at, true); Engine.Step();
		// There are ten frames of dragging, each moving 4 right and 20 up, reaching +40, +200 at
		// the tenth.
		for (int i = 1; i <= 10; i++) { Input.SetMouse(at + new Vector3(4 * i, 20 * i, 0), true); Engine.Step(); }
		// The release at the final point ends the drag.
		Input.SetMouse(at + new Vector3(40, 200, 0), false); Engine.Step();
		// x follows the finger: 300 + 40 = 340.
		Assert.Equal(340, shell.itemData.x, 0);
		// y stops at the screen height of the floor's back edge, not at +200.
		Assert.Equal(Camera.main.WorldToScreenPoint(new Vector3(0, game.Tank.bottomColliderMaxY, 0)).y, shell.itemData.y, 0);

		// A long press opens its properties; there it is flipped and zoomed.
		at = new Vector3(shell.itemData.x, shell.itemData.y + 2, 0);
		// A long press is a hold of forty frames without moving before the release.
		Input.SetMouse(at, true);
		Engine.Run(40);
		Input.SetMouse(at, false); Engine.Step();
		ItemPropertiesDialog dialog = game.Tank.itemPropertiesDialogScript;
		Assert.True(dialog.IsOpen);
		// The zoom control is shown for this item, and the zoom below depends on it.
		Assert.True(dialog.editBtn.gameObject.activeSelf); // a decoration can be zoomed
		dialog.FlipItem();
		dialog.ZoomPlusItem();
		// The flip makes the x scale negative and one zoom step adds 0.2, so the scale goes from
		// 1, 1 to -1.2, 1.2; the saved position then reads "zoom:0.2".
		Assert.Equal(-1.2f, shell.transform.localScale.x, 3);
		Assert.Equal(1.2f, shell.transform.localScale.y, 3);
		// A tap on the water closes the menu.
		Engine.Tap(new Vector2(Screen.width / 2, Screen.height * 3 / 4)); // a tap on the water closes the menu
		Assert.False(dialog.IsOpen);

		// The position update (every 10 s) saves the place, side and size.
		game.WaitFor(() => Str(ServerItem(game, id)?["position"]).Contains("flip:-1"), "the saved item", 600);
		// The saved x is 340, and y is saved as its whole-number part, hence the int cast.
		string position = Str(ServerItem(game, id)["position"]);
		Assert.Contains("x:340,y:" + (int)shell.itemData.y + ",", position);
		Assert.Contains("zoom:0.2", position);

		// The game restarts with no server change, so the item is loaded back from what the server
		// saved.
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank at the next start");
		ItemController again = Item(game, "102");
		// A flip is loaded back as isFlipped -1, and the scale is rebuilt from it and the zoom.
		Assert.Equal(-1f, again.itemData.isFlipped);
		Assert.Equal(-1.2f, again.transform.localScale.x, 3);
		Assert.Equal(340, again.itemData.x, 0);
	}

	[Fact]
	public void T9_SellAPlacedItem()
	{
		using var game = InTank();
		ItemController shell = Item(game, "102");
		string id = shell.itemData.userItemId;
		// Coins and price are read before the sale. With 500 coins and a price of 20, the label
		// and the server must both come to "520".
		int coins = game.Data.userData.coin, price = shell.itemData.sellPriceCoins;
		ItemPropertiesDialog dialog = Properties(game, shell);
		dialog.SellItem();
		// The confirm text carries the item's sell price.
		Assert.Equal(string.Format(StringsConstants.sellItemMessage, price), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => Item(game, "102") == null, "the item gone from the tank");
		Assert.Null(ServerItem(game, id));
		// The item is gone from the local list of the current tank as well as from the server.
		Assert.DoesNotContain(game.Data.GetUserCurCage().itemDataList, i => i.userItemId == id);
		game.WaitFor(() => game.Tank.coinsLabel.text == (coins + price).ToString(), "the coins");
		// The server coin sync gets up to 1200 frames.
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["coin"]) == (coins + price).ToString(), "the coins on the server", 1200);
	}

	[Fact]
	public void T9_TheLastStandingItemIsNotSold()
	{
		// The rock "103" is added to the new player's items.
		using var game = InTank("103");
		ItemController rock = Item(game, "103");
		// Its sale is confirmed, yet the test expects it to be refused with the stickCount toast.
		Properties(game, rock).SellItem();
		GameHarness.Click(game.Alert.okButton);
		Engine.Run(5);
		Assert.Contains(StringsConstants.stickCount, Toasts());
		// After a refused sale the item stays both in the tank and on the server.
		Assert.NotNull(Item(game, "103"));
		Assert.NotNull(ServerItem(game, rock.itemData.userItemId));
	}

	[Fact]
	public void T10_MoveAFishToAnotherTank()
	{
		using var game = InTank();
		// The second tank starts with no fish and no items, so it can take the fish.
		SecondTank(game);
		creature.BirdController fish = game.Data.birdObjects[0];
		string id = fish.birdData.userBirdId;
		game.Tank.onBirdChange();
		manager.DialogManager.GetInstance().ShowBirdDialog(fish.getGameObject().GetComponent<FishAI>());
		// Move opens an alert whose cancel button leads to another tank.
		game.Tank.birdDialogScript.Move();
		Assert.Equal(StringsConstants.OTHER_CAGE, game.Alert.cancelLabel.text);
		GameHarness.Click(game.Alert.cancelButton);
		CagesDialog panel = game.Tank.cagesSwitchDialogScript;
		Assert.True(panel.IsOpen);
		CageCell[] cells = Cells(panel);
		Assert.Equal(2, cells.Length);
		// The switch panel lists both tanks; the fish's own tank is disabled.
		Assert.False(cells[0].cageBtn.isEnabled); // the fish is there now
		GameHarness.Click(cells[1].cageBtn);
		game.WaitFor(() => !game.Data.birdObjects.Any(b => b.birdData.userBirdId == id), "the fish gone from the tank");
		Assert.Contains(StringsConstants.changeCageSuccess, Toasts());
		// After the move the fish is in the second tank locally and on the server, and not in the
		// first tank on the server.
		Assert.Contains(game.Data.userData.cages[1].birdDataList, b => b.userBirdId == id);
		Assert.Contains(ServerTank(game, 1)["parrots"].AsArray(), f => Str(f["user_parrot_id"]) == id);
		Assert.DoesNotContain(ServerTank(game, 0)["parrots"].AsArray(), f => Str(f["user_parrot_id"]) == id);
		// The fish counter shows the fish left in the tank.
		Assert.Equal(game.Data.birdObjects.Count.ToString(), game.Tank.birdCountLabel.text);

		// It swims in the other tank.
		game.Tank.InitCageCells();
		// The second tank is opened from the tanks list, and the moved fish must be active there.
		GameHarness.Click(Cells(game.Tank.cagesDialogScript)[1].cageBtn);
		game.WaitFor(() => game.Data.birdObjects.Any(b => b.birdData.userBirdId == id && b.getGameObject().activeInHierarchy), "the fish in the other tank");
	}

	[Fact]
	public void T10_AFullTankRefusesAFish()
	{
		using var game = InTank();
		// The second tank is filled to BIRD_MAX_COUNT fish, so it has no room.
		SecondTank(game, util.Constants.BIRD_MAX_COUNT);
		creature.BirdController fish = game.Data.birdObjects[0];
		manager.DialogManager.GetInstance().ShowBirdDialog(fish.getGameObject().GetComponent<FishAI>());
		// This goes straight to the tank choice, without the Move alert.
		game.Tank.birdDialogScript.MoveToOtherCage();
		GameHarness.Click(Cells(game.Tank.cagesSwitchDialogScript)[1].cageBtn);
		Engine.Run(5);
		// The refusal toast names the limit.
		Assert.Contains(string.Format(StringsConstants.CAGE_LIMITATION, util.Constants.BIRD_MAX_COUNT), Toasts());
		// The same fish object stays in the tank, and the server keeps it in the first tank.
		Assert.Contains(game.Data.birdObjects, b => b == fish);
		Assert.Contains(ServerTank(game, 0)["parrots"].AsArray(), f => Str(f["user_parrot_id"]) == fish.birdData.userBirdId);
	}

	[Fact]
	public void T10_MoveAnItemToAnotherTankAndToTheInventory()
	{
		using var game = InTank();
		SecondTank(game);
		ItemController shell = Item(game, "102");
		string shellId = shell.itemData.userItemId;
		// For the shell, the Move alert offers another tank on its cancel button.
		Properties(game, shell).Move();
		Assert.Equal(StringsConstants.OTHER_CAGE, game.Alert.cancelLabel.text);
		GameHarness.Click(game.Alert.cancelButton);
		GameHarness.Click(Cells(game.Tank.cagesSwitchDialogScript)[1].cageBtn);
		game.WaitFor(() => Item(game, "102") == null, "the shell gone from the tank");
		Assert.Contains(game.Data.userData.cages[1].itemDataList, i => i.userItemId == shellId);
		Assert.Contains(ServerTank(game, 1)["items"].AsArray(), i => Str(i["user_item_id"]) == shellId);

		// For the food item the alert's ok button moves it to the inventory.
		ItemController food = Item(game, "101");
		string foodId = food.itemData.userItemId;
		Properties(game, food).Move();
		Assert.Equal(StringsConstants.INVENTORY, game.Alert.okLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => Item(game, "101") == null, "the food gone from the tank");
		// The test waits until the server lists the food among the inventory items, then checks
		// that no tank holds it.
		game.WaitFor(() => game.ServerPlayer(game.PlayerId)["inventory_items"].AsArray().Any(i => Str(i["user_item_id"]) == foodId), "the food in the inventory");
		Assert.Null(ServerItem(game, foodId));
	}

	[Fact]
	public void T20_SetAnOwnedTheme()
	{
		using var game = InTank();
		// The flag is cleared so that the wait below sees the catalogue loaded again after the
		// restart, with theme "202" owned.
		manager.ShopDataManager.IsInitialized = false;
		OnServer(game, me => me["themes"].AsArray().Add("202"));
		game.WaitFor(() => manager.ShopDataManager.IsInitialized, "the shop's catalogue");
		// Coins are read now to show that setting an owned theme spends none.
		int coins = game.Data.userData.coin;
		ShopDialog shop = game.Tank.ShopDialogScript;
		shop.Show(); // the shop button's handler
		Engine.Step();
		GameHarness.Click(shop.themeButton);
		Engine.Step();
		// "Lagoon" is picked by its title among the shop cells shown.
		FlingerItem lagoon = shop.uiGrid.GetComponentsInChildren<FlingerItem>().First(c => c.gameObject.activeInHierarchy && c.title.text == "Lagoon");
		GameHarness.Click(lagoon.buyBtn);
		Engine.Step();
		ItemBuyDialog dialog = game.Tank.itemBuyDialogScript;
		// An owned theme's button reads "set", not a price.
		Assert.Equal(StringsConstants.set, dialog.buyLabel.text);
		GameHarness.Click(dialog.buyBtn);
		game.WaitFor(() => game.Data.background != null && game.Data.background.name == "backGround" && game.Data.background.activeSelf, "the lagoon behind the tank");
		Assert.Equal("202", game.Data.backGroundId);
		// The theme's picture is stored under backgrounds/202 in the data folder.
		Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/backgrounds/202/202.png"));
		Assert.NotNull(game.Data.background.GetComponent<SpriteRenderer>().sprite);
		Assert.False(shop.IsOpen);
		// The first tank's current theme on the server is "202", and the coins are unchanged.
		Assert.Equal("202", Str(ServerTank(game, 0)["current_theme"]));
		Assert.Equal(coins.ToString(), Str(game.ServerPlayer(game.PlayerId)["coin"]));
	}

	[Fact]
	public void K1_ListTheTanksAndSwitch()
	{
		using var game = InTank();
		// The second tank is named "Lagoon", has one fish and copies of the first tank's items.
		SecondTank(game, 1, "Lagoon", true);
		creature.BirdController fish = game.Data.birdObjects[0];
		// Hunger is changed only locally; leaving the tank must sync it, as the last check shows.
		fish.birdData.hunger = 1;

		game.Tank.InitCageCells();
		CagesDialog list = game.Tank.cagesDialogScript;
		Assert.True(list.IsOpen);
		CageCell[] cells = Cells(list);
		// The list has a cell for every tank in the config, not just the owned ones.
		Assert.Equal(game.Data.userData.configData.cagesConfig.Count, cells.Length);
		Assert.Equal(new[] { "Tank 1", "Lagoon" }, cells.Take(2).Select(c => c.LockedLevel.text));
		// The first tank's count shows "2" fish; the second shows "1".
		Assert.Equal(new[] { "2", "1" }, cells.Take(2).Select(c => c.BirdCount.text));
		Assert.False(cells[0].cageBtn.isEnabled);
		// The third cell is locked and shows the level that opens it.
		Assert.Equal("Level " + cells[2].level, cells[2].LockedLevel.text);

		GameHarness.Click(cells[1].cageBtn);
		// The tank id is checked together with InTank, so the fish and items of the new tank are
		// all placed.
		game.WaitFor(() => game.Data.GetUserCurCage().userCageId == "900000" && game.InTank, "the second tank");
		JsonObject tank2 = ServerTank(game, 1);
		// The fish shown, in order, are the second tank's fish on the server.
		Assert.Equal(tank2["parrots"].AsArray().Select(f => Str(f["user_parrot_id"])), game.Data.birdObjects.Select(b => b.birdData.userBirdId));
		Assert.Equal(tank2["items"].AsArray().Select(i => Str(i["user_item_id"])).OrderBy(x => x), // the chest stands in the first tank only
			game.Data.itemObjects.Select(o => o.GetComponent<ItemController>().itemData.userItemId).OrderBy(x => x));
		Assert.Equal("Lagoon", game.Tank.cageNameLabel.text);
		Assert.Equal("1", game.Tank.birdCountLabel.text);
		// Leaving the first tank synced it.
		Assert.Equal("1", Str(ServerTank(game, 0)["parrots"].AsArray().First(f => Str(f["user_parrot_id"]) == fish.birdData.userBirdId)["hunger"]));
	}

	[Fact]
	public void K2_BuyATank()
	{
		using var game = new GameHarness();
		JsonObject start = game.Server.Content["config"]["new_player"].AsObject();
		// A level 2 new player with 1500 coins can buy the second tank.
		start["level"] = 2;
		start["coin"] = 1500;
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		game.Tank.InitCageCells();
		CageCell cell = Cells(game.Tank.cagesDialogScript)[1];
		// The second cell offers a purchase instead of showing a level.
		Assert.Equal(StringsConstants.buyCage, cell.LockedLevel.text);
		GameHarness.Click(cell.cageBtn);
		// The confirm text shows the tank's price.
		Assert.Equal(string.Format(StringsConstants.newCageMessage, cell.price), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => game.Data.userData.cages.Count == 2, "the new tank");
		Assert.Contains(StringsConstants.SUCCESSFULLY_BOUGHT, Toasts());
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(2, me["cages"].AsArray().Count);
		// The coins left are 1500 minus the price, e.g. 500 for a price of 1000.
		Assert.Equal((1500 - cell.price).ToString(), Str(me["coin"]));
		game.WaitFor(() => game.Tank.coinsLabel.text == (1500 - cell.price).ToString(), "the coins spent");
		// The local tank has the id the server gave it.
		Assert.Equal(Str(me["cages"][1]["user_cage_id"]), game.Data.userData.cages[1].userCageId);

		game.Tank.InitCageCells();
		// The bought tank is named "Tank 2" in the list.
		Assert.Equal("Tank 2", Cells(game.Tank.cagesDialogScript)[1].LockedLevel.text);
	}

	[Fact]
	public void K2_ALockedTankAndTooFewCoins()
	{
		using var game = InTank();
		game.Tank.InitCageCells();
		CageCell cell = Cells(game.Tank.cagesDialogScript)[1];
		// A new player is below the second tank's level, so its cell shows that level.
		Assert.Equal("Level " + cell.level, cell.LockedLevel.text);
		GameHarness.Click(cell.cageBtn);
		Assert.Equal(string.Format(StringsConstants.cantBuy, cell.level), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		Engine.Run(5);
		// After the refusal the server still has one tank.
		Assert.Single(game.ServerPlayer(game.PlayerId)["cages"].AsArray());

		// At the tank's level but short of coins: confirming opens the coin shop.
		OnServer(game, me => me["level"] = cell.level);
		// The cells are rebuilt after the restart, so they are read again.
		game.Tank.InitCageCells();
		cell = Cells(game.Tank.cagesDialogScript)[1];
		GameHarness.Click(cell.cageBtn);
		GameHarness.Click(game.Alert.okButton);
		Engine.Run(5);
		// Confirming without enough coins opens the coin shop and buys nothing.
		Assert.True(game.Tank.buyCoinsDialogScript.IsOpen);
		Assert.Single(game.ServerPlayer(game.PlayerId)["cages"].AsArray());
		Assert.Single(game.Data.userData.cages);
	}

	// The tanks list's "make first" on the tank at index, confirmed: the list shows the new order with its toast.
	static void MakeFirst(GameHarness game, int index)
	{
		game.Tank.InitCageCells();
		CageCell[] cells = Cells(game.Tank.cagesDialogScript);
		// The first tank has no "make first" button.
		Assert.False(cells[0].setDefaultBtn.gameObject.activeSelf);
		// The id is read before the order changes.
		string id = game.Data.userData.cages[index].userCageId;
		GameHarness.Click(cells[index].setDefaultBtn);
		Assert.Equal(StringsConstants.orderCageDialogDesc, game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => Toasts().Contains(StringsConstants.orderCageSuccess), "the tanks in their new order");
		Assert.Equal(id, game.Data.userData.cages[0].userCageId);
		Assert.Equal(id, Str(ServerTank(game, 0)["user_cage_id"]));
		// The list shows the new order; the tank shown is still the one left second.
		CagesDialog list = game.Tank.cagesDialogScript;
		Assert.True(list.IsOpen);
		cells = Cells(list);
		// The shown tank, once first and now second, keeps its cell disabled and curCage 1.
		Assert.True(cells[0].cageBtn.isEnabled);
		Assert.False(cells[1].cageBtn.isEnabled);
		Assert.Equal(1, game.Data.userData.curCage);
	}

	[Fact]
	public void K3_MakeATankTheFirst()
	{
		using var game = InTank();
		SecondTank(game);
		// The second tank is moved to the front; the shown tank becomes index 1.
		MakeFirst(game, 1); // no gift box in the tank shown

		// A friend's gift puts a gift box into the first tank; it follows the first place.
		using (var http = new System.Net.Http.HttpClient())
			http.GetStringAsync(game.Server.BaseAddress + "?t=add_gift_for_friend&user_id=2&receiver_id=" + game.PlayerId + "&good_type=coin&good_id=5").Wait();
		// After a restart the gift box appears in the shown tank.
		game.StartGame();
		game.WaitFor(() => game.InTank && Item(game, StringsConstants.GIFT_BOX_ID) != null, "the first tank with the gift box");
		string box = Item(game, StringsConstants.GIFT_BOX_ID).itemData.userItemId;
		// After a second swap the box moves with the first place: it is in the new first tank,
		// locally and on the server, not in the shown tank.
		MakeFirst(game, 1);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Null(Item(game, StringsConstants.GIFT_BOX_ID));
		Assert.Contains(game.Data.userData.cages[0].itemDataList, i => i.userItemId == box);
		Assert.Contains(me["cages"][0]["items"].AsArray(), i => Str(i["user_item_id"]) == box);
		Assert.DoesNotContain(me["cages"][1]["items"].AsArray(), i => Str(i["user_item_id"]) == box);
	}

	[Fact]
	public void K4_RenameATank()
	{
		using var game = InTank();
		// Opens the rename dialog, filled with the current name.
		game.Tank.RenameCage();
		RenameCage rename = game.Tank.renameCageScript;
		Assert.True(rename.IsOpen);
		Assert.Equal(game.Data.GetUserCurCage().name, rename.input.value);
		// The new name has padding and an ampersand; it is shown and saved trimmed and unescaped.
		rename.input.value = "  Reef & Rocks  ";
		GameHarness.Click(rename.okBtn);
		game.WaitFor(() => !rename.IsOpen, "the rename done");
		Assert.Equal("Reef & Rocks", game.Tank.cageNameLabel.text);
		Assert.Contains(StringsConstants.userRenameSuccess, Toasts());
		Assert.Equal("Reef & Rocks", Str(ServerTank(game, 0)["name"]));
		game.Tank.InitCageCells();
		// The tanks list shows the new name in the first cell.
		Assert.Equal("Reef & Rocks", Cells(game.Tank.cagesDialogScript)[0].LockedLevel.text);
	}

	[Fact]
	public void K4_NoRenamingInAFriendsTank()
	{
		using var game = InTank();
		// Player "2" is added to the neighbours on the server.
		OnServer(game, me => me["neighbors"].AsArray().Add("2"));
		data.FriendData friend = game.Data.userData.friendsDataList.First(f => f.Id == "2");
		// cageOwnerId is set to the friend's id before setCage, as the friend's visit button does.
		manager.HttpClientManager.getInstance().cageOwnerId = friend.Id; // as the friend's visit button does
		game.Tank.setCage(friend, null);
		game.WaitFor(() => util.Global.currentViewMode == util.Global.ViewMode.viewModeFriend && game.InTank, "the friend's tank");
		string name = game.Tank.cageNameLabel.text;
		game.Tank.RenameCage();
		// After one frame the rename dialog is still closed in the friend's tank, and the name is
		// unchanged.
		Engine.Step();
		Assert.False(game.Tank.renameCageScript.IsOpen);
		Assert.Equal(name, game.Tank.cageNameLabel.text);
	}
}
