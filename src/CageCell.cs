/*
 * Backs one cell in the cage list and in the switch-cage dialog, turning clicks into server
 * requests: buying this cage, showing it, moving the selected bird or item into it, or making it
 * the first cage. initCageCell must run first, because it caches the GameScene and dialogs that
 * almost every other method uses. Each request gets a RequestObject whose success handler pushes
 * its work onto the main thread through gameScene.RunOnMainThread, and most requests share
 * addCageError for failures. The cell's index selects its entry in the user's or visited friend's
 * cage list, so the list order must match the cells.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CageCell : MonoBehaviour
{
    private const string CAGE_NORMAL = "cage_normal";
    public UILabel birdCount;
    public UILabel lockedLevel;
    public int index { get; set; }
    public int price { get; set; }
    public int level { get; set; }
    public data.CageData cageData;
    public data.CagesConfig cagesConfig { get; set; }
    public UIButton cageBtn;
    public UISprite cageCellBg;

    public GameObject cagesSwitchDialog;
    public CagesDialog cagesDialogScript;

    public BoxCollider boxCollider;

    public void setBirdCount(int count)
    {
        birdCount.text = count.ToString();
    }

    public void setLockedLevel(int level)
    {
        // Used for cells the player's level has not unlocked yet; setCageName writes the cage's
        // name into the same label.
        lockedLevel.text = "Level " + level;
    }

    public void setCageName(string name)
    {
        lockedLevel.text = name;
    }

    public UILabel BirdCount
    {
        get { return birdCount; }
    }

    public UILabel LockedLevel
    {
        get { return lockedLevel; }
    }
    GameScene gameScene;

    // Use this for initialization
    public void Start()
    {

    }

    public void initCageCell()
    {
        // Looks up the GameScene on the main camera. Until this runs, gameScene is null and the
        // click handlers below cannot reach the dialogs.
        gameScene = Camera.main.GetComponent<GameScene>();
        cagesSwitchDialog = gameScene.cagesSwitchDialogScript.gameObject;
        cagesDialogScript = gameScene.cagesDialogScript.GetComponent<CagesDialog>();
    }
    private CagesComparator cagesComparator = new CagesComparator();

    public UIButton setDefaultBtn;
    public UISprite defaultBtnBg;

    static EventDelegate.Callback functionHolder;
    static EventDelegate.Callback second;
    public void SetDefaultCage()
    {
		// Asks for confirmation first. OK runs orderCages, and Cancel only closes the alert.
		manager.DialogManager.GetInstance().ShowAlertDialog(StringsConstants.orderCageDialogTitle, StringsConstants.orderCageDialogDesc,
		                                                    StringsConstants.ok, StringsConstants.cancel, false, orderCages, 
                                                            delegate {
                                                                manager.DialogManager.GetInstance().HideAlertDialog();
                                                            }, null, false);
    }

    public void ShowDialog()
    {
        int cageBalance = DataManager.GetInstanse().userData.coin;
        // The level requirement is checked before the price, so a locked cage only shows the level
        // message. When coins are short, the confirm action is BuyCageIfNotMoney, which checks the
        // balance again when pressed; otherwise confirming buys directly.
        if (DataManager.GetInstanse().userData.level < this.level)
        {
			manager.DialogManager.GetInstance().ShowOkDialog(null, string.Format(StringsConstants.cantBuy, level), StringsConstants.ok, Cancel, null);
        }
        else
        if (cageBalance < price)
        {
            manager.DialogManager.GetInstance().ShowAlertDialog(null, string.Format(StringsConstants.newCageMessage, price), StringsConstants.buyCage, StringsConstants.cancel, false, BuyCageIfNotMoney, Cancel);
        }
        else
        {
            manager.DialogManager.GetInstance().ShowAlertDialog(null, string.Format(StringsConstants.newCageMessage, price), StringsConstants.buyCage, StringsConstants.cancel, false, BuyCage, Cancel);
        }
    }
    public void Cancel()
    {
        manager.DialogManager.GetInstance().HideAlertDialog();
    }

    public void BuyCageIfNotMoney()
    {
        manager.DialogManager.GetInstance().HideAlertDialog();
        // The balance is read again because it may have changed while the alert was open. If it is
        // still short, the coin shop opens instead of a request being sent.
        int cageBalance = DataManager.GetInstanse().userData.coin;
        if (cageBalance < price)
        {
            gameScene.buyCoinsDialogScript.Show();
        }
        else
        {
            BuyCage();
        }
    }
    public void BuyCage()
    {
        // Both dialogs close and the loading screen appears before the request; addCageSuccess or
        // addCageError hides it again.
        manager.DialogManager.GetInstance().HideAlertDialog();
        cagesDialogScript.Hide();
        manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
        requestObject.onSuccess += addCageSuccess;
        requestObject.onError += addCageError;
        manager.DialogManager.GetInstance().ShowLoadingScreen();
        // The server is sent this cell's index, not a cage id.
        manager.HttpClientManager.getInstance().addCage(index, requestObject);
    }

    public void addCageSuccess(object jsonObject)
    {
        // The response is handled on the main thread because it updates data and UI.
        gameScene.RunOnMainThread(() =>
                                  {
            System.Collections.IDictionary json = (System.Collections.IDictionary)jsonObject;
            // The new cage is recorded only when the response carries user_cage. It is built with
            // this cell's index and appended to the user's cage list.
            if (json.Contains("user_cage"))
            {
                cageData = new data.CageData((System.Collections.IDictionary)json["user_cage"], index);
                DataManager.GetInstanse().userData.cages.Add(cageData);
                manager.DialogManager.GetInstance().HideLoadingScreen();
				util.Util.ShowToastMassage(StringsConstants.SUCCESSFULLY_BOUGHT, Color.white, util.Constants.TOAST_TIME);
                // Goal 5 and coin spending receive the price only for coin-priced cages; other
                // cage types report 0.
                manager.GoalManager.getInstance().HandleGoal(5,
                    cagesConfig.getType() == data.CagesConfig.TYPE_COIN ? price : 0);
                manager.GoalManager.getInstance().SpendCoin(cagesConfig.getType() == data.CagesConfig.TYPE_COIN ? price : 0);
            }
        });
    }

    public void BirdsCountView(object obj)
    {
        // Shows the count label, starting at zero.
        BirdCount.enabled = true;
        setBirdCount(0);
    }

    public void addCageError(string errorMessage)
    {
        // Shared error handler for every request in this class: it hides the loading screen and
        // shows a generic error toast on the main thread.
        Debug.Log("Erroooor : " + errorMessage);
        gameScene.RunOnMainThread(() =>
        {
            manager.DialogManager.GetInstance().HideLoadingScreen();
            util.Util.ShowToastMassage(StringsConstants.JSON_ERROR, Color.white, util.Constants.TOAST_TIME);
        });
    }

    public void SwitchCageOnClick()
    {
        try
        {
            // When visiting a friend, the cell indexes the friend's cages; otherwise it indexes
            // the user's own cages.
            if (util.Global.currentViewMode == util.Global.ViewMode.viewModeFriend)
            {
                gameScene.cagesSwitchDialogScript.Hide();
                gameScene.setCage(DataManager.GetInstanse().userData.currentFriend, DataManager.GetInstanse().userData.currentFriend.Cages[index].userCageId);
            }
            else
            {
                gameScene.cagesDialogScript.Hide();
                // The breed lab's request flag is reset only when the selected cage actually
                // changes, so reopening the same cage keeps its breed lab state.
                if (!BreedLabDialog.userCageId.Equals(DataManager.GetInstanse().userData.cages[index].userCageId))
                {
                    BreedLabDialog.userCageId = DataManager.GetInstanse().userData.cages[index].userCageId;
                    BreedLabDialog.isRequestSentFlag = false;
                }
                gameScene.setCage(null, DataManager.GetInstanse().userData.cages[index].userCageId);
                manager.GoalManager.getInstance().UpdateCurrentCageGoals(DataManager.GetInstanse().GetUserCurCage());
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void SwitchBirdCage()
    {
        // The current count is parsed from the label text, so the label must hold a plain integer.
        // A cage already at BIRD_MAX_COUNT refuses the bird with a toast.
        if (int.Parse(birdCount.text) >= util.Constants.BIRD_MAX_COUNT)
        {
			util.Util.ShowToastMassage(string.Format(StringsConstants.CAGE_LIMITATION, util.Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
        }
        else
        {
            gameScene.cagesSwitchDialogScript.Hide();
            manager.DialogManager.GetInstance().ShowLoadingScreen();
            manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
            requestObject.onSuccess += SwitchCageHandle;
            requestObject.onError += addCageError;
            manager.HttpClientManager.getInstance().ChangeParrotCage(CagesDialog.userBirdId,
                                                                     DataManager.GetInstanse().userData.cages[index].userCageId, requestObject);
        }
    }

    void SwitchCageHandle(object jsonObject)
    {
        // Both actions are queued in this order because BirdSwitchComplete needs the bird still in
        // the scene to read its birdData before RemoveBirdById deletes it.
        gameScene.RunOnMainThread(BirdSwitchComplete);
        gameScene.RunOnMainThread(delegate {
            gameScene.RemoveBirdById(CagesDialog.userBirdId);
        });
        cagesDialogScript.IsOpen = false;
    }

    void BirdSwitchComplete()
    {
        // A bird may have either a Spine or a sprite-animated controller, so the Spine component
        // is tried first and AnimatedBird is the fallback.
        creature.BirdController birdController = gameScene.getBirdById(CagesDialog.userBirdId).GetComponent<creature.SpineBird>();
        if (birdController == null)
            birdController = gameScene.getBirdById(CagesDialog.userBirdId).GetComponent<creature.AnimatedBird>();
        DataManager.GetInstanse().userData.cages[index].addBirdData(birdController.birdData);
		util.Util.ShowToastMassage(StringsConstants.changeCageSuccess, Color.white, util.Constants.TOAST_TIME);
    }

    public void SwitchItemCage()
    {
        item.ItemController item = gameScene.GetItemById(ItemPropertiesDialog.userItemId);
        // The switch dialog closes even when the item is no longer in the scene.
        gameScene.cagesSwitchDialogScript.Hide();
        if (item == null)
            return;
        // A standable item is not moved while the scene holds one or no standable items; a toast
        // explains instead.
        if (item.itemData.isStandable && gameScene.GetStandableItemCount() <= 1)
        {
			util.Util.ShowToastMassage(StringsConstants.stickCountForSwitch, Color.white, util.Constants.TOAST_TIME);
        }
        else
        {
            manager.DialogManager.GetInstance().ShowLoadingScreen();
            manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
            requestObject.onSuccess += SwitchItemHandle;
            requestObject.onError += addCageError;
            manager.HttpClientManager.getInstance().ChangeItemCage(ItemPropertiesDialog.userItemId,
                                                                     DataManager.GetInstanse().userData.cages[index].userCageId, requestObject);
        }
    }

    public void SwitchItemHandle(object jsonObject)
    {
        gameScene.RunOnMainThread(SwitchingItem);
    }

    public void SwitchingItem()
    {
        manager.DialogManager.GetInstance().HideLoadingScreen();
		ItemPropertiesDialog itemPropertiesScript = manager.LayoutManager.GetInstance().GetLayoutByName<ItemPropertiesDialog>(manager.LayoutManager.ITEM_PROPERTIES);
        item.ItemController item = gameScene.GetItemById(ItemPropertiesDialog.userItemId);
        // For standable, feed and birdhouse items, birds fly off the item before it is removed
        // from the scene.
        if (item != null && (item.itemData.isStandable || item.itemData.isFeed || item.itemData.isBirdHouse))
        {
            gameScene.flyFromItem(item);
        }
        if (item != null)
        {
            gameScene.removeItemById(ItemPropertiesDialog.userItemId);
            // The item data moves from the current cage's list to the target cage's list.
            DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(item.itemData);
            DataManager.GetInstanse().userData.cages[index].addItemData(item.itemData);
        }
    }

    public void closePanel(object obj)
    {
		// Confirms the switch with a toast and closes both the switch dialog and the bird dialog.
		util.Util.ShowToastMassage(StringsConstants.changeCageSuccess, Color.white, util.Constants.TOAST_TIME);
        cagesSwitchDialog.SetActive(false);
        gameScene.birdDialogScript.gameObject.SetActive(false);
    }

    public void orderCages()
    {
        manager.DialogManager.GetInstance().HideAlertDialog();
        // The ids of the first cage and of this cell's cage go to the server; on success,
        // OrderCagesSuccess swaps their order values.
        int from = int.Parse(DataManager.GetInstanse().userData.cages[0].userCageId);
        int to = int.Parse(DataManager.GetInstanse().userData.cages[index].userCageId);

        gameScene.cagesDialogScript.Hide();
            manager.DialogManager.GetInstance().ShowLoadingScreen();
        manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
        requestObject.onSuccess += jsonObject =>
        {
            OrderCagesSuccess(jsonObject);
        };
        requestObject.onError += addCageError;
        manager.HttpClientManager.getInstance().ChangeCagesOrder(from, to, requestObject);
    }

    public void OrderCagesSuccess(object jsonObject)
    {
        gameScene.RunOnMainThread(() =>
        {
            manager.DialogManager.GetInstance().HideLoadingScreen();
            System.Collections.IDictionary json = (System.Collections.IDictionary)jsonObject;
            if (json["status"].ToString().Equals("ok"))
            {
                int prevCageIndex = DataManager.GetInstanse().userData.curCage;
                // Order "0" makes this cage sort first, and the old first cage gets "1"; all other
                // cages keep their order values.
                DataManager.GetInstanse().userData.cages[0].order = "1";
                DataManager.GetInstanse().userData.cages[index].order = "0";
                // prevCageIndex is the index of the cage on screen. If the old first cage is
                // showing, its gift box item leaves the scene and its data moves to this cage.
                if (prevCageIndex == 0)
                {
                    item.ItemController giftBoxItem = gameScene.GetGiftBoxItem();
                    if(giftBoxItem != null){
                        gameScene.removeItemById(giftBoxItem.itemData.userItemId);
                        DataManager.GetInstanse().GetUserCurCage().itemDataList.Remove(giftBoxItem.itemData);
                        DataManager.GetInstanse().userData.cages[index].addItemData(giftBoxItem.itemData);
                    }
                    SotrCagesShowDialog();
                }
                else if (prevCageIndex == index)
                {
                    // If the cage on screen is the new first cage, a gift_box in the response is
                    // added to it. When that item's texture pack is not loaded yet, its resources
                    // are downloaded first and the item is added in the callback.
                    if(json.Contains("gift_box")){
                        data.ItemData itemData = new data.ItemData((System.Collections.IDictionary)json["gift_box"]);
                        DataManager.GetInstanse().GetUserCurCage().itemDataList.Add(itemData);
                        if (DataManager.GetInstanse().itemsTextureList.ContainsKey(itemData.packId))
                        {
                            gameScene.AddItem(itemData);
                            manager.DialogManager.GetInstance().HideLoadingScreen();
                            SotrCagesShowDialog();
                        }
                        else
                        {
                            try
                            {
                                manager.DialogManager.GetInstance().ShowLoadingScreen();
                                loader.DataLoader.getInstance().DownloadItemsResources((System.Collections.IDictionary)json["resources"],delegate {
                                    gameScene.AddItem(itemData);
                                    manager.DialogManager.GetInstance().HideLoadingScreen();
                                    SotrCagesShowDialog();
                                });

                            }
                            catch (Exception ex)
                            {
                                Debug.Log(ex.Message);
                                Debug.Log(ex.StackTrace);
                                manager.HttpClientManager.getInstance().SendLog(ex);
								// If starting the download fails, the player is offered quitting
								// or restarting the game.
								manager.DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false,
							                                                        delegate {
								gameScene.QuitApplication();
							}, GlobalScene.RestartGame);

                            }
                        }
                    }
                    else
                    {
                        SotrCagesShowDialog();
                    }
                }
                else
                {
                    // Any other cage on screen only needs the list re-sorted.
                    SotrCagesShowDialog();
                }
            }
        });
    }

    public void SotrCagesShowDialog()
    {
        // curCage is an index, so the shown cage's id is saved before sorting and used to find its
        // new index afterwards. For example, a shown cage at index 2 that sorts to the front gets
        // curCage 0.
        string currentUserCageId = DataManager.GetInstanse().GetUserCurCage().userCageId;
        List<data.CageData> cages = DataManager.GetInstanse().userData.cages as List<data.CageData>;
        // Sorting reorders the user's cage list in place, and InitView then rebuilds the cells
        // from it in the new order.
        cages.Sort(cagesComparator);
        DataManager.GetInstanse().userData.setCurCageByCageId(currentUserCageId);
        gameScene.cagesDialogScript.Show();
        gameScene.cagesDialogScript.InitView(cages, true, DataManager.GetInstanse().userData.level, DataManager.GetInstanse().userData.curCage, DataManager.GetInstanse().userData.configData.cagesConfig.Count);
        util.Util.ShowToastMassage(StringsConstants.orderCageSuccess, Color.white, util.Constants.TOAST_TIME);
    }

    /// <summary>
    /// Orders cages by numeric order value, then by numeric userCageId. For example, (order 1, id
    /// 10), (order 0, id 30) and (order 1, id 7) sort as 30, 7, 10. Both strings must parse as
    /// ints, or Compare throws a FormatException.
    /// </summary>
    public class CagesComparator : IComparer<data.CageData>
    {
        public int Compare(data.CageData object1, data.CageData object2)
        {
            if (int.Parse(object1.order) < int.Parse(object2.order))
            {
                return -1;
            }
            else if (int.Parse(object1.order) > int.Parse(object2.order))
            {
                return 1;
            }
            else if (int.Parse(object1.userCageId) < int.Parse(object2.userCageId))
            {
                return -1;
            }
            else if (int.Parse(object1.userCageId) > int.Parse(object2.userCageId))
            {
                return 1;
            }
            return 0;
        }
    }
}
