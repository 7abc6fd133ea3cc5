// Jobs F1-F5: friends, visits and gifts, from scene 0 through the game's own code, against the server stand-in.
using System.Linq;
using System.Text.Json.Nodes;
using data;
using manager;
using UnityEngine;
using util;
using Xunit;

public class FriendsTests
{
	/// <summary>
	/// Any node is read as text, with "" for a missing one, so number fields and string fields
	/// compare alike.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	/// <summary>
	/// Starts a game with the server's default new player and waits for the tank.
	/// </summary>
	static GameHarness InTank()
	{
		var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		return game;
	}

	static string[] Toasts() => Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>()
		.Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	/// <summary>
	/// Only rows the player can see are counted.
	/// </summary>
	static FriendItem[] Rows(GameObject grid) => grid.GetComponentsInChildren<FriendItem>().Where(r => r.gameObject.activeInHierarchy).ToArray();
	/// <summary>
	/// First throws when no shown row has the name, so a missing friend fails right at the lookup.
	/// </summary>
	static FriendItem Row(GameObject grid, string name) => Rows(grid).First(r => r.nameLabel.text == name);

	/// <summary>The friends dialog on its friends tab, opened by the friends button, the player named first.</summary>
	static FriendsDialog OpenFriends(GameHarness game, string name = "Pearl")
	{
		// If the rename dialog opens first, the name is entered and saved. Either way the wait is
		// for the friends dialog, and two more frames let its rows fill.
		GameScene tank = game.Tank;
		tank.InitFriendsDialog(); // the friends button's handler
		if (tank.renameUserScript.IsOpen)
		{
			tank.renameUserScript.input.value = name;
			tank.renameUserScript.RenameUser();
		}
		game.WaitFor(() => tank.friendsDialogScript.IsOpen, "the friends dialog");
		Engine.Run(2);
		return tank.friendsDialogScript;
	}

	/// <summary>
	/// Switches to the community tab and waits for the given count of random players, three by
	/// default.
	/// </summary>
	static FriendsDialog Community(GameHarness game, int players = 3)
	{
		FriendsDialog friends = OpenFriends(game);
		friends.CommunityTabSelected();
		game.WaitFor(() => Rows(friends.communityTabScript.gridView).Length == players, "the random players");
		return friends;
	}

	/// <summary>
	/// The player's neighbour ids as stored on the server.
	/// </summary>
	static string[] Neighbours(GameHarness game) => game.ServerPlayer(game.PlayerId)["neighbors"].AsArray().Select(Str).ToArray();

	/// <summary>The tank shown is the given player's, with its fish and items in.</summary>
	static bool Shows(GameHarness game, string ownerId) => game.Data.userData.cageData.userId == ownerId && game.InTank
		&& (ownerId == game.PlayerId ? Global.currentViewMode == Global.ViewMode.viewModeUser : Global.currentViewMode == Global.ViewMode.viewModeFriend);

	/// <summary>
	/// Names are sorted, so fish lists compare alike whatever order the fish load in.
	/// </summary>
	static string[] Fish(GameHarness game) => game.Data.birdObjects.Select(b => b.birdData.name).OrderBy(n => n).ToArray();

	/// <summary>Marina made the player's neighbour through the community tab, then her tank visited from the friends tab.</summary>
	static void VisitMarina(GameHarness game)
	{
		// After the add, the row's visit button appearing shows that player 2 is now a neighbour.
		// The visit is then made from player 2's row on the friends tab, and the wait is for that
		// player's tank.
		FriendsDialog friends = Community(game);
		FriendItem marina = Row(friends.communityTabScript.gridView, "Marina");
		GameHarness.Click(marina.addBtn);
		game.WaitFor(() => marina.visitBtn.gameObject.activeSelf, "Marina added");
		friends.FriendTabSelected();
		Engine.Run(2);
		GameHarness.Click(Row(friends.friendsTabScript.gridView, "Marina").visitBtn);
		game.WaitFor(() => Shows(game, "2"), "Marina's tank");
	}

	[Fact]
	public void F1_FriendsDialogAsksANameThenShowsNeighboursRandomPlayersAndSearch()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		tank.InitFriendsDialog(); // the friends button's handler
		// After five frames with no name set, the rename dialog must be open and the friends
		// dialog still shut.
		Engine.Run(5);
		Assert.True(tank.renameUserScript.IsOpen);
		Assert.False(tank.friendsDialogScript.IsOpen);

