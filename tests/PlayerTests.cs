// Jobs I1-I9: news, the first-run tutorial, rating, support, settings, renaming, sign-in and notifications, through the game's own code.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using manager;
using UnityEngine;
using util;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the player-facing jobs I1 to I9 end to end. Each test starts the game through a
/// GameHarness, steps the engine until the tank scene is up, then presses the buttons or calls the
/// handlers the scene wires. It checks the visible widgets, the stored preferences and the JSON
/// state the harness's server holds. InTank can take an existing harness, so a test can restart the
/// game on the same server state and see what survives a new start. Direct reads and writes of
/// Server.State here are made under a lock on that object.
/// </summary>
public class PlayerTests
{
	/// <summary>
	/// Turns a JSON node into its text and gives an empty string for a missing node, so an absent
	/// key compares equal to "" instead of throwing.
	/// </summary>
	static string Str(JsonNode n) => n?.ToString() ?? "";

	/// <summary>
	/// Collects the label texts of every live ToastLabel named "Toast", so a test can look for a
	/// message whatever the order or number of toasts on screen.
	/// </summary>
	static string[] Toasts() => Object.FindObjectsOfType(typeof(ToastLabel)).Cast<ToastLabel>()
		.Where(t => t.name == "Toast").Select(t => t.label.text).ToArray();

	/// <summary>Starts the game and steps until the tank is up and its first frame (the first-run tutorial) is over.</summary>
	static GameHarness InTank(GameHarness game = null)
	{
		// A new harness is made only when none is passed; passing one restarts the game against
		// the same server state.
		game ??= new GameHarness();
		game.StartGame();
		game.WaitFor(() => game.InTank, "the tank");
		// Three more frames let the tank's first frame, in which the first-run tutorial opens, run
		// to its end before the caller looks at the scene.
		Engine.Run(3);
		return game;
	}

	/// <summary>
	/// The mail list is deep-cloned while the lock is held, so the test reads a copy after the lock
	/// is released.
	/// </summary>
	static JsonArray Mails(GameHarness game) { lock (game.Server.State) return game.Server.State["mails"].DeepClone().AsArray(); }

	[Fact]
	public void I1_NewsDotListAndTutorialCards()
	{
		using var game = new GameHarness();
		game.StartGame();
		// The wait is on both the tank and a news count of two, the entries checked below.
		game.WaitFor(() => game.InTank && NewsManager.GetInstance().allNews?.Count == 2, "the tank and the news");
		GameScene tank = game.Tank;
		Assert.True(tank.newsInfoBg.gameObject.activeSelf); // an unread news: the dot on the news button

		tank.ShowNewsDialog(); // the news button's handler (GameScene.cs:697, wired by the scene file)
		// One step lets the dialog build its grid of items before they are read.
		Engine.Step();
		NewsItem[] items = tank.newsDialog.gridView.GetComponentsInChildren<NewsItem>();
		// Order matters here: items[0] and items[1] below are picked by position.
		Assert.Equal(new[] { "Angelfish arrived", "How to breed" }, items.Select(i => i.title.text));
		Assert.Equal("The Angelfish is now in the shop.", items[0].desc.text);
		// The first entry shows no tutorial button, while the second entry's button is pressed
		// next.
		Assert.False(items[0].tutorialBtn.gameObject.activeSelf);
		// Opening the dialog clears the dot and stores a release time in the preferences; the
		// restart at the end of this test depends on that stored value.
		Assert.False(tank.newsInfoBg.gameObject.activeSelf);
		Assert.Equal(1765000000000, PreferenceManager.getInstance().GetPLastNewsReleaseedDate());

		// The tutorial button closes the news dialog and opens the card-by-card tutorial for that
		// entry.
		GameHarness.Click(items[1].tutorialBtn);
		Engine.Step();
		Assert.False(tank.newsDialog.IsOpen);
		Assert.True(tank.tutorialDialogDynamic.IsOpen);
		DynamicTutorialItem[] cards = tank.tutorialDialogDynamic.tutorialObjects.GetComponentsInChildren<DynamicTutorialItem>();
		Assert.Equal(new[] { "Pick two adult fish.", "Wait for the egg to hatch." }, cards.Select(c => c.description.text));
		// The first card hides its left arrow, and the last card shows a finish button in place of
		// its right arrow.
		Assert.False(cards[0].leftBtn.gameObject.activeSelf);
		Assert.True(cards[1].finishBtn.gameObject.activeSelf && !cards[1].rightBtn.gameObject.activeSelf);
		GameHarness.Click(cards[1].finishBtn);
		Engine.Step();
		Assert.False(tank.tutorialDialogDynamic.IsOpen);

		// The newest news has been read: the next start shows no dot.
		game.StartGame();
		// StartGame runs on the same harness, so the preference written when the news was opened
		// carries over to this start.
		game.WaitFor(() => game.InTank && NewsManager.GetInstance().allNews?.Count == 2, "the tank and the news again");
		Assert.False(game.Tank.newsInfoBg.gameObject.activeSelf);
	}

