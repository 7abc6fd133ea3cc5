/*
 * Shows the current special offer from SpecialOfferManager: its name, prices, discount percent and
 * one reward row per granted reward. Show clears the old rows and rebuilds them through
 * InitWidgets. BuyOffer pays either in feathers or through the store purchaser. PurchaseCompleted
 * grants each reward row's reward, closes the offer on the server and notifies the game scene. The
 * reward list built in InitWidgets is the shared state that PurchaseCompleted reads later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using manager;
using DG.Tweening;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using data;
using util;

public class SpecialOfferDialog : Dialog {

	/// <summary>
	/// Format for the discount badge; {0} is the whole-number percent off.
	/// </summary>
	public static readonly string percentStr = "{0}%\nOFF";

	public UILabel title;
	public UILabel description;
	public UILabel priceDiscount;
	public UILabel price;
	public UILabel percent;
	public UISprite priceFeatherSprite;
	public UISprite priceDiscountFeatherSprite;
	public GameObject table;

	UITable offerTable;

	/// <summary>
	/// Rows built for the current offer; PurchaseCompleted grants rewards from these, so the list
	/// must survive Hide.
	/// </summary>
	IList<SpecialRewardIIem> specialRewardIIemList = new List<SpecialRewardIIem>();
	SpecialRewardIIem specialRewardIIem;
	public GameObject specialRewardItemPrefab;
	IList<GameObject> offerItemList = new List<GameObject>();

	RewardData rewardData;
	GameScene gameScene;
	
	public override void Show() 
	{
		base.Show();

		// The scene is looked up once and reused on later shows.
		if (gameScene == null) {
			gameScene = Camera.main.GetComponent<GameScene>();
		}
		// Rows must be cleared before InitWidgets adds new ones, or rewards from an earlier show
		// would be listed and granted twice.
		ClearOfferView();
		rewardData = SpecialOfferManager.GetInstance().currOfferData.rewardData;
		InitWidgets();
		try {
		} catch(System.Exception ex){
			Debug.Log(ex.Message + "\n" + ex.StackTrace);
		}



	}


	public void InitWidgets () {
		offerTable = table.GetComponent<UITable>();
		title.text = SpecialOfferManager.GetInstance().currOfferData.Name;
		description.text = SpecialOfferManager.GetInstance().currOfferData.Description;
		priceDiscount.text = rewardData.DiscountPrice;
		price.text = rewardData.Price;

		// Prices are parsed with the invariant culture, so "7.50" reads the same on any device
		// locale.
		float priceValue = float.Parse(rewardData.Price, System.Globalization.CultureInfo.InvariantCulture);
		float dis = float.Parse(rewardData.DiscountPrice, System.Globalization.CultureInfo.InvariantCulture);
		
		// Example: Price "10.00" and DiscountPrice "7.50" give (100 * 2.5) / 10 = 25, shown as
		// "25%\nOFF". The int cast truncates, so 33.9 becomes 33.
		percent.text = string.Format(percentStr, (int)((100 * (priceValue - dis)) / priceValue));

		if(rewardData.isFeatherCurrency){
			priceFeatherSprite.gameObject.SetActive(true);
			priceDiscountFeatherSprite.gameObject.SetActive(true);
			// Places the feather icon just right of the label's centre. Example: label width 80
			// and sprite width 32 give 40 + 96/8 = 52, using integer division.
			priceFeatherSprite.transform.localPosition = new Vector3(this.price.width/2 + priceFeatherSprite.width*3/8 ,priceFeatherSprite.transform.localPosition.y);

			priceDiscountFeatherSprite.transform.localPosition = new Vector3(this.priceDiscount.width/2 + priceDiscountFeatherSprite.width*3/8 ,priceDiscountFeatherSprite.transform.localPosition.y);
		}else{
			priceFeatherSprite.gameObject.SetActive(false);
			priceDiscountFeatherSprite.gameObject.SetActive(false);
			// For real-money offers no feather icon shows, and a dollar sign is appended to both
			// price texts.
			this.priceDiscount.text += '$';
			this.price.text += '$';
		}

		// A reward gets a row only when its field is not the exact string "0"; the checks run in
		// the order coin, feather, theme, creature.
		if (!rewardData.CoinAmount.Equals("0")) {
			SpecialRewardIIem specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_coin );
			specialRewardIIemList.Add(specialRewardIIem);
		}
		
		if (!rewardData.FeatherAmount.Equals("0")) {
			SpecialRewardIIem specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_feather);
			specialRewardIIemList.Add(specialRewardIIem);
		}

		if (!rewardData.ThemeId.Equals("0")) {
			SpecialRewardIIem specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_theme);
			specialRewardIIemList.Add(specialRewardIIem);
		}
		
		if (!rewardData.CreatureId.Equals("0")) {
			SpecialRewardIIem specialRewardIIem = NGUITools.AddChild(table.gameObject, specialRewardItemPrefab).GetComponent<SpecialRewardIIem>();
			specialRewardIIem.Init(rewardData, RewardData.RewardType.type_creature);
			specialRewardIIemList.Add(specialRewardIIem);
		}

		// Hides the plus sign on the last row so that plus signs appear only between rows. At
		// least one of the four fields must be non-"0", or this index is -1.
		specialRewardIIemList[specialRewardIIemList.Count - 1].HidePlus();

		offerTable.Reposition();
	}


	public void ClearOfferView () {
		// The loop ends only as the child count drops. It therefore relies on NGUITools.Destroy
		// taking each child off the table at once; Unity's plain Destroy waits until the end of
		// the frame.
		while (table.gameObject.transform.childCount > 0) {
			NGUITools.Destroy(table.gameObject.transform.GetChild(0).gameObject);
		}
		
		specialRewardIIemList.Clear();
	}

	public override void Hide() {
		base.Hide();
	}

	/// <summary>
	/// Feather offers are settled here on the device. Store offers hand off to Purchaser, and that
	/// path does not call PurchaseCompleted itself.
	/// </summary>
	public void BuyOffer () {
		if (rewardData.isFeatherCurrency) {
			// Price is compared as an integer feather count. When the user is short, a toast shows
			// if payments are disabled; otherwise the feather shop opens.
			if (DataManager.GetInstanse().userData.feather < int.Parse(rewardData.DiscountPrice)) {
				if (DataManager.GetInstanse().userData.configData.disablePayment){
					Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
				}else{
					gameScene.buyFeathersDialog.Show();
				}
			} else {
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_BUY_OFFER, int.Parse(rewardData.DiscountPrice), false);
				PurchaseCompleted();
			}
		} else {
			// The purchaser reads its product id from a static field, so it must be set before
			// BuyNonConsumable.
			Purchaser.kProductIDNonConsumable = rewardData.Sku;
			Purchaser.GetInstance().BuyNonConsumable();
		}
	}
	
	public void PurchaseCompleted() {
		// Hiding first is safe because the reward rows are cleared only on the next Show.
		this.Hide();
		
		// Each row grants the reward for its type. Coin and feather grants pass no argument;
		// themes and creatures use the id stored on the row's reward data.
		for (int i = 0; i < specialRewardIIemList.Count; i++) {
			if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_coin) {
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASED_OFFER_COIN, null, false);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_feather) {
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_GET_PURCHASED_OFFER_FEATHER, null, false);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_theme) {
				AddTheme(specialRewardIIemList[i].rewardData.ThemeId);
			} else if (specialRewardIIemList[i].rewardType == RewardData.RewardType.type_creature) {
				AddCreature(specialRewardIIemList[i].rewardData.CreatureId);
			}
		}
		
		
		// Ends the user's offer on the server; the empty request means success and failure are not
		// handled here.
		HttpClientManager.getInstance().SetOfferEndDate(SpecialOfferManager.GetInstance().currOfferData.UserOfferId, new HttpClientManager.RequestObject());
		gameScene.offerBuyComplete();
	}
	
	public void AddCreature (string birdId) {
		// Random.Range with int bounds excludes the upper one, so the type is 0 or 1, and 0 draws
		// from the female name list.
		int creatureType = Random.Range(0, 2);
		string[] parrotNameArray = (creatureType == 0) ? Constants.FEMALE_PARROT_NAMES : Constants.MALE_PARROT_NAMES;
		int index = Random.Range(0, parrotNameArray.Length);
		string birdName = parrotNameArray[index];
					
		// The loading screen is hidden in both the success and the error callback.
		DialogManager.GetInstance().ShowLoadingScreen();

		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
		request.onSuccess += (object response) => {
			// Network callbacks can run off the main thread, so Unity work is posted back to the
			// main thread.
			gameScene.RunOnMainThread(() => {
				IDictionary dictionary = (IDictionary) response;
				
				BirdData birdData = new BirdData((IDictionary)dictionary["parrot"]);
				
				// A creature of a swimming species gets its swim flag only when the user's current
				// cage has the Valentine theme.
				if (DataManager.GetInstanse().GetUserCurCage().themeId.Equals(Constants.VALENTINE_THEME_ID))
				{
					if(birdData.isSwimmingBirdSpecie())
					{
						birdData.swimFlag = true;
					}
				}
				
				GoalManager.getInstance().HandleGoal(10, birdData.price, int.Parse(birdData.specie));
				GoalManager.getInstance().HandleGoal(1, birdData.price, int.Parse(birdData.birdId));	
				DialogManager.GetInstance().HideLoadingScreen();
				
				InventoryManager.GetInstance().addCreatureDataToInventory(birdData);
			});
		};
		request.onError += (string errorMessage) => {
			gameScene.RunOnMainThread(() => {
				DialogManager.GetInstance().HideLoadingScreen();
				Util.ShowToastMassage(StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
			});
		};
		
		HttpClientManager.getInstance().BuyBirdAsync(DataManager.GetInstanse().userData.id, birdId, birdName, creatureType, BirdData.adult, Global.sizeString, Global.animQualityString, 1, request);	
	}
		
	public void AddTheme (string themeId)
	{
		// Nothing is requested when the offered theme is already the user's current theme.
		if (!DataManager.GetInstanse().userData.currentTheme.Equals(themeId))
		{
			HttpClientManager.RequestObject requestBuyItem = new HttpClientManager.RequestObject ();
			requestBuyItem.onSuccess += (object response) =>
			{
				if (ShopDataManager.GetInstance().themes != null)
				{
					for (int i = 0; i < ShopDataManager.GetInstance().themes.Count; i++)
					{
						ShopItemData item = (ShopItemData)ShopDataManager.GetInstance().themes[i];
						if (item.ItemId.Equals(themeId))
						{
							item.HasItem = true;
							// Writing the item back keeps the change even if ShopItemData is a
							// value type.
							ShopDataManager.GetInstance().themes[i] = item;
						}
					}
				}
				

			};
			requestBuyItem.onError += (string errorMessage) =>
			{
				gameScene.RunOnMainThread(() =>
				{
					// A failed theme request leaves the user only two choices: quit or restart the
					// game.
					DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, 
					                                            StringsConstants.restart, false, () =>
					{
						gameScene.QuitApplication();
					}, GlobalScene.RestartGame);
				});
			};
			HttpClientManager.getInstance().BuyTheme(themeId, "itemtype", Global.sizeString, true, requestBuyItem);
		}
	}
}
