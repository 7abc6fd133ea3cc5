// Jobs C1-C6: clans, the club chat and the inbox, from scene 0 through the game's own code, against the server stand-in.
using System.Linq;
using System.Text.Json.Nodes;
using data;
using manager;
using UnityEngine;
using util;
using Xunit;

public class ClanTests
{
	/// <summary>
	/// Any node is read as text, so a field stored as the number 2 and one stored as the string "2"
	/// both give "2". A missing field gives "", which is what the checks for "not in a clan"
	/// compare against.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	/// <summary>The game in the tank; a new player starts at the given level (the club opens at level 5).</summary>
	static GameHarness InTank(int level = 6)
	{
		// The new-player config is edited before StartGame, so the first player created gets the
		// level. The default of 6 is above the club's unlock level; C1 passes 1 to see the club
		// locked.
		var game = new GameHarness();
		At(game, level);
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		return game;
	}

	/// <summary>New players start at the level (with its experience: the game reckons the level from it).</summary>
	static void At(GameHarness game, int level)
	{
		// The leveling table is indexed by level minus one, so level 6 takes entry 5. DeepClone is
		// needed because a JsonNode that already has a parent cannot be added under another one.
		JsonObject config = game.Server.Content["config"].AsObject();
		config["new_player"]["level"] = level;
		config["new_player"]["experience"] = config["client"]["leveling"][level - 1].DeepClone();
	}

	/// <summary>
	/// Only ToastLabels named Toast count, which leaves out others such as the MoneyLabel read in
	/// the gift tests. Texts are read at call time, so a toast must still be on screen when it is
	/// asserted.
	/// </summary>
	static string[] Toasts() => Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>()
		.Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	/// <summary>
	/// Hidden rows are dropped, so the counts waited for (two clans, one search result) are counts
	/// of rows the player can see.
	/// </summary>
	static T[] Rows<T>(GameObject grid) where T : Component => grid.GetComponentsInChildren<T>().Where(r => r.gameObject.activeInHierarchy).ToArray();

	/// <summary>
	/// The clan is read under the State lock and deep-copied, so the copy can be checked after the
	/// lock is released. An unknown id yields null, because the ?. skips both DeepClone and
	/// AsObject.
	/// </summary>
	static JsonObject ServerClan(GameHarness game, string id) { lock (game.Server.State) return game.Server.State["clans"][id]?.DeepClone().AsObject(); }

	/// <summary>The server puts the player in a clan with a role (and sets other players' roles), then the game starts again and reads it.</summary>
	static void InClanOnServer(GameHarness game, string clanId, string role, params (string id, string role)[] others)
	{
		// The player's clan fields and the other players' roles are written together under the
		// lock, before the restart that makes the game load them. An id that is not in players
		// throws here, because players[o.id] is then null.
		lock (game.Server.State)
		{
			JsonNode players = game.Server.State["players"];
			players[game.PlayerId]["clan_id"] = clanId;
			players[game.PlayerId]["clan_role"] = role;
			foreach (var o in others) players[o.id]["clan_role"] = o.role;
		}
		game.StartGame();
		// Waiting for clanData as well as the tank means the helper returns only once the game
		// holds the clan it was given.
		game.WaitFor(() => game.InTank && game.Data.userData.clanData != null, "the tank in the clan");
	}

	/// <summary>Another player's request to the server, as their own game would send it.</summary>
	static void AsPlayer(GameHarness game, string userId, string query)
	{
		// The URL is built by plain concatenation, so callers escape values themselves: a + for a
		// space, or Uri.EscapeDataString for JSON. Wait blocks until the reply arrives, so the
		// server has changed before the test's next step.
		using var http = new System.Net.Http.HttpClient();
		http.GetStringAsync(game.Server.BaseAddress + "?user_id=" + userId + "&" + query).Wait();
	}

	static void Confirm(GameHarness game, string what)
	{
		// This waits for the question dialog and then presses its OK button. Tests that expect no
		// question assert instead that game.Alert is null.
		game.WaitFor(() => game.Alert != null, what);
		GameHarness.Click(game.Alert.okButton);
	}