	[Fact]
	public void I2_FirstRunTutorialOnceThenGiftsAndGoals()
	{
		using var game = InTank();
		TutorialDialog tutorial = game.Tank.tutorialDialogScript;
		// The tutorial is already open after InTank, and the passed flag is already set while it
		// is shown; the goal button stays hidden until it closes.
		Assert.True(tutorial.IsOpen);
		Assert.True(PreferenceManager.getInstance().IsTutorialPassed());
		Assert.False(game.Tank.goalButton.activeSelf);

		Transform pages = tutorial.tutorialObjects.transform;
		// The page width is the distance between the first two items, so one MoveRight shifts the
		// strip left by that much; for example, items at 0 and 4 move a strip at x to x - 4.
		float x = pages.position.x, width = tutorial.tutorialItems[1].transform.position.x - tutorial.tutorialItems[0].transform.position.x;
		Assert.True(width > 0);
		tutorial.MoveRight(); // the page's arrow buttons (wired by the scene file)
		// Twenty frames give the slide time to finish, and positions are compared to three decimal
		// places.
		Engine.Run(20);
		Assert.Equal(x - width, pages.position.x, 3);
		tutorial.MoveLeft();
		Engine.Run(20);
		Assert.Equal(x, pages.position.x, 3);

		// No gift box is held before the tutorial closes; closing it opens the gift content dialog
		// and shows and enables the goal button.
		Assert.False(game.Data.userData.hasGiftBox);
		tutorial.CloseDialog();
		// Sixty frames let the close and the gift dialog's opening run through.
		Engine.Run(60);
		Assert.False(tutorial.IsOpen);
		Assert.True(game.Tank.giftContentDialogScript.IsOpen);
		Assert.True(game.Tank.goalButton.activeSelf);
		Assert.True(game.Tank.goalButton.GetComponent<UIButton>().isEnabled);

		// After a second start on the same harness, the passed flag keeps the tutorial from
		// opening again.
		InTank(game);
		Assert.False(game.Tank.tutorialDialogScript.IsOpen);
	}

	[Fact]
	public void I3_RateWithFiveStarsOpensTheStore()
	{
		using var game = InTank();
		RateDialog rate = game.Tank.rateDialogScript;
		DialogManager.GetInstance().ShowRateDialogImmediate(); // what the level-up at level 7 calls (LevelUpDialog.cs:74)
		Assert.True(rate.IsOpen);
		// Send stays disabled until a star is chosen.
		Assert.False(rate.sendBtn.isEnabled);
		// Index 4 is the fifth star, and choosing it lights all five sprites, with alpha 1 meaning
		// lit.
		GameHarness.Click(rate.starBtns[4]);
		Assert.True(rate.starBtnSprites.All(s => s.color.a == 1));
		GameHarness.Click(rate.sendBtn);
		// The store link is opened some frames after the send, so the test waits until Engine
		// records it.
		game.WaitFor(() => Engine.LastOpenedUrl != null, "the store");
		Assert.Equal(Constants.AMAZON_APP_STORE_URL, Engine.LastOpenedUrl);
		Assert.False(rate.IsOpen);
		// Both the server's "1" and the client's APP_RATED are checked, so neither side alone can
		// pass the test.
		Assert.Equal("1", Str(game.ServerPlayer(game.PlayerId)["app_rate_state"]));
		Assert.Equal(Constants.APP_RATED, game.Data.userData.appRateState);

		// Rated: it does not open again.
		DialogManager.GetInstance().ShowRateDialogImmediate();
		Assert.False(rate.IsOpen);
	}

