/*
 * Shows one clan's details and member list, and runs the join, leave and boost actions from that
 * screen. InitClanInfo must be called first, because it stores the clan, its member list and the
 * scene that later methods read. It then sets button visibility from the user's own clan, fills
 * the labels, and can rebuild the member rows. Member rows are created, removed and updated here,
 * and each row is given this object so it can reach back. Join and leave each ask for confirmation
 * through an alert dialog whose OK callback hands the request to ClanManager.
 */
using System.Collections.Generic;
using System;
using manager;
using util;
using data;
using UnityEngine;
using loader;


/// <summary>
/// Holds the clan being shown and one ClanMemberItem per row in membersItems, kept in step with the
/// children of membersListGrid.
/// </summary>
public class ClanInfo : MonoBehaviour
{
	public ClanData clanData;
	public IList<ClanMemberData> clanMembers;
	public UISprite clanIcon;
	public UILabel clanNameLABEL;
	public UILabel membersCountLABEL;
	public UILabel clanTypeLabel;
	public UILabel clanDescription;
	public UIButton joinButton;
	public UIButton leaveButton;
	public UIButton editButton;
	public UIButton backButton;
	public UIButton boostInfoButton;
	public UIGrid membersListGrid;
	public UIPanel membersListPanel;
	public GameObject memberItemPrefab;
	private bool isFromSearch;
	public UILabel requiredRating;
	public UILabel clanLevel;
	public UILabel clanExp;
	public UILabel currentBoost;
	public UISlider clanExpSlider;
	public UILabel sliderLabel;
	public GameObject boostContainer;

	private GameScene gameScene;


	public IList<ClanMemberItem> membersItems = new List<ClanMemberItem>();

	private string membersCountFormat = "{0}/{1}";
	/// <summary>
	/// Not read by any method below.
	/// </summary>
	private string lastMemberID = "-1";

	void Start()
	{
		// Goes back to the search view when the screen was opened from search or shows the user's
		// own clan, and to the join view otherwise.
		EventDelegate.Add(backButton.onClick, delegate() {
			if (isFromSearch
				|| DataManager.GetInstanse().userData.getClanId().Equals(clanData.clanId)) {
				ClanDialog.instance.ActivateSearchView();
			} else {
				ClanDialog.instance.ActivateJoinView(false);
			}
		});
	}

	void Update()
	{

	}

	/// <summary>
	/// Visibility is decided in order, and later steps override earlier ones. The back button is
	/// hidden when the user has a clan, but is forced on when the screen comes from search. Join is
	/// shown for open clans, then the membership block decides it, and invite-only clans always
	/// hide it last. createItems false keeps the existing rows.
	/// </summary>
	public void InitClanInfo(ClanData clanData, bool isFromSearch, bool createItems = false)
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		this.clanData = clanData;
		this.clanMembers = clanData.getMembersDataList();
		this.isFromSearch = isFromSearch;
        if (DataManager.GetInstanse ().userData.clanData != null) {
            backButton.gameObject.SetActive (false);
        } else {
            backButton.gameObject.SetActive (true);
        }
        if (DataManager.GetInstanse().userData.configData.canShowClubExp) {
            boostContainer.gameObject.SetActive(true);
        } else {
            boostContainer.gameObject.SetActive(false);
        }
		if (isFromSearch) {
			backButton.gameObject.SetActive(true);
		}

		if (clanData.clanTypeId == ClanData.CLAN_TYPE_OPEN) {
			joinButton.gameObject.SetActive(true);
		}

		// If the user is in this clan, they get leave instead of join, and the owner also gets
		// edit. With no clan at all, the user gets join only. A member of another clan gets none
		// of the three buttons.
		if (DataManager.GetInstanse().userData.clanData != null
			&& DataManager.GetInstanse().userData.getClanId().Equals(clanData.clanId)) {
			joinButton.gameObject.SetActive(false);
			leaveButton.gameObject.SetActive(true);
			if (ClanManager.GetInstance().isOwner(clanData)) {
				editButton.gameObject.SetActive(true);
			}
		} else if (DataManager.GetInstanse().userData.clanData == null) {
			joinButton.gameObject.SetActive(true);
			leaveButton.gameObject.SetActive(false);
			editButton.gameObject.SetActive(false);
		} else {
				joinButton.gameObject.SetActive(false);
				leaveButton.gameObject.SetActive(false);
				editButton.gameObject.SetActive(false);
		}

