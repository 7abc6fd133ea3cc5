/*
 * Context menu that pops up next to a placed item in the cage. It offers sell, move, flip and, for
 * decorative items, zoom. Show binds the dialog to one item and decides which button groups are
 * visible. It shrinks the background to fit those buttons and moves the panel next to the item,
 * keeping it on screen. The action handlers work on the item found again by userItemId, which Show
 * must set first. Selling goes through a confirmation alert, then the server, then RemovingItem on
 * the main thread. Moving goes either to the inventory or to the cage-switch dialog.
 */
using System;
using UnityEngine;
using DG.Tweening;
using data;
using System.Collections.Generic;
using item;
using loader;
using manager;
using util;

public class ItemPropertiesDialog : Dialog
{
	public UIButton sellBtn;
	public UIButton switchBtn;
	public UIButton minusBtn;
	public UIButton plusBtn;
	public UIButton editBtn;
	public UISprite background;
	public UISprite button;
	public UITable buttonsTable;
	public ItemData itemData;
	private BoxCollider2D bgCollider;
	/// <summary>
	/// Static, so the value is shared by every instance; Show sets it, and the sell, remove and
	/// lookup paths read it.
	/// </summary>
	public static string userItemId { get; set; }
	private GameScene gameScene;
	private ItemController itemController;
	private ItemController item;
	private float bgDefaultWidth;

	/// <summary>
	/// Full button count that bgDefaultWidth was measured with; visibleButtonsCount starts here and
	/// drops by one for each hidden group.
	/// </summary>
	private static readonly int buttonsMaxCount = 3;
	public static float ZOOM_MAX_VALUE = 0.4f;
	public static float ZOOM_MIN_VALUE = -0.4f;
	/// <summary>
	/// Zoom limits as scale factors: 1 + 0.4 = 1.4 at most and 1 - 0.4 = 0.6 at least.
	/// </summary>
	public static float ZOOM_MAX_SCALE = 1f + ZOOM_MAX_VALUE;
	public static float ZOOM_MIN_SCALE = 1f + ZOOM_MIN_VALUE;

	private float zoomStep = 0.2f;
	private int visibleButtonsCount = buttonsMaxCount;

	private Boolean firstTime = true;

	private void Start ()
	{
	}
	
	public void Show (ItemController itemController, GameScene gameScene)
	{
		base.Show ();

		this.gameScene = gameScene;
		
		itemData = itemController.itemData;
		this.itemController = itemController;

		userItemId = itemData.userItemId;

		// The default width is cached only on the first Show, before any group can be hidden,
		// because SetBgWidth always computes from the full-width layout.
		if (firstTime) {
			bgDefaultWidth = background.width;
			firstTime = false;
            bgCollider = GetComponent<BoxCollider2D> ();
		}

        this.item = this.gameScene.GetItemById (userItemId);

		// Collect items, and Easter collect items while Easter is enabled, cannot be sold, so the
		// sell button is hidden for them.
		if (itemData.isTypeCollect || 
		   (itemData.isTypeEasterCollect && DataManager.GetInstanse().userData.configData.enableEaster)) {
			HideSellContainer ();
		} else {
			ShowSellContainer ();
		}
		
		if (itemData.itemTypeString.Equals ("decorative")) {
			ShowZoom ();
		} else {
			HideZoom ();
		}

		Camera uiCamera = InputController.GetInstance ().uiCamera;
		// The item's anchor is projected from world space to the screen, using getY for y, and
		// then into the UI camera's world space so the panel can sit on it.
		Vector2 itemScreenPos = Camera.main.WorldToScreenPoint(new Vector3(itemController.transform.position.x,itemController.getY(),itemController.transform.position.z));
		itemScreenPos = uiCamera.ScreenToWorldPoint (itemScreenPos);

		Vector3 bottomLeft = uiCamera.ScreenToWorldPoint (Vector3.zero);
		Vector2 topRight = uiCamera.ScreenToWorldPoint (new Vector2 (Screen.width, Screen.height));

		Vector2 colliderSize = bgCollider.size;
		
		// Horizontally the panel is pushed inward until half the collider width fits inside the
		// left or right screen edge.
		if (itemScreenPos.x - colliderSize.x/2 <= bottomLeft.x) {
			itemScreenPos = new Vector2 (bottomLeft.x+colliderSize.x/2, itemScreenPos.y);
		} else if (itemScreenPos.x + colliderSize.x/2 >= topRight.x) {
			itemScreenPos = new Vector2 (topRight.x-colliderSize.x/2,itemScreenPos.y);
		}

		// At the bottom edge y is raised so the panel clears the edge; near the top, y is moved
		// down by half the collider height.
		if (itemScreenPos.y - colliderSize.y/2 <= bottomLeft.y) {
			itemScreenPos = new Vector2 (itemScreenPos.x, bottomLeft.y+colliderSize.y/2);
		} else if (itemScreenPos.y + colliderSize.y/2 >= topRight.y) {
			itemScreenPos = new Vector2 (itemScreenPos.x, itemScreenPos.y-colliderSize.y/2);
		}

		gameScene.itemPropertiesDialogScript.transform.position = itemScreenPos;
	}


