/*
 * Shop purchase confirmation for one item. InitItemBuy must run first, because it fills the title,
 * description and image and caches the GameScene that ItemBuy and Hide depend on. ItemBuy then
 * splits on category. A theme that is already owned is applied at once; one that is not yet owned
 * is bought through BuyTheme. Any other item is bought through BuyItem and placed in the current
 * cage, with its resources downloaded first if they are not loaded. Every network callback hops to
 * the main thread through RunOnMainThread before touching scene or UI state.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using item;
using loader;
using util;

public class ItemBuyDialog : Dialog
{
	public UILabel title;
	public UILabel desc;
	public UILabel buyLabel;
	public UITexture itemImage;
	public UIButton cancelBtn;
	public UIButton buyBtn;
	
	FlingerItemData flingerItemData;
	private GameScene gameScene;

	public UIPanel mainPanel;
	
	public override void Show ()
	{
	
		EventDelegate.Add (cancelBtn.onClick, new EventDelegate.Callback(Hide));
		EventDelegate.Add (buyBtn.onClick, new EventDelegate.Callback( () => {
			ItemBuy ();
		}));
	
		base.Show ();
		
	}
	
	/// <summary>
	/// The item data is read as a ShopItemData for its name and description, so callers are
	/// expected to pass that subtype.
	/// </summary>
	public void InitItemBuy (FlingerItemData flingerItemData, Texture image)
	{
		this.flingerItemData = flingerItemData;
		gameScene = Camera.main.GetComponent<GameScene>();

		ShopItemData itmData = flingerItemData as ShopItemData;

		itemImage.mainTexture = image;
	
		title.text =  itmData.Name;

		desc.text = itmData.Description;

		gameScene.callSyncCage ();

	}

	/// <summary>
	/// The dialog closes and the loading screen appears before the request goes out, so the user
	/// cannot tap buy again while it is pending.
	/// </summary>
	public void ItemBuy ()
	{
		
		ShopItemData itmData = flingerItemData as ShopItemData;
		
		Hide ();
		DialogManager.GetInstance ().ShowLoadingScreen ();
		// Themes and plain items follow separate server calls and separate success handling.
		if (itmData.Category.Equals(ShopDataManager.CATEGORY_THEME)) {
			
			// An owned theme costs nothing and needs no request; it is applied straight away.
			if (itmData.HasItem) {
				gameScene.SetCurentTheme (itmData);
			} else {
				
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += (object response) => {
					// Ownership is set in the callback itself, before the main-thread hop, so the
					// flag is already true when the theme is applied.
					itmData.HasItem = true;
					IDictionary jsonObject = (IDictionary)response;

					gameScene.RunOnMainThread (() => {
						// Themes count SalePrice as spent, as plain items below do.
						GoalManager.getInstance ().SpendCoin (itmData.SalePrice);
						gameScene.SetCurentTheme (itmData);
					});
					
				};
				
				// A failed theme purchase offers only quitting or restarting the game, not a
				// retry.
				requestObject.onError += (string errorMessage) => {
					gameScene.RunOnMainThread (() => {
						DialogManager.GetInstance ().HideLoadingScreen ();
						DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false,
						                                             new EventDelegate.Callback (() => {
							gameScene.QuitApplication ();
						}), 
						                                             new EventDelegate.Callback (GlobalScene.RestartGame), null, false);
					});
					
				}; 
				
				HttpClientManager.getInstance ().BuyTheme (itmData.ItemId, "itemtype", Global.sizeString,false, requestObject);
			}
			
		} else {
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += (object response) => {
			
				gameScene.RunOnMainThread (() => {
					
					IDictionary jsonObject = (IDictionary)response;
					// The server's "item" object becomes the new placed item, and its itemId is
					// parsed as an int for the goal checks below.
					ItemData itemData = new ItemData ((IDictionary)jsonObject ["item"]);
					
					// for achieve purchased (no need for action response for achieves)
					GoalManager.getInstance ().HandleGoal ((int)GoalData.GoalTypeEnum.Purchase, itmData.SalePrice, int.Parse (itemData.itemId));

					// for purchase Challenge
					GoalManager.getInstance ().HandleGoal ((int)GoalData.GoalTypeEnum.PurchaseChallenge, itmData.SalePrice);

					// for buy same items
					GoalManager.getInstance ().HandleGoal ((int)GoalData.GoalTypeEnum.BuySameItem, itmData.SalePrice, int.Parse (itemData.itemId));
					
					// Coins are deducted and the item joins the current cage's list before any
					// rendering, so the data is updated even if the resources still have to
					// download.
					GoalManager.getInstance ().SpendCoin (itmData.SalePrice);
					DataManager.GetInstanse ().GetUserCurCage ().itemDataList.Add (itemData);
					GameObject itemObject = null;
					// When the item's pack texture is already cached, the item can be added, shown
					// and pinged right away.
					if (DataManager.GetInstanse ().itemsTextureList.ContainsKey (itemData.packId)) {
						Hide ();
						gameScene.ShopDialogScript.Hide ();
						itemObject = gameScene.AddItem (itemData);
						DialogManager.GetInstance ().HideLoadingScreen ();
						itemObject.GetComponent<ItemController> ().PingPongItem ();
					} else {
						
						try {
							// Otherwise the item is added only in the callback once the
							// "resources" from the response have downloaded, and the loading
							// screen stays up until then.
							DataLoader.getInstance ().DownloadItemsResources (
								(IDictionary)jsonObject ["resources"],
							delegate {
									
									itemObject = gameScene.AddItem (itemData);
									DialogManager.GetInstance ().HideLoadingScreen ();
									itemObject.GetComponent<ItemController> ().PingPongItem ();
									
								}
							);

							// The shop and this dialog close right after the download starts,
							// without waiting for it to finish.
							Hide ();
							gameScene.ShopDialogScript.Hide ();

						} catch (Exception e) {
							Debug.Log (e.Message);
							Debug.Log (e.StackTrace);
							HttpClientManager.getInstance ().SendLog (e);
							DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false,
							                                             new EventDelegate.Callback (() => {
								gameScene.QuitApplication ();
							}), 
							                                             new EventDelegate.Callback (GlobalScene.RestartGame), null, false);
						}
						
					}
				});
				
			};
			// A failed plain-item purchase only clears the loading screen and shows a toast, so
			// the user can try again.
			requestObject.onError += (string errorMessage) => {
				gameScene.RunOnMainThread (() => {
					DialogManager.GetInstance ().HideLoadingScreen ();
					Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
				});
			};
			
			// The placement string is a fixed literal passed as given.
			HttpClientManager.getInstance ().BuyItem (itmData.ItemId, "dir:1,x:-1,y:-1,onOff:false,flip:1,zoom:0",false, Global.sizeString, requestObject);
		}
	}

   
	/// <summary>
	/// Touches on the shop underneath are re-enabled before the dialog closes; this needs
	/// gameScene, which InitItemBuy sets.
	/// </summary>
	public override void Hide ()
	{
		gameScene.ShopDialogScript.EnableShopTouches ();

		base.Hide ();
	}

}