	static string PlayerClan(GameHarness game, string id) => Str(game.ServerPlayer(id)["clan_id"]);
	static string Role(GameHarness game, string id) => Str(game.ServerPlayer(id)["clan_role"]);
	/// <summary>
	/// Returns null when no shown row carries the name; the waits below use this to see a member
	/// banned or kicked.
	/// </summary>
	static ClanMemberItem Member(ClanInfo info, string name) => Rows<ClanMemberItem>(info.membersListGrid.gameObject).FirstOrDefault(m => m.memberNameLABEL.text == name);

	[Fact]
	public void C1_ClubDialogListsSearchesAndShowsAClan()
	{
		// The level-1 game lives in its own block, so it is disposed before the level-6 game is
		// built.
		using (var low = InTank(1))
		{
			// At level 1 the club button's handler keeps the dialog shut and shows a toast with
			// the unlock level instead.
			low.Tank.initClanDialog();
			Engine.Run(2);
			Assert.False(low.Tank.clanDialog.IsOpen);
			Assert.Contains(string.Format(StringsConstants.UNLOCKS_AT_LEVEL, Constants.CHAT_BUTTON_LEVEL), Toasts());
		}
		using var game = InTank();
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		// Both of the server's clans must be listed before a row is looked up by name.
		game.WaitFor(() => Rows<ClanItem>(dialog.joinGridView).Length == 2, "the clan list");
		Assert.True(dialog.IsOpen && dialog.joinPanel.activeSelf);
		ClanItem reef = Rows<ClanItem>(dialog.joinGridView).First(r => r.clanNameLabel.text == "Reef Keepers");
		// The text is the member count over the clan size; C3 lowers that size through
		// max_members_in_clan to make this clan full.
		Assert.Equal("2/20", reef.membersCountLabel.text);

		// Setting the input's value and calling SearchClans stands in for typing and pressing
		// search. The query is expected to match exactly one clan.
		dialog.searchInput.value = "blue";
		dialog.SearchClans();
		game.WaitFor(() => Rows<ClanItem>(dialog.searchGridView).Length == 1, "the search result");
		Assert.Equal(string.Format(StringsConstants.DISPLAY_RESLTS, "blue"), dialog.searchResultLabel.text);
		ClanItem deep = Rows<ClanItem>(dialog.searchGridView)[0];
		Assert.Equal("Deep Blue", deep.clanNameLabel.text);
		Assert.Equal(string.Format(StringsConstants.CLAN_LEVEL, 2), deep.clanLevelLabel.text);

		// Clicking a clan row opens that clan's info panel; two frames let the panel fill.
		GameHarness.Click(deep);
		Engine.Run(2);
		ClanInfo info = dialog.clanInfo;
		Assert.True(dialog.clanInfoPanel.activeSelf);
		Assert.Equal("Deep Blue", info.clanNameLABEL.text);
		Assert.Equal("2", info.clanLevel.text);
		Assert.Equal("2500", info.clanExp.text);
		Assert.Equal("+5%", info.currentBoost.text);
		Assert.Equal(new[] { "Coralie" }, Rows<ClanMemberItem>(info.membersListGrid.gameObject).Select(m => m.memberNameLABEL.text));

		info.ShowClubBoostView();
		Engine.Run(2);
		Assert.True(dialog.clanBoostView.activeSelf);
		// The boost view has one row per percentage, read in grid order.
		Assert.Equal(new[] { "+2%", "+5%", "+10%", "+5%" }, Rows<ClanBoostItem>(dialog.clanBoostView.GetComponent<BoostInfo>().gridView).Select(b => b.percentage.text));
	}

