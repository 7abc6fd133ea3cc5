/*
 * Turns world touches passed in by InputController into actions for the current GameScene mode:
 * cleaning particles and sound, adding food, or startling creatures on the main menu. Down, drag
 * and up must come in that order for the clean sound loop to start and stop.
 */
using UnityEngine;

public class ScreenController : MonoBehaviour {
	AudioSource cleanSound;

	GameScene gameScene;

	readonly float topY = 1.73f;

	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
		cleanSound = gameScene.cleanSoundSource;
	}

	public void ScreenTouchDown(Vector2 touchPosition)
	{
		// An open selector is closed and the previous mode restored first, so the tap acts in that
		// mode.
		if (gameScene.isSelectorOpen) {
			GameScene.gameMode = gameScene.prevGameMode;
			gameScene.CloseRightSelector();
		}
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			gameScene.CreateCleanParticles(touchPosition);
			cleanSound.loop = false;
		}else if (GameScene.gameMode==GameScene.GameMode.game_mode_feeding)
		{
			gameScene.AddFood(touchPosition);
		}else if (GameScene.gameMode==GameScene.GameMode.game_mode_main_menu)
		{
			// Panic swim runs only when the y of the point from GetWorldPositionOnPlane with 0 is
			// below topY (1.73); the touch particles show either way.
			if (util.Util.GetWorldPositionOnPlane(touchPosition, 0f).y < topY)
			{
				gameScene.PanicSwim(touchPosition);
			}
			gameScene.ShowTouchScreenParticles(touchPosition);
		}
		if (gameScene.isSelectorOpen) {
			gameScene.CloseRightSelector ();
		}
	}

	public void ScreenTouch(Vector2 touchPosition)
	{
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			cleanSound.loop = true;
			gameScene.UpdateCleanParticles(touchPosition);
			if(!cleanSound.isPlaying)
			{
				SoundManager.getInstance().playSound("clean", cleanSound);
			}
		}
	}

	public void ScreenTouchUp(Vector2 touchPosition)
	{
		if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
		{
			// Turning looping off lets the playing clip end instead of repeating.
			cleanSound.loop = false;
			gameScene.RemoveCleanParticles();
		}
	}

    void OnLongTouch(InputController.InputData inputData)
    {
        inputData.ForwardToDescedants = true;
    }
}