	/// <summary>
	/// The activeSelf checks in the show and hide methods keep visibleButtonsCount from changing
	/// twice when the same state is requested again.
	/// </summary>
	public void HideSellContainer ()
	{

		if (sellBtn.gameObject.activeSelf) {
			sellBtn.gameObject.SetActive (false);
			visibleButtonsCount--;
			SetBgWidth ();
			buttonsTable.Reposition ();
	     }
	}
	
	public void ShowSellContainer ()
	{

		if (!sellBtn.gameObject.activeSelf) {
			sellBtn.gameObject.SetActive (true);
			visibleButtonsCount ++;
			SetBgWidth ();
			buttonsTable.Reposition ();
           }
	}
	
	/// <summary>
	/// Plus, minus and edit are toggled together and counted as a single button slot, keyed on
	/// editBtn's state.
	/// </summary>
	public void HideZoom ()
	{
		if (editBtn.gameObject.activeSelf) {
			plusBtn.gameObject.SetActive (false);
			minusBtn.gameObject.SetActive (false);
			editBtn.gameObject.SetActive (false);
			visibleButtonsCount --;
			SetBgWidth ();
			buttonsTable.Reposition ();
		}
	}
	
	public void ShowZoom ()
	{
		if (!editBtn.gameObject.activeSelf) {
			plusBtn.gameObject.SetActive (true);
			minusBtn.gameObject.SetActive (true);
			editBtn.gameObject.SetActive (true);
			visibleButtonsCount ++;
			SetBgWidth ();
			buttonsTable.Reposition ();
		}
	}

	public void SetBgWidth ()
	{
		// Each hidden slot removes a button width plus padding on both sides. Example: default
		// 300, button 60, padding 5, two visible gives 300 - (60 + 10) * 1 = 230.
		background.width = (int)(bgDefaultWidth - (button.width + 2*buttonsTable.padding.x)*(buttonsMaxCount-visibleButtonsCount));
	}

	public void FlipItem ()
	{
		// The flip sign and the sign of the x scale are negated together, so later zoom steps can
		// use isFlipped to grow the x scale in the right direction.
		item.itemData.isFlipped = -1f * item.itemData.isFlipped;

		item.gameObject.transform.localScale = new Vector2(-1f * item.gameObject.transform.localScale.x, item.gameObject.transform.localScale.y);

		item.FlipItem ();

		item.isPositionChanged = true;
	}

	public void ZoomMinusItem ()
	{
		// Scales are compared in hundredths to avoid float drift. From 1.0 the steps go 0.8, then
		// 0.6; at 0.6, 60 is below 80, so the item stops shrinking.
		if (Mathf.Round ((this.item.gameObject.transform.localScale.y) * 100) >= Mathf.Round((ZOOM_MIN_SCALE + this.zoomStep) * 100)) {

			this.item.itemData.zoomValue -= zoomStep;
			
			// Moving x by isFlipped times the step changes its size in line with y while keeping
			// its sign, for example -1.0 becomes -0.8 when isFlipped is -1.
			float x = item.gameObject.transform.localScale.x - item.itemData.isFlipped * zoomStep;
			item.gameObject.transform.localScale = new Vector2(x, item.gameObject.transform.localScale.y - zoomStep);
			this.item.isPositionChanged = true;
			
			// A y scale that lands just below 1, between 0.990 and 1, snaps to exactly 1 so
			// repeated steps return to the natural size.
			if (item.gameObject.transform.localScale.y > 0.990f) {
				if (item.gameObject.transform.localScale.y < 1) {
					item.gameObject.transform.localScale = new Vector2(item.gameObject.transform.localScale.x, 1);
				}
			}
			
			this.item.ChangeItemSize ();
		}
		

	}
	
	public void ZoomPlusItem ()
	{
		// This mirrors ZoomMinusItem: growth is allowed while y is at most 1.2, so the largest
		// scale reached is 1.4.
		if (Mathf.Round ((this.item.gameObject.transform.localScale.y) * 100) <= Mathf.Round ((ZOOM_MAX_SCALE - this.zoomStep) * 100)) {

			this.item.itemData.zoomValue += zoomStep;

			float x = item.gameObject.transform.localScale.x + item.itemData.isFlipped * zoomStep;
			item.gameObject.transform.localScale = new Vector2(x, item.gameObject.transform.localScale.y + zoomStep);
			this.item.isPositionChanged = true;
			
			if (item.gameObject.transform.localScale.y > 0.990f) {
				if (item.gameObject.transform.localScale.y < 1) {
					item.gameObject.transform.localScale = new Vector2(item.gameObject.transform.localScale.x, 1);
				}
			}
			
			this.item.ChangeItemSize ();
		}
	}

