// The host's part (what Unity's scene files would hold): the two scenes of the game, built by registered builders.
using UnityEngine;

public static class Scenes
{
	/// <summary>Registers scene 0 (the loading scene) and scene 1 ("GameScene") with the engine.</summary>
	public static void Register()
	{
		Engine.RegisterScene(0, "LoadingScene", () => MainCamera().AddComponent<LoadingScene>());
		Engine.RegisterScene(1, "GameScene", () =>
		{
			GameObject camera = MainCamera();
			camera.AddComponent<AudioSource>(); // the click sound source, read by Camera.main.GetComponent<AudioSource>()
			camera.AddComponent<GameScene>();
			camera.AddComponent<InputController>();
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