	[Fact]
	public void C2_CreateAClan()
	{
		using var game = InTank();
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		game.WaitFor(() => Rows<ClanItem>(dialog.joinGridView).Length == 2, "the clan list");
		// The create view is opened and the flag grid shown. Row index 2 is the third flag, so the
		// sprite becomes flag-3.
		dialog.ActivateCreateView();
		dialog.ShowFlags();
		GameHarness.Click(Rows<FlagItem>(dialog.flagsGridView)[2]);
		Assert.True(dialog.createPanel.activeSelf);
		Assert.Equal("flag-3", dialog.flagSprite.spriteName);
		dialog.clanNameInput.value = "Guppy Gang";
		dialog.clanDescriptionInput.value = "Small fish, big plans";
		dialog.requiredLevelInput.value = "3";
		// With invite-only on, the clan is stored as clan_type_id 2, and with it off as 1, as the
		// edit below checks.
		dialog.inviteOnlyToggle.value = true;
		// With every field filled, CreateClan sends the new clan. The wait needs both the local
		// clan data and the info panel.
		dialog.CreateClan();
		game.WaitFor(() => game.Data.userData.clanData != null && dialog.clanInfoPanel.activeSelf, "the new clan's room");
		Assert.Contains(StringsConstants.CREATED_CLAN, Toasts());
		ClanInfo info = dialog.clanInfo;
		Assert.Equal("Guppy Gang", info.clanNameLABEL.text);
		Assert.Equal("Small fish, big plans", info.clanDescription.text);
		Assert.Equal("Invite only", info.clanTypeLabel.text);
		Assert.Equal("3", info.requiredRating.text);
		Assert.True(info.editButton.gameObject.activeSelf && info.leaveButton.gameObject.activeSelf);
		Assert.Equal(new[] { game.Data.userData.firstName }, Rows<ClanMemberItem>(info.membersListGrid.gameObject).Select(m => m.memberNameLABEL.text));

		// The clan's id is taken from the player's server record, so the test does not depend on
		// which id the server hands out.
		string id = PlayerClan(game, game.PlayerId);
		JsonObject clan = ServerClan(game, id);
		Assert.Equal("Guppy Gang", Str(clan["name"]));
		Assert.Equal("flag-3", Str(clan["icon"]));
		Assert.Equal("Small fish, big plans", Str(clan["description"]));
		Assert.Equal("2", Str(clan["clan_type_id"]));
		Assert.Equal("3", Str(clan["required_rating"]));
		Assert.Equal("owner", Role(game, game.PlayerId));

		// The owner's edit button opens the form filled in; the club changes, its name stays.
		GameHarness.Click(info.editButton);
		// The owner's edit button reuses the create panel.
		Assert.True(dialog.createPanel.activeSelf);
		// The form is checked as one tuple, so any field that was not refilled from the clan shows
		// up in the failure.
		Assert.Equal(("Guppy Gang", "Small fish, big plans", "3", true, "flag-3"),
			(dialog.clanNameInput.value, dialog.clanDescriptionInput.value, dialog.requiredLevelInput.value, dialog.inviteOnlyToggle.value, dialog.flagSprite.spriteName));
		dialog.ShowFlags();
		// Row index 4 gives flag-5.
		GameHarness.Click(Rows<FlagItem>(dialog.flagsGridView)[4]);
		dialog.clanDescriptionInput.value = "Open to all";
		dialog.requiredLevelInput.value = "2";
		dialog.inviteOnlyToggle.value = false;
		// The same CreateClan call, made from the owner's filled form, edits the clan: the toast
		// is EDITED_CLAN, and the player keeps the same clan id.
		dialog.CreateClan();
		game.WaitFor(() => Toasts().Contains(StringsConstants.EDITED_CLAN) && dialog.clanInfoPanel.activeSelf, "the edited clan's room");
		Assert.Equal(("Guppy Gang", "Open to all", "Anyone can join", "2", "flag-5"), (info.clanNameLABEL.text, info.clanDescription.text, info.clanTypeLabel.text, info.requiredRating.text, info.clanIcon.spriteName));
		clan = ServerClan(game, id);
		// The name is unchanged, the flag is flag-5, type 1 means anyone can join, and the
		// required level is 2.
		Assert.Equal(("Guppy Gang", "flag-5", "Open to all", "1", "2"), (Str(clan["name"]), Str(clan["icon"]), Str(clan["description"]), Str(clan["clan_type_id"]), Str(clan["required_rating"])));
		Assert.Equal(id, PlayerClan(game, game.PlayerId));
	}