		if (clanData.clanTypeId == ClanData.CLAN_TYPE_CAN_INVITE) {
			joinButton.gameObject.SetActive(false);
		}

		if (clanData.icon != null) {
			clanIcon.spriteName = clanData.icon;
		}
		clanNameLABEL.text = clanData.name;
		clanTypeLabel.text = clanData.getClanAccessability();
		clanDescription.text = clanData.description;
		requiredRating.text = clanData.requiredRating.ToString();
		clanLevel.text = clanData.clanLevel.ToString();
		clanExp.text = clanData.clanExp.ToString();

		if (createItems) {
			CreateClanMembersItems();
		}
		// Called last so the slider reads the level and experience that were just stored.
		SetClanExpSlider ();
	}

	/// <summary>
	/// Shows only the boost view among the dialog's panels and fills it with every level's data and
	/// this clan's level. Its back button returns to the room.
	/// </summary>
	public void ShowClubBoostView(){
		ClanDialog.instance.clanBoostView.SetActive (true);
		ClanDialog.instance.joinPanel.SetActive (false);
		ClanDialog.instance.clanInfoPanel.SetActive (false);
		ClanDialog.instance.searchPanel.SetActive (false);
		ClanDialog.instance.createPanel.SetActive (false);
		ClanDialog.instance.flagsPanel.SetActive (false);
		ClanDialog.instance.clanBoostView.GetComponent<BoostInfo> ().InitBoostInfoDialog (DataManager.GetInstanse().userData.clanLevelDataList, clanData.clanLevel);
		EventDelegate.Add (ClanDialog.instance.clanBoostView.GetComponent<BoostInfo>().backBtn.onClick, ClanDialog.instance.ShowMyRoom);
	}

	/// <summary>
	/// Returns the first boost value of the entry whose Level equals the clan level. If no entry
	/// matches, it returns 0. If the matching entry has an empty boost list, indexing it throws.
	/// </summary>
	public int GetCurrentBoostValue(){
		int currentBoostValue = 0;
		for (int i = 0; i < DataManager.GetInstanse ().userData.clanLevelDataList.Count; i++) {
			if (DataManager.GetInstanse ().userData.clanLevelDataList [i].Level == clanData.clanLevel) {
				currentBoostValue = DataManager.GetInstanse ().userData.clanLevelDataList [i].ClanBoostsList [0].ClubBoostValue;
			}
		}
		return currentBoostValue;
	}

	/// <summary>
	/// exp goes through int.Parse, so non-numeric text throws before anything changes. The bar
	/// fills from the current level's MinExp to the next level's MinExp. For example, with MinExp
	/// 100, next MinExp 300 and clanExp 200, the value is (200-100)/(300-100)=0.5 and the label
	/// reads "200/300". The top level uses its own MaxExp instead.
	/// </summary>
	public void ChangeClanExpAndLevel (string exp) {
		DataManager.GetInstanse ().userData.clanData.clanExp += int.Parse(exp);
		clanExp.text = DataManager.GetInstanse ().userData.clanData.clanExp.ToString();
		IList<ClanLevelData> clanLevelDataList = DataManager.GetInstanse().userData.clanLevelDataList;
		for (int i = 0; i < clanLevelDataList.Count; i++) {
			if (clanData.clanLevel == clanLevelDataList [i].Level) {
				float minValue = DataManager.GetInstanse ().userData.clanLevelDataList [i].MinExp;
				if (i < clanLevelDataList.Count - 1) {
					// minValue is a float, so this division is not truncated to an integer.
					clanExpSlider.value = (clanData.clanExp - minValue) / (clanLevelDataList [i + 1].MinExp - minValue);
					sliderLabel.text = clanData.clanExp + "/" + clanLevelDataList [i + 1].MinExp;
					// Reaching the next MinExp raises the level, by at most one per call.
					if (clanLevelDataList [i + 1].MinExp <= clanData.clanExp) {
						DataManager.GetInstanse ().userData.clanData.clanLevel += 1;
						clanLevel.text = DataManager.GetInstanse ().userData.clanData.clanLevel.ToString();
						gameScene.clubLevelLabel.text = DataManager.GetInstanse ().userData.clanData.clanLevel.ToString();
					}
				} else {
					clanExpSlider.value = (clanData.clanExp - minValue) / (clanLevelDataList [i].MaxExp - minValue);
					sliderLabel.text = clanData.clanExp + "/" + clanLevelDataList [i].MaxExp;
				}
			}
		}
		// The boost label is refreshed after any level change, so it shows the new level's value.
		currentBoost.text = "+" + GetCurrentBoostValue ().ToString() + "%";
	}

	/// <summary>
	/// Fills the bar from the level's MinExp to its MaxExp, with no level change. For example, with
	/// MinExp 0, MaxExp 500 and clanExp 125, the value is 0.25 and the label reads "125/500".
	/// </summary>
	public void SetClanExpSlider () {
		float minValue;
		IList<ClanLevelData> clanLevelDataList = DataManager.GetInstanse ().userData.clanLevelDataList;
		for (int i = 0; i < clanLevelDataList.Count; i++) {
			if (clanData.clanLevel == clanLevelDataList [i].Level) {
				minValue = DataManager.GetInstanse ().userData.clanLevelDataList [i].MinExp;
				if (i < clanLevelDataList.Count - 1) {
					clanExpSlider.value = (clanData.clanExp - minValue) / (clanLevelDataList [i].MaxExp - minValue);
					sliderLabel.text = clanData.clanExp + "/" + clanLevelDataList [i].MaxExp;
				} else {
					clanExpSlider.value = (clanData.clanExp - minValue) / (clanLevelDataList [i].MaxExp - minValue);
					sliderLabel.text = clanData.clanExp + "/" + clanLevelDataList [i].MaxExp;
				}
			}
		}
		currentBoost.text = "+" + GetCurrentBoostValue ().ToString() + "%";
	}

	/// <summary>
	/// Does nothing until InitClanInfo has set gameScene. It passes the matching level's boost list
	/// together with that level plus one.
	/// </summary>
	public void InitBoostDialog () {
		if (gameScene != null) {
			gameScene.boostInfoDialogScript.Show ();
			for (int i = 0; i < DataManager.GetInstanse ().userData.clanLevelDataList.Count; i++) {
				if (clanData.clanLevel == DataManager.GetInstanse ().userData.clanLevelDataList [i].Level) {
					gameScene.boostInfoDialogScript.InitBoostInfoDialog (DataManager.GetInstanse ().userData.clanLevelDataList [i].ClanBoostsList, DataManager.GetInstanse ().userData.clanLevelDataList [i].Level + 1);
				}
			}
		}
	}

	public void CreateClanMembersItems()
	{
		// The grid children are destroyed and membersItems is emptied with them.
		membersItems.Clear();
		ClearMembersView();
		for (int i = 0; i < clanMembers.Count; i++) {
			AddMemberItem(clanMembers[i]);
		}
		// With no members, AddMemberItem never runs, so the count label is set to 0 here.
		if(clanMembers.Count == 0) {
			membersCountLABEL.text = String.Format(membersCountFormat, 0, DataManager.GetInstanse().userData.configData.maxMembersInClan);
		}
	}

	/// <summary>
	/// The count label takes its number from clanData's member list, not from membersItems.
	/// </summary>
	public void AddMemberItem(ClanMemberData data)
	{
		ClanMemberItem memberItem = NGUITools.AddChild(membersListGrid.gameObject, memberItemPrefab).GetComponent<ClanMemberItem>();
		memberItem.InitMemberItem(data, clanData, this);
		membersItems.Add(memberItem);
		if (clanData != null) {
			membersCountLABEL.text = String.Format(membersCountFormat, clanData.getMembersDataList().Count, DataManager.GetInstanse().userData.configData.maxMembersInClan);
		}
		membersListGrid.Reposition();
	}

	/// <summary>
	/// Removes only the first row with the same userId, and the break keeps the removal from
	/// upsetting the loop index. The count label follows clanData's member list, so that list must
	/// already have changed for the number to drop.
	/// </summary>
	public void RemoveMemberItem(ClanMemberData data)
	{
		for (int i = 0; i < membersItems.Count; i++) {
			ClanMemberItem memberItem = membersItems[i];
			if(memberItem.clanMemberData.userId.Equals(data.userId)) {
				membersItems.Remove(memberItem);
				NGUITools.Destroy(memberItem.gameObject);
				break;
			}
		}
		if (clanData != null) {
			membersCountLABEL.text = String.Format(membersCountFormat, clanData.getMembersDataList().Count, DataManager.GetInstanse().userData.configData.maxMembersInClan);
		}
		membersListGrid.Reposition();
	}

	/// <summary>
	/// Updates every row whose userId matches, not just the first.
	/// </summary>
	public void UpdateItemRole(ClanMemberData data)
	{
		for (int i = 0; i < membersItems.Count; i++) {
			if(membersItems[i].clanMemberData.userId.Equals(data.userId)) {
				membersItems[i].UpdateRole(data.role);
			}
		}
	}

	/// <summary>
	/// Hides the action panel on every current row.
	/// </summary>
	public void ClearmemberItemsControlPanel() {
		for (int i = 0; i < membersItems.Count; i++) {
			membersItems[i].controlPanel.gameObject.SetActive(false);
		}
	}

	public void ClearMembersView()
	{
		// The loop ends only because NGUITools.Destroy detaches each child at once. Unity's
		// Object.Destroy is deferred to the end of the frame and would leave childCount unchanged.
		while(membersListGrid.transform.childCount > 0) {
			NGUITools.Destroy(membersListGrid.transform.GetChild(0).gameObject);
		}
	}
		
	/// <summary>
	/// The full check comes before the rating check. A full clan is refused even when the user's
	/// level is high enough, and the rating is compared with userData.level.
	/// </summary>
	public void JoinClan() {
		if (clanData.getMembersDataList().Count >= DataManager.GetInstanse().userData.configData.maxMembersInClan) {
			util.Util.ShowToastMassage(StringsConstants.CLAN_IS_FULL, Color.white, Constants.TOAST_TIME);
		} else if (clanData.requiredRating > DataManager.GetInstanse().userData.level) {
			util.Util.ShowToastMassage(String.Format(StringsConstants.LOW_LEVEL, clanData.requiredRating), Color.white, Constants.TOAST_TIME_SLOW);
		} else {
			DialogManager.GetInstance().ShowAlertDialog(StringsConstants.JOIN_CLAN, StringsConstants.JOIN_CLAN_TITLE, StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(JoinToClan), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
		}
	}

	/// <summary>
	/// The loading screen shown here is not hidden anywhere in this class.
	/// </summary>
	public void JoinToClan() {
		manager.DialogManager.GetInstance().ShowLoadingScreen();
		manager.ClanManager.GetInstance ().joinClan (clanData);
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void LeaveClan () {
		// An owner can leave only when they are the last member. A count of exactly 1 falls
		// through to the confirmation dialog.
		if (ClanManager.GetInstance ().isOwner (clanData) && clanData.getMembersDataList().Count > 1) {
			util.Util.ShowToastMassage(StringsConstants.CANT_LEAVE_MESSAGE, Color.white, Constants.TOAST_TIME);
		} else {
			DialogManager.GetInstance().ShowAlertDialog(StringsConstants.LEAVE_CLAN, StringsConstants.LEAVE_CLAN_TITLE, StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(LeaveFromClan), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
		}
	}

	public void LeaveFromClan () {
		manager.DialogManager.GetInstance().ShowLoadingScreen();
		manager.ClanManager.GetInstance ().leaveClan (clanData);
		// Chat may not exist, hence the null check before its notification image is hidden.
		if (Chat.instance != null) {
			Chat.instance.hideNotificationImage ();
		}
		DialogManager.GetInstance().HideAlertDialog();

	}
}
