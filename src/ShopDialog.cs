/*
 * Shows a horizontally scrolling list of shop or inventory entries for one category at a time,
 * using a small pool of reused item views. Category buttons set curCategory and call ShowShopView,
 * which clears the grid, fetches that category's list, builds up to poolSize views through
 * CreateShopItems and rebuilds the paging dots. While the user drags, ItemIsInvisible moves the
 * view at one end of the pool to the other end and rebinds it to the neighbouring data index,
 * keeping the highlighted dot in step; InitDotClick rebinds the whole pool from a dot's first
 * index. Taps go through InitFlingerClick to purchase, set, sell or move dialogs. Hiding stores
 * the first visible entry's index per category so the next build resumes there, and Update applies
 * the matching scroll offset once after each build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using manager;
using data;
using util;
using dialog;

public class ShopDialog : Dialog {

    /// <summary>
    /// Menu shows the category buttons and content shows the item list. ShowShopView switches to
    /// content; BackToMenuPanel and ShowShopMenuPanel switch back to menu.
    /// </summary>
    public enum ShopMode {
        menu, 		
        content
    };
        		
	//  MENU

    public UILabel	curCategoryLabel;
    public UILabel	capacity;
    public UIButton newButton;  
    public UIButton birdButton; 
    public UIButton decorButton; 
    public UIButton accessoriesButton;  
    public UIButton themeButton; 
    public UIButton inventory; 
    public GameObject shopMenuPanel;

	//	CONTENT
    public GameObject shopContentPanel;
    public UIPanel shopDraggablePanel;
    public UIPanel shopPanel;
    public UIScrollView scrollPanel;
    public GameObject dotsGridView;
    public GameObject flingerItemPrefab;
    public GameObject pagingDotPrefab;
    public UIGrid uiGrid;	
    public GameObject WrapContentGO;

	/// <summary>
	/// Views bound to data, ordered by on-screen position with slot 0 leftmost. CreateShopItems
	/// fills it, ItemIsInvisible rotates it and InitDotClick rebinds it in place.
	/// </summary>
	private IList<GameObject>	itemsPool		= new List<GameObject>();
	/// <summary>
	/// One object per paging dot, indexed by dot number; CreatePagingDots rebuilds it, and
	/// ItemIsInvisible toggles its members when the current dot changes.
	/// </summary>
	private IList<GameObject>	pagingDots		= new List<GameObject>();
    private FlingerItem			flingerItem;
    /// <summary>
    /// Last inventory entry that was tapped; RemoveItem reads its data, so an item entry must have
    /// been tapped before RemoveItem is called.
    /// </summary>
    private FlingerItem			currentInventoryItem;

    public UIButton closeBtn;
    /// <summary>
    /// Key of the category on screen. While it is empty, UpdateObjects does nothing. It must be set
    /// before ShowShopView runs, because the capacity check and the saved scroll index both read
    /// it.
    /// </summary>
    public string curCategory = System.String.Empty;

    private GameScene gameScene;
    /// <summary>
    /// Entries of the current category, set by InitShopView; every itemDataIndex and dot range is
    /// an index into this list.
    /// </summary>
    private IList<FlingerItemData>	dataList;

    private UserData userData;
    private DotItem dotItem;
    private bool firstTime = true;
    /// <summary>
    /// Entries covered by one paging dot, and the number of dots; both are computed in ShowShopView
    /// from the list length.
    /// </summary>
    private int itemsPerDot;
    private int dotCount;
    /// <summary>
    /// Data index bound to pool slot 0 when the views are built; CreatePagingDots derives the
    /// starting dot from it.
    /// </summary>
    private int curItemsStartIndex = 0;
    private IList<FlingerItem>	flingerItemList	= new List<FlingerItem>();
    public ShopMode CurrentMode { get; set; }
    public UIButton shopPanelCoinButton;
    public UIButton shopPanelFeatherButton;

    public UIButton inventoryBirdsBtn;
    public UIButton inventoryItemsBtn;
    public UILabel shopPanelCoinLabel;
    public UILabel shopPanelFeatherLabel;

    public UILabel emptyItemsLabel;
    public UISprite featuredIcon;

    public UIToggle birdToggle;
    public UIToggle itemToggle;

    /// <summary>
    /// Number of views kept. A list no longer than this is shown without any recycling.
    /// </summary>
    private int poolSize = 10;
    private int newTabDefaultCheckedLevel = 5;
    /// <summary>
    /// Dots cover 10 entries each until the list exceeds 20 × 10 = 200 entries; beyond that the dot
    /// count is capped at 20 and each dot covers more entries.
    /// </summary>
    private int dotMaxCount = 20;
    private int defaultItemsPerDot = 10;

    private int shopVisibleItems = 5;
    private int cellItemWidth = 260;
    private int prefabItemsCount = 8;

    /// <summary>
    /// True from each build until the user starts a drag, so visibility callbacks fired while the
    /// grid lays itself out do not recycle views.
    /// </summary>
    private bool skipItemIsInvisibleCall = true;
    /// <summary>
    /// Hand-off to Update: CreateShopItems stores the scroll offset here and Update applies it
    /// once, then clears the flag.
    /// </summary>
    private bool updateScrollBar = false;
    private float dragAmountX;

    private int curDotIndex;
    /// <summary>
    /// Set while ItemIsInvisible is moving a view, so that an overlapping call waits a frame first.
    /// </summary>
    private bool isUpdatingList;
    /// <summary>
    /// Signed count of visibility callbacks since the scroll direction last changed: positive for
    /// momentum with x &gt; 0, negative for momentum with x &lt; 0.
    /// </summary>
    private int invisibleCount = 0;
    /// <summary>
    /// Distance in world units between neighbouring views; -1 means not measured yet.
    /// ItemIsInvisible measures it once.
    /// </summary>
    private float gridCellWidth = -1;
    /// <summary>
    /// How many consecutive callbacks in one direction ItemIsInvisible takes before it resumes
    /// recycling on every call.
    /// </summary>
    private readonly int SKIP_COUNT = 3;

    /// <summary>
    /// Starts in menu mode and caches the scene and user data. Each category button stores its key
    /// in curCategory before calling ShowShopView, because ShowShopView and CreateShopItems read
    /// curCategory rather than their argument for the capacity label and the saved scroll index.
    /// </summary>
    void Start () {
		CurrentMode = ShopMode.menu;
        gameScene = Camera.main.GetComponent<GameScene>();
        userData = DataManager.GetInstanse().userData;


        EventDelegate.Add(newButton.onClick, () => {
            curCategory = ShopDataManager.CATEGORY_NEW;
			ShowShopView(ShopDataManager.CATEGORY_NEW);
		});

        EventDelegate.Add(birdButton.onClick, () => {
            curCategory = ShopDataManager.CATEGORY_BIRDS;
			ShowShopView(ShopDataManager.CATEGORY_BIRDS);
		});
             
		EventDelegate.Add(decorButton.onClick, () => {
            curCategory = ShopDataManager.CATEGORY_DECORATIVE;
			ShowShopView(ShopDataManager.CATEGORY_DECORATIVE);
		});

		// The inventory button opens the bird half of the inventory and checks the bird toggle so
		// the tabs match the list.
		EventDelegate.Add(inventory.onClick, () => {
            curCategory = ShopDataManager.INVENTORY_BIRDS;
			ShowShopView(ShopDataManager.INVENTORY_BIRDS);
            birdToggle.value = true;
		});

		EventDelegate.Add(themeButton.onClick, () => {
            curCategory = ShopDataManager.CATEGORY_THEME;
			ShowShopView(ShopDataManager.CATEGORY_THEME);
		});

		EventDelegate.Add(accessoriesButton.onClick, () => {
            curCategory = ShopDataManager.CATEGORY_INTERRACTION;
			ShowShopView(ShopDataManager.CATEGORY_INTERRACTION);
		});

        // Recycling is enabled only once the user actually drags; CreateShopItems sets the flag
        // back to true on every rebuild.
        scrollPanel.onDragStarted = () => {
            skipItemIsInvisibleCall = false;
        };

	}

    /// <summary>
    /// Callback in the (view, wrap index, real index) shape. It ignores indices past the end of the
    /// data, binds the view to dataList[realIndex], rewires its two click targets and records
    /// realIndex as curItemsStartIndex.
    /// </summary>
    private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex) {
        
        if (realIndex >= dataList.Count) {
            return;
        }

        FlingerItem flingerItem = go.GetComponent<FlingerItem>();
        flingerItem.gameObject.SetActive(true);
        flingerItem.shopDialog = this;
        flingerItemList.Add(flingerItem);
        Debug.LogError("index = " + realIndex);
        flingerItem.InitFlingerItem(dataList[realIndex]);

        // Handlers are cleared before new ones are added; a reused view would otherwise collect
        // one more handler per binding and open several dialogs per tap.
        flingerItem.buyBtn.onClick.Clear();
        flingerItem.panel.GetComponent<UIButton>().onClick.Clear();
        itemsPool.Add(go);

        // The lambda reads the item's texture at tap time, so it passes whatever image the view
        // shows when tapped.
        EventDelegate.Add(flingerItem.buyBtn.onClick, () => {
            InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
        });

        EventDelegate.Add(flingerItem.panel.GetComponent<UIButton>().onClick, () => {
            InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
        });

        curItemsStartIndex = realIndex;
    }

    /// <summary>
    /// Returns early when bird inventory is already shown, so pressing the active tab does not
    /// rebuild the list and lose the scroll position.
    /// </summary>
    public void SetInventoryBirds() {
        if (curCategory.Equals(ShopDataManager.INVENTORY_BIRDS)) {
            return;
        }

        birdToggle.value = true;
        curCategory = ShopDataManager.INVENTORY_BIRDS;
        ShowShopView(ShopDataManager.INVENTORY_BIRDS);
    }

    /// <summary>
    /// Same as SetInventoryBirds, for the item half of the inventory.
    /// </summary>
    public void SetInventoryItems() {
        if (curCategory.Equals(ShopDataManager.INVENTORY_ITEMS)) {
            return;
        }

        itemToggle.value = true;
        curCategory = ShopDataManager.INVENTORY_ITEMS;
        ShowShopView(ShopDataManager.INVENTORY_ITEMS);
    }

    /// <summary>
    /// Rebuilds the current category while the dialog is open, for example after an unlock, then
    /// closes the alert and any purchase dialog that was open over the shop.
    /// </summary>
    public void UpdateObjects() {
        if (curCategory.Equals(System.String.Empty) || !this.IsOpen) {
            return;
        }

        ShowShopView(curCategory);
        HideOtherDialogs();
           
    }

    /// <summary>
    /// Each purchase dialog is hidden only if it is open; the alert dialog is hidden
    /// unconditionally.
    /// </summary>
    public void HideOtherDialogs() {
        DialogManager.GetInstance().HideAlertDialog();
        if (gameScene.buyFeathersDialog.IsOpen) {
            gameScene.buyFeathersDialog.Hide();
        }
        if (gameScene.buyCoinsDialogScript.IsOpen) {
            gameScene.buyCoinsDialogScript.Hide();
        }
        if (gameScene.birdBuyDialogScript.IsOpen) {
            gameScene.birdBuyDialogScript.Hide();
        }
        if (gameScene.itemBuyDialogScript.IsOpen) {
            gameScene.itemBuyDialogScript.Hide();
        }  
    }

	/// <summary>
	/// Same binding as OnInitializeItem, without the bounds check and without updating
	/// curItemsStartIndex; index must be a valid index into dataList.
	/// </summary>
	public void initItem(GameObject go, int index){
        FlingerItem flingerItem = go.GetComponent<FlingerItem>();
        flingerItem.gameObject.SetActive(true);
        flingerItem.shopDialog = this;
        flingerItemList.Add(flingerItem);
        flingerItem.InitFlingerItem(dataList[index]);

        flingerItem.buyBtn.onClick.Clear();
        flingerItem.panel.GetComponent<UIButton>().onClick.Clear();
        itemsPool.Add(go);

        EventDelegate.Add(flingerItem.buyBtn.onClick, () => {
            InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
        });

        EventDelegate.Add(flingerItem.panel.GetComponent<UIButton>().onClick, () => {
            InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
        });
	}

    /// <summary>
    /// Builds at most poolSize views. A list of at most poolSize entries starts at 0. A longer list
    /// resumes at the index saved for the category, moved back when needed so the pool stays full.
    /// Example with poolSize 10, 25 entries and saved index 20: only 5 entries remain, so the start
    /// moves back by 10 - 25 + 20 = 5 to 15. maxItemCount stays 30, so the loop binds 15 through 24
    /// and stops at the end of the data.
    /// </summary>
    public void CreateShopItems(string id = "") {

        // Resets the debounce state so the first callbacks after a rebuild are neither skipped nor
        // recycled until the user drags.
        invisibleCount = 0;
        skipItemIsInvisibleCall = true;

        if (dataList.Count == 0) {
            emptyItemsLabel.gameObject.SetActive(true);
            emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
        } else {
            emptyItemsLabel.gameObject.SetActive(false);
        }

        bool isEmpty = itemsPool.Count == 0;
        Debug.Log("CREATE");
        // The smaller of the list length and poolSize; for example 4 entries gives 4 and 25
        // entries gives 10.
        int minPageSize = (dataList.Count < poolSize) ? dataList.Count : poolSize;

        if (dataList.Count == minPageSize) {
            curItemsStartIndex = 0;
        }
        else {
            curItemsStartIndex = ShopDataManager.GetInstance().GetCurCagegoryIndex(curCategory);
        }

        // Computed before the start is moved back, so it may exceed dataList.Count; the break
        // inside the loop handles that.
        int maxItemCount = curItemsStartIndex + minPageSize;
        dragAmountX = 0;

        if (dataList.Count - curItemsStartIndex < poolSize && dataList.Count > poolSize) {

            int offsetItemsCount = (poolSize - dataList.Count + curItemsStartIndex);
            float panelWidth = shopPanel.width;
            float scrollBarWidth = scrollPanel.bounds.size.x;
            float scrollBarSpaceWidth = scrollBarWidth - panelWidth;
            // Fraction of the drag range treated as one item; dragAmountX is that fraction times
            // the number of entries the start was moved back, so the scroll starts shifted by that
            // many items.
            float clipWidth = scrollBarWidth / (scrollBarSpaceWidth * poolSize);
            dragAmountX = offsetItemsCount * clipWidth;
            curItemsStartIndex = curItemsStartIndex - offsetItemsCount;				  

        }
        scrollPanel.ResetPosition();

        for (int currentItemNumber = curItemsStartIndex, itemInPollNumber = 0; currentItemNumber < maxItemCount; currentItemNumber++, itemInPollNumber++) {
            if (currentItemNumber >= dataList.Count) {
                break;				
            }
            // A new child of the grid is created when the pool was empty at entry; otherwise the
            // view already in that slot is reused.
            GameObject go = isEmpty ? NGUITools.AddChild(uiGrid.gameObject, flingerItemPrefab) : itemsPool[itemInPollNumber]  ;
            FlingerItem flingerItem = go.GetComponent<FlingerItem>();

            // itemNumber is the pool slot and itemDataIndex the entry index; ItemIsInvisible,
            // InitDotClick and BackToMenuPanel rely on both staying in step with itemsPool.
            flingerItem.itemNumber = itemInPollNumber;
            flingerItem.itemDataIndex = currentItemNumber;
            flingerItem.shopDialog = this;
            flingerItem.InitFlingerItem(dataList[currentItemNumber]);

            flingerItem.buyBtn.onClick.Clear();
            flingerItem.panel.GetComponent<UIButton>().onClick.Clear();


            EventDelegate.Add(flingerItem.buyBtn.onClick, () => {
                InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
            });

            EventDelegate.Add(flingerItem.panel.GetComponent<UIButton>().onClick, () => {
                InitFlingerClick(flingerItem, flingerItem.image.mainTexture);
            });

            itemsPool.Add(go);
        }


        scrollPanel.ResetPosition();
        firstTime = false;
        // The offset is not applied here; Update applies it once on its next run.
        updateScrollBar = true;
 
    }

    /// <summary>
    /// The starting dot is the start index divided by itemsPerDot, clamped to the last dot. For
    /// example start 15 with 10 per dot gives dot 1. With zero dots the clamp yields -1 and no dot
    /// is checked.
    /// </summary>
    public void CreatePagingDots(int dotsCount) {
        curDotIndex = curItemsStartIndex / itemsPerDot;
        if (curDotIndex >= dotsCount) {
            curDotIndex = dotsCount - 1;
        }
        // The loop only ends because each destroy call takes the child out of the grid at once;
        // otherwise childCount would never drop.
        while (dotsGridView.transform.childCount > 0) {
            NGUITools.Destroy(dotsGridView.transform.GetChild(0).gameObject);
        }
        pagingDots.Clear();
        for (int i = 0; i < dotsCount; i++) {
            GameObject go = NGUITools.AddChild(dotsGridView, pagingDotPrefab);
            this.pagingDots.Add(go);

            dotItem = go.GetComponent<DotItem>();
            if (i == curDotIndex) {
                dotItem.dotToggleBtn.value = true;
            }

            // Copied into a local so each lambda keeps its own dot number; a for-loop variable is
            // shared by every closure, so all dots would otherwise get the final value.
            int index = i;
            EventDelegate.Add(dotItem.dotToggleBtn.GetComponent<UIButton>().onClick, () => {
                this.InitDotClick(index);
            });
        }
        dotsGridView.GetComponent<UIGrid>().Reposition();
    }


    /// <summary>
    /// Rebinds every pool slot in place to consecutive entries starting at index × itemsPerDot,
    /// wrapping past the end. Example with 25 entries and 10 per dot: dot 2 gives slots bound to
    /// 20–24 and then 0–4. The views keep their positions and itemNumber values, and the scroll is
    /// reset to the start.
    /// </summary>
    public void InitDotClick(int index){
        scrollPanel.ResetPosition();
        scrollPanel.SetDragAmount(0, 0, false);
        curDotIndex = index;

        int firstItemIndex = index * itemsPerDot;
        for(int i = 0; i < poolSize; i++)
        {
            int objIndex = firstItemIndex + i;
            if (objIndex >= dataList.Count) {
                objIndex -= dataList.Count;
            }
            itemsPool[i].GetComponent<FlingerItem>().InitFlingerItem(dataList[objIndex]);
            itemsPool[i].GetComponent<FlingerItem>().itemDataIndex = objIndex;
        }

        scrollPanel.ResetPosition();

    }

    /// <summary>
    /// Picks an action from the runtime type of the tapped entry. A shop entry or shop bird leads
    /// to buying; an owned shop entry that is not the current theme is set; an inventory bird or
    /// item can be sold or moved. Feathers are checked before coins, so an entry the user cannot
    /// afford in either currency opens the feather purchase. When config disables payments, a toast
    /// replaces each purchase dialog.
    /// </summary>
    public void InitFlingerClick(FlingerItem flingerItem, Texture image) {

        if (flingerItem.flingerItemData == null) {
            return;
        }

        if (flingerItem.flingerItemData is ShopItemData) {
            var itmData = (ShopItemData)flingerItem.flingerItemData;
            if (!itmData.HasItem) {
                // An unowned shop item with both prices at zero does nothing when tapped.
                if (itmData.BuyPriceFeather == 0 && itmData.Price == 0) {
                    return;
                }

                // The condition reduces to: the view is not locked, or the category is the new tab
                // and the coin price is zero. Any other locked entry ignores the tap.
                if (!flingerItem.locked || (curCategory.Equals(ShopDataManager.CATEGORY_NEW) && ((!curCategory.Equals(ShopDataManager.CATEGORY_NEW) || itmData.Price == 0)))) {
                    if (userData.feather < itmData.BuyPriceFeather) {
                        if (DataManager.GetInstanse().userData.configData.disablePayment) {
                            Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
                        } else {
                            gameScene.buyFeathersDialog.Show();
                            InputController.GetInstance().EnableUITouches();
                            // Shop colliders are disabled while a purchase dialog is on top, so
                            // taps cannot reach the list beneath it.
                            DisableShopTouches();
                        }
                    } else if (userData.coin < itmData.Price) {
                        if (DataManager.GetInstanse().userData.configData.disablePayment) {
                            Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
                        } else {
                            gameScene.buyCoinsDialogScript.Show();
                            InputController.GetInstance().EnableUITouches();
                            DisableShopTouches();
                        }
                    } else {
                        gameScene.itemBuyDialogScript.buyLabel.text = StringsConstants.buyCage;
                        gameScene.itemBuyDialogScript.InitItemBuy(itmData, image);
                        gameScene.itemBuyDialogScript.Show();
                        InputController.GetInstance().EnableUITouches();
                        DisableShopTouches();
                    }
                }
            }

            else if (itmData.HasItem && !itmData.ItemId.Equals(userData.currentTheme)) {
                gameScene.itemBuyDialogScript.buyLabel.text = StringsConstants.set;
                gameScene.itemBuyDialogScript.InitItemBuy(itmData, image);
                gameScene.itemBuyDialogScript.Show();
            }

        } else if (flingerItem.flingerItemData is ShopBirdData) {

            var itmData = (ShopBirdData) flingerItem.flingerItemData;

            if (!flingerItem.locked || (curCategory.Equals(ShopDataManager.CATEGORY_NEW) && (!curCategory.Equals(ShopDataManager.CATEGORY_NEW) || itmData.Price == 0))) {
                if (userData.feather < itmData.BuyPriceFeather) {
                    if (DataManager.GetInstanse().userData.configData.disablePayment) {
                        Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
                    } else {
                        gameScene.buyFeathersDialog.Show();
                        InputController.GetInstance().EnableUITouches();
                        DisableShopTouches();
                    }
                } else if (userData.coin < itmData.Price) {
                    if (DataManager.GetInstanse().userData.configData.disablePayment) {
                        Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
                    } else {
                        gameScene.buyCoinsDialogScript.Show();
                        InputController.GetInstance().EnableUITouches();
                        DisableShopTouches();
                    }
                } else if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() > Constants.BIRD_MAX_COUNT) {
                    Util.ShowToastMassage(string.Format(StringsConstants.breedCountLilitMore, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
                } else if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() == Constants.BIRD_MAX_COUNT) {
                    Util.ShowToastMassage(string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
                } else {
                    gameScene.birdBuyDialogScript.InitBirdBuy(itmData, image);
                    gameScene.birdBuyDialogScript.Show();
                    InputController.GetInstance().EnableUITouches();
                    DisableShopTouches();
                }
            }
        } else if (flingerItem.flingerItemData is BirdData) {
            currentInventoryItem = flingerItem;
            var birdData = (BirdData) flingerItem.flingerItemData;

            // Moving an inventory bird needs room in the cage, so at or above the maximum only a
            // toast is shown and the sell/move choice is not offered.
            if (DataManager.GetInstanse().GetUserCurCage().getBirdCount() >= Constants.BIRD_MAX_COUNT) {
                Util.ShowToastMassage(string.Format(StringsConstants.CAGE_LIMITATION, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
            } else {
                // The first callback sells the entry and the second moves it out of inventory;
                // both hide the alert first.
                DialogManager.GetInstance().ShowAlertDialog(StringsConstants.INVENTORY_SELL_OR_MOVE_TITLE,
                                                            string.Format(StringsConstants.INVENTORY_SELL_OR_MOVE_DESC,
                                                                          birdData.name, birdData.sellPriceCoins),
                                                            StringsConstants.SELL_BUTTON,
                                                            StringsConstants.MOVE_TO_CAGE_BUTTON,
                                                            true,
                                                            () => {
                                                                DialogManager.GetInstance().HideAlertDialog();
                                                                InventoryManager.GetInstance().
                                                                                   SellCreatureFromInventory(birdData);
                                                            },
                                                                    () => {
                                                                DialogManager.GetInstance().HideAlertDialog();
                                                                InventoryManager.GetInstance().
                                                                                   RemoveCreatureFromInventory(birdData);
                                                            },
                                                            null,
                                                            true);
            }



        } else if (flingerItem.flingerItemData is ItemData) {
            currentInventoryItem = flingerItem;

            var itmData = (ItemData)flingerItem.flingerItemData;

            DialogManager.GetInstance().ShowAlertDialog(StringsConstants.INVENTORY_SELL_OR_MOVE_TITLE,
                                                        string.Format(StringsConstants.INVENTORY_SELL_OR_MOVE_DESC,
                                                                      itmData.name, itmData.sellPriceCoins),
                                                        StringsConstants.SELL_BUTTON,
                                                        StringsConstants.MOVE_TO_CAGE_BUTTON,
                                                        true, 
                                                        () => {
                                                            DialogManager.GetInstance().HideAlertDialog();
                                                            InventoryManager.GetInstance().
                                                                               SellItemFromInventory(itmData);
                                                        }, 
                                                        () => {
                          DialogManager.GetInstance().HideAlertDialog();
                                                            InventoryManager.GetInstance().
                                                                               removeItemFromInventory(itmData);
                                                        },
                                                        null,
                                                        true);
        }                         
    }

    /// <summary>
    /// Chooses the unlock type and feather price from config: themes and other shop items use
    /// different prices, and shop birds use a third. The call returns silently when the user has
    /// too few feathers. Otherwise it shows a loading screen and sends the request. On success it
    /// records the unlock locally and rebuilds the list through UpdateObjects; on error it offers
    /// quit or restart.
    /// </summary>
    public void UnlockGoods(FlingerItemData flingerItemData){
        string goodType = string.Empty;
        string goodId = string.Empty;
        int unlockFeatherPrice = 0;

        if (flingerItemData is ShopItemData) {

            var itmData = (ShopItemData)flingerItemData;

            if (itmData.Category.Equals(ShopDataManager.CATEGORY_THEME)) {
                goodType = UnlockedGoodsManager.TYPE_THEME;
                unlockFeatherPrice = userData.configData.themeUnlockFeather;
            } else {
                goodType = UnlockedGoodsManager.TYPE_ITEM;
                unlockFeatherPrice = userData.configData.itemUnlockFeather;
            }
            goodId = itmData.ItemId;

        } else if (flingerItemData is ShopBirdData) {

            var birdData = (ShopBirdData) flingerItemData;

            goodType = UnlockedGoodsManager.TYPE_FISH;
            goodId = birdData.BirdId;
            unlockFeatherPrice = userData.configData.fishUnlockFeather;
        }

        if(userData.feather < unlockFeatherPrice){
            return;
        }

        DialogManager.GetInstance().ShowLoadingScreen();
        HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();

        // The response may arrive off Unity's main thread, so all UI and manager work is queued
        // through RunOnMainThread.
        requestObject.onSuccess += response => {
			var resp = (System.Collections.IDictionary)response;
            gameScene.RunOnMainThread(() => {
				DialogManager.GetInstance().HideLoadingScreen();

				int unlock_id = Util.OptInt(resp, "unlock_id");
				UnlockedGoodsManager.GetInstance().Unlock(goodType, goodId);
				UpdateObjects();
            }); 

        }; 

        requestObject.onError += errorMessage => {
            gameScene.RunOnMainThread(() => {
                DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR,
                                                            StringsConstants.quit, StringsConstants.restart, false,
                                                            () => {
                                                                gameScene.QuitApplication();
                                                            },
                                                            GlobalScene.RestartGame,
                                                            null,
                                                            false);
			});
        };

        // Sent only after both handlers are attached, so they are registered whenever the response
        // arrives.
        HttpClientManager.getInstance().UnlockGood(goodId, goodType, requestObject);
    }

    /// <summary>
    /// dataList must be assigned before CreateShopItems, which reads it for every index.
    /// </summary>
    public void InitShopView(IList<FlingerItemData> flingerItemDataList, string id = "") {

        dataList = flingerItemDataList;
        CreateShopItems(id);


    }

    public void ShowShopMenuPanel() {
		if(shopMenuPanel != null) {
			CurrentMode = ShopMode.menu;
        	shopMenuPanel.SetActive(true);
		}
    }

    public void HideShopMenuPanel() {
		if(shopMenuPanel != null) {
        	shopMenuPanel.SetActive(false);
		}
    }

    /// <summary>
    /// Walks the pool from the left and saves the data index of the first view that reports itself
    /// visible as the category's resume point; CreateShopItems reads it on the next build. Then it
    /// switches panels, hides the capacity label and removes the UIWrapContent component from
    /// WrapContentGO. Hide calls this, so closing the dialog also stores the position.
    /// </summary>
    public void BackToMenuPanel() {

        if (shopMenuPanel != null&&shopContentPanel!=null) {
            for(int i = 0; i < poolSize; i++) {
                // Guards against a pool shorter than poolSize and against destroyed views.
                if (i < itemsPool.Count && itemsPool[i] != null && itemsPool[i].gameObject != null) {
                    FlingerItem fItem = itemsPool[i].gameObject.GetComponent<FlingerItem>();
                    if (fItem.verifyVisibility()) {
                        ShopDataManager.GetInstance().SetCurCategoryIndex(fItem.itemDataIndex, curCategory);
                        break;
                    }
                }
            }

            shopContentPanel.SetActive(false);
            shopMenuPanel.SetActive(true);
            if (capacity.gameObject.activeSelf) {
                capacity.gameObject.SetActive(false);
            }
            CurrentMode = ShopMode.menu;

            GameObject.Destroy(WrapContentGO.gameObject.GetComponent<UIWrapContent>());
            scrollPanel.ResetPosition();
        }

    }

    /// <summary>
    /// Only the component removal and scroll reset from BackToMenuPanel, with no panel switch and
    /// no saved index.
    /// </summary>
    public void BackToMenuPanel1() {
        GameObject.Destroy(WrapContentGO.gameObject.GetComponent<UIWrapContent>());
        scrollPanel.ResetPosition();
    }

    /// <summary>
    /// Switches to content mode and clears the old views before the new list is fetched. When the
    /// category has no list the whole dialog hides. For inventory, the capacity uses the inventory
    /// manager's item count on the item tab and the shown list's length on the bird tab.
    /// </summary>
    public void ShowShopView(string category, string id = "") {
        Debug.Log("Destroy2");
        CurrentMode = ShopMode.content;
        ClearShopView();

        if (shopMenuPanel != null && shopContentPanel != null) {
			shopContentPanel.SetActive(true);
        	shopMenuPanel.SetActive(false);


            IList<FlingerItemData> shopFlingerItemDatas = ShopDataManager.GetInstance().GetList(category);
            if (shopFlingerItemDatas == null) {
                Hide();
                return;
            }

			InitShopView(shopFlingerItemDatas, id);
			SetShopTitle(category);

            if (curCategory.Contains(ShopDataManager.CATEGORY_INVENTORY)) {
                int curCount = 0;
                if (curCategory.Equals(ShopDataManager.INVENTORY_ITEMS)) {
                    curCount = InventoryManager.GetInstance().GetInventoryItemsList().Count;
                } else {
                    curCount = shopFlingerItemDatas.Count;
                }
                SetCapacity(curCount, curCategory);
            }

            // Dot sizing with integer division. 35 entries give 3 dots of 10, with the last 5
            // entries under no dot of their own. 450 entries exceed 200, giving 20 dots of 22.
            // Fewer than 10 entries give no dots.
            itemsPerDot = defaultItemsPerDot;
            if (dataList.Count > itemsPerDot * dotMaxCount) {
                dotCount = dotMaxCount;
                itemsPerDot = dataList.Count / dotCount;
            } else {
                dotCount = dataList.Count / itemsPerDot;
            }
            CreatePagingDots(dotCount);
        }

        shopDraggablePanel.Refresh();
        uiGrid.Reposition();
    }

    /// <summary>
    /// Hides the label when the count is zero. The text is first built with the bird limit and then
    /// rebuilt with the item limit on the item tab.
    /// </summary>
    public void SetCapacity(int curCount, string category) {
        if (curCount == 0) {
            capacity.gameObject.SetActive(false);
            return;
        }

        capacity.text = string.Format(StringsConstants.CAPACITY, curCount, userData.userInventoryBirdsLimit);
        capacity.gameObject.SetActive(true);

        if (category.Equals(ShopDataManager.INVENTORY_ITEMS)) {
            capacity.text = string.Format(StringsConstants.CAPACITY, curCount, userData.userInventoryItemsLimit);
        }
    }

    /// <summary>
    /// Logs the frame delta once a second until the coroutine is stopped.
    /// </summary>
    public System.Collections.IEnumerator TestCoroutine() {
        while(true) {
            yield return new WaitForSeconds(1f);
            Debug.Log(Time.deltaTime);
        }
    }

	/// <summary>
	/// Hides the inventory tabs unless the category is an inventory one, and sets the heading. On
	/// the new tab, the featured markers are hidden when the cached shop file exists and its stored
	/// version matches config. Otherwise they are shown when the user is in user view mode and has
	/// reached the featured level.
	/// </summary>
	public void SetShopTitle(string category) {
        birdToggle.gameObject.SetActive(false);
        itemToggle.gameObject.SetActive(false);
        if (category.Equals(ShopDataManager.CATEGORY_NEW)) {
            curCategoryLabel.text = StringsConstants.FEATURED;
            int shopItemsVersion = PreferenceManager.getInstance().GetShopItemsVersion();

            if (File.Exists(ShopDataManager.PATH_JSON_CACHE) && shopItemsVersion == DataManager.GetInstanse().userData.configData.shopItemsVersion) {
                if (gameScene != null && Global.currentViewMode == Global.ViewMode.viewModeUser) {
                    gameScene.shopInfoSprite.gameObject.SetActive(false);
                    gameScene.ShopDialogScript.featuredIcon.gameObject.SetActive(false);
                }
            } else {
                if (gameScene != null && Global.currentViewMode == Global.ViewMode.viewModeUser && DataManager.GetInstanse().userData.level >= Constants.FEATURED_BUTTON_LEVEL) {
                    gameScene.shopInfoSprite.gameObject.SetActive(true);
                    gameScene.ShopDialogScript.featuredIcon.gameObject.SetActive(true);
                }
            }

        } else if (category.Equals(ShopDataManager.CATEGORY_BIRDS)) {
            curCategoryLabel.text = StringsConstants.BIRDS;
        } else if (category.Equals(ShopDataManager.CATEGORY_DECORATIVE)) {
            curCategoryLabel.text = StringsConstants.DECORATIONS;
        } else if (category.Equals(ShopDataManager.CATEGORY_INTERRACTION)) {
            curCategoryLabel.text = StringsConstants.ACCESSORIES;
        } else if (category.Equals(ShopDataManager.CATEGORY_THEME)) {
            curCategoryLabel.text = StringsConstants.THEME;
        } else if (category.Contains(ShopDataManager.CATEGORY_INVENTORY)) {
            curCategoryLabel.text = StringsConstants.INVENTORY;
            birdToggle.gameObject.SetActive(true);
            itemToggle.gameObject.SetActive(true);
        }
	}

	/// <summary>
	/// Coroutine run when a view leaves the visible area; itemNumber is not read. A debounce comes
	/// first: the first callback in a direction recycles, the next two are skipped, and later ones
	/// recycle every time. Trace with rightward momentum: count 0 runs and becomes 1; counts 1 and
	/// 2 skip; count 3 runs. A change of direction resets the count.
	/// </summary>
	public System.Collections.IEnumerator ItemIsInvisible(int itemNumber)
    {
        bool skip = false;
        if(invisibleCount > 0)
        {
            if (invisibleCount < SKIP_COUNT) {
                skip = true;
            }
            if(scrollPanel.currentMomentum.x < 0)
            {
                invisibleCount = 0;
            }
        } else if (invisibleCount < 0) {
            if (-invisibleCount < SKIP_COUNT) {
                skip = true;
            }
            if (scrollPanel.currentMomentum.x > 0) {
                invisibleCount = 0;
            }
        }

        if (scrollPanel.currentMomentum.x > 0) {
            invisibleCount++;
        } else if (scrollPanel.currentMomentum.x < 0) {
            invisibleCount--;
        }

        if (skipItemIsInvisibleCall || skip) {
            yield break;
        }


        // If another call is moving a view, this waits one frame and then continues.
        if (isUpdatingList)
        {
            yield return null;
        }
        isUpdatingList = true;

        // Recycling applies only when entries outnumber views; with poolSize or fewer entries
        // every entry already has a view.
        if (dataList.Count > poolSize) {
            scrollPanel.UpdatePosition();
            if(gridCellWidth == -1)
            {
                GameObject item1 = itemsPool[0];
                GameObject item2 = itemsPool[1];
                // Measured once from the first two pooled views and reused afterwards.
                gridCellWidth = item2.transform.position.x - item1.transform.position.x;
            }
            // Momentum with x > 0 reveals the left side: the rightmost view moves one cell left of
            // slot 0 and shows the entry before slot 0's entry.
            if (scrollPanel.currentMomentum.x > 0) {

                int pageChange = 1;

                for (int j = 0; j < pageChange; j++) { 
                    GameObject firstItem = itemsPool[0];
                    FlingerItem flItem = firstItem.GetComponent<FlingerItem>();
                    int curIndex = flItem.itemDataIndex;

                    // At the first entry it yields once and then wraps, so curIndex becomes Count
                    // and the recycled view shows the last entry.
                    if (curIndex == 0) {
                        isUpdatingList = false;
                        yield return false;
                        curIndex = dataList.Count;
                    }

                    int dotIndex = 0;
                    int sum = 0;
                    // Counts whole dots of itemsPerDot entries that lie below curIndex, capped at
                    // the last dot. With 10 per dot, 3 dots and curIndex 25, the sum passes 10 and
                    // 20, giving dot 2.
                    while (sum < curIndex && dotIndex < dotCount - 1) {
                        sum = sum + itemsPerDot;
                        if (sum < curIndex) {
                            dotIndex++;
                        }
                    }
                    if (dotIndex != curDotIndex) {

                        curDotIndex = dotIndex;
                        for (int k = 0; k < pagingDots.Count; k++) {
                            var selected = k == curDotIndex;
                            pagingDots[k].GetComponent<DotItem>().dotToggleBtn.value = selected;
                        }
                    }
                    GameObject lastItem = itemsPool[itemsPool.Count - 1];
                    Vector2 newPos = firstItem.transform.position;
                    newPos.x = firstItem.transform.position.x - gridCellWidth;
                    lastItem.transform.position = newPos;
                    lastItem.GetComponent<FlingerItem>().InitFlingerItem(dataList[curIndex - 1]);
                    lastItem.GetComponent<FlingerItem>().itemDataIndex = curIndex - 1;
                    // Shifts slots 0 through poolSize-2 up by one, raising each itemNumber, and
                    // then puts the moved view in slot 0 so pool order again matches screen order.
                    for (int i = poolSize - 2; i >= 0; i--) {
                        itemsPool[i].GetComponent<FlingerItem>().itemNumber++;
                        itemsPool[i + 1] = itemsPool[i];
                    }

                    itemsPool[0] = lastItem;
                    lastItem.GetComponent<FlingerItem>().itemNumber = 0;
                }

            } else if (scrollPanel.currentMomentum.x < 0) {

                int pageChange = 1;

                for (int j = 0; j < pageChange; j++) {

                    GameObject lastItem = itemsPool[poolSize - 1];
                    FlingerItem flItem = lastItem.GetComponent<FlingerItem>();
                    int curIndex = flItem.itemDataIndex;

                    // At the last entry it yields once and then wraps to -1, so the recycled view
                    // shows entry 0.
                    if (curIndex == dataList.Count - 1) {
                        isUpdatingList = false;
                        yield return false;
                        curIndex = -1;
                    }

                    int dotIndex = 0;
                    int sum = 0;
                    while (sum < curIndex && dotIndex < dotCount - 1) {
                        sum = sum + itemsPerDot;
                        if (sum < curIndex) {
                            dotIndex++;

                        }
                    }
                    if (dotIndex != curDotIndex) {

                        curDotIndex = dotIndex;
                        for (int k = 0; k < pagingDots.Count; k++) {
                            var selected = k == curDotIndex;
                            pagingDots[k].GetComponent<DotItem>().dotToggleBtn.value = selected;
                        }
                    }
                    GameObject firstItem = itemsPool[0];
                    Vector2 newPos = lastItem.transform.position;
                    newPos.x = lastItem.transform.position.x + gridCellWidth;
                    firstItem.transform.position = newPos;
                    firstItem.GetComponent<FlingerItem>().InitFlingerItem(dataList[curIndex + 1]);
                    firstItem.GetComponent<FlingerItem>().itemDataIndex = curIndex + 1;
                    // Shifts every slot down by one, lowering each itemNumber, and puts the moved
                    // view in the last slot.
                    for (int i = 1; i < poolSize; i++) {
                        itemsPool[i].GetComponent<FlingerItem>().itemNumber--;
                        itemsPool[i - 1] = itemsPool[i];
                    }

                    itemsPool[poolSize - 1] = firstItem;
                    firstItem.GetComponent<FlingerItem>().itemNumber = poolSize - 1;

                }
            }

            scrollPanel.UpdatePosition();
        }

        isUpdatingList = false;
    }

    public void RemoveInventoryItem() {
        Hide();
    }

    /// <summary>
    /// Hides the shop, shows the empty message when no entries remain, then removes the tapped
    /// item's data from the map through currentInventoryItem.
    /// </summary>
    public void RemoveItem() {
        Hide();
        if (dataList.Count == 0) {
            emptyItemsLabel.gameObject.SetActive(true);
            emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
        }

        InventoryManager.GetInstance().RemoveItemFromMap((ItemData)currentInventoryItem.flingerItemData);
    }

    /// <summary>
    /// Same as RemoveItem for a bird, except that it refreshes the capacity label from the
    /// inventory's creature count instead of touching the map.
    /// </summary>
    public void RemoveBird() {
        RemoveInventoryItem();
        if (dataList.Count == 0) {
            emptyItemsLabel.gameObject.SetActive(true);
            emptyItemsLabel.text = StringsConstants.NO_ITEMS_SHOP;
        }

        SetCapacity(InventoryManager.GetInstance().GetInventoryCreatureList().Count, curCategory);
    }

    /// <summary>
    /// The coin and feather labels are filled only when the dialog opens, so they do not follow
    /// balance changes while it stays open.
    /// </summary>
    public override void Show() {
        EventDelegate.Add(closeBtn.onClick, Hide);
        
        base.Show();
        shopPanelCoinLabel.text = DataManager.GetInstanse().userData.coin.ToString();
        shopPanelFeatherLabel.text = DataManager.GetInstanse().userData.feather.ToString();

    }

    /// <summary>
    /// BackToMenuPanel runs before the base hide so the scroll position is saved and the content
    /// panel reset on every close.
    /// </summary>
    public override void Hide() {
        BackToMenuPanel();
        base.Hide();
    }

    /// <summary>
    /// The pool list is emptied first, so the next CreateShopItems creates new children instead of
    /// reusing views that are being destroyed.
    /// </summary>
    public void ClearShopView() {
        itemsPool.Clear();
        Debug.Log("Destroy Items");
        
        while (uiGrid.transform.childCount > 0) {
            NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Moves the panel and its clip offset back to the origin before rebuilding from the current
    /// dataList, so the old scroll does not carry over.
    /// </summary>
    public void RefreshShopView() {
        ClearShopView();
        shopDraggablePanel.gameObject.transform.localPosition = Vector3.zero;
        shopDraggablePanel.clipOffset = Vector2.zero;
        CreateShopItems();
        uiGrid.Reposition();
    }

    /// <summary>
    /// Disables every BoxCollider under the shop dialog so taps cannot reach it while another
    /// dialog is on top; EnableShopTouches turns them back on.
    /// </summary>
    public void DisableShopTouches() {
        gameScene = Camera.main.GetComponent<GameScene>(); //fix null exception
        if (gameScene.ShopDialogScript != null) {
            BoxCollider[] touches = gameScene.ShopDialogScript.GetComponentsInChildren<BoxCollider>();
            for (int i = 0; i < touches.Length; i++) {
                touches[i].enabled = false;
            }
        }
    }

    public void EnableShopTouches() {
        BoxCollider[] touches = gameScene.ShopDialogScript.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < touches.Length; i++) {
            touches[i].enabled = true;
        }
    }

    /// <summary>
    /// Applies the scroll offset stored by CreateShopItems: reset, set the drag amount, apply it
    /// with Drag, then clear the flag so it runs once per build.
    /// </summary>
    public override void Update() {
        base.Update();

        if (updateScrollBar) {
            scrollPanel.ResetPosition();
            scrollPanel.SetDragAmount(dragAmountX, 0, false);
            scrollPanel.Drag();
            updateScrollBar = false;
        }
    }
}