	[Fact]
	public void C2_ANameAndDescriptionAreRequired()
	{
		using var game = InTank();
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		dialog.ActivateCreateView();
		dialog.clanNameInput.value = "Nameless";
		// Only the name is set; with the description empty, CreateClan must refuse.
		dialog.CreateClan();
		// Thirty frames give any request time to land before checking that none did: no local
		// clan, and an empty clan id on the server.
		Engine.Run(30);
		Assert.Contains(StringsConstants.CLAN_NAME_RUQUIRED, Toasts());
		Assert.Null(game.Data.userData.clanData);
		Assert.Equal("", PlayerClan(game, game.PlayerId));
	}

	[Fact]
	public void C3_JoinAndLeaveAClan()
	{
		using var game = InTank();
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		game.WaitFor(() => Rows<ClanItem>(dialog.joinGridView).Length == 2, "the clan list");
		GameHarness.Click(Rows<ClanItem>(dialog.joinGridView).First(r => r.clanNameLabel.text == "Reef Keepers"));
		Engine.Run(2);
		ClanInfo info = dialog.clanInfo;
		// Before the player joins, only the join button shows.
		Assert.True(info.joinButton.gameObject.activeSelf && !info.leaveButton.gameObject.activeSelf);
		// Joining asks a question first, which Confirm answers with OK.
		info.JoinClan();
		Confirm(game, "the join question");
		game.WaitFor(() => game.Data.userData.clanData != null && Member(info, game.Data.userData.firstName) != null, "the clan's room with the player");
		Assert.Equal("1", PlayerClan(game, game.PlayerId));
		Assert.Equal("member", Role(game, game.PlayerId));
		// The count rises from the 2 seen in C1 to 3 with the player.
		Assert.Equal("3/20", info.membersCountLABEL.text);
		// A plain member sees the leave button but neither join nor edit.
		Assert.True(info.leaveButton.gameObject.activeSelf && !info.joinButton.gameObject.activeSelf && !info.editButton.gameObject.activeSelf);

		info.LeaveClan();
		Confirm(game, "the leave question");
		// After leaving, the dialog falls back to the clan list.
		game.WaitFor(() => game.Data.userData.clanData == null && dialog.joinPanel.activeSelf, "the clan list after leaving");
		Assert.Equal("", PlayerClan(game, game.PlayerId));
		Assert.Equal(2, ServerClan(game, "1")["chat"].AsArray().Count(m => Str(m["sender_user_id"]) == game.PlayerId)); // joined, left
	}

	[Fact]
	public void C3_AFullClanOrTooLowALevelIsRefused()
	{
		using var game = new GameHarness();
		At(game, 6);
		// A limit of 2 makes Reef Keepers, which has two members, full.
		game.Server.Content["config"]["client"]["max_members_in_clan"] = 2;
		lock (game.Server.State)
		{
			// Clan 2 is made open to anyone (type 1), so its refusal can only come from the
			// required level of 7, one above the player's 6.
			game.Server.State["clans"]["2"]["clan_type_id"] = 1;
			game.Server.State["clans"]["2"]["required_rating"] = 7;
		}
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		game.WaitFor(() => Rows<ClanItem>(dialog.joinGridView).Length == 2, "the clan list");
		GameHarness.Click(Rows<ClanItem>(dialog.joinGridView).First(r => r.clanNameLabel.text == "Reef Keepers"));
		dialog.clanInfo.JoinClan();
		// Two frames are enough, because the refusal is only a toast.
		Engine.Run(2);
		Assert.Contains(StringsConstants.CLAN_IS_FULL, Toasts());

		// The dialog goes back to the list so the second clan can be picked.
		dialog.ActivateJoinView(false);
		GameHarness.Click(Rows<ClanItem>(dialog.joinGridView).First(r => r.clanNameLabel.text == "Deep Blue"));
		dialog.clanInfo.JoinClan();
		Engine.Run(2);
		Assert.Contains(string.Format(StringsConstants.LOW_LEVEL, 7), Toasts());
		// Neither refused join raises a confirmation question, and the player's clan on the server
		// stays empty.
		Assert.Null(game.Alert);
		Assert.Equal("", PlayerClan(game, game.PlayerId));
	}

