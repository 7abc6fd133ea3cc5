using UnityEngine;
using System.Collections;
using manager;
using util;
using creature;

/// <summary>
/// Gives a fish of the player's tank a new name; opened from the fish's card
/// (DialogManager.ShowBirdRenameDialog).
/// </summary>
public class RenameBird : Dialog
{
	public UIInput input;
	public UIButton okBtn;
	public UIButton closeBtn;

	private GameScene gameScene;
	private BirdController birdController;
	private string curName;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (okBtn.onClick, RenameBirdClicked);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// The fish to rename; the input starts with its name.
	/// </summary>
	public void InitDialog (GameObject birdObject)
	{
		birdController = birdObject.GetComponent<SpineBird> ();
		if (birdController == null) {
			birdController = birdObject.GetComponent<AnimatedBird> ();
		}
		input.value = birdController.birdData.name;
	}

	public void RenameBirdClicked ()
	{
		curName = input.value.Trim ();
		// An empty name, or the same one, is no rename.
		if (curName.Length == 0 || curName.Equals (birdController.birdData.name)) {
			Hide ();
			return;
		}
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += HandleSetBirdName;
		HttpClientManager.getInstance ().SetBirdName (birdController.birdData.userBirdId, curName, requestObj);
	}

	/// <summary>
	/// The reply may come on another thread, so it is handled on the main thread.
	/// </summary>
	void HandleSetBirdName (object jsonObject)
	{
		gameScene.RunOnMainThread (delegate () {
			DialogManager.GetInstance ().HideLoadingScreen ();
			if (Util.OptString ((IDictionary)jsonObject, "status", string.Empty).Equals ("ok")) {
				birdController.birdData.name = curName;
				// The fish's card, when open, shows the new name at once.
				if (gameScene.birdDialogScript.IsOpen) {
					gameScene.birdDialogScript.UpdateData (birdController);
				}
				Util.ShowToastMassage (StringsConstants.userRenameSuccess, Color.white, Constants.TOAST_TIME);
				Hide ();
			} else {
				Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
			}
		});
	}
}
