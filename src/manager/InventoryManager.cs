using System;
using System.Collections;
using System.Collections.Generic;
using data;
using loader;
using UnityEngine;
using util;

namespace manager
{
	/// <summary>
	/// Singleton that keeps the client-side inventory lists and moves birds and items between the
	/// current cage and the inventory through the server.
	/// </summary>
	public class InventoryManager
	{
		/// <summary>
		/// Convert.ToInt32(false) is 0 and Convert.ToInt32(true) is 1; these are the flag values
		/// sent to SetInventoryFlag, 0 to take out of the inventory and 1 to put in.
		/// </summary>
		public static readonly int FLAG_VALUE_SUBTRACT = Convert.ToInt32(false);

		public static readonly string TYPE_BIRD = "creature";

		public static readonly string TYPE_ITEM = "item";

		public static readonly int FLAG_VALUE_PUT = Convert.ToInt32(true);

		private static InventoryManager instance;

		private List<BirdData> creaturesList = new List<BirdData>();

		private List<ItemData> itemsList = new List<ItemData>();

		private readonly string NO_USER_ITEM_ID = "0";

		// maps item_id to its list of user_item_id that correspond to the same item type which are currently in the inventory
		public IDictionary<string, List<ItemData>> itemId_userItemId_map = new Dictionary<string, List<ItemData>>();

		// for saving time - get a link to the main scene object
		public static GameScene scene;

		/* GET AN INSTANCE , THIS IS A SINGLETON OBJECT */
		/* @return returns an instance of the object */

		private InventoryManager ()
		{
			// Both the constructor and GetInstance assign the static scene, so callbacks use
			// whichever GameScene is on the main camera at the latest GetInstance call.
			scene = Camera.main.GetComponent <GameScene> ();
		}