	[Fact]
	public void C3_AnOwnerCantLeaveWhileOthersRemain()
	{
		using var game = InTank();
		// The player owns clan 1, and player 2 is a member of it.
		InClanOnServer(game, "1", "owner", ("2", "member"));
		game.Tank.initClanDialog();
		game.WaitFor(() => game.Tank.clanDialog.clanInfoPanel.activeSelf, "the player's clan room");
		game.Tank.clanDialog.clanInfo.LeaveClan();
		Engine.Run(2);
		// An owner whose clan still has other members gets CANT_LEAVE_MESSAGE and no question.
		Assert.Contains(StringsConstants.CANT_LEAVE_MESSAGE, Toasts());
		Assert.Null(game.Alert);
		Assert.Equal("1", PlayerClan(game, game.PlayerId));
	}

	[Fact]
	public void C4_OwnerPromotesDemotesBansAndKicks()
	{
		using var game = InTank();
		InClanOnServer(game, "1", "owner", ("2", "member"));
		game.Tank.initClanDialog();
		ClanInfo info = game.Tank.clanDialog.clanInfo;
		game.WaitFor(() => Member(info, "Finn") != null, "the member list");

		// Each action selects the member's row, presses the action and answers the confirmation.
		// The row is looked up anew each time, because the list is redrawn after every change.
		void Act(string name, System.Action<ClanMemberItem> action, string what)
		{
			ClanMemberItem row = Member(info, name);
			GameHarness.Click(row);
			action(row);
			Confirm(game, what);
		}
		// For an owner, player 3's row must offer promote. Both the local grade label and the
		// server role then change to co-owner.
		Act("Finn", r => { Assert.True(r.promoteButton.gameObject.activeSelf); r.Promote(); }, "the promote question");
		game.WaitFor(() => Member(info, "Finn")?.memberGradeInClanLABEL.text == StringsConstants.CO_OWNER, "Finn co-owner");
		Assert.Equal("co_owner", Role(game, "3"));

		Act("Finn", r => { Assert.True(r.demoteButton.gameObject.activeSelf); r.Demote(); }, "the demote question");
		game.WaitFor(() => Member(info, "Finn")?.memberGradeInClanLABEL.text == "member", "Finn member again");
		Assert.Equal("member", Role(game, "3"));

		// The ban takes player 2 out of the clan on the server and adds its id to banned_users.
		Act("Marina", r => r.Ban(), "the ban question");
		game.WaitFor(() => Member(info, "Marina") == null, "Marina banned");
		Assert.Equal("", PlayerClan(game, "2"));
		Assert.Contains("2", ServerClan(game, "1")["banned_users"].AsArray().Select(Str));

		Act("Finn", r => r.KickOut(), "the kick question");
		game.WaitFor(() => Member(info, "Finn") == null, "Finn kicked");
		Assert.Equal("", PlayerClan(game, "3"));
		// After the ban and the kick, only the owner is left.
		Assert.Equal("1/20", info.membersCountLABEL.text);
		Assert.Equal(Rows<ClanMemberItem>(info.membersListGrid.gameObject), info.membersItems); // each redraw's rows only
		// The chat's system messages must appear in the order the actions were taken; ordinary
		// chat messages are filtered out.
		Assert.Equal(new[] { "promote", "demote", "ban", "kick" }, game.Tank.chatScript.GetComponentsInChildren<ChatMessageItem>().Select(m => m.getChatItemData().messageType).Where(t => t != "message"));
	}

