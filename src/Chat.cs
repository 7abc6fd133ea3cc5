/*
 * Drives a clan chat panel that slides in and out from the side of the screen. With no clan data,
 * the panel shows a no-clan label. With clan data, it builds one pooled row per message from
 * ClanChatManager and shows the clan's name and icon. Open and Close move the panel and its toggle
 * button together by the background's world width using iTween. The tween start and completion
 * callbacks switch the scene's chat button collider off and back on. Send posts the typed text and
 * then redraws the whole list through InitChat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using manager;
using network;
using UnityEngine;
using Object = System.Object;
using util;

public class Chat : MonoBehaviour
{
	GameScene gameScene;
	UITable chatListTable;

	public GameObject chatListgridView;
	public GameObject chatItemPrefab;
	public GameObject chatContainer;

	public bool isOpen;
	public UIInput messageInput;
	/// <summary>
	/// Rows are reused across Init calls: CreateChatItems only grows this list, and
	/// ClearAllChatItems is the only method here that shrinks it.
	/// </summary>
	IList<GameObject> chatItemList = new List<GameObject>();
	/// <summary>
	/// Duration in seconds of each open or close tween.
	/// </summary>
	float chatAnimSpeed = 0.5f;
	ChatMessageItem chatMessageItem;

	public UILabel noClanabel;

	/// <summary>
	/// Assigned in Start, so it stays null until this component has started.
	/// </summary>
	public static Chat instance;
	public UISprite clanIcon;
	public UILabel clanNameLabel;
	public UISprite clanNameBg;
	public UISprite bg;
	public UISprite arrow;
	public UIButton chatButton;
	Vector3 moveBy;
	public BoxCollider coll;

	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		noClanabel.text = StringsConstants.EMPTY_CLAN_MESSAGE;

		instance = this;
		gameObject.GetComponent<UIAnchor> ().enabled = false;

		if (gameScene.notificationImage.gameObject.activeSelf) {
			gameScene.notificationImage.gameObject.SetActive (false);
		}

		// worldCorners runs bottom-left, top-left, top-right, bottom-right, so this is the
		// background's world width; corners at x -1 and 2 give 3.
		moveBy = new Vector3 (bg.worldCorners [2].x - bg.worldCorners [0].x, 0f);
		// Both colliders take the background's pixel size so the whole panel area catches input.
		gameObject.GetComponent<BoxCollider2D> ().size = new Vector2 (bg.width, bg.height);
		coll.size = new Vector2 (bg.width, bg.height);
   }

	/// <summary>
	/// Timers start only when the user is in a clan; without clan data nothing is scheduled.
	/// </summary>
	public void StartChatTimers ()
	{
		if (DataManager.GetInstanse ().userData.clanData != null) {
			ClanChatManager.GetInstance ().PreloadMessages ();
			ClanChatManager.GetInstance ().SetTimerForEventPooling ();
		}
	}

	/// <summary>
	/// Re-entry point after any change; without a clan the header falls back to the fixed text and
	/// no icon, otherwise the full list is rebuilt.
	/// </summary>
	public void InitChat ()
	{
		if (DataManager.GetInstanse ().userData.clanData == null) {
			clanNameLabel.text = "Club";
			clanIcon.gameObject.SetActive (false);
			this.DeactivateChatView ();
		}
		else {
			ActivateChatView();
			this.Init();
		}
	}
    
	public void ActivateChatView () 
	{
		messageInput.enabled = true;
		noClanabel.gameObject.SetActive (false);
		chatContainer.SetActive (true);
		SetClanNameView ();
	}

	void DeactivateChatView () 
	{
		messageInput.enabled = false;
		noClanabel.gameObject.SetActive (true);
		chatContainer.SetActive (false);
		SetClanNameView ();
	}

	public void SetClanNameView () 
	{
		if (DataManager.GetInstanse().userData.clanData != null) {
			clanNameLabel.gameObject.SetActive(true);
			clanNameBg.gameObject.SetActive(true);
		} 
		else {
			clanNameLabel.gameObject.SetActive(false);
			clanNameBg.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Row i is bound to message i after the pool is grown; rows beyond the current message count
	/// keep whatever they showed before. Reposition runs after every row's height is set, so the
	/// table lays out with final sizes.
	/// </summary>
	public void Init () {
		chatListTable = chatListgridView.GetComponent<UITable>();
		List<ChatItemData> chatItemDataList = ClanChatManager.GetInstance().GetChatItemDataList();
		CreateChatItems(chatItemDataList.Count);
		for (int chatitemdataindex = 0; chatitemdataindex < chatItemDataList.Count; chatitemdataindex++) {
			chatMessageItem = chatItemList[chatitemdataindex].GetComponent<ChatMessageItem>();
			chatMessageItem.setChatItemData(chatItemDataList[chatitemdataindex]);

            chatMessageItem.drawMessage();
			chatMessageItem.InitRowHeight();
		}
		// The first row never offers the visit or add-friend buttons.
		if( chatItemList.Count > 0){
			chatItemList[0].GetComponent<ChatMessageItem>().HideVisitButton();
			chatItemList[0].GetComponent<ChatMessageItem>().HideAddFriendButton();
		}
		chatListTable.Reposition();
		if (DataManager.GetInstanse().userData.clanData != null) {
			clanNameLabel.text = DataManager.GetInstanse().userData.clanData.name;
			clanIcon.gameObject.SetActive(true);
			clanIcon.spriteName = DataManager.GetInstanse().userData.clanData.icon;
		}

		// The badge appears only when the user is in a clan, the panel is closed and a message has
		// arrived; in every other case it is hidden.
		if (DataManager.GetInstanse ().userData.clanData != null && !isOpen && ClanChatManager.GetInstance().GetIsChatMessageReceived()) {
			showNotificationImage ();
		} else {
			hideNotificationImage ();
		}
	}

	/// <summary>
	/// Adds only the shortfall: a pool of 5 asked for 7 gains 2 rows, and a pool of 5 asked for 3
	/// is left unchanged.
	/// </summary>
	public void CreateChatItems (int ChatItemsCount)
	{
		int itemsToAdd = 0;
		if (chatItemList.Count < ChatItemsCount) {
			itemsToAdd = ChatItemsCount - chatItemList.Count;
		}

		for (int itemToAdd = 0; itemToAdd < itemsToAdd; itemToAdd++) {
			chatItemList.Add(NGUITools.AddChild (chatListgridView, chatItemPrefab));
		}
	}
	
	/// <summary>
	/// Destroys every row and empties the list, so the next Init instantiates all rows afresh.
	/// </summary>
	public void ClearAllChatItems () {
		for (int chatItemIndex = 0; chatItemIndex < chatItemList.Count; chatItemIndex++) {
			NGUITools.Destroy(chatItemList[chatItemIndex]);
		}
		chatItemList.Clear();
	}

	public void Open()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
        this.gameObject.SetActive(true);

        // A negative x slides left by the background width; iTween calls OnStart and OnComplete on
        // this object by name at the tween's start and end.
        iTween.MoveBy (gameObject, iTween.Hash ("x", -(bg.worldCorners [2].x - bg.worldCorners [0].x), "time", chatAnimSpeed, "oncomplete", "OnComplete", "onstart", "OnStart"));
		// The toggle button moves by the same offset and time so it stays attached to the panel's
		// edge.
		iTween.MoveBy (chatButton.gameObject, iTween.Hash ("x", -(bg.worldCorners [2].x - bg.worldCorners [0].x), "time", chatAnimSpeed));

		isOpen = true;
		hideNotificationImage ();
		arrow.flip = UIBasicSprite.Flip.Horizontally;

		if (gameScene != null) {
			gameScene.chatButton.GetComponent<BoxCollider> ().enabled = true;
			if (gameScene.isSelectorOpen) {
				gameScene.CloseRightSelector ();
			}
		}

    }

	public void OnComplete() 
	{
		if (gameScene != null) {
			gameScene.chatButton.GetComponent<BoxCollider> ().enabled = true;
		}
	}

	/// <summary>
	/// Deactivation waits until the slide-out finishes, so the panel stays visible while it
	/// animates away.
	/// </summary>
	public void OnCompleteClose () {
		if (gameScene != null) {
			gameScene.chatButton.GetComponent<BoxCollider> ().enabled = true;
		}
		this.gameObject.SetActive(false);
	}

	public void OnStart () {
		if (gameScene != null) {
			gameScene.chatButton.GetComponent<BoxCollider> ().enabled = false;
		}
	}

	public void Close()
	{
		// Mirrors Open with a positive offset, and OnCompleteClose runs at the end instead of
		// OnComplete.
		iTween.MoveBy (gameObject, iTween.Hash ("x", (bg.worldCorners [2].x - bg.worldCorners [0].x), "time", chatAnimSpeed, "oncomplete", "OnCompleteClose", "onstart", "OnStart"));
		iTween.MoveBy (chatButton.gameObject, iTween.Hash ("x", (bg.worldCorners [2].x - bg.worldCorners [0].x), "time", chatAnimSpeed));
		isOpen = false;
		arrow.flip = UIBasicSprite.Flip.Nothing;
		if( chatItemList.Count > 0){
			chatItemList [0].GetComponent<ChatMessageItem> ().HideVisitButton ();
			chatItemList [0].GetComponent<ChatMessageItem> ().HideAddFriendButton ();
		}
	}

	public void OpenClanDialog() {
        Close();
        gameScene.settingsBtn.enabled = true;
        gameScene.initClanDialog(null);
    }
	
	/// <summary>
	/// Empty input and users without a clan are ignored. The field is cleared before InitChat
	/// redraws the list from ClanChatManager.
	/// </summary>
	public void Send() {
		if (DataManager.GetInstanse ().userData.clanData != null) {
			if (messageInput.value.Length > 0) {
				ClanChatManager.GetInstance().SendChatMessage(messageInput.value, ChatItemData.TYPE_MESSAGE);
				messageInput.value = string.Empty;
				this.InitChat ();
			}
		}
	}


	public void showNotificationImage(){
		if (gameScene != null) {
			gameScene.notificationImage.gameObject.SetActive (true);
		}
	}

	public void hideNotificationImage(){
		if (gameScene != null) {
			gameScene.notificationImage.gameObject.SetActive (false);
		}
	}
}
