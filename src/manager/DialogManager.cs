/*
 * Routes requests to show and hide the game's dialogs to the dialog components held by the
 * GameScene on the main camera. For the alert dialog it falls back to the LoadingScene's dialog
 * when no GameScene is found. GetInstance caches both scene components in static fields, so
 * callers should fetch the manager through it rather than keep a reference. The alert, gift-claim
 * and level-up dialogs clear their button click lists before adding the caller's callbacks, so
 * each show replaces the earlier handlers. Each loading-screen show turns off UI touches, and its
 * matching hide turns them back on and fires that screen's hide callback.
 */
using System.Collections ;
using System.Collections.Generic ;

using UnityEngine ;
using UnityEngine.SceneManagement ;
using DG.Tweening ;
using data ;
using item ;
using util ;
using creature ;

namespace manager
{
	public class DialogManager
	{
		/// <summary>
		/// Rebuilt by GetInstance whenever no GameScene is found, so it only lives as long as a
		/// scene that has one.
		/// </summary>
		static DialogManager instance ;

		static GameObject dialogPrefab ;
		static GameObject levelUpPrefab ;
		static GameObject screenShotPrefab ;
		/// <summary>
		/// Shared by every instance, and public, so other code can read or set the scene that all
		/// non-alert dialogs go through.
		/// </summary>
		public static GameScene gameScene ;
		static LoadingScene loadingScene ;
		/// <summary>
		/// Re-pointed on every ShowAlertDialog or ShowOkDialog call to the alert of whichever scene
		/// is active.
		/// </summary>
		public AlertDialog alertDialog ;

		DialogManager ()
		{
		}

		/// <summary>
		/// Looks up GameScene and LoadingScene on Camera.main only while the cached value compares
		/// null. Unity treats a destroyed component as null, so after a scene change the lookups
		/// run again.
		/// </summary>
		public static DialogManager GetInstance ()
		{
			if (gameScene == null) {
				gameScene = Camera.main.GetComponent<GameScene> ();
			}

			if (loadingScene == null) {
				loadingScene = Camera.main.GetComponent<LoadingScene> ();
			}

			// A new instance is made on each call while no GameScene exists. Any alertDialog set
			// on the old instance is dropped.
			if (instance == null || gameScene == null) {
				instance = new DialogManager ();
			}

			return instance ;
		}

		/// <summary>
		/// Clears only the instance; the cached scene components stay until they compare null.
		/// </summary>
		public static void ClearInstance ()
		{
			instance = null ;
		}

		/// <summary>
		/// Uses the game scene's alert if there is one, otherwise the loading scene's, and fills
		/// the title, description and OK text. Passing null for cancelLblText gives an OK-only
		/// dialog.
		/// </summary>
		public void ShowAlertDialog (string title, string description, string okLblText, string cancelLblText, bool isCloseBtnExists, EventDelegate.Callback okBtnClick, EventDelegate.Callback cancelBtnClick, Dialog.DialogAction onDialogClose = null, bool greenCancel = false)
		{
			if (gameScene != null) {
				alertDialog = gameScene.alertDialogScript;		
			} else {
				alertDialog = loadingScene.alertDialogScript;		
			}

			alertDialog.Reset ();

			if (onDialogClose != null) {
				alertDialog.onHide += onDialogClose;
			}

			alertDialog.setTitle (title);
			alertDialog.setDescription (description);
			alertDialog.setOkLabelText (okLblText);
		
			// All three click lists are emptied so callbacks from a previous alert can't fire for
			// this one.
			alertDialog.okButton.onClick.Clear ();
			alertDialog.cancelButton.onClick.Clear ();
			alertDialog.closeButton.onClick.Clear ();

			EventDelegate.Add (alertDialog.okButton.onClick, okBtnClick);

			if (cancelLblText != null) {
				alertDialog.setCancelLabelText (cancelLblText);
				EventDelegate.Add (alertDialog.cancelButton.onClick, cancelBtnClick);
			} else {
				// Without a cancel label, the cancel button is hidden and OK is moved to x = 0,
				// keeping its y, so it sits centred.
				alertDialog.cancelButton.gameObject.SetActive (false);
				alertDialog.okButton.transform.localPosition = new Vector2 (0.0f, alertDialog.okButton.transform.localPosition.y);
			}

			if (isCloseBtnExists) {
				alertDialog.closeButton.gameObject.SetActive (true);
				// The close button always goes through HideAlertDialog, which reads the game
				// scene's alert, not the loading scene's.
				EventDelegate.Add (alertDialog.closeButton.onClick, HideAlertDialog);
			} else {
				alertDialog.closeButton.gameObject.SetActive (false);
			} 

			alertDialog.Show ();

			// The green cancel look is applied only after Show.
			if (greenCancel) {
				alertDialog.ChangeToGreenCancel ();
			}
		}

