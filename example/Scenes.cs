// The host's part (what Unity's scene files would hold): the two scenes of the game, built by registered builders.
using UnityEngine;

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
			// The news button's dot is off in the scene until a news is unread (GameScene shows it, NewsDialog hides it).
			GameScene scene = camera.AddComponent<GameScene>();
			scene.newsInfoBg = new GameObject("News Info Bg").AddComponent<UISprite>();
			scene.newsInfoBg.gameObject.SetActive(false);
			camera.AddComponent<InputController>();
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
		});
	}

	// The scene's main camera: an object named "Camera", tagged MainCamera, carrying a Camera.
	static GameObject MainCamera()
	{
		GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		return camera;
	}
}
