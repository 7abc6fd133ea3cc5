using UnityEngine;
using System.Collections;
using creature;
using data;
using manager;
using util;

/// <summary>
/// The card of a fish of the player's tank, opened by touching the fish in the fish mode: its
/// name, gender, age, happiness and hunger, the time until it grows up or may breed again, and
/// what can be done with it (grow at once, rename, sell, move to the inventory or another tank).
/// </summary>
public class BirdDialog : Dialog
{
	public UILabel birdName;
	public UISprite birdSexSprite;
	public UILabel ageLbl;
	public UISlider happyProgressBar;
	public UISlider hungerProgressBar;
	public UILabel timerLbl;
	public UIButton growBtn;
	public UILabel growPriceLbl;
	public UILabel sellPriceLbl;
	public UIButton renameBtn;
	public UIButton sellBtn;
	public UIButton moveBtn;
	public UIButton closeBtn;

	private GameScene gameScene;
	private BirdController birdController;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (growBtn.onClick, Grow);
		EventDelegate.Add (renameBtn.onClick, Rename);
		EventDelegate.Add (sellBtn.onClick, Sell);
		EventDelegate.Add (moveBtn.onClick, Move);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// Opens the card beside the fish, on the side nearer the middle of the tank.
	/// </summary>
	public void Show (FishAI fishAI)
	{
		base.Show ();
		UpdateData (fishAI.GetComponent<BirdController> ());

		Vector2 birdPosition = fishAI.transform.position;
		birdPosition.x += birdController.getX () < 0 ? 1.5f : -1.5f;
		Vector2 viewportPosition = Camera.main.WorldToViewportPoint (birdPosition);
		transform.position = InputController.GetInstance ().uiCamera.ViewportToWorldPoint (viewportPosition);
	}

	/// <summary>
	/// Shows the fish's data, as it is now.
	/// </summary>
	public void UpdateData (BirdController birdController)
	{
		this.birdController = birdController;
		BirdData birdData = birdController.birdData;
		birdName.text = birdData.name;
		birdSexSprite.spriteName = birdData.gender == BirdData.male ? FriendsBirdDialog.MALE_SPRITE : FriendsBirdDialog.FEMALE_SPRITE;
		ageLbl.text = birdData.getAgeAsString ();
		happyProgressBar.value = birdData.happy / birdData.maxValue;
		hungerProgressBar.value = birdData.hunger / birdData.maxValue;
		sellPriceLbl.text = birdData.sellPriceCoins.ToString ();
		UpdateTimer ();
		UpdateGrow ();
	}

	/// <summary>
	/// A grown fish that has just bred shows the time until it may breed again.
	/// </summary>
	public void UpdateTimer ()
	{
		BirdData birdData = birdController.birdData;
		if (birdData.age != BirdData.adult) {
			return;
		}
		timerLbl.text = birdData.canBreed ? string.Empty
			: string.Format (StringsConstants.NEXT_BREED_DIALOG_TEXT, Util.convertTimeInSecondsToString (birdData.updateBreedTimeMillis / 1000));
	}

	/// <summary>
	/// A young fish shows the time until it grows up and what growing it now costs.
	/// </summary>
	public void UpdateGrow ()
	{
		BirdData birdData = birdController.birdData;
		growBtn.gameObject.SetActive (birdData.age == BirdData.teenage);
		if (birdData.age != BirdData.teenage) {
			return;
		}
		timerLbl.text = string.Format (StringsConstants.GROWS_DIALOG_TEXT, Util.convertTimeInSecondsToString (birdData.ageChangeTimeSeconds));
		int price = Util.CalculateInstantGrowFeather (birdData.ageChangeTimeSeconds, true);
		growPriceLbl.text = price > 0 ? price.ToString () : StringsConstants.FREE;
	}