		/// <summary>
		/// birdData supplies both the image and the coin sell price text. The buy button runs
		/// okBtnClick.
		/// </summary>
		public void ShowGiftClaimDialog (OptimalData birdData, string title, string description, EventDelegate.Callback okBtnClick, EventDelegate.Callback cancelBtnClick, Dialog.DialogAction onDialogClose = null)
		{
			GiftClaimDialog dialog = gameScene.giftClaimDialog;
            
			// Unlike ShowAlertDialog, nothing is reset first here; the handler is added onto
			// whatever onHide already holds.
			if (onDialogClose != null) {
				dialog.onHide += onDialogClose;
			}

			dialog.setTitle (title);
			dialog.setDescription (description);
			dialog.SetImage (birdData);
		
			dialog.buyBtn.onClick.Clear ();
			dialog.cancelBtn.onClick.Clear ();

			dialog.setSellPrice (birdData.sellPriceCoins.ToString ());

			EventDelegate.Add (dialog.buyBtn.onClick, okBtnClick);
			EventDelegate.Add (dialog.cancelBtn.onClick, cancelBtnClick);

			dialog.Show ();
		}

		public void HideGiftClaimDialog ()
		{
			gameScene.giftClaimDialog.Hide ();
		}

		/// <summary>
		/// Opens only when the alert isn't already flagged modal, then sets the flag. While
		/// modalDialog stays true, later calls leave the first message on screen.
		/// </summary>
		public void ShowOkDialog (string title, string description, string okLblText, EventDelegate.Callback okBtnClick, Dialog.DialogAction onHide = null)
		{
			if (gameScene != null) {
				alertDialog = gameScene.alertDialogScript;		
			} else {
				alertDialog = loadingScene.alertDialogScript;		
			}

			if (!alertDialog.modalDialog) {
				ShowAlertDialog (title, description, okLblText, null, false, okBtnClick, null, onHide);
			}

			alertDialog.modalDialog = true;
		}

		/// <summary>
		/// Always hides the game scene's alert, even when the loading scene's alert was the one
		/// shown.
		/// </summary>
		public void HideAlertDialog ()
		{
			gameScene.alertDialogScript.Hide ();
		}

		public void ShowLevelUpDialog (string title, string description, string level, string okLblText, EventDelegate.Callback okBtnClick)
		{
			var levelUpDialog = gameScene.levelUpDialogScript;

			levelUpDialog.setTitle (title);
			levelUpDialog.setDescription (description);
			levelUpDialog.setLevel (level);
			levelUpDialog.setOkLabelText (okLblText);

			levelUpDialog.okButton.onClick.Clear ();

			EventDelegate.Add (levelUpDialog.okButton.onClick, okBtnClick);

			levelUpDialog.Show ();
		}

		/// <summary>
		/// Shows only when the user may rate and the shown count is below DIALOG_MUST_SHOW_COUNT.
		/// The count is raised after each show, so if the limit were 3, the fourth call would do
		/// nothing.
		/// </summary>
		public void ShowRateDialogImmediate ()
		{
			if (DataManager.GetInstanse ().userData.appRateState == Constants.APP_CAN_RATE && gameScene.rateDialogScript.GetRateDialogShowedCount () < RateDialog.DIALOG_MUST_SHOW_COUNT) {
				gameScene.rateDialogScript.Show ();
				gameScene.rateDialogScript.IncrementShowedCount ();
			}
		}

		public void ShowSupportDialog (int rating = 0)
		{
			// Show runs before Init, so the rating (0 by default) is applied to an already visible
			// dialog.
			gameScene.supportDialog.Show ();
			gameScene.supportDialog.Init (rating);
		}

		public void HideSupportDialog ()
		{
			gameScene.supportDialog.Hide ();
		}

		public void ShowBirdDialog (FishAI fishAI)
		{
			// Bird and egg dialogs only open or close in the own tank view; in other modes these
			// calls do nothing.
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				gameScene.birdDialogScript.Show (fishAI);
			}
		}

