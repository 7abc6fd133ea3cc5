// The host's part (what Unity's scene files would hold): the two scenes of the game, built by registered builders.
using manager;
using UnityEngine;
using static manager.LayoutManager;

public static class Scenes
{
	/// <summary>Registers scene 0 (the loading scene) and scene 1 ("GameScene") with the engine.</summary>
	public static void Register()
	{
		Engine.RegisterScene(0, "LoadingScene", () =>
		{
			// The progress bar is built before the camera, so it has started before the loading scene's first reply moves it.
			GameObject progressBar = new GameObject("Progress Bar");
			progressBar.AddComponent<UISlider>();
			progressBar.AddComponent<ProgressBar>();
			MainCamera().AddComponent<LoadingScene>().progressBarSlider = progressBar.GetComponent<UISlider>();
		});
		Engine.RegisterScene(1, "GameScene", () =>
		{
			GameObject camera = MainCamera();
			camera.AddComponent<AudioSource>(); // the click sound source, read by Camera.main.GetComponent<AudioSource>()
			// InputController comes first: it has started when GameScene.Start shows a loading screen (the Google+ sign-in).
			camera.AddComponent<InputController>();
			// The news button's dot is off in the scene until a news is unread (GameScene shows it, NewsDialog hides it).
			GameScene scene = camera.AddComponent<GameScene>();
			scene.newsInfoBg = new GameObject("News Info Bg").AddComponent<UISprite>();
			scene.newsInfoBg.gameObject.SetActive(false);
			// The dialogs, each a named root under "Dialog Container" (InputController's dialog list) with its script on the
			// variant LayoutManager picks.
			GameObject container = new GameObject("Dialog Container");
			foreach (var (name, type) in Dialogs)
			{
				new GameObject(name).transform.SetParent(container.transform, false);
				typeof(LayoutManager).GetMethod("GetLayoutByName").MakeGenericMethod(type).Invoke(LayoutManager.GetInstance(), new object[] { name });
			}
			// The breed lab's roulette: its parent egg carries the script told when the respin's segments have opened.
			manager.LayoutManager.GetInstance().GetLayoutByName<BreedLabDialog>(manager.LayoutManager.BREED_LAB_DIALOG)
				.roulette.transform.Find("Bg/Parent Egg").gameObject.AddComponent<RoulettEggController>();
			// The lists the scene file fills in: the rate dialog's five stars (a button with its star sprite) and the first-run tutorial's six pages.
			RateDialog rate = manager.LayoutManager.GetInstance().GetLayoutByName<RateDialog>(manager.LayoutManager.RATE_DIALOG);
			rate.starBtns = new UIButton[5];
			rate.starBtnSprites = new UISprite[5];
			for (int i = 0; i < 5; i++)
			{
				rate.starBtns[i] = rate.transform.Find("Star " + (i + 1)).GetComponent<UIButton>();
				rate.starBtnSprites[i] = rate.starBtns[i].transform.Find("Star").GetComponent<UISprite>();
			}
			TutorialDialog tutorial = manager.LayoutManager.GetInstance().GetLayoutByName<TutorialDialog>(manager.LayoutManager.TUTORIAL_DIALOG);
			tutorial.tutorialItems = new GameObject[6];
			for (int i = 0; i < 6; i++) tutorial.tutorialItems[i] = tutorial.tutorialObjects.transform.Find("Page " + (i + 1)).gameObject;
			// The claim dialog holds no bottle until a craft makes one: its placeholder bottle goes (the field then reads null, as in Unity).
			Object.DestroyImmediate(manager.LayoutManager.GetInstance().GetLayoutByName<ElixirClaimDialog>(manager.LayoutManager.ELIXIR_CLAIM_DIALOG).curClaimBottle.gameObject);
			// Prefab content: the chest's elixir popup is tapped on its 2D collider; the inventory's elixir cell holds its toggle
			// before its button, so a tap checks the toggle before the button's handler reads it.
			Resources.Load<GameObject>("Prefabs/ElixirPopup").GetComponent<BoxCollider2D>();
			LayoutManager.GetInstance().GetLayoutByName<ElixirInventoryDialog>(ELIXIR_INVENTORY_DIALOG).elixirPrefab.GetComponent<UIToggle>();
		});
	}

