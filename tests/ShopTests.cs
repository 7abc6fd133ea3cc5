// Jobs P1-P11: the shop, its purchases, offers, videos and ads, through the game's own code against the server stand-in.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using data;
using manager;
using UnityEngine;
using util;
using Xunit;

/// <summary>
/// Drives the shop jobs P1 to P11 end to end. Each test starts the game with a GameHarness, can
/// first rewrite the new-player template or the served content, and waits until both the tank and
/// the shop catalogue are loaded. It then opens shop categories and presses the buttons a player
/// would. Results are checked in the scene's cards and labels, in the managers' client-side lists
/// and preferences, and in the player's record on the harness's server. Content edits must come
/// before InTank, since the start reads them.
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Missing nodes read as an empty string.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	/// <summary>Starts the game (the new player set up as given first) and steps until the tank and the shop's catalogue are in.</summary>
	static GameHarness InTank(Action<JsonObject> newPlayer = null, GameHarness game = null)
	{
		// newPlayer edits the config's new_player template before the start, so it shapes only a
		// player created by that start.
		game ??= new GameHarness();
		newPlayer?.Invoke(game.Server.Content["config"]["new_player"].AsObject());
		// The flag is reset before each start, so the wait below sees the catalogue loaded by this
		// start and not by an earlier one.
		ShopDataManager.IsInitialized = false;
		game.StartGame();
		game.WaitFor(() => game.InTank && ShopDataManager.IsInitialized, "the tank with the shop's catalogue");
		return game;
	}

	static ShopDialog OpenShop(GameHarness game, Func<ShopDialog, UIButton> category)
	{
		ShopDialog shop = game.Tank.ShopDialogScript;
		shop.Show(); // the shop button's handler (GameScene.cs:2429; the scene file wires it in the player's own tank)
		// A step after showing the shop and another after picking the category let the grid
		// rebuild before its cards are read.
		Engine.Step();
		GameHarness.Click(category(shop));
		Engine.Step();
		return shop;
	}

	/// <summary>
	/// Inactive cards in the grid are left out, so only the cards shown for the chosen category are
	/// returned.
	/// </summary>
	static FlingerItem[] Cards(ShopDialog shop) => shop.uiGrid.GetComponentsInChildren<FlingerItem>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	/// <summary>
	/// First throws when no shown card has that title, which fails the test at the lookup.
	/// </summary>
	static FlingerItem Card(ShopDialog shop, string title) => Cards(shop).First(c => c.title.text == title);

	/// <summary>
	/// Parses the node's text as a long; a missing node gives "" and fails to parse.
	/// </summary>
	static long Num(JsonNode n) => long.Parse(Str(n));
	static long Coin(GameHarness game) => Num(game.ServerPlayer(game.PlayerId)["coin"]);

	[Fact]
	public void P1_BrowseTheShopFromTheCatalogueKeptByVersion()
	{
		using var game = InTank();
		// The catalogue is written to a cache file, and its version, 1, is stored in the
		// preferences.
		Assert.True(File.Exists(ShopDataManager.PATH_JSON_CACHE));
		Assert.Equal(1, PreferenceManager.getInstance().GetShopItemsVersion());

		ShopDialog shop = OpenShop(game, s => s.newButton);
		Assert.Equal(StringsConstants.FEATURED, shop.curCategoryLabel.text);
		// OrderBy makes the comparison independent of the grid's order.
		Assert.Equal(new[] { "Angelfish", "Coral Rock", "Sunken Ship" }, Cards(shop).Select(c => c.title.text).OrderBy(t => t));
		FlingerItem rock = Card(shop, "Coral Rock");
		Assert.Equal("80", rock.priceLabel.text);
		// The rock needs level 2, so it shows a lock label naming that level along with its coin
		// price and new badge.
		Assert.True(rock.coinSprite.gameObject.activeSelf && rock.newBadge.gameObject.activeSelf && rock.lockLabel.gameObject.activeSelf);
		Assert.Equal(string.Format(StringsConstants.UNLOCKS_AT_LEVEL, 2), rock.lockLabel.text);

		GameHarness.Click(shop.closeBtn);
		shop = OpenShop(game, s => s.decorButton);
		Assert.Equal(StringsConstants.DECORATIONS, shop.curCategoryLabel.text);
		FlingerItem shell = Card(shop, "Sea Shell");
		Assert.Equal("40", shell.priceLabel.text);
		Assert.False(shell.newBadge.gameObject.activeSelf || shell.lockLabel.gameObject.activeSelf);
		shop = OpenShop(game, s => s.birdButton);
		FlingerItem koi = Card(shop, "Golden Koi");
		Assert.Equal("15", koi.priceLabel.text);
		// A seastar price shows the feather sprite in place of the coin sprite.
		Assert.True(koi.featherSprite.gameObject.activeSelf);
		Assert.False(koi.coinSprite.gameObject.activeSelf);

		// The server's catalogue changes: the next start still shows the one kept on disk, until the version moves on.
		game.Server.Content["items"].AsArray().First(i => Str(i["item_id"]) == "102")["name"] = "Pearl Shell";
		// The shell was renamed on the server but the version stayed the same, so after the
		// restart it still shows its cached name.
		InTank(null, game);
		Assert.Contains(Cards(OpenShop(game, s => s.decorButton)), c => c.title.text == "Sea Shell");
		// Raising the version makes the next start fetch the catalogue again.
		game.Server.Content["config"]["client"]["shop_items_version"] = 2;
		// Started again in the same run (as after a saved game is restored): the shop button waits for the new catalogue.
		game.StartGame();
		game.WaitFor(() => game.Tank != null, "the tank scene");
		// The five frames run while the test holds the lock on the server state, and the shop
		// button must still be disabled during that time.
		lock (game.Server.State)
		{
			Engine.Run(5);
			Assert.False(game.Tank.shopBtn.enabled);
		}
		// Once the lock is released the new catalogue loads and the button is enabled.
		game.WaitFor(() => game.InTank && game.Tank.shopBtn.enabled, "the tank with the shop's catalogue");
		Assert.Contains(Cards(OpenShop(game, s => s.decorButton)), c => c.title.text == "Pearl Shell");
		// The stored version follows the served one to 2.
		Assert.Equal(2, PreferenceManager.getInstance().GetShopItemsVersion());
	}

	[Fact]
	public void P2_BuyAnItem()
	{
		using var game = InTank();
		// These starting values are the baseline for each buy below, at 40 coins per shell.
		long coins = Coin(game);
		int items = game.Data.itemObjects.Count;
		// Three buys in a row: each charges once and adds one shell, though the dialog adds its handlers on every Show.
		for (int n = 1; n <= 3; n++)
		{
			ShopDialog shop = OpenShop(game, s => s.decorButton);
			GameHarness.Click(Card(shop, "Sea Shell").buyBtn);
			Engine.Step();
			ItemBuyDialog dialog = game.Tank.itemBuyDialogScript;
			Assert.True(dialog.IsOpen);
			Assert.Equal("Sea Shell", dialog.title.text);
			Assert.Equal(StringsConstants.buyCage, dialog.buyLabel.text);
			GameHarness.Click(dialog.buyBtn);
			// Waits for both the item count and the server's coins; for example, at n = 2 there
			// are two more items and 80 fewer coins, and a second charge from one click would
			// overshoot both.
			game.WaitFor(() => game.Data.itemObjects.Count == items + n && Coin(game) == coins - 40 * n, "the shell in the tank and paid for");
			// Thirty more frames give any extra charge time to show before the exact counts are
			// asserted.
			Engine.Run(30);
			Assert.False(shop.IsOpen);
			Assert.Equal(items + n, game.Data.itemObjects.Count);
			Assert.Equal((coins - 40 * n).ToString(), game.Tank.coinsLabel.text);
			Assert.Equal(coins - 40 * n, Coin(game));
			// The first tank starts with one shell, so n buys leave 1 + n entries with item id
			// 102.
			Assert.Equal(1 + n, game.ServerPlayer(game.PlayerId)["cages"][0]["items"].AsArray().Count(i => Str(i["item_id"]) == "102"));
		}
	}

	[Fact]
	public void P2_AnItemOnSaleCountsItsSalePriceAsSpent()
	{
		var game = new GameHarness();
		// The sale price is set in the served content before the start, so the catalogue carries
		// it.
		game.Server.Content["items"].AsArray().First(i => Str(i["item_id"]) == "102")["sale_price"] = 30;
		using var _ = InTank(null, game);
		int items = game.Data.itemObjects.Count;
		GameHarness.Click(Card(OpenShop(game, s => s.decorButton), "Sea Shell").buyBtn);
		Engine.Step();
		GameHarness.Click(game.Tank.itemBuyDialogScript.buyBtn);
		game.WaitFor(() => game.Data.itemObjects.Count == items + 1, "the shell in the tank");
		// The goal counts the 30 coins of the sale price, not the 40 of the list price.
		Assert.Equal(30, GoalManager.getInstance().GetCurrentGoals(false).Single(g => g.Type == 18).CurCount); // "Spend 500 coins"
	}

	[Fact]
	public void P2_WithoutEnoughCoinsTheCoinDialogOpens()
	{
		// The new player starts with 20 coins, under the shell's price of 40.
		using var game = InTank(p => p["coin"] = 20);
		ShopDialog shop = OpenShop(game, s => s.decorButton);
		GameHarness.Click(Card(shop, "Sea Shell").buyBtn);
		Engine.Step();
		Assert.True(game.Tank.buyCoinsDialogScript.IsOpen);
		Assert.False(game.Tank.itemBuyDialogScript.IsOpen);
		// No coins were taken on the server.
		Assert.Equal(20, Coin(game));
	}

	[Fact]
	public void P2_WithPaymentsDisabledOnlyAToast()
	{
		var game = new GameHarness();
		// With disable_payment set, a player short of coins only gets a toast, and neither the buy
		// nor the coin button opens the coin dialog.
		game.Server.Content["config"]["client"]["disable_payment"] = 1;
		using var _ = InTank(p => p["coin"] = 20, game);
		ShopDialog shop = OpenShop(game, s => s.decorButton);
		GameHarness.Click(Card(shop, "Sea Shell").buyBtn);
		Engine.Step();
		Assert.Contains(StringsConstants.HAVE_NOT_MONEY, ToastTexts());
		Assert.False(game.Tank.buyCoinsDialogScript.IsOpen);
		GameHarness.Click(game.Tank.coinButton);
		Engine.Step();
		Assert.False(game.Tank.buyCoinsDialogScript.IsOpen);
	}

	[Fact]
	public void P3_BuyAThemeThenApplyAnOwnedOne()
	{
		// Level 2 lets the player buy the Sunken Ship, and 1000 coins cover its 500.
		using var game = InTank(p => { p["level"] = 2; p["coin"] = 1000; });
		ShopDialog shop = OpenShop(game, s => s.themeButton);
		GameHarness.Click(Card(shop, "Sunken Ship").buyBtn);
		Engine.Step();
		ItemBuyDialog dialog = game.Tank.itemBuyDialogScript;
		Assert.Equal(StringsConstants.buyCage, dialog.buyLabel.text);
		GameHarness.Click(dialog.buyBtn);
		// The theme counts as applied once backGroundId is 201 and the shop has closed.
		game.WaitFor(() => game.Data.backGroundId == "201" && !shop.IsOpen, "the Sunken Ship behind the tank");
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(500, Num(me["coin"]));
		Assert.Equal("500", game.Tank.coinsLabel.text);
		Assert.Equal("201", Str(me["cages"][0]["current_theme"]));

		// The reef is owned: it is only applied.
		shop = OpenShop(game, s => s.themeButton);
		GameHarness.Click(Card(shop, "Coral Reef").buyBtn);
		Engine.Step();
		// For an owned theme the buy label reads set, and applying it costs nothing: the coins
		// stay at 500.
		Assert.Equal(StringsConstants.set, dialog.buyLabel.text);
		GameHarness.Click(dialog.buyBtn);
		game.WaitFor(() => game.Data.backGroundId == "200" && !shop.IsOpen, "the reef again");
		me = game.ServerPlayer(game.PlayerId);
		Assert.Equal("200", Str(me["cages"][0]["current_theme"]));
		Assert.Equal(500, Num(me["coin"]));
	}

	[Fact]
	public void P4_BuyAFish()
	{
		using var game = InTank();
		game.CloseTutorial(); // the Guppy is tapped in the tank
		long coins = Coin(game);
		int fish = game.Data.birdObjects.Count;
		ShopDialog shop = OpenShop(game, s => s.birdButton);
		GameHarness.Click(Card(shop, "Clownfish").buyBtn);
		Engine.Step();
		BirdBuyDialog dialog = game.Tank.birdBuyDialogScript;
		Assert.True(dialog.IsOpen);
		Assert.Equal("Clownfish", dialog.title.text);
		// The Clownfish costs 100 coins.
		Assert.Equal("100", dialog.priceLabel.text);
		// The female toggle sets the gender that the server record must show.
		GameHarness.Click(dialog.femaleToggle);
		dialog.nameInput.value = "Dory";
		GameHarness.Click(dialog.buyBtn);
		game.WaitFor(() => game.Data.birdObjects.Count == fish + 1, "the new fish in the tank");
		// Last is the fish just added.
		creature.BirdController dory = game.Data.birdObjects.Last();
		Assert.Equal("Dory", dory.birdData.name);
		Assert.True(dory.getGameObject().activeInHierarchy);
		Assert.Equal((coins - 100).ToString(), game.Tank.coinsLabel.text);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(coins - 100, Num(me["coin"]));
		// Gender is compared as the text of BirdData.female.
		Assert.Contains(me["cages"][0]["parrots"].AsArray(), f => Str(f["name"]) == "Dory" && Str(f["gender"]) == BirdData.female.ToString());

		// A frame-drawn Guppy (a walking species) walks along the floor as soon as it is bought, and after the next start.
		GameHarness.Click(Card(OpenShop(game, s => s.birdButton), "Guppy").buyBtn);
		Engine.Step();
		GameHarness.Click(dialog.buyBtn);
		game.WaitFor(() => game.Data.birdObjects.Count == fish + 2, "the Guppy in the tank");
		// The walk is checked right after the buy and again after a restart, since that start
		// builds the fish again.
		GuppyWalks(game, fish + 2);
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank at the next start");
		GuppyWalks(game, fish + 2);
	}

	/// <summary>The Guppy walks on the floor and is counted; tapped in the tank, then in the fish tool, its card tells of it,
	/// and nothing throws.</summary>
	static void GuppyWalks(GameHarness game, int fish)
	{
		// Species "3" is the Guppy, and Single also checks that there is only one.
		Transform guppy = game.Data.birdObjects.Single(b => b.birdData.specie == "3").birdTransform;
		float x = guppy.position.x;
		Engine.Run(30);
		Assert.NotEqual(x, guppy.position.x);
		// On the floor means its centre sits half its rendered height above bottomItemsY, to three
		// decimals; for example, a floor at -2 and a height of 1 give y = -1.5.
		Assert.Equal(game.Tank.bottomItemsY + guppy.GetComponent<Renderer>().bounds.size.y / 2, guppy.position.y, 3);
		Assert.Equal(fish.ToString(), game.Tank.birdCountLabel.text);
		// The fish is tapped, the scene's fish list is refreshed through onBirdChange, and the
		// fish is tapped again; the fish dialog must then name this fish.
		TankTests.Touch(TankTests.OnFish(guppy.GetComponent<creature.BirdController>()));
		game.Tank.onBirdChange();
		TankTests.Touch(TankTests.OnFish(guppy.GetComponent<creature.BirdController>()));
		Assert.Equal(guppy.GetComponent<creature.BirdController>().birdData.name, game.Tank.birdDialogScript.birdName.text);
		// Any exception that Engine caught during all this fails the test.
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void P4_AFullTankOrTooLowALevelIsRefused()
	{
		// A new player whose tank already holds as many fish as a tank may.
		using var game = InTank(p =>
		{
			// Copies of the first fish fill the template up to BIRD_MAX_COUNT.
			JsonArray fish = p["parrots"].AsArray();
			while (fish.Count < Constants.BIRD_MAX_COUNT) fish.Add(fish[0].DeepClone());
		});
		ShopDialog shop = OpenShop(game, s => s.birdButton);
		GameHarness.Click(Card(shop, "Angelfish").buyBtn); // level 2
		Engine.Step();
		// The Angelfish is refused for its level, and no dialog opens.
		Assert.False(game.Tank.birdBuyDialogScript.IsOpen);

		GameHarness.Click(Card(shop, "Clownfish").buyBtn);
		Engine.Step();
		Assert.False(game.Tank.birdBuyDialogScript.IsOpen);
		// The Clownfish passes the level check but is refused because the tank is full, with a
		// toast naming the limit.
		Assert.Contains(ToastTexts(), t => t == string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT));
	}

	[Fact]
	public void P5_UnlockAGoodEarlyThenBuyIt()
	{
		using var game = InTank();
		ShopDialog shop = OpenShop(game, s => s.decorButton);
		FlingerItem rock = Card(shop, "Coral Rock"); // level 2
		GameHarness.Click(rock.buyBtn);
		Engine.Step();
		// A locked good opens no buy dialog.
		Assert.False(game.Tank.itemBuyDialogScript.IsOpen);

		Assert.True(rock.unlockBtn.gameObject.activeSelf);
		GameHarness.Click(rock.unlockBtn);
		Engine.Step();
		// Unlocking early asks for 3 seastars in an alert.
		Assert.Equal(string.Format(StringsConstants.UNLOCK_GOOD, 3), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => !Card(shop, "Coral Rock").lockLabel.gameObject.activeSelf, "the rock unlocked");
		// The starting 10 seastars, less the 3 paid, leave 7.
		Assert.Equal("7", game.Tank.feathersLabel.text);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Equal(7, Num(me["feather"]));
		// The server records the unlock by good id and item type.
		Assert.Contains(me["unlocked"].AsArray(), u => Str(u["good_id"]) == "103" && Str(u["good_type"]) == UnlockedGoodsManager.TYPE_ITEM);

		GameHarness.Click(Card(shop, "Coral Rock").buyBtn);
		Engine.Step();
		Assert.True(game.Tank.itemBuyDialogScript.IsOpen);
		Assert.Equal("Coral Rock", game.Tank.itemBuyDialogScript.title.text);
	}

	/// <summary>A player who earlier put a fish, a teenage fish and the shell of the first tank into the inventory.</summary>
	static GameHarness WithInventory()
	{
		GameHarness game = InTank();
		// The record is edited under the lock on the server state, before the restart below reads
		// it.
		lock (game.Server.State)
		{
			JsonObject me = game.Server.State["players"][game.PlayerId].AsObject(), cage = me["cages"][0].AsObject();
			// The teenage fish is a clone of the first fish with its own id and name, so the
			// inventory holds two distinct fish.
			JsonNode fish = cage["parrots"][0], teen = fish.DeepClone(), shell = cage["items"].AsArray().First(i => Str(i["item_id"]) == "102");
			cage["parrots"].AsArray().Remove(fish);
			cage["items"].AsArray().Remove(shell);
			teen["user_parrot_id"] = "9001";
			teen["name"] = "Teeny";
			teen["stage"] = "teenage";
			me["inventory_parrots"].AsArray().Add(fish);
			me["inventory_parrots"].AsArray().Add(teen);
			me["inventory_items"].AsArray().Add(shell);
		}
		// A second start on the same harness loads the edited record.
		return InTank(null, game);
	}

	[Fact]
	public void P6_TheInventoryListsItsFishAndPutsOneBackIntoTheTank()
	{
		using var game = WithInventory();
		int fish = game.Data.birdObjects.Count;
		ShopDialog shop = OpenShop(game, s => s.inventory);
		Assert.Equal(StringsConstants.INVENTORY, shop.curCategoryLabel.text);
		// The capacity label shows two fish against the player's fish limit.
		Assert.Equal(string.Format(StringsConstants.CAPACITY, 2, game.Data.userData.userInventoryBirdsLimit), shop.capacity.text);
		// The card that is not Teeny is the fish taken from the tank, so its name is read from the
		// card rather than assumed.
		FlingerItem nemo = Cards(shop).Single(c => c.title.text != "Teeny");
		string name = nemo.title.text;
		// An inventory card's price is the fish's sell price in coins.
		Assert.Equal(((BirdData)nemo.flingerItemData).sellPriceCoins.ToString(), nemo.priceLabel.text);

		GameHarness.Click(nemo.buyBtn);
		Engine.Step();
		Assert.Equal(string.Format(StringsConstants.INVENTORY_SELL_OR_MOVE_DESC, name, ((BirdData)nemo.flingerItemData).sellPriceCoins), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.cancelButton); // move to the tank
		game.WaitFor(() => game.Data.birdObjects.Count == fish + 1, "the fish back in the tank");
		Assert.Contains(game.Data.birdObjects, b => b.birdData.name == name && b.getGameObject().activeInHierarchy);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Contains(me["cages"][0]["parrots"].AsArray(), f => Str(f["name"]) == name);
		// Only Teeny stays in the server's inventory, and the capacity label then reads one.
		Assert.Single(me["inventory_parrots"].AsArray());

		shop = OpenShop(game, s => s.inventory);
		Assert.Equal("Teeny", Cards(shop).Single().title.text);
		Assert.Equal(string.Format(StringsConstants.CAPACITY, 1, game.Data.userData.userInventoryBirdsLimit), shop.capacity.text);
	}

	[Fact]
	public void P6_SellFromTheInventoryButNotATeenageFish()
	{
		using var game = WithInventory();
		long coins = Coin(game);
		ShopDialog shop = OpenShop(game, s => s.inventory);
		GameHarness.Click(Card(shop, "Teeny").buyBtn);
		Engine.Step();
		GameHarness.Click(game.Alert.okButton); // sell
		Engine.Step();
		// A teenage fish cannot be sold: a toast says so, and the server still holds both fish.
		Assert.Contains(StringsConstants.CANT_SELL_TEEN, ToastTexts());
		Assert.Equal(2, game.ServerPlayer(game.PlayerId)["inventory_parrots"].AsArray().Count);

		shop.SetInventoryItems(); // the items toggle
		Engine.Step();
		Assert.Equal(string.Format(StringsConstants.CAPACITY, 1, game.Data.userData.userInventoryItemsLimit), shop.capacity.text);
		GameHarness.Click(Card(shop, "Sea Shell").buyBtn);
		Engine.Step();
		GameHarness.Click(game.Alert.okButton); // sell
		// Selling the shell succeeds, and it pays 20 coins, half of its price of 40.
		game.WaitFor(() => ToastTexts().Contains(StringsConstants.SUCCESSFULLY_SOLD), "the shell sold");
		Assert.Equal((coins + 20).ToString(), game.Tank.coinsLabel.text);
		Assert.Empty(game.ServerPlayer(game.PlayerId)["inventory_items"].AsArray());
		// Both the server's and the client's item inventories are empty afterwards.
		Assert.Empty(InventoryManager.GetInstance().GetInventoryItemsList());
	}

	[Fact]
	public void P6_ASaleTheServerRefusesIsNoSale()
	{
		using var game = WithInventory();
		long coins = Coin(game);
		// Sold on another device meanwhile: the server has neither the fish nor the shell any more and refuses both sales.
		lock (game.Server.State)
		{
			JsonObject me = game.Server.State["players"][game.PlayerId].AsObject();
			// The first inventory fish and the shell are removed on the server only, so the client
			// still lists them.
			me["inventory_parrots"].AsArray().RemoveAt(0);
			me["inventory_items"].AsArray().Clear();
		}
		ShopDialog shop = OpenShop(game, s => s.inventory);
		GameHarness.Click(Cards(shop).Single(c => c.title.text != "Teeny").buyBtn);
		Engine.Step();
		GameHarness.Click(game.Alert.okButton); // sell
		// The loading dialog closing marks the server's answer.
		game.WaitFor(() => !game.Tank.loadingDialog.isOpen, "the fish's sale answered");
		Assert.DoesNotContain(StringsConstants.SUCCESSFULLY_SOLD, ToastTexts());
		// The client still lists both fish after the refused sale.
		Assert.Equal(2, InventoryManager.GetInstance().GetInventoryCreatureList().Count);
		shop.SetInventoryItems(); // the items toggle
		Engine.Step();
		GameHarness.Click(Card(shop, "Sea Shell").buyBtn);
		Engine.Step();
		GameHarness.Click(game.Alert.okButton); // sell
		game.WaitFor(() => !game.Tank.loadingDialog.isOpen, "the shell's sale answered");
		Assert.DoesNotContain(StringsConstants.SUCCESSFULLY_SOLD, ToastTexts());
		Assert.Single(InventoryManager.GetInstance().GetInventoryItemsList());
		// The coin label is unchanged after both refusals.
		Assert.Equal(coins.ToString(), game.Tank.coinsLabel.text);
	}

	/// <summary>
	/// Each active button in the pack grid is one pack, and its child named Amount holds its
	/// quantity.
	/// </summary>
	static GameObject[] Packs(BuyPacksDialog dialog) => dialog.packGrid.GetComponentsInChildren<UIButton>().Select(b => b.gameObject).Where(g => g.activeInHierarchy).ToArray();
	static string PackAmount(GameObject pack) => pack.transform.Find("Amount").GetComponent<UILabel>().text;
	/// <summary>
	/// The number of purchases the server has recorded, read under its lock.
	/// </summary>
	static int Purchases(GameHarness game) { lock (game.Server.State) return game.Server.State["purchases"].AsArray().Count; }

	[Fact]
	public void P7_BuyCoinsAndSeastarsWithMoney()
	{
		using var game = InTank();
		long coins = Coin(game);
		GameHarness.Click(game.Tank.coinButton);
		Engine.Step();
		BuyCoinsDialog coinPacks = game.Tank.buyCoinsDialogScript;
		Assert.True(coinPacks.IsOpen);
		Assert.Equal(new[] { "1000", "5000" }, Packs(coinPacks).Select(PackAmount));

		// The billing stand-in answers unpaid: nothing is credited.
		UIClick.Click(Packs(coinPacks)[1]);
		// Without an approval the purchase goes unpaid, so no coins are added and no purchase
		// reaches the server.
		Engine.Run(30);
		Assert.Equal(coins.ToString(), game.Tank.coinsLabel.text);
		Assert.Equal(0, Purchases(game));

		// ApproveNextPurchase lets the next purchase through.
		UnityEngine.Purchasing.FakeStore.ApproveNextPurchase();
		// The click's log output is captured so the receipt the game writes can be parsed from it.
		string log = Logged(() => UIClick.Click(Packs(coinPacks)[1]));
		game.WaitFor(() => game.Tank.coinsLabel.text == (coins + 5000).ToString(), "the coins of the pack");
		// The store's receipt (this build's: Amazon's) is read without an error, and its id is the purchase the server keeps.
		Assert.DoesNotContain("purchasemanager", log);
		// The receipt is the JSON after the marker text on the first logged line that carries it.
		JsonNode receipt = JsonNode.Parse(log.Split('\n').First(l => l.Contains("receiptDatareceiptData ")).Split("receiptDatareceiptData ")[1]);
		lock (game.Server.State)
		{
			Assert.Equal("coins_big", Str(game.Server.State["purchases"][0]["sku"]));
			// The server's transaction id must equal the receipt's receiptId, and no crash log may
			// have been sent.
			Assert.Equal(Str(receipt["Payload"]["receiptId"]), Str(game.Server.State["purchases"][0]["txn"]));
			Assert.Empty(game.Server.State["crash_logs"].AsArray());
		}
		// After callSyncCage the server's coins must show the 5000 added.
		game.Tank.callSyncCage();
		game.WaitFor(() => Coin(game) == coins + 5000, "the coins on the server");

		// The coin dialog is hidden before the seastar button is pressed.
		coinPacks.Hide();
		GameHarness.Click(game.Tank.featherButton);
		Engine.Step();
		BuyFeathersDialog featherPacks = game.Tank.buyFeathersDialog;
		Assert.Equal(new[] { "10", "60" }, Packs(featherPacks).Select(PackAmount));
		string feathers = game.Tank.feathersLabel.text;
		UnityEngine.Purchasing.FakeStore.ApproveNextPurchase();
		UIClick.Click(Packs(featherPacks)[0]);
		game.WaitFor(() => game.Tank.feathersLabel.text == (int.Parse(feathers) + 10).ToString(), "the seastars of the pack");
		// Two approved purchases in total: the coin pack and the seastar pack.
		Assert.Equal(2, Purchases(game));
	}

	/// <summary>
	/// The first served offer, to be edited before the start.
	/// </summary>
	static JsonObject Offer(GameHarness game) => game.Server.Content["offers"][0].AsObject();
	/// <summary>
	/// The end date of the player's first offer, compared below with ToUnixTimeMilliseconds.
	/// </summary>
	static long OfferEnd(GameHarness game) => Num(game.ServerPlayer(game.PlayerId)["offers"][0]["end_date"]);

	/// <summary>The offer's rewards reached the player: its coins and seastars on the top bar, its theme owned, its fish in the inventory.</summary>
	static void AssertOfferGranted(GameHarness game, long coins, long feathers)
	{
		game.WaitFor(() => game.Tank.coinsLabel.text == (coins + 2000).ToString(), "the offer's coins");
		// Granting ends the offer, so its end date is no later than now.
		game.WaitFor(() => OfferEnd(game) <= DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "the offer's end");
		game.WaitFor(() => InventoryManager.GetInstance().GetInventoryCreatureList().Any(f => f.birdId == "2"), "the offer's fish in the inventory");
		// Seastars are compared with the value passed in, which for a seastar offer already has
		// the price taken off.
		Assert.Equal(feathers.ToString(), game.Tank.feathersLabel.text);
		Assert.False(game.Tank.specialOfferBtn.gameObject.activeSelf);
		Assert.False(game.Tank.specialOfferDialog.IsOpen);
		JsonObject me = game.ServerPlayer(game.PlayerId);
		Assert.Contains(me["themes"].AsArray(), t => Str(t) == "201");
		Assert.Contains(me["inventory_parrots"].AsArray(), f => Str(f["parrot_id"]) == "2");
		// After the sync the server's coins and seastars must match the client's.
		game.Tank.callSyncCage();
		game.WaitFor(() => Coin(game) == coins + 2000 && Num(game.ServerPlayer(game.PlayerId)["feather"]) == feathers, "the offer's coins and seastars on the server");
	}

	[Fact]
	public void P8_SpecialOfferForSeastars()
	{
		var game = new GameHarness();
		// Before the start, the offer is given a seastar price of 8, discounted to 4.
		Offer(game)["currency"] = "feather";
		Offer(game)["price"] = "8";
		Offer(game)["discount_price"] = "4";
		using var _ = InTank(null, game);
		long coins = Coin(game);
		Assert.True(game.Tank.specialOfferBtn.gameObject.activeSelf);
		string time = game.Tank.specialOfferTimeLbl.text;
		Assert.StartsWith("47h 59m", time);
		// The countdown label must change within 150 frames, which shows that the timer runs.
		Engine.Run(150);
		Assert.NotEqual(time, game.Tank.specialOfferTimeLbl.text);

		SpecialOfferDialog dialog = game.Tank.specialOfferDialog;
		dialog.Show(); // the offer button's handler
		Engine.Step();
		Assert.Equal("Starter pack", dialog.title.text);
		Assert.Equal("4", dialog.priceDiscount.text);
		// 4 out of 8 is shown as 50% off.
		Assert.Equal("50%\nOFF", dialog.percent.text);
		Assert.True(dialog.priceFeatherSprite.gameObject.activeSelf);
		Assert.Equal(3, dialog.table.GetComponentsInChildren<SpecialRewardIIem>().Length); // coins, theme and fish
		dialog.BuyOffer(); // its buy button
		// The new player's 10 seastars less the 4 paid.
		AssertOfferGranted(game, coins, 10 - 4);
	}

	[Fact]
	public void P8_SpecialOfferForMoneyGoesThroughTheStore()
	{
		using var game = InTank();
		long coins = Coin(game);
		SpecialOfferDialog dialog = game.Tank.specialOfferDialog;
		dialog.Show();
		Engine.Step();
		Assert.Equal("1.99$", dialog.priceDiscount.text);
		dialog.BuyOffer();
		// Without an approved purchase nothing is granted and the offer button stays.
		Engine.Run(30);
		Assert.True(game.Tank.specialOfferBtn.gameObject.activeSelf);
		Assert.Equal(coins.ToString(), game.Tank.coinsLabel.text);
		Assert.Equal(0, Purchases(game));

		UnityEngine.Purchasing.FakeStore.ApproveNextPurchase();
		dialog.BuyOffer();
		// Paid with money, the seastars stay at 10.
		AssertOfferGranted(game, coins, 10);
		lock (game.Server.State) Assert.Equal("offer_starter", Str(game.Server.State["purchases"][0]["sku"]));
	}

	[Fact]
	public void P9_AVideoForFreeSeastars()
	{
		using var game = InTank();
		Assert.False(game.Tank.getFreeSeastarBtn.gameObject.activeSelf); // no video ready at the start
		// Making a video ready shows the free seastar button on the next step.
		AdColony.MakeVideoReady();
		Engine.Step();
		Assert.True(game.Tank.getFreeSeastarBtn.gameObject.activeSelf);
		GameHarness.Click(game.Tank.birdButton);
		Engine.Step();
		UIButton video = game.Tank.birdListDialog.getFreeSeastarBtn;
		Assert.True(video.gameObject.activeInHierarchy);
		GameHarness.Click(video);
		// The video adds one seastar, so 10 become 11.
		Engine.Run(5);
		Assert.Equal("11", game.Tank.feathersLabel.text);

		// That was the only video: the button, still shown, now tells there is none.
		GameHarness.Click(video);
		Engine.Step();
		Assert.Contains(StringsConstants.NO_VIDEO_AVAILABLE, ToastTexts());
		Assert.Equal("11", game.Tank.feathersLabel.text);
		game.Tank.callSyncCage();
		// The earned seastar reaches the server only after a cage sync.
		game.WaitFor(() => Num(game.ServerPlayer(game.PlayerId)["feather"]) == 11, "the seastar on the server");
	}

	[Fact]
	public void P10_CrossPromoAd()
	{
		var game = new GameHarness();
		// Ads are switched on in the served config before the start.
		game.Server.Content["config"]["client"]["show_ads"] = 1;
		game.Server.Content["ads"][0]["fullscreen_count"] = -1; // never opened by itself: the player taps the icon
		using var _ = InTank(null, game);
		// The icon counts as shown only once it reports ready.
		game.WaitFor(() => AdManager.GetInstance().adIcon != null && AdManager.GetInstance().adIcon.ready, "the ad icon");
		AdIconScript icon = AdManager.GetInstance().adIcon;
		Assert.Equal("Bird Paradise", AdManager.GetInstance().adData.title);
		Assert.True(icon.gameObject.activeInHierarchy);
		Assert.NotNull(icon.GetComponent<SpriteRenderer>().sprite);

		// The game's UI root is kept so the test can check that it is hidden while the ad dialog
		// shows.
		GameObject ui = GameObject.Find("UI Root (2D)");
		icon.OnMouseDown(); // a tap on the icon
		game.WaitFor(() => AdDialogScript.instance != null && AdDialogScript.instance.IsOpen && !ui.activeSelf, "the ad's dialog in place of the game's UI");
		AdDialogScript dialog = AdDialogScript.instance;
		Assert.NotNull(dialog.imageRenderer.sprite);

		string feathers = game.Tank.feathersLabel.text;
		dialog.PlayNow(); // its Play Now
		Engine.Step();
		// Play Now opens the ad's store link, closes the dialog, brings the UI back and drops the
		// icon.
		Assert.Equal("https://play.example.org/store/apps/details?id=org.example.birds", Engine.LastOpenedUrl);
		Assert.False(dialog.IsOpen);
		Assert.True(ui.activeSelf);
		Assert.Null(AdManager.GetInstance().adIcon);
		// No reward is given at once.
		Assert.Equal(feathers, game.Tank.feathersLabel.text);
		// The wait is allowed 70 * 30 = 2100 frames for the 3 seastars to arrive.
		game.WaitFor(() => game.Tank.feathersLabel.text == (int.Parse(feathers) + 3).ToString(), "the ad's reward a minute later", 70 * 30);
	}

	/// <summary>What the call writes to the game's log (Debug.Log prints to the console).</summary>
	static string Logged(Action call)
	{
		// Console output goes to a StringWriter during the call and is restored in finally, even
		// if the call throws.
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { call(); } finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void P11_RestorePurchases()
	{
		var game = new GameHarness();
		// Before the store is initialised, restoring fails with a not-initialized message.
		Assert.Contains("RestorePurchases FAIL. Not initialized.", Logged(() => Purchaser.GetInstance().RestorePurchases()));

		using var _ = InTank(null, game);
		// After the start, restoring is refused on Android, the platform this run reports.
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Logged(() => Purchaser.GetInstance().RestorePurchases()));
	}

	/// <summary>
	/// Texts of the live ToastLabel objects named "Toast", used by the toast checks above.
	/// </summary>
	static string[] ToastTexts() => UnityEngine.Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>().Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();
}
