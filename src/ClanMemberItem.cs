/*
 * Drives a single member row in the clan list: its labels, and a pop-up panel of actions that
 * depends on the viewer's role in the clan. A static field tracks the open panel, so opening one
 * row's panel closes the last one. Each action first shows a confirmation dialog, and its OK
 * callback shows the loading screen and sends a role change through ClanManager.
 */
using System;
using manager;
using util;
using data;
using UnityEngine;
using loader;


public class ClanMemberItem : MonoBehaviour {

	public ClanMemberData clanMemberData;
	public UILabel memberLevelLABEL;
	public UILabel memberNameLABEL;
	public UILabel memberGradeInClanLABEL;
	public UIButton visitButton;
	public UIButton promoteButton;
	public UIButton demoteButton;
	public UIButton kickOutButton;
	public UIButton banButton;
	private ClanData clanData;
	public UITable controlPanel;
	public ClanInfo clanInfo;
	/// <summary>
	/// Shared by every row, so at most one action panel is open at a time.
	/// </summary>
	private static GameObject currentPanel;

	/// <summary>
	/// Static, so each InitMemberItem call overwrites it for all rows.
	/// </summary>
	public static GameScene scene { get; set; }

	/// <summary>
	/// Registers the row's own button click to open the action panel.
	/// </summary>
	public void InitMemberItem (ClanMemberData clanMemberData, ClanData clanData, ClanInfo clanInfo) {
		this.clanMemberData = clanMemberData;
		this.clanData = clanData;
		this.clanInfo = clanInfo;
		memberLevelLABEL.text = clanMemberData.level.ToString();
		memberNameLABEL.text = clanMemberData.name;
		scene = Camera.main.GetComponent<GameScene> ();

		UpdateRole(clanMemberData.role);

		EventDelegate.Add (GetComponent<UIButton> ().onClick, InitMemberItemListener);
	}

	public void UpdateRole (string role) {
		// The co-owner role constant is swapped for its display text. Other roles are shown as
		// given.
		if(role.Equals(ClanMemberData.ROLE_CO_OWNER)){
			role = StringsConstants.CO_OWNER;
		}
		memberGradeInClanLABEL.text = role;
		// Closes the open panel if it is this row's, or if this row is the current user, so
		// buttons chosen for the old role do not stay visible.
		if (currentPanel == controlPanel.gameObject || clanMemberData.userId.Equals(DataManager.GetInstanse().userData.id)) {
			ResetCurrentPanel ();
		}
	}

	public static void ResetCurrentPanel () {
		if (currentPanel != null) {
			currentPanel.SetActive(false); 
		}
	}

	/// <summary>
	/// The visit button is only switched on here, for rows other than the current user. An owner
	/// sees demote, kick and ban on a co-owner, and promote, kick and ban on a member. Other roles
	/// leave the buttons as they were. A co-owner can only promote or kick plain members. Anyone
	/// else gets none of the actions.
	/// </summary>
	public void InitMemberItemListener () {
		ResetCurrentPanel ();
		controlPanel.gameObject.SetActive(true);
		currentPanel = controlPanel.gameObject;

		if(!clanMemberData.userId.Equals(DataManager.GetInstanse().userData.id)) {
			visitButton.gameObject.SetActive(true);
		}
		if(ClanManager.GetInstance().isOwner(clanData)) {
			if (clanMemberData.role.Equals(ClanMemberData.ROLE_CO_OWNER)) {      	
				promoteButton.gameObject.SetActive(false);
				demoteButton.gameObject.SetActive(true);
				kickOutButton.gameObject.SetActive(true);
				banButton.gameObject.SetActive(true);
			} else if (clanMemberData.role.Equals(ClanMemberData.ROLE_MEMBER)) {
				promoteButton.gameObject.SetActive(true);
				kickOutButton.gameObject.SetActive(true);
				demoteButton.gameObject.SetActive(false);
				banButton.gameObject.SetActive(true);
			}
		} else if (ClanManager.GetInstance().isCoOwner(clanData)) {
			if (clanMemberData.role.Equals(ClanMemberData.ROLE_MEMBER)) {
				promoteButton.gameObject.SetActive(true);
				kickOutButton.gameObject.SetActive(true);
				demoteButton.gameObject.SetActive(false);
				banButton.gameObject.SetActive(false);
			} else {
				promoteButton.gameObject.SetActive(false);
				kickOutButton.gameObject.SetActive(false);
				demoteButton.gameObject.SetActive(false);
				banButton.gameObject.SetActive(false);
			}
		} else {
				promoteButton.gameObject.SetActive(false);
				kickOutButton.gameObject.SetActive(false);
				demoteButton.gameObject.SetActive(false);
				banButton.gameObject.SetActive(false);
		}
		controlPanel.Reposition();
	}

