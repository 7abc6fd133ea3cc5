/*
 * Shows one player's first name and wires the row's buttons; InitFriendItem must run first, since
 * it fetches from the main camera the game scene that every handler uses. Visit hands the HTTP
 * client the player's id and passes setCage the player and the id of their first cage, or null
 * when they have none. Add and RemoveFriend show a loading screen, send the server request and, on
 * success, go back to the main thread to update the friends tab's list. Remove and Invite first
 * ask in an alert dialog.
 */
using System.Collections;
using data;
using manager;
using UnityEngine;
using util;

/// <summary>
/// One player in the friends or community list: visit their tank, add them as a friend, or (in the
/// friends list) remove them.
/// </summary>
public class FriendItem : MonoBehaviour
{
	public UILabel nameLabel;
	public UIButton visitBtn;
	public UIButton addBtn;
	public UIButton removeBtn;
	public GameObject visitedMark;

	public FriendData friendData { get; private set; }
	public int index { get; private set; }

	private GameScene gameScene;

	public void InitFriendItem (FriendData friendData, int index)
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		this.friendData = friendData;
		this.index = index;
		nameLabel.text = friendData.FirstName;
		visitedMark.SetActive (false);
		// Hidden by default; FriendsTab.SetRemoveBtns shows it on every row but the player's own.
		removeBtn.gameObject.SetActive (false);
		// Old handlers are cleared first, so a reused row runs each handler once per click.
		visitBtn.onClick.Clear ();
		addBtn.onClick.Clear ();
		removeBtn.onClick.Clear ();
		EventDelegate.Add (visitBtn.onClick, Visit);
		EventDelegate.Add (addBtn.onClick, Add);
		EventDelegate.Add (removeBtn.onClick, Remove);
	}

	public void ChangeToVisitBtn ()
	{
		addBtn.gameObject.SetActive (false);
		visitBtn.gameObject.SetActive (true);
	}

	public void ChangeToAddBtn ()
	{
		visitBtn.gameObject.SetActive (false);
		addBtn.gameObject.SetActive (true);
	}

	public void Visit ()
	{
		HttpClientManager.getInstance ().cageOwnerId = friendData.Id;
		gameScene.setCage (friendData, friendData.Cages == null ? null : friendData.Cages [0].userCageId);
		gameScene.friendsDialogScript.Hide ();
	}

	/// <summary>
	/// The player's own entry is in the friends list, so it is not counted toward FRIENDS_LIMIT.
	/// </summary>
	public void Add ()
	{
		// For a limit L, a list holding the own entry plus L friends gives Count - 1 = L, so the
		// toast shows and no request is sent.
		if (DataManager.GetInstanse ().userData.friendsDataList.Count - 1 >= Constants.FRIENDS_LIMIT) {
			Util.ShowToastMassage (StringsConstants.friendsLimit, Color.white, Constants.TOAST_TIME);
			return;
		}
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		// The reply's neighbor object becomes the new friend, and the row then swaps its add
		// button for the visit button.
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			DialogManager.GetInstance ().HideLoadingScreen ();
			gameScene.friendsDialogScript.friendsTabScript.AddFriend (new FriendData ((IDictionary)((IDictionary)jsonObject) ["neighbor"]));
			GoalManager.getInstance ().HandleGoal (25);
			ChangeToVisitBtn ();
		});
		HttpClientManager.getInstance ().AddNeighbor (friendData.Id, requestObject);
	}

	/// <summary>
	/// Invites the neighbour to the player's club, after a question.
	/// </summary>
	public void Invite ()
	{
		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.SURE_TO_INVITE, friendData.FirstName), StringsConstants.ok,
			StringsConstants.cancel, false, InviteFriend, DialogManager.GetInstance ().HideAlertDialog);
	}

	void InviteFriend ()
	{
		// The question closes before the loading screen shows; the invite itself goes through
		// MessageLogManager.
		DialogManager.GetInstance ().HideAlertDialog ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		MessageLogManager.GetInstance ().SendInviteToCLubMessage (friendData.Id);
	}

	public void Remove ()
	{
		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.removeFriend, friendData.FirstName), StringsConstants.ok,
			StringsConstants.cancel, false, RemoveFriend, DialogManager.GetInstance ().HideAlertDialog);
	}

	void RemoveFriend ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			DialogManager.GetInstance ().HideLoadingScreen ();
			// The friends tab drops every entry with this Id from the player's list.
			gameScene.friendsDialogScript.friendsTabScript.RemoveFriend (friendData);
		});
		HttpClientManager.getInstance ().RemoveNeighbor (friendData.Id, requestObject);
	}
}
