/*
 * Tutorial dialog with six fixed cards laid out in a row; the user pages through them by sliding
 * their shared parent. Show records whether this is the first viewing. Hide may then open the gift
 * dialog and, once, animate the goal button.
 */
using UnityEngine;
using manager;
using util;

public class TutorialDialog : Dialog {
	private static readonly int itemsCount = 6;
	
	public GameObject tutorialObjects;
	public GameObject[] tutorialItems;

	
	float itemWidth;

	bool isFirstTime = false;

	
	public void Start () {
		// The width of one third of the screen, measured in world units, is the distance between
		// cards and the size of each slide.
		Vector2 itemSize = Util.GetWorldPositionOnPlane(new Vector2(Screen.width / 3, Screen.height / 3), 0)  - 
						   Util.GetWorldPositionOnPlane(Vector2.zero, 0);
		
		itemWidth = itemSize.x;

		
		// Each card goes one step right of the card before it. This needs at least six items, with
		// item 0 already placed.
		for (int i = 1; i < itemsCount; i++) {			
			tutorialItems[i].transform.position = new Vector2(tutorialItems[i - 1].transform.position.x + itemWidth,
			                                                  tutorialItems[i - 1].transform.position.y);
		}
	}
	
	public void Show(bool isFirstTime = false) {
		base.Show();
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		this.isFirstTime = isFirstTime;
	}

	public void MoveRight () {
		// Moves the row left, which brings the next card into view; nothing stops the row past its
		// ends.
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", -itemWidth, "time", 0.4f));
	}
	
	public void MoveLeft () {
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", itemWidth, "time", 0.4f));
	}
	
	public void CloseDialog () {
		Hide();
	}


	public override void Hide() {
		base.Hide();

		if (!DataManager.GetInstanse().userData.hasGiftBox) {
			Camera.main.GetComponent<GameScene>().giftContentDialogScript.Show();
		}
		
		// The flag is cleared so the goal button animates only on the first close after a
		// first-time Show.
		if (isFirstTime) {
			Camera.main.GetComponent<GameScene>().AnimateGoalBtn();
			isFirstTime = false;
		}
	}

	public override void TweenDialog() {
	}
}