	// The tank scene's dialogs in the container's order (LayoutManager's), each with its script.
	static readonly (string name, System.Type type)[] Dialogs =
	{
		(BIRD_DIALOG, typeof(BirdDialog)), (FRIENDS_BIRD_DIALOG, typeof(FriendsBirdDialog)), (CAGES_DIALOG, typeof(CagesDialog)), (GOALS_DIALOG, typeof(GoalsDialog)),
		(CAGES_SWITCH_PANEL, typeof(CagesDialog)), (ITEM_PROPERTIES, typeof(ItemPropertiesDialog)), (RENAME_CONTAINER, typeof(RenameBird)),
		(CAGE_RENAME_CONTAINER, typeof(RenameCage)), (PROFILE_RENAME_CONTAINER, typeof(Rename)), (ALL_CLEAN_DIALOG, typeof(AllCleanDialog)),
		(BREED_COMPLETED_DIALOG, typeof(BreedCompletedDialog)), (SHOP_DIALOG, typeof(ShopDialog)), (GOAL_COMPLETE, typeof(GoalCompleteDialog)),
		(SCREEN_SHOT, typeof(ScreenShotDialog)), (ALERT_DIALOG, typeof(AlertDialog)), (LEVEL_UP_DIALOG, typeof(LevelUpDialog)), (TUTORIAL_DIALOG, typeof(TutorialDialog)),
		(TUTORIAL_DIALOG_DYNAMIC, typeof(TutorialDialogDynamic)), (FRIENDS_DIALOG, typeof(FriendsDialog)), (BIRD_BUY_DIALOG, typeof(BirdBuyDialog)),
		(ITEM_BUY_DIALOG, typeof(ItemBuyDialog)), (GIFTS_LIST_DIALOG, typeof(GiftsListDialog)), (GIFT_DIALOG, typeof(GiftDialog)),
		(CLAIMED_GIFT_DIALOG, typeof(ClaimedGiftDialog)), (GIFT_CONTENT_DIALOG, typeof(GiftContentDialog)), (EGG_DIALOG, typeof(EggDialog)),
		(BUY_COINS_DIALOG, typeof(BuyCoinsDialog)), (BUY_FEATHERS_DIALOG, typeof(BuyFeathersDialog)), (PRODUCER_ITEM_DIALOG, typeof(ProducerItemDialog)),
		(SETTINGS_DIALOG, typeof(SettingsDialog)), (HELP_DIALOG, typeof(HelpDialog)), (BREED_LAB_DIALOG, typeof(BreedLabDialog)), (CLAN_DIALOG, typeof(ClanDialog)),
		(CHAT_DIALOG, typeof(Chat)), (CRAFT_INTRO_DIALOG, typeof(CraftIntroDialog)), (GIFT_CLAIM_DIALOG, typeof(GiftClaimDialog)), (EGG_TYPES_DIALOG, typeof(EggTypesDialog)),
		(ROULETTE_EGG_DIALOG, typeof(RouletteEggDialog)), (BOOST_INFO_DIALOG, typeof(BoostInfoDialog)), (SPECIAL_OFFER_DIALOG, typeof(SpecialOfferDialog)),
		(BIRD_LIST_DIALOG, typeof(BirdListDialog)), (ELIXIR_CRAFT_DIALOG, typeof(ElixirCraftDialog)), (ELIXIR_INVENTORY_DIALOG, typeof(ElixirInventoryDialog)),
		(ELIXIR_CLAIM_DIALOG, typeof(ElixirClaimDialog)), (NEWS_DIALOG, typeof(NewsDialog)), (ELIXIR_INFO_DIALOG, typeof(ElixirInfoDialog)),
		(SUPPORT_DIALOG, typeof(SupportDialog)), (RATE_DIALOG, typeof(RateDialog))
	};

	// The scene's main camera: an object named "Camera", tagged MainCamera, carrying a Camera.
	static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		return camera;
	}
}