		public static InventoryManager GetInstance ()
		{
			// Refreshed on every call, not just on first creation, so a reloaded scene's GameScene
			// replaces a stale one even though the instance survives.
			scene = Camera.main.GetComponent <GameScene> ();
			if (instance == null) {
				instance = new InventoryManager ();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			instance = null;
		}

		/* HANDLE ADD A CREATURE TO INVENTORY */
		/* @param birdData - contains all the creature data */

		public void addCreatureToInventory (BirdData birdData)
		{
			if (birdData != null) {
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				// The local lists change only after the server replies with status "ok"; any other
				// status leaves cage and inventory as they were.
				requestObject.onSuccess += delegate(object jsonObject) {
					// The reply may arrive off the main thread, and Unity objects and the UI may
					// only be touched from the main thread.
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						IDictionary jsonObj = (IDictionary)jsonObject;
						if (jsonObj ["status"].ToString ().Equals ("ok")) {
							// The data is moved into the inventory lists before the bird's scene
							// object is removed by userBirdId.
							addCreatureDataToInventory (birdData);
							scene.RemoveBirdById (birdData.userBirdId);
							Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED_TO, Color.white, Constants.TOAST_TIME);
						}
					});
				};
				// The request carries the current cage's id, so the move is tied to the cage shown
				// when it is sent.
				HttpClientManager.getInstance ().SetInventoryFlag (TYPE_BIRD, birdData.userBirdId, FLAG_VALUE_PUT, DataManager.GetInstanse ().GetUserCurCage ().userCageId, requestObject);
			}
		}

		/* HANDLE MOVE A CREATURE DATA FROM THE CURRENT CAGE TO THE INVENTORY */

		public void addCreatureDataToInventory (BirdData birdData)
		{
			// Three collections must stay in step: this list, the shop's inventoryBirds, and the
			// current cage's birdDataList.
			creaturesList.Add (birdData);
			ShopDataManager.GetInstance().inventoryBirds.Add(birdData);
			DataManager.GetInstanse().GetUserCurCage().birdDataList.Remove(birdData);
		}

		/* HANDLE MOVE AN ICE CREAM DATA FROM THE CURRENT CAGE TO THE INVENTORY */

		public void addItemDataToInventory (ItemData itmData)
		{
			itemsList.Add (itmData);
			ShopDataManager.GetInstance().inventoryItems.Add(itmData);
			DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(itmData);
		}

		/* HANDLE REMOVE CREATURE FROM INVENTORY */
		/* @param birdData - contains all the creature data */

		public void RemoveCreatureFromInventory (BirdData birdData)
		{
			if (birdData != null) {
				// Every path through the success callback hides this loading screen first, so it
				// is hidden even when the status is not "ok".
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate(object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						IDictionary jsonObj = (IDictionary)jsonObject;
						if (jsonObj ["status"].ToString ().Equals ("ok")) {
							// Resources only need downloading when the bird's texture is not
							// cached and the bird was not embedded; otherwise it is placed at
							// once.
							if (DataManager.GetInstanse ().birdsTextureList.ContainsKey (birdData.birdId) || birdData.fromEmbed) {
								scene.AddBirdByData (birdData);
								DialogManager.GetInstance ().HideLoadingScreen ();
								Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
								creaturesList.Remove (birdData);
								scene.ShopDialogScript.RemoveBird ();
							} else {
								try{
									// The bird is added, and the inventory list shrunk, only once
									// the downloaded resources are ready; a thrown exception is
									// just logged and the bird stays in the inventory list.
									DataLoader.getInstance ().DownloadBirdResources ((IDictionary)jsonObj ["resources"], delegate() {
										scene.AddBirdByData (birdData);
										DialogManager.GetInstance ().HideLoadingScreen ();
										Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
										creaturesList.Remove (birdData);
										scene.ShopDialogScript.RemoveBird ();
									});
								}
								catch(Exception ex){
									UnityEngine.Debug.LogError(ex);
								}
							}
						}
					});
				};
				HttpClientManager.getInstance ().SetInventoryFlag (TYPE_BIRD, birdData.userBirdId, FLAG_VALUE_SUBTRACT, DataManager.GetInstanse ().GetUserCurCage ().userCageId, requestObject);
			}
		}

		/* HANDLE SELL CREATURE FROM INVENTORY */
		/* @param birdData - contains all the creature data */

		public void SellCreatureFromInventory (BirdData birdData)
		{
			if (birdData != null) {
				// Teenage birds cannot be sold; the toast is shown without any server call.
				if (birdData.age == BirdData.teenage) {
					Util.ShowToastMassage (StringsConstants.CANT_SELL_TEEN, Color.white, Constants.TOAST_TIME);
				} else {

					DialogManager.GetInstance ().ShowLoadingScreen ();
					HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
					// The sell action and removal run only when the server reports the sale done.
					requestObject.onSuccess += delegate(object jsonObject) {
						scene.RunOnMainThread (delegate {
							DialogManager.GetInstance ().HideLoadingScreen ();
							if (((IDictionary)jsonObject) ["status"].ToString ().Equals ("ok")) {
								ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_SELL_BIRD, birdData, false);
								Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
								creaturesList.Remove (birdData);
								scene.ShopDialogScript.RemoveBird ();
							}
						});
					};
					// The sale goes through HttpClientManager.SellBird directly, not
					// SetInventoryFlag.
					HttpClientManager.getInstance ().SellBird (birdData.userBirdId, requestObject, true);
				}
			}
		}

		/* HANDLE SELL ICE CREAM FROM INVENTORY */
		/* @param itemData - object containing all the ice cream data */

		public void SellItemFromInventory (ItemData itemData)
		{
			if (itemData != null) {
				
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				// As with birds, the item counts as sold only when the server reports the sale done.
				requestObject.onSuccess += delegate(object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						if (((IDictionary)jsonObject) ["status"].ToString ().Equals ("ok")) {
							ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_SELL_ITEM, itemData, false);
							Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_SOLD, Color.white, Constants.TOAST_TIME);
							itemsList.Remove (itemData);
							scene.ShopDialogScript.RemoveItem ();							
						}
					});					
				};
				HttpClientManager.getInstance ().SellItem (itemData.userItemId, requestObject, true);
			}
		}

		/* HANDLE ADD ICE CREAM TO INVENTORY */
		/* @param itemData - object containing all the ice cream data*/

		public void addItemToInventory (ItemData itemData)
		{
			if (itemData != null) {
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate(object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						IDictionary jsonObj = (IDictionary)jsonObject;
						if (jsonObj ["status"].ToString ().Equals ("ok")) {
							addItemDataToInventory (itemData);
							scene.removeItemById (itemData.userItemId);							
							// addItemDataToInventory has already taken the item out of the cage
							// list; this second Remove finds nothing and does no harm.
							DataManager.GetInstanse ().GetUserCurCage().itemDataList.Remove(itemData);
							Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED_TO, Color.white, Constants.TOAST_TIME);
						}
					});					
				};
				HttpClientManager.getInstance ().SetInventoryFlag (TYPE_ITEM, itemData.userItemId, FLAG_VALUE_PUT, DataManager.GetInstanse ().GetUserCurCage ().userCageId, requestObject);
			}
		}

		/* HANDLE REMOVE ICE CREAM FROM INVENTORY */
		/* @param itemData - object containing all the ice cream data */

		public void removeItemFromInventory (ItemData itemData)
		{
			if (itemData != null) {
				DialogManager.GetInstance ().ShowLoadingScreen ();
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				requestObject.onSuccess += delegate(object jsonObject) {
					scene.RunOnMainThread (delegate {
						DialogManager.GetInstance ().HideLoadingScreen ();
						IDictionary jsonObj = (IDictionary)jsonObject;
						if (jsonObj ["status"].ToString ().Equals ("ok")) {
							// Item textures are cached per packId, not per item id, so one pack
							// download covers every item in it.
							if (DataManager.GetInstanse ().itemsTextureList.ContainsKey (itemData.packId)) {
								scene.AddItem (itemData);
								DialogManager.GetInstance ().HideLoadingScreen ();
								Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
								itemsList.Remove (itemData);
								scene.ShopDialogScript.RemoveItem ();
							} else {
								try {
									DataLoader.getInstance ().DownloadItemsResources ((IDictionary)jsonObj ["resources"], delegate() {
										scene.AddItem (itemData);
										DialogManager.GetInstance ().HideLoadingScreen ();
										Util.ShowToastMassage (StringsConstants.SUCCESSFULLY_MOVED, Color.white, Constants.TOAST_TIME);
										itemsList.Remove (itemData);
										scene.ShopDialogScript.RemoveItem ();
									});
								} catch (Exception e) {
									Debug.Log (e.Message);
									Debug.Log (e.StackTrace);
									HttpClientManager.getInstance().SendLog (e);
									DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR,
										StringsConstants.quit, StringsConstants.restart, false, ()=> { scene.QuitApplication(); }, GlobalScene.RestartGame, null, false);
								}
							}
						}
					});
				};
				HttpClientManager.getInstance ().SetInventoryFlag (TYPE_ITEM, itemData.userItemId, FLAG_VALUE_SUBTRACT, DataManager.GetInstanse ().GetUserCurCage ().userCageId, requestObject);
			}
		}

		/* CLEAR ALL THE INVENTORY CREATURES */

		public void clearCreatures ()
		{
			if (creaturesList.Count != 0) {
				creaturesList.Clear ();
			}
		}

		/* CLEAR ALL THE INVENTORY ITEMS CONTENT */

		public void clearItems ()
		{
			if (itemsList.Count != 0) {
				itemsList.Clear ();
			}
		}

		public void clearIvnetory ()
		{
			clearCreatures ();
			clearItems ();
		}

		/* GETTER: RETURNS A LIST OF CREATURES */
		/* @return returns a list of creatures*/

		public List<BirdData> GetInventoryCreatureList ()
		{
			return creaturesList;
		}

		/* GETTER: RETURNS A LIST OF ICE CREAMS */
		/* @return returns a list of ice creams*/

		public List<ItemData> GetInventoryItemsList ()
		{
			return itemsList;
		}

		/* SETTER: SET A LIST OF CREATURES AND ICE CREAMS */
		/* @param creatures - a creatures list object */
		/* @param items - an ice creams list object */


		public void setInventoryContent (List<BirdData> creatures, List<ItemData> items)
		{
			// The passed lists are stored as they are, not copied, so later changes the caller
			// makes show up here.
			creaturesList = creatures;
			itemsList = items;
		}

		/* HANDLE REMOVE A CREATURE FROM INVENTORY */
		/* @param birdData - a creature to remove*/

		public void removeCreatureData (BirdData birdData)
		{
			creaturesList.Remove (birdData);
			ShopDataManager.GetInstance().inventoryBirds.Remove(birdData);
		}

		/* HANDLE ADD A CREATURE TO THE INVENTORY LIST */
		/* @param curData - a creature data object */

		public void setCreaturesList (BirdData curData)
		{
			if (curData != null)
				creaturesList.Add (curData);
		}

		/* HANDLE ADD AN ICE CREAM TO THE INVENTORY LIST */
		/* @param itmData - an ice cream data object */

		public void setItemsList (ItemData itmData)
		{
			if (itmData != null)
				itemsList.Add (itmData);
		}

		// Map methods

		/* GETTER: GET NUMBER OF A SPECIFIC OBJECT USER HAS IN HIS INVENTORY */
		/* @param itemId - an ice cream id to return the number */

		public int getItemsCountByItemId (string itemId)
		{
			// An item id missing from the map counts as zero.
			int countItems = 0;

			if (itemId_userItemId_map.ContainsKey (itemId)) {
				countItems = itemId_userItemId_map [itemId].Count;
			}
			return countItems;
		}

		/* HANDLE REMOVE AN ICE CREAM FROM THE LIST */
		/* @param data - ice cream data */

		public void RemoveItemFromMap (ItemData data)
		{
			// The last entry for an item id removes the key itself, so a key always maps to a
			// non-empty list and GetFirstItemDataByItemId can index [0].
			if (itemId_userItemId_map.ContainsKey (data.itemId)) {
				if (itemId_userItemId_map [data.itemId].Count > 1) {
					itemId_userItemId_map [data.itemId].Remove (data);
				} else {
					itemId_userItemId_map.Remove (data.itemId);
				}
			}
		}

		/* GETTER: GET THE FIRST ICE CREAM OF A SPECIFIC ID IN THE INVENTORY */
		/* @param itemId - an ice cream id */

		public ItemData GetFirstItemDataByItemId (string itemId)
		{
				if (itemId_userItemId_map.ContainsKey (itemId)) {
					return itemId_userItemId_map [itemId] [0];
				}
				return null;
		}

		/* HANDLE MOVE A CREATURE FROM SHOP TO INVENTORY */
		/* @param birdData - the creature data from the shop*/

		public void moveCreatureFromShopToInventory (BirdData birdData)
		{
			// Range(0, 100) gives 0 to 99, so the value modulo 2 is 0 or 1 with even odds.
			int random = UnityEngine.Random.Range (0, 100) % 2;
			string birdname = string.Empty;
			if (random > 0) {
				// is male
				birdname = Util.GetRandomMaleName ();
			} else {
				// is female
				birdname = Util.GetRandomFemaleName ();
			}
			// The name is chosen but not used, and no request is sent, so nothing here hides the
			// loading screen.
			DialogManager.GetInstance().ShowLoadingScreen();
		}
	}
}
