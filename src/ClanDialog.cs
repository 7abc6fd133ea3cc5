using System.Collections;
using System.Collections.Generic;
using data;
using manager;
using UnityEngine;
using util;

/// <summary>
/// The club dialog. One panel shows at a time: the clubs to join, a search, a new club's form (with
/// the flags to choose its symbol from), a club's room (ClanInfo) with its boosts, or the inbox.
/// </summary>
public class ClanDialog : Dialog
{
	public static ClanDialog instance;

	public GameObject joinPanel;
	public GameObject searchPanel;
	public GameObject createPanel;
	public GameObject clanInfoPanel;
	public GameObject clanBoostView;
	public GameObject flagsPanel;
	public GameObject inboxPanel;

	public UIToggle joinToggle;
	public UIToggle inboxToggle;

	public GameObject joinGridView;
	public GameObject searchGridView;
	public GameObject clanItemPrefab;
	public UIInput searchInput;
	public UILabel searchResultLabel;

	public UIInput clanNameInput;
	public UIInput clanDescriptionInput;
	public UIInput requiredLevelInput;
	public UIToggle inviteOnlyToggle;
	public UISprite flagSprite;
	public GameObject flagsGridView;
	public GameObject flagItemPrefab;
	public int flagsCount = 10;

	public GameObject inboxgridView;
	public GameObject inboxItemPrefab;

	public ClanInfo clanInfo;
	public UIButton closeBtn;

	private GameScene gameScene;
	private int selectedFlag = 1;

	void Awake ()
	{
		instance = this;
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (closeBtn.onClick, Hide);
		EventDelegate.Add (clanInfo.editButton.onClick, ActivateEditView);
	}

	public override void Show ()
	{
		instance = this;
		base.Show ();
	}

	/// <summary>
	/// Shows only the given panel.
	/// </summary>
	void ActivatePanel (GameObject panel)
	{
		GameObject[] panels = { joinPanel, searchPanel, createPanel, clanInfoPanel, clanBoostView, flagsPanel, inboxPanel };
		for (int i = 0; i < panels.Length; i++) {
			panels [i].SetActive (panels [i] == panel);
		}
	}

	/// <summary>
	/// With a club name, the search for it; otherwise the clubs to join.
	/// </summary>
	public void JoinTabSelected (bool isSearch, string clanName)
	{
		joinToggle.value = true;
		if (isSearch) {
			searchInput.value = clanName;
			ActivateSearchView ();
			SearchClans ();
		} else {
			ActivateJoinView (true);
		}
	}

	/// <summary>
	/// With a club name, the search for it; otherwise the player's own club.
	/// </summary>
	public void InitMyRoomView (bool isSearch, string clanName)
	{
		if (isSearch) {
			JoinTabSelected (true, clanName);
		} else {
			ShowMyRoom ();
		}
	}

	public void ShowMyRoom ()
	{
		if (DataManager.GetInstanse ().userData.clanData == null) {
			ActivateJoinView (true);
			return;
		}
		ShowClanInfo (DataManager.GetInstanse ().userData.clanData, false);
	}

	public void ShowClanInfo (ClanData clanData, bool isFromSearch)
	{
		ActivatePanel (clanInfoPanel);
		clanInfo.InitClanInfo (clanData, isFromSearch, true);
	}

	public void ActivateSearchView ()
	{
		ActivatePanel (searchPanel);
	}