	public void SellItem ()
	{
		if (item == null) {
			return;
		}

		DialogManager.GetInstance ().ShowAlertDialog (null, string.Format (StringsConstants.sellItemMessage, item.itemData.sellPriceCoins), StringsConstants.SELL_BUTTON, StringsConstants.cancel, false,
			new EventDelegate.Callback(() => {
				Hide ();
				DialogManager.GetInstance ().HideAlertDialog ();
				// The last standable item in the cage cannot be sold; the dialog still closes and
				// only a toast appears.
				if (item.itemData.isStandable && (gameScene.GetStandableItemCount () <= 1)) {
					
					Util.ShowToastMassage (StringsConstants.stickCount, Color.white, Constants.TOAST_TIME);
					return;
				}
				
				DialogManager.GetInstance ().ShowLoadingScreen ();
				
				HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
				
				// Only a success handler is attached, and SellItemHandle hops to the main thread
				// before touching the scene.
				requestObject.onSuccess += SellItemHandle;
				
				HttpClientManager.getInstance ().SellItem (userItemId, requestObject, false);
			}),
			new EventDelegate.Callback (DialogManager.GetInstance ().HideAlertDialog), null, false);

	}

	public void SellItemHandle (object jsonObject)
	{
		gameScene.RunOnMainThread (RemovingItem);
	}
	
	/// <summary>
	/// The sell action runs on the controller the dialog was shown with. Standable, feed and bird
	/// house items first send their occupants flying away. The item then leaves both the scene and
	/// the current cage's data list.
	/// </summary>
	public void RemovingItem ()
	{
		ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_SELL_ITEM, itemController.gameObject, true);

		if (item.itemData.isStandable || item.itemData.isFeed || item.itemData.isBirdHouse) {
			gameScene.flyFromItem (item);
		}
		
		gameScene.removeItemById (userItemId);
		
		DataManager.GetInstanse ().GetUserCurCage ().itemDataList.Remove (itemData);
		
		DialogManager.GetInstance ().HideLoadingScreen ();
	}

	public void Move ()
	{
		// Items that cannot go to the inventory skip the choice and go straight to the cage
		// switch; all other items get an alert offering inventory or another cage.
		if (itemData.isTypeCollect || 
		   (itemData.isTypeEasterCollect && DataManager.GetInstanse().userData.configData.enableEaster)) {
				
			InitItemSwitch ();
			
		} else {
			DialogManager.GetInstance ().ShowAlertDialog ("Move Item", StringsConstants.MOVE_ITEM, StringsConstants.INVENTORY, StringsConstants.OTHER_CAGE, true, new EventDelegate.Callback (MoveItemToInventory), new EventDelegate.Callback (InitItemSwitch), null, true);
		}
	}
	
	public void MoveItemToInventory ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		// The same last-standable rule as selling applies here, so a cage always keeps at least
		// one standable item.
		if (item.itemData.isStandable && (gameScene.GetStandableItemCount () <= 1)) {
			
			Hide ();
			Util.ShowToastMassage (StringsConstants.stickCountForInventory, Color.white, Constants.TOAST_TIME);
			return;
		}
		
		// A full inventory, where the count reaches the limit, only shows a toast and leaves this
		// dialog open.
		if (InventoryManager.GetInstance ().GetInventoryItemsList ().Count >= DataManager.GetInstanse ().userData.userInventoryItemsLimit) {
			Util.ShowToastMassage (StringsConstants.INVENTORY_LIMITATION, Color.white, Constants.TOAST_TIME);
		} else {
			Hide ();
			
			if (item.itemData.isStandable || item.itemData.isFeed || item.itemData.isBirdHouse) {
				gameScene.flyFromItem (item);
			}
			
			
			DialogManager.GetInstance ().ShowLoadingScreen ();
			InventoryManager.GetInstance ().addItemToInventory (itemController.itemData);
			
		}
	}
	
	
	/// <summary>
	/// The cage-switch dialog is shown before it is filled with the user's cages, the current cage
	/// index and the configured cage count.
	/// </summary>
	public void InitItemSwitch ()
	{
		DialogManager.GetInstance ().HideAlertDialog ();
		
		Hide ();
		gameScene.cagesSwitchDialogScript.Show();
		gameScene.cagesSwitchDialogScript.InitSwitchCageView (DataManager.GetInstanse ().userData.cages,
		                                                      DataManager.GetInstanse ().GetUserCurCage ().index,
		                                                      string.Empty,
		                                                      DataManager.GetInstanse ().userData.configData.cagesConfig.Count, false, false);
	}
}
