/*
 * Renders one chat row. drawMessage fills in the name, role, relative time and a coloured message
 * text; InitRowHeight resizes the background and collider to fit the text; InitListener toggles
 * the row's visit and add-friend buttons. The two static button fields are shared by all rows and
 * remember the last row whose buttons were shown, so opening one row hides the previous row's
 * buttons. Adding a friend sends a request whose success handler uses the gameScene cached by
 * drawMessage, so drawMessage must run first.
 */
using UnityEngine;
using System.Collections;
using data;

public class ChatMessageItem : MonoBehaviour {
	private int additionalHeight = -20;
	private int messageAdditionalHeight = 50;
	

	private ChatItemData chatItemData;
	public UILabel name;
	public UILabel message;
	public UILabel grade;
	public UILabel time;
	public UISprite bg;
	public UIButton visitButton;
	public UIButton addFriendBtn;
	public BoxCollider boxCollider;
	Vector2 namePosition = new Vector2();

	public Color messageColor;
	public Color greenColor;
	public Color redColor;

	private float borderHeight;
	private static UIButton currentButton;
    private static UIButton currentFriendButton;
	private FriendData friendData;
    
	private GameScene gameScene;

	public ChatMessageItem(ChatItemData chatItemData){
		this.chatItemData = chatItemData;
	}

	public void InitRowHeight(){
		// borderHeight is the gap between the top of the background and the top of the name label,
		// with both centred. The new height repeats that gap three times around name and message.
		// Example: background 100 and name at y 30 with height 20 give a gap of 10; a message of
		// height 40 then makes the background 90 and moves the name to y 25.
		borderHeight = bg.height/2 - name.transform.localPosition.y - name.height/2;
		bg.height = name.height+message.height + (int)(3*borderHeight);
		// namePosition first holds the collider size, which matches the new background, before it
		// is reused for the name's position.
		namePosition.x = bg.width;
		namePosition.y = bg.height;
		boxCollider.size = namePosition;
		namePosition.x = name.transform.localPosition.x;
		namePosition.y = bg.height/2 - borderHeight - name.height/2;
		name.transform.localPosition = namePosition;
	}
	public ChatItemData getChatItemData(){
		return chatItemData;
	}
	public void setChatItemData(ChatItemData chatItemData){
		this.chatItemData = chatItemData;
	}

