/*
 * A tabbed social dialog with profile, friends and community tabs. Each tab-selection method sets
 * its toggle, hides the current tab's object, shows its own, records CurrentMode and asks the
 * tab's script to refresh. Start wires the close button to Hide, caches the profile tab object and
 * stores this dialog in the static instance field. The friends tab runs a full init on its first
 * selection and a lighter update afterwards.
 */
using DG.Tweening;
using UnityEngine;
using util;

public class FriendsDialog : Dialog
{
	private GameScene gameScene;
	public Camera uiCamera;



	public UIToggle friendsToggle;
	public UIToggle communityToggle;
	public UIToggle profileToggle;

	public ProfileTab profileTabScript;
	public FriendsTab friendsTabScript;
	public CommunityTab communityTabScript;

	public Color selectedTabColor;

	public UIButton closeBtn;

	public UILabel profTabLabel;
	public UILabel frTabLabel;
	public UILabel comTabLabel;
	private UILabel currentLabel;

    public FriendMode CurrentMode {get; set;}

    public enum FriendMode {
		profile, friends, community
	}

	private GameObject profileTab;
	public GameObject friendsTab;
	private GameObject communityTab;
	public GameObject currentTab;

    public UISprite blackPixel;

	private bool friendsTabOpened = false;
	private bool communityTabOpened = false;

	/// <summary>
	/// Set in Start to the most recently started dialog.
	/// </summary>
	public static FriendsDialog instance;

	private void Start()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
		EventDelegate.Add(closeBtn.onClick, Hide);

        profileTab = profileTabScript.gameObject;
		instance = this;
	}

	public override void Show()
	{
        base.Show();
    }

	public void ProfileTabSelected()
	{
		// Reselecting the profile tab does nothing.
		if (currentTab == profileTab) {
			return;
		}
		profileToggle.value = true;
		currentLabel = profTabLabel;
		// currentTab must already be set here; unlike the other two tab methods, this one does not
		// check it for null.
		currentTab.SetActive (false);
		profileTab.SetActive(true);
		currentTab = profileTab;
		profileTabScript.UpdateProfile ();
		CurrentMode = FriendMode.profile;
	}

    public void FriendTabSelected()
	{
		if (friendsTabScript.removeBtnsVisible) {
			friendsTabScript.HideRemoveBtns ();
		}
		// Reselecting the friends tab after it has opened, with no pending update, only re-enables
		// touches.
		if (currentTab == friendsTab && !friendsTabScript.update && friendsTabOpened) {
			friendsTabScript.EnableTouches ();
			return;
		}
		// The first opening loads the full friends list from user data; later openings refresh
		// visited friends and update the existing view.
		if (!friendsTabOpened) {
			friendsTabOpened = true;
			friendsToggle.value = true;
			friendsTab = friendsTabScript.gameObject;
			friendsTab.SetActive (true);
			currentLabel = frTabLabel;
			if (currentTab != null) {
				currentTab.SetActive (false);
			}
			currentTab = friendsTab;
			CurrentMode = FriendMode.friends;
			friendsTabScript.InitFriendView (DataManager.GetInstanse ().userData.friendsDataList);
			friendsTabScript.EnableTouches ();
		} else {
			friendsTabScript.InitVisitedFriends ();
			friendsToggle.value = true;
			currentLabel = frTabLabel;
			currentTab.SetActive (false);
			friendsTab.SetActive (true);
			currentTab = friendsTab;
			CurrentMode = FriendMode.friends;
			friendsTabScript.UpdateView ();
			friendsTabScript.EnableTouches ();
		}
	}

    public void CommunityTabSelected(string friendName = null) {
		// A call with a friend name always reinitialises the view, even when the community tab is
		// already showing, and passes that name on to InitCommunityView.
		if (currentTab == communityTab && communityTabOpened && this.IsOpen && friendName == null) {
			return;
		}
		// The community tab's object is cached on its first selection.
		if (!communityTabOpened) {
			communityTabOpened = true;
			communityTab = communityTabScript.gameObject;
		}
		if (currentTab != null) {
			currentTab.SetActive (false);
		}
		communityToggle.value = true;
		currentLabel = comTabLabel;
		communityTab.SetActive (true);
		currentTab = communityTab;
		CurrentMode = FriendMode.community;
		communityTabScript.InitCommunityView(friendName);
    }
}