	/// <summary>
	/// reload asks the server for the list of clubs again.
	/// </summary>
	public void ActivateJoinView (bool reload)
	{
		ActivatePanel (joinPanel);
		if (reload) {
			DialogManager.GetInstance ().ShowLoadingScreen ();
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => SetClanItems (joinGridView, jsonObject, false));
			HttpClientManager.getInstance ().GetClandataAsync (requestObject);
		}
	}

	public void SearchClans ()
	{
		string name = searchInput.value.Trim ();
		if (name.Length == 0) {
			searchResultLabel.text = StringsConstants.SEARCH_HINT;
			return;
		}
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			int count = SetClanItems (searchGridView, jsonObject, true);
			searchResultLabel.text = string.Format (count > 0 ? StringsConstants.DISPLAY_RESLTS : StringsConstants.NO_RESULT, name);
		});
		HttpClientManager.getInstance ().SearchClansByName (Util.UrlEncode (name), requestObject);
	}

	/// <summary>
	/// One ClanItem row a club of the reply's "clans"; gives the number of rows.
	/// </summary>
	int SetClanItems (GameObject gridView, object jsonObject, bool isFromSearch)
	{
		DialogManager.GetInstance ().HideLoadingScreen ();
		ClearGrid (gridView);
		IList clans = (IList)((IDictionary)jsonObject) ["clans"];
		for (int i = 0; i < clans.Count; i++) {
			ClanItem item = NGUITools.AddChild (gridView, clanItemPrefab).GetComponent<ClanItem> ();
			item.InitClanItem (new ClanData ((IDictionary)clans [i]), isFromSearch);
		}
		gridView.GetComponent<UIGrid> ().Reposition ();
		return clans.Count;
	}

	static void ClearGrid (GameObject gridView)
	{
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
		}
	}

	public void ActivateCreateView ()
	{
		ActivatePanel (createPanel);
		flagSprite.spriteName = ClanData.FLAG + selectedFlag;
	}

	/// <summary>
	/// The owner's edit button: the form filled in from the player's club.
	/// </summary>
	public void ActivateEditView ()
	{
		ClanData clanData = DataManager.GetInstanse ().userData.clanData;
		clanNameInput.value = clanData.name;
		clanDescriptionInput.value = clanData.description;
		requiredLevelInput.value = clanData.requiredRating.ToString ();
		inviteOnlyToggle.value = clanData.clanTypeId == ClanData.CLAN_TYPE_CAN_INVITE;
		selectedFlag = int.Parse (clanData.getClanIconId ());
		ActivateCreateView ();
	}

	/// <summary>
	/// The flags to choose the new club's symbol from; a choice goes back to the form.
	/// </summary>
	public void ShowFlags ()
	{
		ActivatePanel (flagsPanel);
		ClearGrid (flagsGridView);
		for (int i = 1; i <= flagsCount; i++) {
			GameObject flag = NGUITools.AddChild (flagsGridView, flagItemPrefab);
			flag.GetComponent<FlagItem> ().Init (i);
			int index = i;
			EventDelegate.Add (flag.GetComponent<UIButton> ().onClick, () => {
				selectedFlag = index;
				ActivateCreateView ();
			});
		}
		flagsGridView.GetComponent<UIGrid> ().Reposition ();
	}

	/// <summary>
	/// Name and description are required; the player becomes the new club's owner. A player in a
	/// club (its owner, from the edit button) edits it instead; its name stays.
	/// </summary>
	public void CreateClan ()
	{
		string name = clanNameInput.value.Trim ();
		string description = clanDescriptionInput.value.Trim ();
		if (name.Length == 0 || description.Length == 0) {
			Util.ShowToastMassage (StringsConstants.CLAN_NAME_RUQUIRED, Color.white, Constants.TOAST_TIME);
			return;
		}
		int requiredLevel;
		int.TryParse (requiredLevelInput.value, out requiredLevel);
		int clanType = inviteOnlyToggle.value ? ClanData.CLAN_TYPE_CAN_INVITE : ClanData.CLAN_TYPE_OPEN;
		ClanData myClan = DataManager.GetInstanse ().userData.clanData;
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			DialogManager.GetInstance ().HideLoadingScreen ();
			IDictionary json = (IDictionary)jsonObject;
			if (!Util.OptString (json, "status", string.Empty).Equals ("ok")) {
				Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
				return;
			}
			DataManager.GetInstanse ().userData.clanData = new ClanData ((IDictionary)json ["clan"]);
			if (myClan != null) {
				Util.ShowToastMassage (StringsConstants.EDITED_CLAN, Color.white, Constants.TOAST_TIME);
				ShowMyRoom ();
				return;
			}
			DataManager.GetInstanse ().userData.clanRole = ClanMemberData.ROLE_OWNER;
			Util.ShowToastMassage (StringsConstants.CREATED_CLAN, Color.white, Constants.TOAST_TIME);
			ClanManager.GetInstance ().updateClanAndChatViewAfterJoin ();
		});
		if (myClan != null) {
			HttpClientManager.getInstance ().EditClanData (myClan.clanId, ClanData.FLAG + selectedFlag, Util.UrlEncode (description), clanType,
				requiredLevel.ToString (), requestObject);
		} else {
			HttpClientManager.getInstance ().AddClanData (Util.UrlEncode (name), selectedFlag.ToString (), Util.UrlEncode (description), clanType.ToString (),
				requiredLevel.ToString (), requestObject);
		}
	}

	/// <summary>
	/// The inbox tab: its new-message mark goes off and the messages are listed.
	/// </summary>
	public void InboxTabSelected ()
	{
		ActivatePanel (inboxPanel);
		inboxToggle.value = true;
		inboxToggle.transform.Find ("Notification").gameObject.SetActive (false);
		ClearGrid (inboxgridView);
		InitInboxView ();
	}

	/// <summary>
	/// One InboxItem row a message of the inbox.
	/// </summary>
	public void InitInboxView ()
	{
		IList<MessageLogData> messages = MessageLogManager.GetInstance ().inboxMessages;
		for (int i = 0; i < messages.Count; i++) {
			NGUITools.AddChild (inboxgridView, inboxItemPrefab).GetComponent<InboxItem> ().InitInboxItem (messages [i]);
		}
		inboxgridView.GetComponent<UIGrid> ().Reposition ();
	}
}