		tank.renameUserScript.input.value = "Pearl";
		// Renaming saves the name on the server and then opens the friends dialog.
		tank.renameUserScript.RenameUser();
		game.WaitFor(() => tank.friendsDialogScript.IsOpen, "the friends dialog after the name");
		Assert.Equal("Pearl", Str(game.ServerPlayer(game.PlayerId)["name"]));
		FriendsDialog friends = tank.friendsDialogScript;
		// A player with no neighbours sees only their own row.
		Assert.Equal(new[] { "Pearl" }, Rows(friends.friendsTabScript.gridView).Select(r => r.nameLabel.text));

		friends.CommunityTabSelected();
		game.WaitFor(() => Rows(friends.communityTabScript.gridView).Length == 3, "the random players");
		// Random players come in no fixed order, so the names are sorted before comparing.
		Assert.Equal(new[] { "Coralie", "Finn", "Marina" }, Rows(friends.communityTabScript.gridView).Select(r => r.nameLabel.text).OrderBy(n => n));
		// None of them is a neighbour yet, so add is shown and visit is hidden.
		Assert.All(Rows(friends.communityTabScript.gridView), r => Assert.True(r.addBtn.gameObject.activeSelf && !r.visitBtn.gameObject.activeSelf));

		friends.communityTabScript.input.value = "fin";
		// The lower-case query is expected to give a single row.
		friends.communityTabScript.SearchUser();
		game.WaitFor(() => Rows(friends.communityTabScript.gridView).Length == 1, "the search result");
		Assert.Equal("Finn", Rows(friends.communityTabScript.gridView)[0].nameLabel.text);
		friends.FriendTabSelected(); // back to the friends tab
		// FriendTabSelected sets CurrentMode back to friends.
		Assert.Equal(FriendsDialog.FriendMode.friends, friends.CurrentMode);
	}

	[Fact]
	public void F2_AddAndRemoveANeighbour()
	{
		using var game = new GameHarness();
		game.Server.Content["config"]["client"]["goal_limit"] = 5; // the neighbour's goal (the fifth) among the current ones
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		FriendsDialog friends = Community(game);
		FriendItem finn = Row(friends.communityTabScript.gridView, "Finn");
		// Adding player 3 stores its id on the server and swaps the row's add button for visit.
		GameHarness.Click(finn.addBtn);
		game.WaitFor(() => Neighbours(game).Length == 1 && finn.visitBtn.gameObject.activeSelf, "Finn added");
		Assert.Equal(new[] { "3" }, Neighbours(game));
		// The goal of type 25 must be completed by the add.
		Assert.Equal(GoalData.STATUS_COMPLETED, GoalManager.getInstance().GetCurrentGoals(false).First(g => g.Type == 25).Status);

		friends.FriendTabSelected();
		Engine.Run(2);
		// The friends tab shows the new neighbour and the player's own row.
		Assert.Equal(new[] { "Finn", "Pearl" }, Rows(friends.friendsTabScript.gridView).Select(r => r.nameLabel.text).OrderBy(n => n));
		friends.friendsTabScript.ShowRemoveBtns(); // the tab's remove toggle
		// With the remove toggle on, remove shows on neighbours but not on the player's own row.
		Assert.False(Row(friends.friendsTabScript.gridView, "Pearl").removeBtn.gameObject.activeSelf);
		GameHarness.Click(Row(friends.friendsTabScript.gridView, "Finn").removeBtn);
		game.WaitFor(() => game.Alert != null, "the remove question");
		// The question names the friend. OK removes both the row and the neighbour id on the
		// server.
		Assert.Equal(string.Format(StringsConstants.removeFriend, "Finn"), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => Rows(friends.friendsTabScript.gridView).Length == 1, "Finn removed");
		Assert.Empty(Neighbours(game));
	}

	[Fact]
	public void F2_AddingPastTheFriendsLimitIsRefused()
	{
		using var game = new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the first tank");
		lock (game.Server.State)
		{
			JsonObject players = game.Server.State["players"].AsObject();
			// FRIENDS_LIMIT copies of player 3 are made, each with its own id and name, and all
			// are added as neighbours, which fills the list.
			for (int i = 0; i < Constants.FRIENDS_LIMIT; i++)
			{
				// DeepClone gives each copy its own nodes, since a node cannot sit under two
				// parents.
				JsonObject fan = players["3"].DeepClone().AsObject();
				fan["id"] = "fan" + i;
				fan["name"] = "Fan " + i;
				players["fan" + i] = fan;
				players[game.PlayerId]["neighbors"].AsArray().Add("fan" + i);
			}
		}
		// The restart loads the filled neighbour list.
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank with the friends");
		FriendsDialog friends = OpenFriends(game);
		// Limit plus one: every neighbour plus the player's own row.
		Assert.Equal(Constants.FRIENDS_LIMIT + 1, Rows(friends.friendsTabScript.gridView).Length);
		// With a name argument, the community tab searches by that name instead of listing random
		// players.
		friends.CommunityTabSelected("Marina"); // a search by name
		game.WaitFor(() => Rows(friends.communityTabScript.gridView).Length == 1, "Marina found");
		GameHarness.Click(Row(friends.communityTabScript.gridView, "Marina").addBtn);
		// Thirty frames give any request time to land before checking that none was stored: the
		// toast shows and the neighbour count is unchanged.
		Engine.Run(30);
		Assert.Contains(StringsConstants.friendsLimit, Toasts());
		Assert.Equal(Constants.FRIENDS_LIMIT, Neighbours(game).Length);
	}

	[Fact]
	public void F3_VisitANeighbourSwitchTheirTanksAndComeHome()
	{
		using var game = InTank();
		game.CloseTutorial(); // the visitor taps the world
		string[] own = Fish(game);
		GameScene tank = game.Tank;
		// The player's own buttons are recorded so that coming home can be checked against them.
		bool[] ownButtons = { tank.breedLabBtn.activeSelf, tank.birdButton.gameObject.activeSelf, tank.craftButton.gameObject.activeSelf, tank.clanDialogBtn.activeSelf };
		// At least one button must be on; otherwise the all-hidden check during the visit would
		// prove nothing.
		Assert.Contains(true, ownButtons);
		lock (game.Server.State)
		{
			// Player 2 gets a second tank copied from the first: cage id 910000 at order 1, item
			// ids prefixed with 91 so they differ from the first tank's, and one fish copied from
			// player 3 with a new id and name. The feeder in player 2's first tank is set to 20.
			JsonArray cages = game.Server.State["players"]["2"]["cages"].AsArray();
			JsonObject second = cages[0].DeepClone().AsObject();
			second["user_cage_id"] = "910000";
			second["cage_order"] = "1";
			foreach (JsonNode item in second["items"].AsArray()) item["user_item_id"] = "91" + Str(item["user_item_id"]);
			JsonObject fish = game.Server.State["players"]["3"]["cages"][0]["parrots"][0].DeepClone().AsObject(); // Finn's frame-drawn Zip
			fish["user_parrot_id"] = "910001";
			fish["name"] = "Solo";
			second["parrots"] = new JsonArray(fish);
			cages.Add(second);
			cages[0]["items"].AsArray().First(i => Str(i["item_id"]) == "101")["fullness"] = 20; // her feeder
		}
		VisitMarina(game);
		Assert.False(tank.friendsDialogScript.IsOpen);
		// During the visit the fish shown are player 2's, the friend name label is up, the shop
		// button shows the home sprite, and the player's own buttons are hidden.
		Assert.Equal(new[] { "Angel", "Bubbles", "Halo" }, Fish(game));
		Assert.True(tank.friendNameObject.activeSelf);
		Assert.Equal("Marina", tank.friendName.text);
		Assert.Equal("homeBtn", tank.shopBtn.normalSprite);
		Assert.False(tank.breedLabBtn.activeSelf || tank.birdButton.gameObject.activeSelf || tank.craftButton.gameObject.activeSelf || tank.clanDialogBtn.activeSelf);

		// A visitor's refill is saved to her tank (sent with the sync on leaving it).
		var feeder = (item.FeederItem)game.Data.itemObjects.Select(o => o.GetComponent<item.ItemController>()).First(i => i.itemData.itemId == "101");
		// The feeder shows the 20 set on the server, and one tap fills it to maxFullness.
		Assert.Equal(20, feeder.itemData.currentFullness);
		Engine.Tap(TankTests.OnItem(feeder));
		Assert.Equal(feeder.itemData.maxFullness, feeder.itemData.currentFullness);

		tank.InitCageCells(); // the tanks button's handler
		CagesDialog panel = tank.cagesSwitchDialogScript;
		Assert.True(panel.IsOpen);
		// Cells are read from the grid's children in order, so index 1 is the second tank.
		CageCell[] cells = Enumerable.Range(0, panel.grid.transform.childCount).Select(i => panel.grid.transform.GetChild(i).GetComponent<CageCell>()).ToArray();
		Assert.Equal(2, cells.Length);
		GameHarness.Click(cells[1].cageBtn);
		// The switch goes to cage 910000 while staying in player 2's tank view.
		game.WaitFor(() => game.Data.userData.cageData.userCageId == "910000" && Shows(game, "2"), "Marina's second tank");
		Assert.Equal(new[] { "Solo" }, Fish(game));
		Assert.Equal("Marina", tank.friendName.text);
		Transform solo = game.Data.birdObjects[0].birdTransform;
		// The fish's x is kept and compared after 30 frames to see it move.
		float x = solo.position.x;
		Engine.Run(30);
		Assert.NotEqual(x, solo.position.x); // it walks
		// Once the view has moved to the second tank, the feeder of player 2's first tank on the
		// server must reach maxFullness.
		game.WaitFor(() => Str(game.ServerPlayer("2")["cages"][0]["items"].AsArray().First(i => Str(i["item_id"]) == "101")["fullness"]) == feeder.itemData.maxFullness.ToString(), "her feeder full on the server");

		GameHarness.Click(tank.shopBtn); // Home
		// Coming home restores the player's fish, hides the friend name, puts back the shop sprite
		// and shows the same buttons as before.
		game.WaitFor(() => Shows(game, game.PlayerId), "the player's own tank");
		Assert.Equal(own, Fish(game));
		Assert.False(tank.friendNameObject.activeSelf);
		Assert.Equal("shopBtn", tank.shopBtn.normalSprite);
		Assert.Equal(ownButtons, new[] { tank.breedLabBtn.activeSelf, tank.birdButton.gameObject.activeSelf, tank.craftButton.gameObject.activeSelf, tank.clanDialogBtn.activeSelf });

		// A second visit opens her first tank again.
		FriendsDialog friends = OpenFriends(game);
		// A later visit opens player 2's first tank, not the one viewed last.
		GameHarness.Click(Row(friends.friendsTabScript.gridView, "Marina").visitBtn);
		game.WaitFor(() => game.Data.userData.cageData.userCageId != "910000" && Shows(game, "2"), "Marina's tank again");
		Assert.Equal(new[] { "Angel", "Bubbles", "Halo" }, Fish(game));
	}

	/// <summary>
	/// The gift box item of the tank shown; GiftsFromMarina waits until it is not null.
	/// </summary>
	static item.ItemController GiftBox(GameHarness game) => game.Tank.GetGiftBoxItem();

	/// <summary>A tap on the gift box in the tank shown, where no other item covers it.</summary>
	static void TapGiftBox(GameHarness game)
	{
		// Three frames let the dialog that the tap opens appear.
		Engine.Tap(TankTests.OnItem(GiftBox(game)));
		Engine.Run(3);
	}

	/// <summary>The player's fish Coral put in the inventory on the server, then the game started again.</summary>
	static GameHarness WithFishInInventory()
	{
		GameHarness game = InTank();
		// Coral is moved from the first tank to inventory_parrots on the server, and the restart
		// loads it there, so it can be offered as a gift.
		lock (game.Server.State)
		{
			JsonObject me = game.Server.State["players"][game.PlayerId].AsObject();
			JsonArray fish = me["cages"][0]["parrots"].AsArray();
			JsonNode coral = fish.First(f => Str(f["name"]) == "Coral");
			fish.Remove(coral);
			me["inventory_parrots"].AsArray().Add(coral);
		}
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank again");
		return game;
	}

	[Fact]
	public void F4_SendAGiftToAFriendThenWaitForTheDelay()
	{
		using var game = WithFishInInventory();
		// The gift box is tapped during the visit, so the gift goes to player 2.
		VisitMarina(game);
		TapGiftBox(game);
		GiftsListDialog gifts = game.Tank.giftsListDialogScript;
		Assert.True(gifts.IsOpen);
		// The row is found by its label text; Single fails if no row or several rows match.
		UIButton row = gifts.gridView.GetComponentsInChildren<UIButton>().Single(b => b.transform.Find("Label").GetComponent<UILabel>().text == "Coral");
		GameHarness.Click(row);
		Assert.Equal("Coral", gifts.selectedLabel.text);
		gifts.messageInput.value = "For your reef";
		GameHarness.Click(gifts.sendBtn);
		// The dialog closes once the gift has been sent.
		game.WaitFor(() => !gifts.IsOpen, "the gift sent");
		Assert.Contains(StringsConstants.success, Toasts());
		// The fish leaves the inventory both locally and on the server, and a single gift lands on
		// player 2's server record.
		Assert.Empty(InventoryManager.GetInstance().GetInventoryCreatureList());
		JsonObject me = game.ServerPlayer(game.PlayerId), marina = game.ServerPlayer("2");
		Assert.Empty(me["inventory_parrots"].AsArray());
		JsonNode gift = marina["gifts"].AsArray().Single();
		Assert.Equal("bird", Str(gift["type"]));
		Assert.Equal(game.PlayerId, Str(gift["sender_id"]));
		Assert.Equal("For your reef", Str(gift["message"]));

		// A second gift to Marina before the delay is refused, with the time left.
		TapGiftBox(game);
		Assert.False(gifts.IsOpen);
		// Either text is accepted, because a second or so may pass between sending the gift and
		// the second tap.
		Assert.Contains(Toasts(), t => t == StringsConstants.cantPutGift + "24h " || t.StartsWith(StringsConstants.cantPutGift + "23h 59m ")); // a day
		// Player 2 still has only the one gift on the server.
		Assert.Single(game.ServerPlayer("2")["gifts"].AsArray());
	}

	/// <summary>Marina puts gifts (good type, good id, put minutesAgo) into the player's gift box; then the game starts
	/// again and the tank holds the box.</summary>
	static void GiftsFromMarina(GameHarness game, params (string type, string good, int minutesAgo)[] gifts)
	{
		using var http = new System.Net.Http.HttpClient();
		foreach (var (type, good, minutesAgo) in gifts)
		{
			// Each gift is sent as player 2 through add_gift_for_friend, then back-dated: sent_at
			// is set in Unix milliseconds to minutesAgo times 60000 before now.
			http.GetStringAsync(game.Server.BaseAddress + "?t=add_gift_for_friend&user_id=2&receiver_id=" + game.PlayerId + "&good_type=" + type + "&good_id=" + good).Wait();
			// Only the newest gift is edited, through the live array, so the State lock is held
			// for that statement.
			lock (game.Server.State)
				ServerGifts(game, false).Last()["sent_at"] = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - minutesAgo * 60000L;
		}
		game.StartGame();
		game.WaitFor(() => game.InTank && GiftBox(game) != null, "the tank with the gift box");
	}

	/// <summary>
	/// With copy false, the array is read straight from game.Server.State, so the caller must hold
	/// the State lock, and any edit changes the server's data.
	/// </summary>
	static JsonArray ServerGifts(GameHarness game, bool copy = true) =>
		(copy ? game.ServerPlayer(game.PlayerId) : game.Server.State["players"][game.PlayerId])["gifts"].AsArray();

	[Fact]
	public void F5_OpenTheGiftsInTheGiftBox()
	{
		using var game = InTank();
		string angel;
		lock (game.Server.State)
		{
			// Player 2's Angel is given three set colours so the gifted fish can be checked for
			// keeping them.
			JsonNode hers = game.Server.State["players"]["2"]["cages"][0]["parrots"].AsArray().First(f => Str(f["name"]) == "Angel");
			hers["properties"]["colours"] = new JsonArray("102030FF", "405060FF", "708090FF");
			angel = Str(hers["user_parrot_id"]);
		}
		// The bird gift's good id carries an extra query parameter, referenced_item_id, which
		// names player 2's Angel. All three gifts are an hour old.
		GiftsFromMarina(game, ("coin", "50", 60), ("bird", "2&referenced_item_id=" + angel, 60), ("elixir", "2", 60)); // she sends her Angel
		long coins = game.Data.userData.coin;
		TapGiftBox(game);
		GiftDialog box = game.Tank.giftDialogScript;
		Assert.True(box.IsOpen);
		// Three gifts are waiting and their hour's wait is over, so opening costs nothing.
		Assert.Equal("3", box.giftsCountLabel.text);
		Assert.Equal(StringsConstants.FREE, box.openPriceLabel.text);

		GameHarness.Click(box.openBtn);
		ClaimedGiftDialog claimed = game.Tank.claimedGiftDialogScript;
		// The reply's events (the coins) reach the main thread's queue after the dialog's handler, a frame later at most.
		game.WaitFor(() => claimed.IsOpen && game.Data.userData.coin != coins, "the coins claimed");
		Assert.Equal(string.Format(StringsConstants.claimGift, "50 coins"), claimed.description.text);
		// The coin gift is opened first: 50 coins are added and two gifts are left on the server.
		Assert.Equal(coins + 50, game.Data.userData.coin);
		Assert.Equal(2, ServerGifts(game).Count);
		game.WaitFor(() => long.Parse(Str(game.ServerPlayer(game.PlayerId)["coin"])) == coins + 50, "the coins on the server");
		claimed.Hide();
		// The coins label is expected to show the new total once the claimed dialog is hidden.
		game.WaitFor(() => game.Tank.coinsLabel.text == (coins + 50).ToString(), "the coins counted");

		TapGiftBox(game);
		Assert.Equal("2", box.giftsCountLabel.text);
		GameHarness.Click(box.openBtn);
		GiftClaimDialog keepOrSell = game.Tank.giftClaimDialog;
		// The fish gift opens the keep-or-sell dialog, and the fish is already in the server's
		// inventory.
		game.WaitFor(() => keepOrSell.IsOpen, "the fish out of the gift");
		JsonNode fish = game.ServerPlayer(game.PlayerId)["inventory_parrots"].AsArray().Single();
		Assert.Equal("Angel", keepOrSell.titleLabel.text);
		// The colours set on player 2's Angel carry over to the inventory fish.
		Assert.Equal(new object[] { "102030FF", "405060FF", "708090FF" }, InventoryManager.GetInstance().GetInventoryCreatureList().Single().colours.Cast<object>());
		Assert.Equal(Str(fish["sell_price_coins"]), keepOrSell.sellPriceLabel.text);
		GameHarness.Click(keepOrSell.buyBtn); // keep it
		game.WaitFor(() => claimed.IsOpen, "what the gift held");
		Assert.Equal(string.Format(StringsConstants.claimGift, "Angelfish"), claimed.description.text); // the species, as the dialog names it
		Assert.True(claimed.inventoryDescription.gameObject.activeSelf);
		Assert.Contains(InventoryManager.GetInstance().GetInventoryCreatureList(), b => b.userBirdId == Str(fish["user_parrot_id"]));
		// One gift is left on the server.
		Assert.Single(ServerGifts(game));
		claimed.Hide();

		// An elixir the player had none of: one at once, "+1" flying to the breed lab.
		TapGiftBox(game);
		GameHarness.Click(box.openBtn);
		game.WaitFor(() => claimed.IsOpen, "the elixir claimed");
		claimed.Hide();
		// The +1 is read from the ToastLabels named MoneyLabel, which Toasts leaves out.
		Assert.Contains("+1", Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>().Where(t => t.name == "MoneyLabel").Select(t => t.label.text));
		Assert.Equal(1, game.Data.userData.elixirDataList.Single(e => e.id == 2).count);
		// The elixir count is 1 both locally and on the server, and no gifts remain.
		Assert.Contains(game.ServerPlayer(game.PlayerId)["elixirs"].AsArray(), e => Str(e["id"]) == "2" && Str(e["count"]) == "1");
		Assert.Empty(ServerGifts(game));
	}

	[Fact]
	public void F5_ClaimingEarlyCostsSeastarsAndAGiftCanBeSold()
	{
		using var game = InTank();
		GiftsFromMarina(game, ("bird", "2", 28), ("item", "102", 60), ("coin", "40", 47), ("bird", "3", 0)); // 32 minutes of the hour's wait left (6 seastars), none, 13 (2), the whole hour (12)
		// The player starts with 10 seastars, kept in the feather field.
		long feathers = game.Data.userData.feather, coins = game.Data.userData.coin;
		Assert.Equal(10, feathers);
		TapGiftBox(game);
		GiftDialog box = game.Tank.giftDialogScript;
		Assert.Equal("4", box.giftsCountLabel.text);
		// Opening takes the first gift, the fish sent 28 minutes ago; its price of 6 is asked
		// about in the alert.
		Assert.Equal("6", box.openPriceLabel.text);
		GameHarness.Click(box.openBtn);
		Assert.Equal(string.Format(StringsConstants.instantClaimGift, 6), game.Alert.descriptionLabel.text);
		GameHarness.Click(game.Alert.okButton);
		GiftClaimDialog keepOrSell = game.Tank.giftClaimDialog;
		// The wait covers both the keep-or-sell dialog and the changed seastar count: 10 - 6
		// leaves 4.
		game.WaitFor(() => keepOrSell.IsOpen && game.Data.userData.feather != feathers, "the fish out of the gift"); // and the reply's events
		Assert.Equal(feathers - 6, long.Parse(Str(game.ServerPlayer(game.PlayerId)["feather"])));
		Assert.Equal(feathers - 6, game.Data.userData.feather);
		// The sell price shown is the amount the sale must add to the coins.
		long price = long.Parse(keepOrSell.sellPriceLabel.text);
		GameHarness.Click(keepOrSell.cancelBtn); // sell it
		game.WaitFor(() => game.Data.userData.coin == coins + price, "the fish sold");
		TapGiftBox(game); // the Sea Shell, free, sold too
		GameHarness.Click(box.openBtn);
		game.WaitFor(() => keepOrSell.IsOpen, "the item out of the gift");
		// The item sells for 20, which is added to the running total.
		Assert.Equal("20", keepOrSell.sellPriceLabel.text);
		price += 20;
		GameHarness.Click(keepOrSell.cancelBtn);
		game.WaitFor(() => game.Data.userData.coin == coins + price, "the item sold");
		game.Tank.callSyncCage(); // the sales' coins reach the server with the tank's sync
		game.WaitFor(() => long.Parse(Str(game.ServerPlayer(game.PlayerId)["coin"])) == coins + price, "the coins on the server");
		Assert.Empty(game.ServerPlayer(game.PlayerId)["inventory_parrots"].AsArray());
		Assert.Empty(game.ServerPlayer(game.PlayerId)["inventory_items"].AsArray());
		Assert.Empty(InventoryManager.GetInstance().GetInventoryCreatureList());
		Assert.Empty(InventoryManager.GetInstance().GetInventoryItemsList());
		Assert.Contains(StringsConstants.SUCCESSFULLY_SOLD, Toasts());
		lock (game.Server.State) Assert.Empty(game.Server.State["crash_logs"].AsArray()); // the sales threw nothing

		// The coins are claimed early: the gift is sold for them (sell_gift) and costs its seastars.
		TapGiftBox(game);
		// The coin gift sent 47 minutes ago costs 2 seastars. After it, 10 - 8 = 2 seastars are
		// left and the coins rise by 40.
		Assert.Equal("2", box.openPriceLabel.text);
		GameHarness.Click(box.openBtn);
		GameHarness.Click(game.Alert.okButton);
		game.WaitFor(() => game.Tank.claimedGiftDialogScript.IsOpen && game.Data.userData.feather != feathers - 6, "the coins claimed");
		Assert.Equal(feathers - 8, game.Data.userData.feather);
		Assert.Equal(coins + price + 40, game.Data.userData.coin);
		Assert.Equal(feathers - 8, long.Parse(Str(game.ServerPlayer(game.PlayerId)["feather"])));
		game.Tank.claimedGiftDialogScript.Hide();

		// The other gift costs more seastars than are left: the seastar shop opens and the gift stays.
		TapGiftBox(game);
		// One gift is left: the fish sent just now, whose price of 12 is more than the 2 seastars
		// left.
		Assert.Equal("1", box.giftsCountLabel.text);
		GameHarness.Click(box.openBtn);
		GameHarness.Click(game.Alert.okButton);
		// After OK, the seastar shop opens instead of the keep-or-sell dialog, and both the gift
		// and the seastar count stay as they were.
		Engine.Run(5);
		Assert.True(game.Tank.buyFeathersDialog.IsOpen);
		Assert.False(keepOrSell.IsOpen);
		Assert.Single(ServerGifts(game));
		Assert.Equal(feathers - 8, long.Parse(Str(game.ServerPlayer(game.PlayerId)["feather"])));
	}
}