	[Fact]
	public void I3_I4_FewerStarsSendASupportMessageWithTheRating()
	{
		using var game = InTank();
		RateDialog rate = game.Tank.rateDialogScript;
		DialogManager.GetInstance().ShowRateDialogImmediate();
		// Index 2 is the third star, so the stars up to and including it are lit, as the alphas 1,
		// 1, 1, 0, 0 show.
		GameHarness.Click(rate.starBtns[2]);
		Assert.Equal(new[] { 1f, 1, 1, 0, 0 }, rate.starBtnSprites.Select(s => s.color.a));
		// Below five stars, send leads to the support dialog instead of the store.
		GameHarness.Click(rate.sendBtn);
		SupportDialog support = game.Tank.supportDialog;
		Assert.False(rate.IsOpen);
		Assert.True(support.IsOpen);

		// The inputs hold '+', '&', '%' and '?' to check that they reach the stored mail
		// unchanged.
		support.emailInput.value = "me+fish@example.org";
		support.titleInput.value = "Q&A";
		support.detailInput.value = "Fish & chips: 50% off?";
		GameHarness.Click(support.submitBtn);
		game.WaitFor(() => !support.IsOpen, "the support dialog closed");
		// Single also checks that exactly one mail was stored; the rating is kept as the star
		// count, "3" for index 2.
		JsonObject mail = Mails(game).Single().AsObject();
		Assert.Equal(new[] { game.PlayerId, "me+fish@example.org", "Q&A", "Fish & chips: 50% off?", "3" },
			new[] { "user_id", "email", "title", "message", "rating" }.Select(k => Str(mail[k])));
		// After the send the title input is cleared.
		Assert.Equal("", support.titleInput.value);
		// After a rating under five stars the server's rate state reads "0", not the "1" of a
		// five-star rating.
		Assert.Equal("0", Str(game.ServerPlayer(game.PlayerId)["app_rate_state"]));
	}

	[Fact]
	public void I3_RateDialogStaysShutWhenTheServerSaysRatedOrAfterFourShows()
	{
		using var game = new GameHarness();
		InTank(game);
		// The server record is changed under its lock and the game is then restarted, so the
		// client reads the new rate state at start.
		lock (game.Server.State) game.Server.State["players"][game.PlayerId]["app_rate_state"] = Constants.NEVER_SHOW_RATE;
		InTank(game);
		DialogManager.GetInstance().ShowRateDialogImmediate();
		Assert.False(game.Tank.rateDialogScript.IsOpen);

		lock (game.Server.State) game.Server.State["players"][game.PlayerId]["app_rate_state"] = Constants.APP_CAN_RATE;
		InTank(game);
		RateDialog rate = game.Tank.rateDialogScript;
		// Four shows, each closed with Later, are allowed; the fifth call opens nothing.
		for (int i = 0; i < 4; i++)
		{
			DialogManager.GetInstance().ShowRateDialogImmediate();
			Assert.True(rate.IsOpen);
			GameHarness.Click(rate.laterBtn);
			Assert.False(rate.IsOpen);
		}
		DialogManager.GetInstance().ShowRateDialogImmediate();
		Assert.False(rate.IsOpen);
	}

	[Fact]
	public void I4_EmptySupportMessageIsNotSent()
	{
		using var game = InTank();
		DialogManager.GetInstance().ShowSupportDialog();
		SupportDialog support = game.Tank.supportDialog;
		support.emailInput.value = "me@example.org";
		// Only the email is filled in, so submitting closes the dialog but stores no mail.
		GameHarness.Click(support.submitBtn);
		// Thirty frames give any request time to reach the server before the empty mail list is
		// checked.
		Engine.Run(30);
		Assert.False(support.IsOpen);
		Assert.Empty(Mails(game));
	}

	[Fact]
	public void I5_SettingsTurnMusicSoundAndNotificationsOffAndOn()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		// Music plays by default, and all three toggles start on.
		Assert.True(tank.musicSource.isPlaying);
		GameHarness.Click(tank.settingsBtn);
		SettingsDialog settings = tank.settingsDialog;
		Assert.True(settings.IsOpen);
		Assert.True(settings.musicToggle.value && settings.soundToggle.value && settings.notificationsToggle.value);

