/*
 * Shows a pop-up over an egg fish with the time left until it hatches, and offers an instant hatch
 * for feathers. Each Show overload runs the base Show, stores the egg's BirdController and places
 * the dialog above the egg. UpdateTimer then fills the labels and rewires the button. The button
 * handler calls Hatch, opens the feather shop, or shows a toast when payment is disabled. Hatch
 * sets the bird's age to teenage on the main thread and records the spend.
 */
using UnityEngine;
using creature;
using manager;
using util;
using data;
using com.zenvelin.photon.ExitGames.Client.Photon;

public class EggDialog : Dialog
{
	private BirdController birdController;

	private Camera uiCamera;

	private GameScene gameScene;

	public UILabel hatchTime;

	public UILabel instantHatchLabel;

	public UILabel instantHatchFreeLabel;

	public UILabel instantHatchPriceLabel;

	public UIButton instantHatchButton;

	public void Show (EggBirdAI eggBirdAI)
	{
		// base.Show runs first so the dialog is active before it is placed and filled.
		base.Show ();

		birdController = eggBirdAI.birdController;

		gameScene = Camera.main.GetComponent<GameScene> ();

		InitEggBirdDialog (eggBirdAI);
	}

	public void Show (SpineEggBird spineEgg)
	{
		base.Show ();
		
		birdController = spineEgg.birdController;
		
		gameScene = Camera.main.GetComponent<GameScene> ();
		
		InitEggBirdDialog (spineEgg);
	}
	
	public void InitEggBirdDialog (EggBirdAI eggBirdAI)
	{
		// Takes a point one world unit above the egg and converts it to screen space.
		// Util.GetWorldPositionOnPlane projects it onto the z = 0 plane, and the result goes
		// through the main camera's viewport into the UI camera's world space.
		Vector3 point = Camera.main.WorldToScreenPoint (new Vector3 (eggBirdAI.transform.position.x, eggBirdAI.transform.position.y + 1f, eggBirdAI.transform.position.z));
		
		point = Util.GetWorldPositionOnPlane (point, 0);

		Vector2 pointToUI = Camera.main.WorldToViewportPoint (point);

		Vector2 dialogEggPosition = InputController.GetInstance ().uiCamera.ViewportToWorldPoint (pointToUI);

		// Moves the object of gameScene.eggDialogScript, not necessarily this component.
		gameScene.eggDialogScript.transform.position = dialogEggPosition;

		UpdateTimer ();
	}

	public void InitEggBirdDialog (SpineEggBird spineEgg)
	{
		Vector3 point = Camera.main.WorldToScreenPoint (new Vector3 (spineEgg.transform.position.x, spineEgg.transform.position.y + 1f, spineEgg.transform.position.z));
		
		point = Util.GetWorldPositionOnPlane (point, 0);
		
		Vector2 pointToUI = Camera.main.WorldToViewportPoint (point);
		
		Vector2 dialogEggPosition = InputController.GetInstance ().uiCamera.ViewportToWorldPoint (pointToUI);
		
		gameScene.eggDialogScript.transform.position = dialogEggPosition;
		
		UpdateTimer ();
	}
	
	public void Hatch (int instantGrowFeather)
	{
		// Any open alert dialog is closed before the hatch runs.
		if (DialogManager.GetInstance ().alertDialog != null) {
			DialogManager.GetInstance ().HideAlertDialog ();
		}

		gameScene.RunOnMainThread (() => {

			try {

				Hide ();
				
				gameScene.instantGrowCount++;
	
				gameScene.ChangeBirdAge (birdController, BirdData.teenage);
				
				// Adds the feather price to ActionManager.eggHatchFeather before the
				// ACTION_INSTANT_GROW action is recorded with the same amount.
				ActionManager.getInstanse ().eggHatchFeather += instantGrowFeather;
				
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_INSTANT_GROW, instantGrowFeather);
			
				Util.ShowToastMassage (StringsConstants.HATCH_SUCCESSFUL, Color.white, Constants.TOAST_TIME);
				
				gameScene.callSyncCage ();
				
				Util.SendSpeedupEvent (gameScene, "Hatch", instantGrowFeather);
			
			} catch (System.Exception e) {
			
				// Errors are logged and sent through HttpClientManager.SendLog, not rethrown.
				Debug.Log (e.Message);
				Debug.Log (e.StackTrace);

				HttpClientManager.getInstance().SendLog(e);
			}

		});
	}

	public void UpdateTimer ()
	{
		hatchTime.text = string.Empty + Util.convertTimeInSecondsToString (birdController.birdData.ageChangeTimeSeconds);

		// The price comes from the remaining seconds. A positive price shows the paid label and
		// blue sprites; zero or less shows the free label and green sprites.
		int instantGrowFeather = Util.CalculateInstantGrowFeather (birdController.birdData.ageChangeTimeSeconds, true);

		if (instantGrowFeather > 0) {
		
			instantHatchFreeLabel.gameObject.SetActive (false);
			instantHatchLabel.gameObject.SetActive (true);
			
			instantHatchPriceLabel.text = string.Empty + instantGrowFeather;
			
			instantHatchButton.normalSprite = "egg_speedup_blue";
			instantHatchButton.pressedSprite = "egg_speedup_blue_pressed";
		} else {
		
			instantHatchFreeLabel.gameObject.SetActive (true);
			instantHatchLabel.gameObject.SetActive (false);
			
			instantHatchButton.normalSprite = "egg_speedup_green";
			instantHatchButton.pressedSprite = "egg_speedup_green_pressed";
		}

		// Clearing first keeps repeated UpdateTimer calls from stacking handlers; the new handler
		// keeps the price computed in this call.
		instantHatchButton.onClick.Clear ();
		EventDelegate.Add (instantHatchButton.onClick, () => {
		
			// With enough feathers the hatch runs at the captured price. Otherwise a toast is
			// shown when payment is disabled, or else the feather shop opens with UI touches
			// enabled and shop touches disabled.
			if (DataManager.GetInstanse ().userData.feather >= instantGrowFeather) {
				Hatch (instantGrowFeather);
			} else {
				if (DataManager.GetInstanse ().userData.configData.disablePayment) {
						
					Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
						
				} else {
				
					gameScene.buyFeathersDialog.Show ();
					gameScene.GetComponent<InputController> ().EnableUITouches ();
					
					gameScene.ShopDialogScript.DisableShopTouches ();
				}
			}
		});
	}
}
