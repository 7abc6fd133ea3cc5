/*
 * Shows a popup about a tapped bird. Show takes the bird's controller from the FishAI, fills in
 * the gender icon, the name, and the happiness and hunger bars as fractions of maxValue, and tints
 * the background by age and gender. It then places the popup beside the bird on the side given by
 * its x position and pauses the bird's AI. Finally it converts that spot from the main camera's
 * space into UI camera space through viewport coordinates.
 */
using UnityEngine;

public class FriendsBirdDialog : Dialog
{
	public UILabel birdName;
	public UISprite birdSexSprite;
	public UISprite background;
	public UISprite leftArrow;
	public UISprite rightArrow;
	public UISlider happyProgressBar;
	public UISlider hungerProgressBar;
	public creature.BirdController birdController;
	private GameScene gameScene;
	public Camera uiCamera;
	public static readonly string MALE_SPRITE = "boy";
	public static readonly string FEMALE_SPRITE = "girl";
	private Vector3 screenPosition;
	public UISprite bgOverSprite;
	private Color maleColor = new Color32(107, 218, 255, 255);
	private Color femaleColor = new Color32(255, 69, 173, 255);
	private Color teenColor = new Color32(240, 189, 125, 255);

	public void Show(FishAI fishAI)
	{
		base.Show ();
		birdController = fishAI.spineBird;
		gameScene = Camera.main.GetComponent<GameScene>();
	
	
		leftArrow.enabled = true;
		rightArrow.enabled = true;
		setSex (birdController);
		// UISlider values run from 0 to 1, so each stat is divided by maxValue.
		setHappyness (birdController.birdData.happy / birdController.birdData.maxValue);
		setHunger (birdController.birdData.hunger / birdController.birdData.maxValue);
		setBackground (birdController.birdData);

			
		birdName.text = birdController.birdData.name;
       

		Vector2 birdPosition = new Vector2 (fishAI.transform.position.x, fishAI.transform.position.y);
		// A bird left of x = 0 gets the popup 1.5 units to its right with the right arrow hidden;
		// otherwise the popup goes 1.5 units to its left with the left arrow hidden.
		if (birdController.getX () < 0) {
			birdPosition = new Vector2 (birdPosition.x + 1.5f, birdPosition.y);
			rightArrow.enabled = false;
		} else {
			birdPosition = new Vector2 (birdPosition.x - 1.5f, birdPosition.y);
			leftArrow.enabled = false;
		}

		// If the point's y plus the background's height would exceed Screen.height, y is pulled
		// down to Screen.height minus that height.
		if (birdPosition.y + background.height > Screen.height) {
			birdPosition = new Vector2 (birdPosition.x, Screen.height - background.height);
		}

		birdController.birdObject.GetComponent<creature.BirdAI>().pauseAI();
		// Viewport coordinates carry the point between cameras: a point at the centre of the main
		// camera's viewport lands at the centre of the UI camera's viewport.
		Vector2 viewportPosition = Camera.main.WorldToViewportPoint(birdPosition);
		Vector2 worldPosition = InputController.GetInstance().uiCamera.ViewportToWorldPoint(viewportPosition);
		gameScene.friendsBirdDialogScript.transform.position = worldPosition;
	}

	void Start()
	{
	}

	private void setSex(creature.BirdController birdController){
		if (birdController.birdData.gender == data.BirdData.male) {
			birdSexSprite.spriteName = MALE_SPRITE;
		} else {
			birdSexSprite.spriteName = FEMALE_SPRITE;
		}
	}

	private void setHappyness(float persent){
		happyProgressBar.value = persent;
	}

	private void setHunger(float persent){
		hungerProgressBar.value = persent;
	}

	private void setBackground(data.BirdData birdData) {
		// Teenage age takes priority over gender for the tint.
		if (birdData.age == data.BirdData.teenage) {
			bgOverSprite.color = teenColor;
		} else if (birdData.gender == data.BirdData.male) {
			bgOverSprite.color = maleColor;
		} else {
			bgOverSprite.color = femaleColor;
		}
	}
}
