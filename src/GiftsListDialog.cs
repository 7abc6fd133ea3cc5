/*
 * Rows are rebuilt on each init, fish first, then items, from the inventory manager's lists. A tap
 * only records the choice and shows its name; the send button posts it to the friend in the
 * player's current-friend field. Inventory lists change only when the server answers, on the main
 * thread. The basket's frame then moves on by one and the dialog hides.
 */
using System.Collections.Generic;
using data;
using item;
using manager;
using UnityEngine;
using util;

/// <summary>
/// In a friend's tank: the fish and items of the player's inventory, one of which is chosen and put
/// as a mystery gift, with a message, into the friend's gift box. The good leaves the inventory.
/// </summary>
public class GiftsListDialog : Dialog
{
	public GameObject gridView;
	public GameObject giftItemPrefab;
	public UILabel selectedLabel;
	public UIInput messageInput;
	public UIButton sendBtn;
	public UIButton closeBtn;

	private GameScene gameScene;
	private ItemController userBasket;
	private BirdData selectedBird;
	private ItemData selectedItem;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (sendBtn.onClick, SendGift);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// One row a good of the inventory; a tap on a row chooses it.
	/// </summary>
	public void InitGiftsListDialog (ItemController userBasket)
	{
		this.userBasket = userBasket;
		// A choice left from an earlier opening is cleared, so sending needs a fresh tap.
		selectedBird = null;
		selectedItem = null;
		selectedLabel.text = string.Empty;
		messageInput.value = string.Empty;
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
		}
		foreach (BirdData birdData in InventoryManager.GetInstance ().GetInventoryCreatureList ()) {
			// Each row's lambda captures its own copy of the good rather than the loop variable.
			BirdData bird = birdData;
			AddRow (bird.name, () => Select (bird, null, bird.name));
		}
		foreach (ItemData itemData in InventoryManager.GetInstance ().GetInventoryItemsList ()) {
			ItemData item = itemData;
			AddRow (item.name, () => Select (null, item, item.name));
		}
		gridView.GetComponent<UIGrid> ().Reposition ();
	}

	void AddRow (string name, EventDelegate.Callback onClick)
	{
		GameObject row = NGUITools.AddChild (gridView, giftItemPrefab);
		// The row prefab must have a child named "Label" holding a UILabel.
		row.transform.Find ("Label").GetComponent<UILabel> ().text = name;
		EventDelegate.Add (row.GetComponent<UIButton> ().onClick, onClick);
	}

	void Select (BirdData birdData, ItemData itemData, string name)
	{
		selectedBird = birdData;
		selectedItem = itemData;
		selectedLabel.text = name;
	}

	public void SendGift ()
	{
		// With nothing chosen, the button does nothing.
		if (selectedBird == null && selectedItem == null) {
			return;
		}
		// The choice is copied, so the reply removes the good that was sent, even if another row
		// is tapped while waiting.
		BirdData bird = selectedBird;
		ItemData item = selectedItem;
		string receiverId = DataManager.GetInstanse ().userData.currentFriend.Id;
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			DialogManager.GetInstance ().HideLoadingScreen ();
			if (bird != null) {
				InventoryManager.GetInstance ().removeCreatureData (bird);
			} else {
				// An item leaves the inventory list, the shop's inventory list and the inventory
				// map.
				InventoryManager.GetInstance ().GetInventoryItemsList ().Remove (item);
				ShopDataManager.GetInstance ().inventoryItems.Remove (item);
				InventoryManager.GetInstance ().RemoveItemFromMap (item);
			}
			// The next gift to this friend waits for the delay (CollectionItem).
			PreferenceManager.getInstance ().SetSentGiftByReceiver (receiverId, Util.GetUnixTimestamp (System.DateTime.UtcNow) / 1000);
			// The basket shows a frame one further on for the added gift; GiftDialog likewise sets
			// this index from its gift count.
			userBasket.curFrameIndex++;
			userBasket.setCurRegion ();
			Util.ShowToastMassage (StringsConstants.success, Color.white, Constants.TOAST_TIME);
			Hide ();
		});
		if (bird != null) {
			HttpClientManager.getInstance ().AddGiftForFriend (int.Parse (bird.birdId), "bird", receiverId, bird.userBirdId, messageInput.value, requestObject);
		} else {
			HttpClientManager.getInstance ().AddGiftForFriend (int.Parse (item.itemId), "item", receiverId, item.userItemId, messageInput.value, requestObject);
		}
	}
}