	/// <summary>
	/// Grows the young fish at once, for seastars by the time left; with too few the seastar
	/// shop opens (or, where payment is off, a toast tells so).
	/// </summary>
	public void Grow ()
	{
		BirdController bc = birdController;
		int price = Util.CalculateInstantGrowFeather (bc.birdData.ageChangeTimeSeconds, true);
		if (DataManager.GetInstanse ().userData.feather < price) {
			if (DataManager.GetInstanse ().userData.configData.disablePayment) {
				Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
			} else {
				Hide ();
				gameScene.buyFeathersDialog.Show ();
			}
		} else if (price == 0) {
			GrowNow (bc, price);
		} else {
			DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.INSTANT_GROW_CONFIRM, price), StringsConstants.ok, StringsConstants.cancel, false,
				() => {
					DialogManager.GetInstance ().HideAlertDialog ();
					GrowNow (bc, price);
				}, DialogManager.GetInstance ().HideAlertDialog);
		}
	}

	private void GrowNow (BirdController bc, int price)
	{
		gameScene.instantGrowCount++;
		// The card, while open, is updated by ChangeBirdAge.
		gameScene.ChangeBirdAge (bc, BirdData.adult);
		ActionManager.getInstanse ().instantGrowFeather += price;
		ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_INSTANT_GROW, price);
		Util.ShowToastMassage (StringsConstants.INSTANT_GROW, Color.white, Constants.TOAST_TIME);
		gameScene.callSyncCage ();
		Util.SendSpeedupEvent (gameScene, "Grow", price);
	}

	public void Rename ()
	{
		Hide ();
		DialogManager.GetInstance ().ShowBirdRenameDialog (birdController.getGameObject ());
	}

	/// <summary>
	/// Sells a grown fish for its coins, after the player agrees.
	/// </summary>
	public void Sell ()
	{
		BirdData birdData = birdController.birdData;
		if (birdData.age == BirdData.teenage) {
			Util.ShowToastMassage (StringsConstants.CANT_SELL_TEEN, Color.white, Constants.TOAST_TIME);
			return;
		}
		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.sellBirdMessage, birdData.name, birdData.sellPriceCoins), StringsConstants.SELL_BUTTON, StringsConstants.cancel, false,
			() => {
				DialogManager.GetInstance ().HideAlertDialog ();
				Hide ();
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += (jsonObject) => {
					gameScene.RunOnMainThread (() => SellBirdComplete (birdData, (IDictionary)jsonObject));
				};
				HttpClientManager.getInstance ().SellBird (birdData.userBirdId, requestObject);
			}, DialogManager.GetInstance ().HideAlertDialog);
	}

	private void SellBirdComplete (BirdData birdData, IDictionary json)
	{
		if (!Util.OptString (json, "status", string.Empty).Equals ("ok")) {
			DialogManager.GetInstance ().HideLoadingScreen ();
			Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
			return;
		}
		ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_SELL_BIRD, birdData, true);
		// Takes the fish out of the tank and closes the loading screen.
		gameScene.RemoveBirdById (birdData.userBirdId);
		Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
	}

	/// <summary>
	/// A grown fish goes to the inventory or to another of the player's tanks.
	/// </summary>
	public void Move ()
	{
		if (birdController.birdData.age == BirdData.teenage) {
			Util.ShowToastMassage (StringsConstants.CANT_MOVE_TEEN, Color.white, Constants.TOAST_TIME);
			return;
		}
		DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.MOVE_BIRD, StringsConstants.INVENTORY, StringsConstants.OTHER_CAGE, true,
			MoveToInventory, MoveToOtherCage, null, true);
	}

	public void MoveToInventory ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		if (InventoryManager.GetInstance ().GetInventoryCreatureList ().Count >= DataManager.GetInstanse ().userData.userInventoryBirdsLimit) {
			Util.ShowToastMassage (StringsConstants.INVENTORY_LIMITATION, Color.white, Constants.TOAST_TIME);
			return;
		}
		Hide ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		// Closes the loading screen and takes the fish out of the tank when the server agrees.
		InventoryManager.GetInstance ().addCreatureToInventory (birdController.birdData);
	}

	public void MoveToOtherCage ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		Hide ();
		gameScene.cagesSwitchDialogScript.Show ();
		gameScene.cagesSwitchDialogScript.InitSwitchCageView (DataManager.GetInstanse ().userData.cages,
			DataManager.GetInstanse ().GetUserCurCage ().index,
			birdController.birdData.userBirdId,
			DataManager.GetInstanse ().userData.configData.cagesConfig.Count, true, false);
	}
}