		// Each click flips one toggle; the change applies at once and is also written to the
		// preferences as 0 or false.
		GameHarness.Click(settings.musicToggle);
		GameHarness.Click(settings.soundToggle);
		GameHarness.Click(settings.notificationsToggle);
		Assert.False(tank.musicSource.isPlaying);
		// The sound toggle mutes the fish sound source.
		Assert.True(tank.birdSoundSource.mute);
		Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
		Assert.Equal(0, PreferenceManager.getInstance().GetMusic());
		Assert.Equal(0, PreferenceManager.getInstance().GetSound());
		Assert.False(PreferenceManager.getInstance().IsNotificationsEnabled());

		// Kept for the next start: no music, the fish muted, the toggles off.
		tank = InTank(game).Tank;
		// The restart made a new scene, so the tank and its settings dialog are fetched again.
		Assert.False(tank.musicSource.isPlaying);
		Assert.True(tank.birdSoundSource.mute);
		GameHarness.Click(tank.settingsBtn);
		settings = tank.settingsDialog;
		Assert.False(settings.musicToggle.value || settings.soundToggle.value || settings.notificationsToggle.value);
		GameHarness.Click(settings.musicToggle);
		GameHarness.Click(settings.soundToggle);
		Assert.True(tank.musicSource.isPlaying);
		Assert.False(tank.birdSoundSource.mute);