	public void drawMessage(){
		gameScene = Camera.main.GetComponent<GameScene>();

        name.text = chatItemData.userName;
		if (chatItemData.role.Equals (ClanMemberData.ROLE_CO_OWNER)) {
			// Co-owner rows show a display string instead of the raw role value, and this
			// overwrites the role stored in chatItemData.
			chatItemData.role = StringsConstants.CO_OWNER;
		}
		grade.text = chatItemData.role;

		// Age is server time minus the message timestamp, which is parsed as a double and
		// truncated. Zero or a negative age shows "just now".
		long secondsAgo = DataManager.GetInstanse ().userData.serverTime - (long)(double.Parse(chatItemData.timestamp));
		if (secondsAgo <= 0) {
			time.text = StringsConstants.JUST_NOW;
		} else {
			time.text = util.Util.convertTimeInSecondsToString (secondsAgo)+StringsConstants.AGO;
		}
		// Each message type picks a colour and a text. Promote, demote, kick and ban format the
		// target's name into a template, a donation uses the sender's name, and unknown types show
		// an empty message.
		if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_MESSAGE)){
			message.color = messageColor;
			message.text = chatItemData.message;
		} else if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_PROMOTE)){
			message.color = greenColor;
			message.text = string.Format(StringsConstants.WAS_PROMOTED_BY, chatItemData.targetName);     
		} else if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_DEMOTE)){
			message.color = redColor;
			message.text = string.Format( StringsConstants.WAS_DEMOTED_BY, chatItemData.targetName);     
		} else if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_KICK)){
			message.color = redColor;
			
			message.text = string.Format(StringsConstants.WAS_KICKED_OUY_BY, chatItemData.targetName);       
		} else if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_BAN)){
			message.color = redColor;
			
			message.text = string.Format(StringsConstants.WAS_BANNED_BY, chatItemData.targetName);   
		} else if(chatItemData.messageType.Equals(data.ChatItemData.TYPE_DONATE_MONEY)){
			message.color = greenColor;
			message.text = string.Format(StringsConstants.HAS_DONATED_CONS, chatItemData.userName);   
		} else {
			message.color = messageColor;
			message.text = string.Empty;
		}


		EventDelegate.Add (addFriendBtn.onClick, AddUser);

	}

	public void InitListener(){
        HideAddFriendButton();
        // On another user's row, a second tap hides the already open visit button and returns.
        // Otherwise the previously open row's button is hidden and this row's buttons become the
        // current ones. Own messages never get a visit button.
        if(!chatItemData.userId.Equals(DataManager.GetInstanse().userData.id)){
			if(visitButton.gameObject.activeSelf){
                visitButton.gameObject.SetActive(false);
                return;
            }else{
                HideVisitButton();
				visitButton.gameObject.SetActive(true);
				currentButton = visitButton;
				currentFriendButton = addFriendBtn;
            }
        }else{
            HideVisitButton();
		}
		HideAddFriendButton();
		InitFriendButton();
	}

	public void InitFriendButton()
	{
		for (int i = 0; i < DataManager.GetInstanse().userData.friendsDataList.Count; i++) 
		{
			// Senders already in the friends list keep the add button hidden.
			if (DataManager.GetInstanse().userData.friendsDataList[i].Id.Equals(chatItemData.userId))
			{
				addFriendBtn.gameObject.SetActive (false);
				HideAddFriendButton ();
				return;
			}
			if (!chatItemData.userId.Equals (DataManager.GetInstanse ().userData.id)) {
				addFriendBtn.gameObject.SetActive(true);
			}
		}
	}
	public void AddUser()
	{
		// The friend count minus one is compared with FRIENDS_LIMIT, and at the limit a toast
		// shows instead of a request.
		if (DataManager.GetInstanse().userData.friendsDataList.Count - 1 >= util.Constants.FRIENDS_LIMIT)
		{
            util.Util.ShowToastMassage(StringsConstants.friendsLimit, Color.white, util.Constants.TOAST_TIME);
		}
		else
		{
			manager.DialogManager.GetInstance().ShowLoadingScreen();	
			manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
			requestObject.onSuccess+=AddUserSuccess;
			manager.HttpClientManager.getInstance().AddNeighbor(chatItemData.userId, requestObject);

	    }
	}

	public void AddUserSuccess(object jsonObject)
	{
		// The response is handled on the main thread because it updates the UI.
		gameScene.RunOnMainThread(delegate {
			AddUserFromChat(jsonObject);
		});
	}

	public void AddUserFromChat(object jsonObject)
	{
		// The response must hold a neighbor dictionary. It becomes a FriendData added to the
		// friends tab, goal 25 is credited, and the chat closes with touches re-enabled.
		System.Collections.IDictionary dictionary = (System.Collections.IDictionary)jsonObject;
		System.Collections.IDictionary neighbor = (System.Collections.IDictionary)dictionary["neighbor"];
		friendData = new FriendData(neighbor);
		gameScene.friendsDialogScript.friendsTabScript.AddFriend(friendData);
		manager.GoalManager.getInstance().HandleGoal(25);
		manager.DialogManager.GetInstance().HideLoadingScreen();
		gameScene.friendsDialogScript.communityTabScript.EnableTouches();
		gameScene.chatScript.Close();
		InputController.GetInstance().EnableUITouches();
	}

	public void Visit(){
        // Hides the shared visit button, sets the HTTP client's cageOwnerId to this sender, and
        // loads their cage using a FriendData built from the chat data.
        currentButton.gameObject.SetActive(false);
        manager.HttpClientManager.getInstance().cageOwnerId = chatItemData.userId;
        FriendData friendData = new FriendData();
        friendData.FirstName = chatItemData.userName;
        friendData.Id = chatItemData.userId;
        if (friendData.Cages == null)
        {
            Camera.main.GetComponent<GameScene>().setCage(friendData, null);
        }
        else
        {
            Camera.main.GetComponent<GameScene>().setCage(friendData, friendData.Cages[0].userCageId);
        }
	}
	public void HideVisitButton(){
		if (currentButton != null) {
			currentButton.gameObject.SetActive (false);
		}
	}
    public void HideAddFriendButton()
    {
		if (currentFriendButton != null){
            currentFriendButton.gameObject.SetActive(false);
        }
    }

	
} 