		public void HideBirdDialog ()
		{
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				gameScene.birdDialogScript.Hide ();
			}
		}

		public void ShowEggDialog (EggBirdAI eggBirdAI)
		{
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				gameScene.eggDialogScript.Show (eggBirdAI);
			}
		}

		/// <summary>
		/// Opens the same egg dialog as ShowEggDialog, with a SpineEggBird in place of an
		/// EggBirdAI.
		/// </summary>
		public void ShowSpineEggDialog (SpineEggBird eggBirdAI)
		{
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				gameScene.eggDialogScript.Show (eggBirdAI);
			}
		}

		public void HideEggDialog ()
		{
			if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
				gameScene.eggDialogScript.Hide ();
			}
		}

		public void HideLevelUp ()
		{
			gameScene.levelUpDialogScript.Hide ();
		}

		/// <summary>
		/// Turns UI touches off until HideLoadingScreen runs, so each show needs its matching hide.
		/// </summary>
		public void ShowLoadingScreen ()
		{
			gameScene.loadingDialog.gameObject.SetActive (true);
			gameScene.loadingDialog.isOpen = true;
			gameScene.GetComponent<InputController> ().DisableUITouches ();
		}

		public void HideLoadingScreen ()
		{
			gameScene.loadingDialog.gameObject.SetActive (false);
			gameScene.loadingDialog.isOpen = false;
			gameScene.GetComponent<InputController> ().EnableUITouches ();
			// The hide callback fires only after touches are back on.
			gameScene.loadingDialog.onLoadingHide ();
		}

		/// <summary>
		/// Works like ShowLoadingScreen on the black loading dialog, and must be paired with
		/// HideLoadingBlackScreen.
		/// </summary>
		public void ShowLoadingBlackScreen ()
		{
			gameScene.loadingBlackDialog.gameObject.SetActive (true);
			gameScene.loadingBlackDialog.isOpen = true;
			gameScene.GetComponent<InputController> ().DisableUITouches ();
		}

		public void HideLoadingBlackScreen ()
		{
			gameScene.loadingBlackDialog.gameObject.SetActive (false);
			gameScene.loadingBlackDialog.isOpen = false;
			gameScene.GetComponent<InputController> ().EnableUITouches ();
			gameScene.loadingBlackDialog.onLoadingBlackHide ();
		}

		public void ShowItemPropertiesDialog (ItemController itemController)
		{
			// Passes the scene along so the properties dialog can reach it.
			gameScene.itemPropertiesDialogScript.Show (itemController, gameScene);
		}

		public void HideItemPropertiesDialog ()
		{
			gameScene.itemPropertiesDialogScript.Hide ();
		}

		public void ShowBirdRenameDialog (GameObject birdObject)
		{
			// The bird object is given to the dialog before it is shown; the gift dialogs below
			// show first and init after.
			gameScene.renameBirdScript.InitDialog (birdObject);
			gameScene.renameBirdScript.Show ();
		}

		public void ShowCageRenameDialog ()
		{
			gameScene.renameCageScript.Show ();
		}

		public void ShowUserRenameDialog ()
		{
			gameScene.renameUserScript.Show ();
		}

		public void ShowGiftsListDialog (ItemController userBasket)
		{
			gameScene.giftsListDialogScript.Show ();
			gameScene.giftsListDialogScript.InitGiftsListDialog (userBasket);
		}

		public void HideGiftsListDialog ()
		{
			gameScene.giftsListDialogScript.Hide ();
		}

		public void ShowGiftDialog (IList<GiftData> listData, ItemController userBasket)
		{
			gameScene.giftDialogScript.Show ();
			// The list and basket are handed to the dialog after it is made visible.
			gameScene.giftDialogScript.InitGiftDialog (listData, userBasket);
		}

		public void HideGiftDialog ()
		{
			gameScene.giftDialogScript.Hide ();
		}

		public void ShowClaimedGiftDialog (GiftData giftData, ItemData itemData, BirdData birdData, bool addToInventory)
		{
			gameScene.claimedGiftDialogScript.Show ();
			gameScene.claimedGiftDialogScript.InitClaimedGiftDialog (giftData, itemData, birdData, addToInventory);
		}

		public void HideClaimedGiftDialog ()
		{
			gameScene.claimedGiftDialogScript.Hide ();
		}

		public void ShowProducerItemDialog (ProducerItem item)
		{
			gameScene.producerItemDialog.Show (item);
		}

		public void HideProducerItemDialog ()
		{
			gameScene.producerItemDialog.Hide ();
		}
	}
}
