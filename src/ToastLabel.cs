/*
 * Toast label that moves to the screen spot under a world object, and can refresh the coin,
 * experience and feather display before removing itself. Start caches the game scene, which
 * OnActionCompleted needs.
 */
using UnityEngine;
using manager;
using data;

public class ToastLabel :  MonoBehaviour {
	
	public UILabel label;
	
	GameScene gameScene;

	public UILabel longLabel;

	// Use this for initialization
	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void InitPosition(GameObject currontObject, float delay) {
		Vector2 currontObjPosition = new Vector2(currontObject.transform.position.x, currontObject.transform.position.y);
		
		// Converts the object's world position through the main camera into the viewport, then
		// into the UI camera's world space, so the toast lines up over the object.
		Vector2 viewportPos = Camera.main.WorldToViewportPoint(currontObjPosition);
		Vector2 mainPosition = InputController.GetInstance().uiCamera.ViewportToWorldPoint(viewportPos);
		iTween.MoveTo(this.gameObject, iTween.Hash("x", mainPosition.x, "y", mainPosition.y, "delay", delay, "oncomplete", "TweenComplete", "time", 0.5f));
		}
	
	public void OnActionCompleted() {
		UserData user = DataManager.GetInstanse().userData;
		int currLevel = user.level;
		// The current level's XP threshold and the previous level's are both read, so the level
		// must be at least 1 and less than the table length. For level 3, entries 3 and 2 are
		// used.
		int currXP = user.configData.leveling[user.level];
		int prevXP = user.configData.leveling[user.level-1];
		
		gameScene.coinsLabel.text = DataManager.GetInstanse().userData.coin.ToString();
		gameScene.setExp(user.experience, currXP, prevXP, currLevel);
		gameScene.SetFeathers(DataManager.GetInstanse().userData.feather);

		Destroy(this.gameObject);
	}
	

	public void OnToastComleted() {
		Destroy(this.gameObject);
	}
	
	

}
