using System.Collections.Generic;
using data;
using UnityEngine;

/// <summary>
/// The friends tab: the player's neighbours, those whose tanks were visited marked, each with a
/// remove button while the remove buttons are shown. A change of the list sets update, so the view
/// is built again.
/// </summary>
public class FriendsTab : MonoBehaviour
{
	public GameObject gridView;
	public GameObject friendItemPrefab;

	public bool removeBtnsVisible { get; private set; }
	public bool update { get; private set; }

	private IList<FriendData> friends = new List<FriendData> ();
	private List<string> visitedFriendIds = new List<string> ();
	private List<FriendItem> friendItems = new List<FriendItem> ();

	public void InitFriendView (IList<FriendData> friendsDataList)
	{
		friends = friendsDataList;
		InitVisitedFriends ();
		update = true;
		UpdateView ();
	}

	/// <summary>
	/// The friend whose tank was shown last counts as visited.
	/// </summary>
	public void InitVisitedFriends ()
	{
		FriendData currentFriend = DataManager.GetInstanse ().userData.currentFriend;
		if (currentFriend != null && !visitedFriendIds.Contains (currentFriend.Id)) {
			visitedFriendIds.Add (currentFriend.Id);
		}
	}

	/// <summary>
	/// Builds the rows again when the list changed; otherwise only the visited marks follow.
	/// </summary>
	public void UpdateView ()
	{
		if (update) {
			while (gridView.transform.childCount > 0) {
				NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
			}
			friendItems.Clear ();
			for (int i = 0; i < friends.Count; i++) {
				FriendItem item = NGUITools.AddChild (gridView, friendItemPrefab).GetComponent<FriendItem> ();
				item.InitFriendItem (friends [i], i);
				item.ChangeToVisitBtn ();
				friendItems.Add (item);
			}
			gridView.GetComponent<UIGrid> ().Reposition ();
			update = false;
		}
		for (int i = 0; i < friendItems.Count; i++) {
			friendItems [i].visitedMark.SetActive (visitedFriendIds.Contains (friendItems [i].friendData.Id));
		}
		SetRemoveBtns (removeBtnsVisible);
	}

	/// <summary>
	/// The player's data keeps the list; the view shows it once the tab was opened.
	/// </summary>
	public void AddFriend (FriendData friendData)
	{
		IList<FriendData> list = DataManager.GetInstanse ().userData.friendsDataList;
		for (int i = 0; i < list.Count; i++) {
			if (list [i].Id.Equals (friendData.Id)) {
				return;
			}
		}
		list.Add (friendData);
		Changed ();
	}

	public void RemoveFriend (FriendData friendData)
	{
		IList<FriendData> list = DataManager.GetInstanse ().userData.friendsDataList;
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list [i].Id.Equals (friendData.Id)) {
				list.RemoveAt (i);
			}
		}
		Changed ();
	}

	/// <summary>
	/// The player's own row shows the new name.
	/// </summary>
	public void UserRenamed (string name)
	{
		Changed ();
	}

	void Changed ()
	{
		update = true;
		if (gameObject.activeSelf) {
			UpdateView ();
			EnableTouches ();
		}
	}

	public void ShowRemoveBtns ()
	{
		SetRemoveBtns (true);
	}

	public void HideRemoveBtns ()
	{
		SetRemoveBtns (false);
	}

	/// <summary>
	/// The player's own row never gets a remove button.
	/// </summary>
	void SetRemoveBtns (bool visible)
	{
		removeBtnsVisible = visible;
		string userId = DataManager.GetInstanse ().userData.id;
		for (int i = 0; i < friendItems.Count; i++) {
			friendItems [i].removeBtn.gameObject.SetActive (visible && !friendItems [i].friendData.Id.Equals (userId));
		}
	}

	/// <summary>
	/// Only the friends dialog and this tab take touches.
	/// </summary>
	public void EnableTouches ()
	{
		BoxCollider[] colliders = InputController.GetInstance ().uiPanel.GetComponentsInChildren<BoxCollider> ();
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i].enabled = false;
		}
		if (FriendsDialog.instance != null && FriendsDialog.instance.IsOpen) {
			colliders = FriendsDialog.instance.GetComponentsInChildren<BoxCollider> ();
			for (int i = 0; i < colliders.Length; i++) {
				colliders [i].enabled = true;
			}
		}
		colliders = gameObject.GetComponentsInChildren<BoxCollider> ();
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i].enabled = true;
		}
	}
}
