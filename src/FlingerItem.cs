using System.IO;
using UnityEngine;
using data;
using loader;
using manager;
using util;

/// <summary>
/// One card of the shop's scrolling list, pooled and refilled by ShopDialog: the good's picture, name,
/// price in coins or seastars (an inventory good shows what it sells for), its buy button and the
/// new and locked badges. A card that scrolls out of the shop's view tells the shop, which moves the
/// card at the far end of the pool to the other end.
/// </summary>
public class FlingerItem : MonoBehaviour {

	public UITexture image;
	public UILabel title;
	public UILabel priceLabel;
	public UISprite coinSprite;
	public UISprite featherSprite;
	public UIButton buyBtn;
	/// <summary>
	/// The card's background; tapping it does what the buy button does.
	/// </summary>
	public GameObject panel;
	public UISprite newBadge;
	public UILabel lockLabel;
	/// <summary>
	/// Shown on a locked card: unlocks the good early for seastars.
	/// </summary>
	public UIButton unlockBtn;

	[HideInInspector]
	public ShopDialog shopDialog;
	[HideInInspector]
	public FlingerItemData flingerItemData;
	/// <summary>
	/// Index of the shown good in the shop's list.
	/// </summary>
	[HideInInspector]
	public int itemDataIndex;
	/// <summary>
	/// Slot of this card in the shop's pool, left to right.
	/// </summary>
	[HideInInspector]
	public int itemNumber;

	/// <summary>
	/// Below the good's level and not unlocked early: the shop won't sell it.
	/// </summary>
	[HideInInspector]
	public bool locked;

	private bool wasVisible;

	public void InitFlingerItem (FlingerItemData data) {
		flingerItemData = data;
		// A card refilled after moving to the other end of the pool starts out of view.
		wasVisible = false;
		int coins = 0;
		int feathers = 0;
		int level = 0;
		bool isNew = false;
		string unlockType = null;
		string goodId = null;

		if (data is ShopItemData) {
			ShopItemData item = (ShopItemData)data;
			title.text = item.Name;
			coins = item.HasItem ? 0 : item.Price;
			feathers = item.HasItem ? 0 : item.BuyPriceFeather;
			level = item.Level;
			isNew = item.IsNew;
			unlockType = item.Category.Equals (ShopDataManager.CATEGORY_THEME) ? UnlockedGoodsManager.TYPE_THEME : UnlockedGoodsManager.TYPE_ITEM;
			goodId = item.ItemId;
		} else if (data is ShopBirdData) {
			ShopBirdData bird = (ShopBirdData)data;
			title.text = bird.Title;
			coins = bird.Price;
			feathers = bird.BuyPriceFeather;
			level = bird.Level;
			isNew = bird.IsNew;
			unlockType = UnlockedGoodsManager.TYPE_FISH;
			goodId = bird.BirdId;
		} else if (data is BirdData) {
			title.text = ((BirdData)data).name;
			coins = ((BirdData)data).sellPriceCoins;
		} else if (data is ItemData) {
			title.text = ((ItemData)data).name;
			coins = ((ItemData)data).sellPriceCoins;
		}

		// A good costs coins or seastars; one that costs neither shows no price.
		bool inFeathers = feathers > 0;
		priceLabel.text = (inFeathers ? feathers : coins).ToString ();
		priceLabel.gameObject.SetActive (inFeathers || coins > 0);
		featherSprite.gameObject.SetActive (inFeathers);
		coinSprite.gameObject.SetActive (!inFeathers && coins > 0);

		newBadge.gameObject.SetActive (isNew);
		locked = DataManager.GetInstanse ().userData.level < level && !UnlockedGoodsManager.GetInstance ().IsUnlocked (unlockType, goodId);
		lockLabel.text = string.Format (StringsConstants.UNLOCKS_AT_LEVEL, level);
		lockLabel.gameObject.SetActive (locked);
		unlockBtn.gameObject.SetActive (locked);
		unlockBtn.onClick.Clear ();
		EventDelegate.Add (unlockBtn.onClick, () => AskUnlock (unlockType));

		LoadImage (data);
	}

	/// <summary>
	/// Asks whether to pay the unlock price of the good's type, then has the shop unlock it.
	/// </summary>
	private void AskUnlock (string unlockType) {
		ConfigData config = DataManager.GetInstanse ().userData.configData;
		int price = unlockType == UnlockedGoodsManager.TYPE_THEME ? config.themeUnlockFeather
			: unlockType == UnlockedGoodsManager.TYPE_ITEM ? config.itemUnlockFeather : config.fishUnlockFeather;
		FlingerItemData data = flingerItemData;
		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.UNLOCK_GOOD, price), StringsConstants.UNLOCK, StringsConstants.cancel, true,
			() => {
				DialogManager.GetInstance ().HideAlertDialog ();
				shopDialog.UnlockGoods (data);
			}, DialogManager.GetInstance ().HideAlertDialog);
	}

	private void LoadImage (FlingerItemData data) {
		image.mainTexture = null;
		if (string.IsNullOrEmpty (data.Url) || string.IsNullOrEmpty (data.Path))
			return;
		if (!Directory.Exists (data.Path)) {
			Directory.CreateDirectory (data.Path);
		}
		HttpClientManager.getInstance ().Download (data.Url, data.Path, false, path => {
			Texture2D texture;
			// The card may show another good by the time its picture arrives.
			if (flingerItemData == data && DataLoader.getInstance ().textures.TryGetValue (path, out texture)) {
				image.mainTexture = texture;
			}
		});
	}

	/// <summary>
	/// Whether the card's centre lies in the shop's view: the scrolling panel's clip area, as wide as
	/// the shop panel.
	/// </summary>
	public bool verifyVisibility () {
		UIPanel clip = shopDialog.shopDraggablePanel;
		float x = clip.transform.InverseTransformPoint (transform.position).x - clip.clipOffset.x;
		return Mathf.Abs (x) <= shopDialog.shopPanel.width / 2;
	}

	void Update () {
		if (shopDialog == null || flingerItemData == null)
			return;
		bool visible = verifyVisibility ();
		if (wasVisible && !visible) {
			shopDialog.StartCoroutine (shopDialog.ItemIsInvisible (itemNumber));
		}
		wasVisible = visible;
	}
}
