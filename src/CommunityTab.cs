/*
 * Lists other players in a scrollable NGUI grid, either a random set or the results of a name
 * search, and marks each one as an existing friend or not. InitCommunityView or SearchUser starts
 * an HTTP request behind a loading screen. The success callback goes through
 * GameScene.RunOnMainThread into SetItems, which spawns one prefab row per returned user and fills
 * it. The row list, the parsed data list and the grid children are cleared together before each
 * fill, so row i lines up with user i.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using util;
using data;
using manager;
using com.zenvelin.photon.ExitGames.Client.Photon;

public class CommunityTab : MonoBehaviour
{
	public UIInput input;
	public UIPanel communityPanel;

	GameScene gameScene;

	public GameObject gridView;
	public GameObject friendItemPrefab;

	private UIGrid uiGrid;

	private FriendItem friendItem;

	private string searchName = null;

	/// <summary>
	/// Rows in grid order; index i holds the row for the i-th user of the last response.
	/// </summary>
	private IList<GameObject> friendItemList = new List<GameObject> ();
	private IList<FriendData> friendsData = new List<FriendData> ();
	/// <summary>
	/// Points at the current user's friend list in DataManager and is read again on every
	/// InitCommunityView; IsUserFriend checks against it.
	/// </summary>
	private IList<FriendData> userFriends = new List<FriendData> ();

	private Vector3 panelDefaultPosition;
	private Vector2 panelDefaultOffset;

	bool isFirstTime = true;

	/// <summary>
	/// Saves the panel's scroll position and clip offset so SetItems can scroll back to the top
	/// after each fill; SetItems depends on Start having run first.
	/// </summary>
	private void Start ()
	{
		panelDefaultPosition = communityPanel.gameObject.transform.localPosition;
		panelDefaultOffset = communityPanel.clipOffset;
	}

	public void CreateCommunityItems (int CommunityItemsCount)
	{
		for (int i = 0; i < CommunityItemsCount; i++) {

			GameObject item = NGUITools.AddChild (gridView, friendItemPrefab);
			friendItemList.Add (item);
		}
	}

	public void InitCommunityView (string friendName = null)
	{
		// GameScene and UIGrid are looked up on the first call here, not in Start.
		if (isFirstTime) {

			gameScene = Camera.main.GetComponent<GameScene> ();
			uiGrid = gridView.GetComponent<UIGrid> ();
			isFirstTime = false;
		}
	
		userFriends = DataManager.GetInstanse ().userData.friendsDataList;

		friendItemList.Clear ();
		friendsData.Clear ();
		ClearView ();

		// A null name fetches random users; any other value, an empty string included, runs a name
		// search with it.
		if (friendName == null) {
			input.value = string.Empty;
			DialogManager.GetInstance ().ShowLoadingScreen ();

			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += GetUsersSuccess;
			HttpClientManager.getInstance ().GetRandomUsers (requestObject);
		} else {
			input.value = friendName;
			SearchUser ();
		}
	}

	public void GetUsersSuccess (object jsonObject)
	{
		gameScene.RunOnMainThread (() => SetItems (jsonObject));
	}

	public void SetItems (object jsonObject)
	{
		IDictionary jsonData = (IDictionary)jsonObject;

		// The "users" entry must be a List<object> whose elements are dictionaries; any other
		// shape throws an InvalidCastException.
		IList<object> users = (List<object>)jsonData ["users"];

		CreateCommunityItems (users.Count);

		uiGrid.Reposition ();

		for (int i = 0; i < users.Count; i++) {

			friendItem = friendItemList [i].GetComponent<FriendItem> ();

			FriendData friendData = new FriendData ((IDictionary)users [i]);

			friendsData.Add (friendData);

			try {
				friendItem.InitFriendItem (friendData, i);

				if (IsUserFriend (friendData)) {
					friendItem.ChangeToVisitBtn ();
				} else {
					friendItem.ChangeToAddBtn ();
				}

			} catch (Exception ex) {

				// A failure while filling a row is logged and then rethrown, so the rows after it
				// are not filled.
				Debug.Log (ex.Message);
				Debug.Log (ex.StackTrace);

				throw ex;
			}
		}

		DialogManager.GetInstance ().HideLoadingScreen ();

		EnableTouches ();
		communityPanel.clipOffset = panelDefaultOffset;
		communityPanel.gameObject.transform.localPosition = panelDefaultPosition;
	}

	public void EnableTouches ()
	{
		// Disables every BoxCollider under the InputController's UI panel, then enables every one
		// under this tab; the enable pass runs second, so this tab's colliders end up enabled even
		// if they sit under that panel.
		BoxCollider[] ecxludedColliders = InputController.GetInstance ().uiPanel.GetComponentsInChildren<BoxCollider> ();

		for (int y = 0; y < ecxludedColliders.Length; y++) {
			ecxludedColliders [y].enabled = false;
		}

		BoxCollider[] colliders = gameObject.GetComponentsInChildren<BoxCollider> ();

		for (int y = 0; y < colliders.Length; y++) {
			colliders [y].enabled = true;
		}
	}

	public bool IsUserFriend (FriendData frData)
	{
		for (int i = 0; i < userFriends.Count; i++) {
			// Friends are matched by Id with a linear scan, e.g. 30 rows against 50 friends is up
			// to 1500 comparisons.
			if (userFriends [i].Id == frData.Id) {
				return true;
			}
		}
		return false;
	}

	public void SearchUser ()
	{
		searchName = input.value;
		DialogManager.GetInstance ().ShowLoadingScreen ();

		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += SearchingSuccess;

		HttpClientManager.getInstance ().SearchNeighborByName (searchName, requestObject);
	}

	public void SearchingSuccess (object jsonObject)
	{
		gameScene.RunOnMainThread (() => SearchResult (jsonObject));
	}

	public void SearchResult (object jsonObject)
	{
		friendItemList.Clear ();
		friendsData.Clear ();
		ClearView ();

		SetItems (jsonObject);
	}

	public void ClearView ()
	{
		// Keeps removing child 0 until the grid has no children left.
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
		}
	}
	

}
