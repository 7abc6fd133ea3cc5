using System.Collections;
using System.Collections.Generic;
using data;
using item;
using manager;
using UnityEngine;
using util;

/// <summary>
/// The mystery gifts in one of the player's gift boxes, the oldest shown. A gift opens for free once
/// its time is up, or earlier for seastars. A fish or item goes to the inventory, then may be kept
/// or sold (GiftClaimDialog); a gift of coins, seastars or an elixir is sold for them (sell_gift).
/// </summary>
public class GiftDialog : Dialog
{
	public UILabel giftsCountLabel;
	public UILabel timeLabel;
	public UILabel openPriceLabel;
	public UIButton openBtn;
	public UIButton closeBtn;

	private GameScene gameScene;
	private IList<GiftData> gifts = new List<GiftData> ();
	private ItemController userBasket;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
		EventDelegate.Add (openBtn.onClick, OpenClicked);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// listData is the box's own list in the player's data, so an opened gift leaves the box too.
	/// </summary>
	public void InitGiftDialog (IList<GiftData> listData, ItemController userBasket)
	{
		gifts = listData;
		this.userBasket = userBasket;
		if (gifts.Count == 0) {
			Hide ();
			Util.ShowToastMassage (StringsConstants.haveNoGifts, Color.white, Constants.TOAST_TIME);
			return;
		}
		UpdateView ();
	}

	/// <summary>
	/// The time left counts down while the dialog is open.
	/// </summary>
	public override void Update ()
	{
		if (IsOpen && gifts.Count > 0) {
			UpdateView ();
		}
	}

	void UpdateView ()
	{
		GiftData gift = gifts [0];
		giftsCountLabel.text = gifts.Count.ToString ();
		timeLabel.text = gift.ExpireTime > 0 ? Util.convertTimeInSecondsToString (gift.ExpireTime) : string.Empty;
		openPriceLabel.text = gift.ExpireTime > 0 ? Util.CalculateInstantGrowFeather (gift.ExpireTime, true).ToString () : StringsConstants.FREE;
	}

	public void OpenClicked ()
	{
		GiftData gift = gifts [0];
		if (gift.ExpireTime <= 0) {
			OpenGift (gift, 0);
			return;
		}
		int price = Util.CalculateInstantGrowFeather (gift.ExpireTime, true);
		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.instantClaimGift, price), StringsConstants.ok, StringsConstants.cancel, false, () => {
			DialogManager.GetInstance ().HideAlertDialog ();
			if (DataManager.GetInstanse ().userData.feather < price) {
				gameScene.buyFeathersDialog.Show ();
			} else {
				OpenGift (gift, price);
			}
		}, DialogManager.GetInstance ().HideAlertDialog);
	}

	/// <summary>
	/// A fish or item is asked for in the inventory, so it needs no room in the tank.
	/// </summary>
	void OpenGift (GiftData gift, int instantClaimFeather)
	{
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => GiftOpened (gift, (IDictionary)jsonObject));
		if (gift.Type.Equals ("coin") || gift.Type.Equals ("feather") || gift.Type.Equals ("elixir")) {
			HttpClientManager.getInstance ().SellGift (gift.Id.ToString (), instantClaimFeather > 0 ? 1 : 0, requestObject);
			return;
		}
		HttpClientManager.getInstance ().OpenEasterGift (gift.Id.ToString (), gift.Good_id.ToString (), gift.Type, string.Empty, false, Global.sizeString,
			Global.animQualityString, instantClaimFeather, 1, requestObject);
	}

	void GiftOpened (GiftData gift, IDictionary json)
	{
		DialogManager.GetInstance ().HideLoadingScreen ();
		if (!Util.OptString (json, "status", string.Empty).Equals ("ok")) {
			Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
			return;
		}
		gifts.Remove (gift);
		userBasket.curFrameIndex = gifts.Count;
		userBasket.setCurRegion ();
		Hide ();
		if (json.Contains ("parrot")) {
			BirdData birdData = new BirdData ((IDictionary)json ["parrot"]);
			InventoryManager.GetInstance ().addCreatureDataToInventory (birdData);
			ShowClaim (gift, birdData.name, birdData.sellPriceCoins, null, birdData);
			OptimalSpineManager.GetInstance ().LoadOptimal (birdData.specie, new BirdProperties (birdData.colours, null, 0), gameScene.giftClaimDialog.picTex, false, 1f);
		} else if (json.Contains ("item")) {
			ItemData itemData = new ItemData ((IDictionary)json ["item"]);
			InventoryManager.GetInstance ().addItemDataToInventory (itemData);
			ShowClaim (gift, itemData.name, itemData.sellPriceCoins, itemData, null);
		} else if (gift.Type.Equals ("item")) {
			// A theme: it is now among the player's themes.
			Util.ShowToastMassage (string.Format (StringsConstants.claimGift, StringsConstants.THEME), Color.white, Constants.TOAST_TIME);
		} else {
			if (gift.Type.Equals ("elixir")) {
				// The server gave the gift's elixir: one more in the player's list, shown flying on closing.
				ElixirData mine = DataManager.GetInstanse ().userData.elixirDataList.Find (e => e.id == gift.Good_id);
				if (mine == null)
					DataManager.GetInstanse ().userData.elixirDataList.Add (mine = Util.GetElixirDataById (gift.Good_id));
				mine.count++;
				gameScene.claimedGiftDialogScript.addedElixirCnt = 1;
			}
			DialogManager.GetInstance ().ShowClaimedGiftDialog (gift, null, null, false);
		}
	}

	/// <summary>
	/// As the inventory sells a fish or an item, without the shop's list to update: the shop is closed.
	/// </summary>
	void Sell (BirdData birdData, ItemData itemData)
	{
		DialogManager.GetInstance ().ShowLoadingScreen ();
		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (jsonObject) => gameScene.RunOnMainThread (() => {
			DialogManager.GetInstance ().HideLoadingScreen ();
			ActionManager.getInstanse ().DoAction (birdData != null ? ActionManager.Actions.ACTION_SELL_BIRD : ActionManager.Actions.ACTION_SELL_ITEM, (object)birdData ?? itemData, false);
			Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
			InventoryManager.GetInstance ().removeCreatureData (birdData);
			InventoryManager.GetInstance ().GetInventoryItemsList ().Remove (itemData);
		});
		if (birdData != null)
			HttpClientManager.getInstance ().SellBird (birdData.userBirdId, requestObject, true);
		else
			HttpClientManager.getInstance ().SellItem (itemData.userItemId, requestObject, true);
	}

	/// <summary>
	/// Keeping the good shows what the gift held; selling it sells it from the inventory.
	/// </summary>
	void ShowClaim (GiftData gift, string name, int sellPrice, ItemData itemData, BirdData birdData)
	{
		OptimalData optimalData = new OptimalData ();
		optimalData.sellPriceCoins = sellPrice;
		DialogManager.GetInstance ().ShowGiftClaimDialog (optimalData, name, string.Format (StringsConstants.claimGift, name), () => {
			DialogManager.GetInstance ().HideGiftClaimDialog ();
			DialogManager.GetInstance ().ShowClaimedGiftDialog (gift, itemData, birdData, true);
		}, () => {
			DialogManager.GetInstance ().HideGiftClaimDialog ();
			Sell (birdData, itemData);
		});
	}
}