		// Help closes the settings dialog before it opens the help dialog.
		GameHarness.Click(settings.helpBtn);
		Assert.False(settings.IsOpen);
		Assert.True(tank.helpDialog.IsOpen);
		GameHarness.Click(tank.helpDialog.closeBtn);
		Assert.False(tank.helpDialog.IsOpen);
	}

	[Fact]
	public void I6_RenameThePlayer()
	{
		using var game = InTank();
		GameScene tank = game.Tank;
		tank.InitFriendsDialog(); // the friends button: a player without a name is asked for one first
		Rename rename = tank.renameUserScript;
		Assert.True(rename.IsOpen);
		// The ampersand checks that the name reaches the server and the labels unescaped.
		rename.input.value = "Fish & Chips";
		rename.RenameUser(); // its OK button (wired by the scene file)
		// The rename finishes only when the server answers, so the test waits for the dialog to
		// close.
		game.WaitFor(() => !rename.IsOpen, "the rename done");
		Assert.Equal("Fish & Chips", Str(game.ServerPlayer(game.PlayerId)["name"]));
		Assert.Equal("Fish & Chips", tank.friendsDialogScript.profileTabScript.userName.text);
		Assert.Equal("Fish & Chips", game.Data.userData.firstName);
		// On success a toast is shown, the friends dialog that was asked for opens, and the
		// preferences record that a name is set.
		Assert.Contains(StringsConstants.userRenameSuccess, Toasts());
		Assert.True(tank.friendsDialogScript.IsOpen);
		Assert.True(PreferenceManager.getInstance().HasName());
	}

	[Fact]
	public void I6_NameOfAnotherPlayerIsReportedAsFailed()
	{
		using var game = InTank();
		// The name from before the attempt is kept, to show that nothing changed.
		string before = Str(game.ServerPlayer(game.PlayerId)["name"]);
		Rename rename = game.Tank.renameUserScript;
		rename.Show(); // the profile's rename button
		// As the test name says, this name belongs to another player, so the server refuses it.
		rename.input.value = "Marina";
		rename.RenameUser();
		game.WaitFor(() => Toasts().Contains(StringsConstants.userRenameFailed), "the failure toast");
		Assert.Equal(before, Str(game.ServerPlayer(game.PlayerId)["name"]));
		Assert.Equal(before, game.Data.userData.firstName);
		// After a refusal the dialog stays open for another try, and no name is recorded in the
		// preferences.
		Assert.True(rename.IsOpen);
		Assert.False(PreferenceManager.getInstance().HasName());
	}

	[Fact]
	public void I7_FacebookLoginRefusedChangesNothing()
	{
		using var game = InTank();
		ProfileTab profile = game.Tank.friendsDialogScript.profileTabScript;
		// Two frames let the profile tab set itself up before the button's handler runs.
		Engine.Run(2);
		profile.FBLogIn(); // the profile's Facebook button
		Engine.Run(30);
		// With the sign-in refused, the login text stays on the progress message in the profile's
		// red colour, and no id is saved on either side.
		Assert.True(profile.loginTxt.gameObject.activeSelf);
		Assert.Equal(StringsConstants.LOGIN_PROGRESS, profile.loginTxt.text);
		Assert.Equal(profile.redColor, profile.loginTxt.color);
		Assert.True(string.IsNullOrEmpty(game.Data.userData.fbId));
		Assert.Equal("", Str(game.ServerPlayer(game.PlayerId)["fb_id"]));
		// A refused sign-in does not take the game out of the tank.
		Assert.True(game.InTank);
	}

	[Fact]
	public void I8_GooglePlusSignInRefusedAndSignOut()
	{
		using var game = InTank();
		ProfileTab profile = game.Tank.friendsDialogScript.profileTabScript;
		Engine.Run(2);
		profile.GPlusSignIn(); // the profile's Google+ button
		Engine.Run(30);
		// A refused sign-in leaves the connect flag unset.
		Assert.False(PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed());
		Assert.Equal("", Str(game.ServerPlayer(game.PlayerId)["google_id"]));
		Assert.Equal(StringsConstants.LOGIN_PROGRESS, profile.loginTxt.text);
		Assert.True(game.InTank);

		// Signed in at an earlier start: the start tries again, is refused and goes on; signing out clears the flag.
		PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(true);
		// The flag is set before this start, so the start makes its own sign-in attempt.
		InTank(game);
		Assert.True(game.Tank.newsInfoBg.gameObject.activeSelf); // the tank started whole: the news dot, at the end of its Start
		// The restart made a new scene, so the profile tab is fetched again.
		profile = game.Tank.friendsDialogScript.profileTabScript;
		Engine.Run(2);
		// Signing out clears the flag and swaps the buttons: sign-in shown, sign-out hidden.
		profile.GPlusSignOut();
		Assert.False(PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed());
		Assert.True(profile.gplusSignInBtn.activeSelf && !profile.gplusSignOutBtn.activeSelf);
		Assert.Equal(StringsConstants.LOGIN_PROGRESS, profile.loginTxt.text);
	}

	[Fact]
	public void I9_RegistrationEggReminderAndSettings()
	{
		using var game = InTank();
		// The provider and token given here are what the server must save under the player's
		// registration entry.
		UTNotifications.Manager.Instance.RegisterDevice("GooglePlay", "device-token-1");
		// The ?[] lets the wait keep polling while the registration entry does not exist yet.
		game.WaitFor(() => Str(game.ServerPlayer(game.PlayerId)["registration"]?["registration_id"]) == "device-token-1", "the saved registration");
		Assert.Equal("GooglePlay", Str(game.ServerPlayer(game.PlayerId)["registration"]["provider_name"]));

		// One of the fish is an egg again at the next start: its hatch reminder is scheduled.
		game.ChangePlayer(me =>
		{
			// ChangePlayer edits the player's stored record, turning the first fish of the first
			// tank into an egg laid just now.
			JsonObject fish = me["cages"][0]["parrots"][0].AsObject();
			fish["stage"] = "egg";
			fish["stage_at"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		});
		// The client config value is set before the restart so that the start reads it.
		game.Server.Content["config"]["client"]["min_period_to_set_notification"] = 60;
		// Earlier notifications are cancelled, so Single below finds only the reminder scheduled
		// by this start.
		UTNotifications.Manager.Instance.CancelAllNotifications();
		InTank(game);
		UTNotifications.LocalNotification reminder = UTNotifications.Manager.Instance.Notifications.Single(n => n.id == NotificationManager.EGG_HATCH_NOTIFICATION_ID);
		// The reminder must fire between 250 and 300 seconds ahead, a window that allows for the
		// time the restart takes.
		Assert.InRange(reminder.triggerInSeconds, 250, 300);
		// The title is formatted with the name of the first species in the config data.
		Assert.Equal(string.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TITLE, game.Data.userData.configData.specie[0].name), reminder.title);
		Assert.Equal(string.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TEXT, 1), reminder.text);

		// Off while the game runs, on after it as the settings say; turned off in the settings, they stay off.
		Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
		game.Tank.QuitApplication();
		Assert.True(UTNotifications.Manager.Instance.NotificationsEnabled());
		// After a new start the toggle is switched off in the settings, so the next quit leaves
		// notifications disabled.
		InTank(game);
		GameHarness.Click(game.Tank.settingsBtn);
		GameHarness.Click(game.Tank.settingsDialog.notificationsToggle);
		game.Tank.QuitApplication();
		Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
	}
}
