using UnityEngine;
using System.Collections;
using manager;
using util;

/// <summary>
/// Gives the player's tank shown now a new name (GameScene.RenameCage).
/// </summary>
public class RenameCage : Dialog
{
	public UIInput input;
	public UIButton okBtn;
	public UIButton closeBtn;

	private GameScene gameScene;
	private string curName;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (okBtn.onClick, RenameCageClicked);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// The input starts with the tank's name.
	/// </summary>
	public override void Show ()
	{
		base.Show ();
		input.value = DataManager.GetInstanse ().GetUserCurCage ().name;
	}

	public void RenameCageClicked ()
	{
		curName = input.value.Trim ();
		if (curName.Length == 0 || curName.Equals (DataManager.GetInstanse ().GetUserCurCage ().name)) {
			Hide ();
			return;
		}
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject ();
		requestObj.onSuccess += HandleSetCageName;
		HttpClientManager.getInstance ().SetCageName (DataManager.GetInstanse ().GetUserCurCage ().userCageId, curName, requestObj);
	}

	/// <summary>
	/// The reply may come on another thread, so it is handled on the main thread.
	/// </summary>
	void HandleSetCageName (object jsonObject)
	{
		gameScene.RunOnMainThread (delegate () {
			DialogManager.GetInstance ().HideLoadingScreen ();
			if (Util.OptString ((IDictionary)jsonObject, "status", string.Empty).Equals ("ok")) {
				DataManager.GetInstanse ().GetUserCurCage ().name = curName;
				gameScene.cageNameLabel.text = curName;
				Util.ShowToastMassage (StringsConstants.userRenameSuccess, Color.white, Constants.TOAST_TIME);
				Hide ();
			} else {
				Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
			}
		});
	}
}
