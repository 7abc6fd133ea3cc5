using UnityEngine;
using System.Collections.Generic;
using creature;
using data;
using manager;
using util;

/// <summary>
/// The list of the fish and eggs in the player's tank shown now (the fish button): each row with
/// the name, gender and the time until it hatches, grows up or may breed again; touching a fish
/// opens its card. Above the list, the count of males and females and, while a video can be
/// watched, the free seastars button.
/// </summary>
public class BirdListDialog : Dialog
{
	public UIGrid grid;
	public GameObject birdItemPrefab;
	public UILabel maleCountLbl;
	public UILabel femaleCountLbl;
	public GameObject noBirdsLabel;
	public UIButton getFreeSeastarBtn;
	public UIButton closeBtn;

	/// <summary>
	/// One row of the list and its widgets (children of the row prefab).
	/// </summary>
	private class BirdListItem
	{
		public BirdController birdController;
		public GameObject gameObject;
		public UILabel name;
		public UISprite sex;
		public UILabel timerTitle;
		public UILabel timer;
	}

	private List<BirdListItem> items = new List<BirdListItem> ();
	private GameScene gameScene;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (closeBtn.onClick, Hide);
		// Does what the main view's free seastars button does.
		EventDelegate.Add (getFreeSeastarBtn.onClick, () => EventDelegate.Execute (gameScene.getFreeSeastarBtn.onClick));
	}

	/// <summary>
	/// The list is built anew on opening, so it shows the tank as it is now.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		UpdateObjects ();
		SetGenderCount ();
		SetNoBirdsLabel ();
		CheckAddExists ();
		grid.Reposition ();
	}

	/// <summary>
	/// Builds the list anew from the fish in the tank.
	/// </summary>
	public void UpdateObjects ()
	{
		while (items.Count > 0) {
			RemoveBirdListItem (items [0].birdController);
		}
		IList<BirdController> birds = DataManager.GetInstanse ().birdObjects;
		for (int i = 0; i < birds.Count; i++) {
			CreateBirdListItem (birds [i]);
		}
	}

	public void CreateBirdListItem (BirdController birdController)
	{
		BirdListItem item = new BirdListItem ();
		item.birdController = birdController;
		item.gameObject = NGUITools.AddChild (grid.gameObject, birdItemPrefab);
		item.name = item.gameObject.transform.Find ("Name").GetComponent<UILabel> ();
		item.sex = item.gameObject.transform.Find ("Sex").GetComponent<UISprite> ();
		item.timerTitle = item.gameObject.transform.Find ("TimerTitle").GetComponent<UILabel> ();
		item.timer = item.gameObject.transform.Find ("Timer").GetComponent<UILabel> ();
		EventDelegate.Add (item.gameObject.GetComponent<UIButton> ().onClick, () => ShowBirdDialog (item));
		items.Add (item);
		UpdateItem (item);
		grid.Reposition ();
		SetGenderCount ();
		SetNoBirdsLabel ();
	}

	public void RemoveBirdListItem (BirdController birdController)
	{
		BirdListItem item = FindItem (birdController);
		if (item == null) {
			return;
		}
		items.Remove (item);
		NGUITools.Destroy (item.gameObject);
		grid.Reposition ();
	}

	/// <summary>
	/// The fish has grown up: its row shows the breed time instead of the growing time.
	/// </summary>
	public void ChangeItemAge (BirdController birdController)
	{
		BirdListItem item = FindItem (birdController);
		if (item != null) {
			UpdateItem (item);
		}
		SetGenderCount ();
	}

	/// <summary>
	/// Every second while open: the breed times of the grown fish.
	/// </summary>
	public void UpdateBirdListTimer ()
	{
		for (int i = 0; i < items.Count; i++) {
			if (items [i].birdController.birdData.age == BirdData.adult) {
				UpdateItem (items [i]);
			}
		}
	}

	/// <summary>
	/// Every second while open: the hatch and growing times of the eggs and young fish.
	/// </summary>
	public void UpdateGrow ()
	{
		for (int i = 0; i < items.Count; i++) {
			if (items [i].birdController.birdData.age != BirdData.adult) {
				UpdateItem (items [i]);
			}
		}
	}

	/// <summary>
	/// The free seastars button is there only while a video can be watched.
	/// </summary>
	public void CheckAddExists ()
	{
		getFreeSeastarBtn.gameObject.SetActive (AdvertManager.GetInstance ().AdExists ());
	}

	/// <summary>
	/// The count of the male and of the female fish (eggs not counted).
	/// </summary>
	public void SetGenderCount ()
	{
		int males = 0;
		int females = 0;
		for (int i = 0; i < items.Count; i++) {
			BirdData birdData = items [i].birdController.birdData;
			if (birdData.age == BirdData.egg) {
				continue;
			}
			if (birdData.gender == BirdData.male) {
				males++;
			} else {
				females++;
			}
		}
		maleCountLbl.text = males.ToString ();
		femaleCountLbl.text = females.ToString ();
	}

	public void SetNoBirdsLabel ()
	{
		noBirdsLabel.SetActive (items.Count == 0);
	}

	private BirdListItem FindItem (BirdController birdController)
	{
		for (int i = 0; i < items.Count; i++) {
			if (items [i].birdController.birdData.userBirdId.Equals (birdController.birdData.userBirdId)) {
				return items [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Shows the fish's name and gender, and for an egg or a young fish the time until it
	/// hatches or grows up, for a grown fish that has bred the time until it may breed again.
	/// </summary>
	private void UpdateItem (BirdListItem item)
	{
		BirdData birdData = item.birdController.birdData;
		item.name.text = birdData.name;
		item.sex.spriteName = birdData.gender == BirdData.male ? FriendsBirdDialog.MALE_SPRITE : FriendsBirdDialog.FEMALE_SPRITE;
		if (birdData.age != BirdData.adult) {
			item.timerTitle.text = StringsConstants.GROWS_TEXT;
			item.timer.text = Util.convertTimeInSecondsToString (birdData.ageChangeTimeSeconds);
		} else if (!birdData.canBreed) {
			item.timerTitle.text = StringsConstants.NEXT_BREED_TEXT;
			item.timer.text = Util.convertTimeInSecondsToString (birdData.updateBreedTimeMillis / 1000);
		} else {
			item.timerTitle.text = string.Empty;
			item.timer.text = string.Empty;
		}
	}

	/// <summary>
	/// A grown or young fish opens its card; an egg has none.
	/// </summary>
	private void ShowBirdDialog (BirdListItem item)
	{
		FishAI fishAI = item.birdController.getGameObject ().GetComponent<FishAI> ();
		if (fishAI == null || item.birdController.birdData.age == BirdData.egg) {
			return;
		}
		Hide ();
		DialogManager.GetInstance ().ShowBirdDialog (fishAI);
	}
}