	[Fact]
	public void C5_ClubChat()
	{
		using var game = InTank();
		// The first chat message is back-dated by 7200 seconds, which is two hours, so its time
		// label starts with 2h. The timestamp is stored as a string of Unix seconds.
		lock (game.Server.State) game.Server.State["clans"]["1"]["chat"][0]["timestamp"] = (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 7200).ToString();
		// The restart loads the club chat with the player as a member.
		InClanOnServer(game, "1", "member");
		Chat chat = game.Tank.chatScript;
		ChatMessageItem[] Messages() => chat.chatListgridView.GetComponentsInChildren<ChatMessageItem>(true); // the rows, also while the chat is slid away
		game.WaitFor(() => Messages().Length == 2, "the club's messages");
		Assert.Equal("Welcome to the reef!", Messages()[0].message.text);
		Assert.StartsWith("2h", Messages()[0].time.text);

		game.Tank.initChat(); // the chat button
		chat.messageInput.value = "Hello reef";
		// Send posts the input's text. The check finds it both among the shown rows and in clan
		// 1's chat on the server, with the player as sender.
		chat.Send();
		game.WaitFor(() => Messages().Any(m => m.message.text == "Hello reef"), "the sent message");
		Assert.Contains(ServerClan(game, "1")["chat"].AsArray(), m => Str(m["message"]) == "Hello reef" && Str(m["sender_user_id"]) == game.PlayerId);
		// The player's own message raises no notification.
		Assert.False(game.Tank.notificationImage.gameObject.activeSelf);

		// A second press of the chat button comes before the other member's message, after which
		// the notification image is expected to be on.
		game.Tank.initChat();
		// Player 3 posts through the same server endpoint. In the query a + stands for a space.
		AsPlayer(game, "3", "t=send_message&clan_id=1&message_type=message&message=Hi+newcomer");
		// The message reaches the game only through the chat's periodic pull, so the wait's limit
		// is scaled from ClanChatManager.PULL_PERIOD.
		game.WaitFor(() => Messages().Any(m => m.message.text == "Hi newcomer"), "the other member's message, pulled", (int)(ClanChatManager.PULL_PERIOD * 40));
		Assert.True(game.Tank.notificationImage.gameObject.activeSelf);

		game.Tank.initChat();
		// Last picks the newest row with that text.
		ChatMessageItem finn = Messages().Last(m => m.message.text == "Hi newcomer");
		finn.visitButton.gameObject.SetActive(false); // as the row's prefab holds it
		finn.InitListener(); // a tap on the message
		Assert.True(finn.visitButton.gameObject.activeSelf && finn.addFriendBtn.gameObject.activeSelf);
		// AddUser makes player 3 a neighbour on the server; Visit then opens that player's tank in
		// friend view.
		finn.AddUser();
		game.WaitFor(() => game.ServerPlayer(game.PlayerId)["neighbors"].AsArray().Any(n => Str(n) == "3"), "Finn a neighbour");
		finn.Visit();
		// Finn's tank is shown (his Sunny in it; his guppy, a frame-drawn fish, is not drawn yet: see the report).
		game.WaitFor(() => Global.currentViewMode == Global.ViewMode.viewModeFriend && game.Data.userData.cageData.userId == "3"
			&& game.Data.birdObjects.Any(b => b.birdData.name == "Sunny"), "Finn's tank");
		// The fish ids on the server and in the loaded tank are sorted before they are compared,
		// so load order does not matter.
		Assert.Equal(game.ServerPlayer("3")["cages"][0]["parrots"].AsArray().Select(f => Str(f["user_parrot_id"])).OrderBy(x => x),
			game.Data.userData.cageData.birdDataList.Select(b => b.userBirdId).OrderBy(x => x));
	}