	public void Visit() {
		// The cage owner is set before setCage so the visit loads this member's cage.
		HttpClientManager.getInstance().cageOwnerId = clanMemberData.userId;
		FriendData curFriend = new FriendData ();
		curFriend.FirstName = clanMemberData.name;
		curFriend.Id = clanMemberData.userId;
		// A new FriendData is built from only a name and an id, and setCage is passed a null cage
		// id when Cages is null.
		if (curFriend.Cages == null) {
			scene.setCage (curFriend, null);
		} else {
			scene.setCage (curFriend, curFriend.Cages [0].userCageId);
		}
		try{
			if (!curFriend.Id.Equals(DataManager.GetInstanse().userData.id)) {
			}
		}catch(Exception e) {
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			throw e;
		}
		// Closes the clan dialog after the scene switches to the member's cage.
		ClanDialog.instance.Hide ();
	}

	public void Promote() {
		DialogManager.GetInstance().ShowAlertDialog(null, String.Format(StringsConstants.SURE_TO_PROMOTE, clanMemberData.name), StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(PromoteUser), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
	}

	public void PromoteUser() {
		DialogManager.GetInstance().ShowLoadingScreen();
		// Kick and ban use this same call, differing only in the role constant and chat item type
		// passed.
		ClanManager.GetInstance().promoteOrDemoteUser(clanData, clanMemberData, ClanMemberData.ROLE_CO_OWNER, ChatItemData.TYPE_PROMOTE, clanData.clanId);
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void Demote() {
		DialogManager.GetInstance().ShowAlertDialog(null,  String.Format(StringsConstants.SURE_TO_DEMOTE, clanMemberData.name), StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(DemoteUser), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
	}

	public void DemoteUser() {
		DialogManager.GetInstance().ShowLoadingScreen();
		ClanManager.GetInstance().promoteOrDemoteUser(clanData, clanMemberData, ClanMemberData.ROLE_MEMBER, ChatItemData.TYPE_DEMOTE, clanData.clanId);
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void KickOut() {
		DialogManager.GetInstance().ShowAlertDialog(null, String.Format(StringsConstants.SURE_TO_KICK_OUT, clanMemberData.name), StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(KickOutUser), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
	}

	public void KickOutUser() {
		DialogManager.GetInstance().ShowLoadingScreen();
		ClanManager.GetInstance().promoteOrDemoteUser(clanData, clanMemberData, ClanMemberData.ROLE_KICK, ChatItemData.TYPE_KICK, clanData.clanId);
		DialogManager.GetInstance().HideAlertDialog();
	}

	public void Ban() {
		DialogManager.GetInstance().ShowAlertDialog(null, String.Format(StringsConstants.SURE_TO_BAN, clanMemberData.name), StringsConstants.ok, StringsConstants.cancel, false, new EventDelegate.Callback(BanUser), new EventDelegate.Callback(manager.DialogManager.GetInstance().HideAlertDialog));
	}

	public void BanUser() {
		DialogManager.GetInstance().ShowLoadingScreen();
		ClanManager.GetInstance().promoteOrDemoteUser(clanData, clanMemberData, ClanMemberData.ROLE_BAN, ChatItemData.TYPE_BAN, clanData.clanId);
		DialogManager.GetInstance().HideAlertDialog();
	}
}