	[Fact]
	public void C6_InboxInvitationAcceptAndDelete()
	{
		using var game = InTank();
		// The player's id, used in the server edits and queries below.
		string me = game.PlayerId;
		// Marina, owner of Reef Keepers, invites the player; Coralie, of Deep Blue, too.
		lock (game.Server.State) game.Server.State["players"][me]["neighbors"].AsArray().Add("4");
		InClanOnServer(game, "1", "owner", ("2", "member"));
		// The player invites the neighbour Coralie from the friends list.
		GameScene tank = game.Tank;
		tank.InitFriendsDialog();
		// When the player has no name yet, the name dialog opens instead of the friends list;
		// giving a name lets the list open.
		if (tank.renameUserScript.IsOpen)
		{
			tank.renameUserScript.input.value = "Pearl";
			tank.renameUserScript.RenameUser();
		}
		game.WaitFor(() => Rows<FriendItem>(tank.friendsDialogScript.friendsTabScript.gridView).Any(r => r.nameLabel.text == "Coralie"), "the neighbour in the friends list");
		// Invite is called on player 4's row, and it asks a question before sending.
		Rows<FriendItem>(tank.friendsDialogScript.friendsTabScript.gridView).First(r => r.nameLabel.text == "Coralie").Invite();
		Assert.Equal(string.Format(StringsConstants.SURE_TO_INVITE, "Coralie"), game.Alert.descriptionLabel.text);
		Confirm(game, "the invite question");
		game.WaitFor(() => Toasts().Contains(StringsConstants.success), "the invitation sent");
		// The invitation is the first entry in player 4's messages. Its extra field is a JSON
		// string, so it is parsed to read the clan id.
		JsonNode sent = game.ServerPlayer("4")["messages"][0];
		Assert.Equal((MessageLogManager.TYPE_INVITE_TO_CLAN, game.Data.userData.firstName, "1"), (Str(sent["type"]), Str(sent["sender_name"]), Str(JsonNode.Parse(Str(sent["extra"]))["clan_id"])));
		// The game also records the invited id locally.
		Assert.Contains("4", MessageLogManager.GetInstance().invitedPlayers);
		tank.friendsDialogScript.Hide();

		// The player is taken out of clan 1 and player 2 is made its owner, so the player can
		// receive and accept an invitation.
		lock (game.Server.State)
		{
			JsonNode players = game.Server.State["players"];
			players[me]["clan_id"] = "";
			players[me]["clan_role"] = "";
			players["2"]["clan_role"] = "owner";
		}
		// Two invitations go into the player's inbox: one from player 2 for clan 1, one from
		// player 4 for clan 2. Each extra JSON is escaped for the query.
		AsPlayer(game, "2", "t=send_inbox_message&receiver_id=" + me + "&sender_name=Marina&type=invite_to_clan&extra=" +
			System.Uri.EscapeDataString("{\"clan_id\":\"1\",\"clan_name\":\"Reef Keepers\",\"icon\":\"flag-2\"}"));
		AsPlayer(game, "4", "t=send_inbox_message&receiver_id=" + me + "&sender_name=Coralie&type=invite_to_clan&extra=" +
			System.Uri.EscapeDataString("{\"clan_id\":\"2\",\"clan_name\":\"Deep Blue\",\"icon\":\"flag-5\"}"));
		game.StartGame();
		// After the restart, the inbox must hold both messages before the inbox tab is opened.
		// clubInfoSprite is expected to be shown while messages wait.
		game.WaitFor(() => game.InTank && MessageLogManager.GetInstance().inboxMessages.Count == 2, "the inbox");
		Assert.True(game.Tank.clubInfoSprite.gameObject.activeSelf);
		ClanDialog dialog = game.Tank.clanDialog;
		game.Tank.initClanDialog();
		dialog.InboxTabSelected();
		Engine.Run(2);
		InboxItem[] rows = Rows<InboxItem>(dialog.inboxgridView);
		// Rows come in the order the messages were sent. The message label shows the clan name
		// taken from extra.
		Assert.Equal(new[] { "Marina", "Coralie" }, rows.Select(r => r.senderLabel.text));
		Assert.Equal(new[] { "Reef Keepers", "Deep Blue" }, rows.Select(r => r.messageLabel.text));

		// Rejecting the second row deletes its message on the server once confirmed.
		GameHarness.Click(rows[1].rejectBtn);
		Confirm(game, "the reject question");
		game.WaitFor(() => Rows<InboxItem>(dialog.inboxgridView).Length == 1, "the message deleted");
		Assert.Equal(new[] { "Reef Keepers" }, game.ServerPlayer(me)["messages"].AsArray().Select(m => Str(JsonNode.Parse(Str(m["extra"]))["clan_name"])));

		// Accepting the remaining invitation joins clan 1 and removes the last message.
		GameHarness.Click(Rows<InboxItem>(dialog.inboxgridView)[0].acceptBtn);
		Confirm(game, "the accept question");
		game.WaitFor(() => game.Data.userData.clanData != null && Rows<InboxItem>(dialog.inboxgridView).Length == 0, "the invitation accepted");
		Assert.Equal("1", PlayerClan(game, me));
		Assert.Empty(game.ServerPlayer(me)["messages"].AsArray());
	}
}
