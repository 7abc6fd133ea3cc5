/*
 * Holds the shop catalogue as a lazily created singleton. The constructor reuses the cached JSON
 * file when the stored shop version matches the configured one. Otherwise it asks the server,
 * writes the raw reply to that file and records the version. Init, run through
 * scene.RunOnMainThread, parses either source into category lists, sorts them, sets IsInitialized
 * and raises onShopDataLoadComplete. The getters then serve those lists by category key, search
 * them by id, and remember a scroll index per category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using MiniJSON;
using UnityEngine;
using System.IO;

namespace manager{
	public class ShopDataManager
    {
        /// <summary>
        /// Must be set before the first GetInstance, because Init posts all its work through
        /// scene.RunOnMainThread; the constructor also toggles the shop-info sprite and featured
        /// icon on it.
        /// </summary>
        public static GameScene scene { get; set; }

		//data constants

        public static readonly string CATEGORY_FOOD = "food";
		/// <summary>
		/// These keys are matched with Equals against each item's Category in Init and against the
		/// category passed to GetList, SetCurCategoryIndex and GetCurCagegoryIndex.
		/// </summary>
		public static readonly string CATEGORY_BIRDS = "category.birds";
        public static readonly string CATEGORY_INTERRACTION = "interraction";
        public static readonly string CATEGORY_DECORATIVE = "decorative";
		public static readonly string CATEGORY_BIRDHOUSE = "birdhouse";

		/// <summary>
		/// Init files producer, bubbler and grammophon items under accessories, but GetList has no
		/// branch for these three keys and returns null for them.
		/// </summary>
		public static readonly string CATEGORY_PRODUCER = "producer";
		public static readonly string CATEGORY_BUBBLER = "bubbler";
		public static readonly string CATEGORY_GRAMMOPHON = "grammophon";

        public static readonly string CATEGORY_THEME = "background";
        /// <summary>
        /// GetList answers this key with tempItems, not newItems.
        /// </summary>
        public static readonly string CATEGORY_NEW = "category.new";
		public static readonly string CATEGORY_TEMP = "halloween";
		
		/// <summary>
		/// GetList tests this prefix with Contains, so both inventory keys below reach the
		/// inventory branch.
		/// </summary>
		public static readonly string CATEGORY_INVENTORY = "category.inventory";

		public static readonly string INVENTORY_BIRDS = "category.inventory.birds";

		public static readonly string INVENTORY_ITEMS = "category.inventory.items";		

		//Data management
		private static ShopDataManager instance;
        //Data lists
        public List<FlingerItemData> tempItems;
        /// <summary>
        /// Holds only items flagged IsNew; tempItems also takes new birds and is the list sorted by
        /// ReleaseDate.
        /// </summary>
        public List<FlingerItemData> newItems;

        public List<FlingerItemData> birds;
        public List<FlingerItemData> accessories;
        public List<FlingerItemData> decorations;
        public List<FlingerItemData> themes;

        /// <summary>
        /// Refilled by GetList on every inventory request, not by Init.
        /// </summary>
        public List<FlingerItemData> inventoryBirds;
        public List<FlingerItemData> inventoryItems;
		/// <summary>
		/// Set true only at the end of Init's main-thread work and reset by ClearInstance;
		/// GetItemById and GetCategoryById return null while it is false.
		/// </summary>
		public static bool IsInitialized { get; set; }	
		
		public static bool IsInventorySelected { get; set; }

        public delegate void ShopDataLoadComplete();
        /// <summary>
        /// Raised once per Init, on the main thread, after every list has been built and sorted.
        /// </summary>
        public event ShopDataLoadComplete onShopDataLoadComplete;

        /// <summary>
        /// Slots are 0 for food or interraction, 1 new, 2 decorative, 3 theme, 4 birds; see
        /// SetCurCategoryIndex.
        /// </summary>
        public int[] currentItemIndex = new int[5];

        private IDictionary jsonData;

        /// <summary>
        /// The cache file is valid only while the version in PreferenceManager equals
        /// configData.shopItemsVersion.
        /// </summary>
        public static readonly string PATH_JSON_CACHE_DIR = Application.persistentDataPath + "/fishgame_new/";
        public static readonly string PATH_JSON_CACHE = PATH_JSON_CACHE_DIR + "shopdata.txt";


        //Comparing logic
        public class BirdComparator : IComparer<FlingerItemData>
        {
            public BirdComparator() { }

            /// <summary>
            /// Orders birds by Level, then by BirdId read as an integer. Example: both at level 3
            /// with ids "12" and "9" gives 9 first, where string order would put "12" first. A
            /// non-numeric BirdId makes int.Parse throw.
            /// </summary>
            public int Compare(FlingerItemData object1, FlingerItemData object2)
            {
                ShopBirdData data1 = (ShopBirdData)object1;
                ShopBirdData data2 = (ShopBirdData)object2;

                if (data1.Level < data2.Level)
                {
                    return -1;
                }
                else if (data1.Level > data2.Level)
                {
                    return 1;
                }
                else
                {
                    if (int.Parse(data1.BirdId) < int.Parse(data2.BirdId))
                    {
                        return -1;
                    }
                    else if (int.Parse(data1.BirdId) > int.Parse(data2.BirdId))
                    {
                        return 1;
                    }
                    return 0;
                }
            }
        }

        public class ItemComparator : IComparer<FlingerItemData>
        {
            public ItemComparator() { }

            /// <summary>
            /// Orders by Level only; equal levels return 0, and List.Sort is not stable, so their
            /// relative order is not kept.
            /// </summary>
            public int Compare(FlingerItemData object1, FlingerItemData object2)
            {
                ShopItemData data1 = (ShopItemData)object1;
                ShopItemData data2 = (ShopItemData)object2;

                if (data1.Level < data2.Level)
                {
                    return -1;
                }
                else if (data1.Level > data2.Level)
                {
                    return 1;
                }
                return 0;
            }
        }
        //comparator for sorting FeaturedItems
        public class FeaturedItemsComparator : IComparer<FlingerItemData>
        {
            public FeaturedItemsComparator() { }

            /// <summary>
            /// Ascending ReleaseDate, so the oldest release comes first.
            /// </summary>
            public int Compare(FlingerItemData object1, FlingerItemData object2)
            {
                if (object1.ReleaseDate < object2.ReleaseDate)
                {
                    return -1;
                }
                else if (object1.ReleaseDate > object2.ReleaseDate)
                {
                    return 1;
                }

                return 0;
            }
        }
        
        /// <summary>
        /// Created once per instance and reused by every sort in Init.
        /// </summary>
        private BirdComparator birdComparator = new BirdComparator();
        private ItemComparator itemComparator = new ItemComparator();
        private FeaturedItemsComparator featuredItemsComparator = new FeaturedItemsComparator();

        //Init Logic
        private ShopDataManager()
		{
            // ClearCache stores -1 here, which forces the fetch branch on the next construction
            // unless the configured version is also -1.
            int cachedShopItemsVewrsion = PreferenceManager.getInstance().GetShopItemsVersion();

            if (File.Exists(PATH_JSON_CACHE) && cachedShopItemsVewrsion == DataManager.GetInstanse().userData.configData.shopItemsVersion)
            {
                FileStream fs = File.OpenRead(PATH_JSON_CACHE);
                StreamReader sr = new StreamReader(fs);
                string str = sr.ReadToEnd();
                sr.Close();
                // Parsing is synchronous, but list building still waits for the main thread, so
                // IsInitialized is false when the constructor returns.
                Init(Json.Deserialize(str));

                // A cache hit hides the shop-info sprite and featured icon; a fetch shows them
                // instead, when not in friend view and at FEATURED_BUTTON_LEVEL or above.
                if (scene != null && util.Global.currentViewMode != util.Global.ViewMode.viewModeFriend)
                {
                    scene.shopInfoSprite.gameObject.SetActive(false);
                    scene.ShopDialogScript.featuredIcon.gameObject.SetActive(false);
                }

            }
            else
            {
                HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                // Subscribers run in order: Init builds the lists first, then the version is
                // stored, so a reply that reaches Init is the one recorded as cached.
                requestObject.onSuccess += this.Init;
                //cache shop data on this version
                requestObject.onSuccess += (object jsonObject) =>
                {
                            scene.RunOnMainThread(delegate {
					//Ignore return value
					PreferenceManager.getInstance().SetShopItemsVersion(DataManager.GetInstanse().userData.configData.shopItemsVersion);
                    });
				};
                // Writes the reply text to disk as received; the version saved above is what marks
                // that file current.
                requestObject.onGetStringResponse += GetStringResponse;
                HttpClientManager.getInstance().getShopItems(requestObject);

                if (scene != null && util.Global.currentViewMode != util.Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.level >= util.Constants.FEATURED_BUTTON_LEVEL)
                {
                    scene.shopInfoSprite.gameObject.SetActive(true);
                    scene.ShopDialogScript.featuredIcon.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The first call starts the load and returns at once, so callers that need data should
        /// wait for onShopDataLoadComplete or check IsInitialized.
        /// </summary>
        public static ShopDataManager GetInstance() {
			if (instance == null) {
                instance = new ShopDataManager();
			}
			return instance;
		}

        public static void ClearInstance()
        {
            instance = null;
            // The next instance loads its own lists; until then the lookups find nothing.
            IsInitialized = false;
        }

        /// <summary>
        /// File.Create truncates any existing cache before the new text is written.
        /// </summary>
        private void GetStringResponse(string response)
        {
            if (!Directory.Exists(PATH_JSON_CACHE_DIR))
            {
                Directory.CreateDirectory(PATH_JSON_CACHE_DIR);
            }

            FileStream fileStream = File.Create(PATH_JSON_CACHE);
            StreamWriter writer = new StreamWriter(fileStream);
            writer.Write(response);
            writer.Close();
        }

		private void Init(object jsonObject) 
        {
            scene.RunOnMainThread(delegate {
                // Every list is replaced by a new object, so a caller still holding an old list
                // keeps the old contents.
                jsonData = (IDictionary)jsonObject;

                birds = new List<FlingerItemData>();
                accessories = new List<FlingerItemData>();
                decorations = new List<FlingerItemData>();
                themes = new List<FlingerItemData>();
                newItems = new List<FlingerItemData>();
                tempItems = new List<FlingerItemData>();

                inventoryBirds = new List<FlingerItemData>();
                inventoryItems = new List<FlingerItemData>();

                // The payload must contain "parrots" and "items" as lists; a missing key or a
                // different type throws inside the main-thread delegate.
                IList<object> parrots = (List<object>)jsonData["parrots"];
                for (int i = 0; i < parrots.Count; i++)
                {
                    IDictionary parrot = (IDictionary)parrots[i];

                    ShopBirdData bird = new ShopBirdData(parrot);
                    // Example: BirdId "7" gives SHOP_BIRDS_URL + "7.png".
                    bird.Url = util.Constants.SHOP_BIRDS_URL + bird.BirdId + ".png";
                    bird.Path = util.Constants.SHOP_BIRD_PATH;
                    birds.Add(bird);

                    // New birds go only to tempItems; newItems collects new items only.
                    if (bird.IsNew)
                    {
                        tempItems.Add(bird);
                    }
                }


                IList<object> itemsList = (List<object>)jsonData["items"];
                for (int i = 0; i < itemsList.Count; i++)
                {
                    IDictionary item = (IDictionary)itemsList[i];
                    ShopItemData shopItem = new ShopItemData(item);

                    if (shopItem.IsNew)
                    {
                        newItems.Add(shopItem);
                        tempItems.Add(shopItem);
                    }

                    // An item can land in accessories, decorations or themes at most once, since
                    // these categories are distinct; items of any other category appear in no list
                    // except newItems and tempItems.
                    if (shopItem.Category.Equals(CATEGORY_FOOD) || shopItem.Category.Equals(CATEGORY_INTERRACTION) ||
						shopItem.Category.Equals(CATEGORY_BIRDHOUSE) || shopItem.Category.Equals(CATEGORY_PRODUCER) ||
						shopItem.Category.Equals(CATEGORY_BUBBLER) || shopItem.Category.Equals(CATEGORY_GRAMMOPHON) )
                    {
                        accessories.Add(shopItem);
                    }

                    if (shopItem.Category.Equals(CATEGORY_DECORATIVE))
                    {
                        decorations.Add(shopItem);
                    }


                    // Themes get a .jpg URL and the background path; all other items get a .png
                    // URL and the item path.
                    if (shopItem.Category.Equals(CATEGORY_THEME))
                    {
                        shopItem.Url = util.Constants.SHOP_BACKGROUNDS_URL + shopItem.ItemId + ".jpg";
                        shopItem.Path = util.Constants.SHOP_BACKGROUND_PATH;
                        themes.Add(shopItem);

                        // HasItem is set when the user's theme ids contain this ItemId; a null id
                        // array leaves it unset, and the loop does not stop at the first match.
                        if (DataManager.GetInstanse().userData.userThemeIds != null)
                        {
                            for (int j = 0; j < DataManager.GetInstanse().userData.userThemeIds.Length; j++)
                            {
                                if (DataManager.GetInstanse().userData.userThemeIds[j].Equals(shopItem.ItemId))
                                {
                                    shopItem.HasItem = true;
                                }
                            }
                        }

                    }
                    else
                    {
                        shopItem.Url = util.Constants.SHOP_ITEMS_URL + shopItem.ItemId + ".png";
                        shopItem.Path = util.Constants.SHOP_ITEM_PATH;
                    }

                }

				//Sort Shop Lists

                birds.Sort(birdComparator);
                // themes and newItems are not sorted and keep the server order.
                accessories.Sort(itemComparator);
                decorations.Sort(itemComparator);
                tempItems.Sort(featuredItemsComparator);

                // Listeners are notified after the sort, so they see the lists in shop order.
                IsInitialized = true;
                if (onShopDataLoadComplete != null)
                {
                    onShopDataLoadComplete();
                }


            });
		}

        /// <summary>
        /// Leaves the file in place; only the version mismatch makes the next constructor fetch
        /// again.
        /// </summary>
        public void ClearCache() {
            PreferenceManager.getInstance().SetShopItemsVersion(-1);
		}
        

		public List<FlingerItemData> GetList(String category) {
			// Reset on every call and set true only for the inventory-birds key, so it reflects
			// the last list requested.
			IsInventorySelected = false;
            // Food and interraction share the single accessories list.
            if (category.Equals(CATEGORY_FOOD) || category.Equals(CATEGORY_INTERRACTION)) {
				return accessories;
            }
            else if (category.Equals(CATEGORY_NEW)) {
				return tempItems;
			}
            else if (category.Equals(CATEGORY_DECORATIVE)) {
				return decorations;
			}
            else if (category.Equals(CATEGORY_THEME)) { 
				return themes;
			}
            else if (category.Equals(CATEGORY_BIRDS)) { 
				return birds;
			}
            else if (category.Contains(CATEGORY_INVENTORY)) 
            {
				if(category.Equals(INVENTORY_BIRDS)){
					IsInventorySelected = true;
					// Copies the InventoryManager list into inventoryBirds, so later changes to
					// inventoryBirds do not alter the source list.
					List<BirdData> invBirdsList =  InventoryManager.GetInstance().GetInventoryCreatureList();
					inventoryBirds.Clear();
					for(int i=0; i<invBirdsList.Count; i++){
						inventoryBirds.Add(invBirdsList[i]);
					}
					return inventoryBirds;
				}else if(category.Equals(INVENTORY_ITEMS)){
					List<ItemData> invItemsList =  InventoryManager.GetInstance().GetInventoryItemsList();
					inventoryItems.Clear();
					// InventoryManager's map is cleared and rebuilt on each call. It groups
					// entries by itemId, and inventoryItems keeps the first entry per itemId.
					// Example: entries A1, A2, B1 give map A:[A1, A2], B:[B1] and the list [A1,
					// B1].
					IDictionary<string, List<ItemData>> invItemIdMap = InventoryManager.GetInstance().itemId_userItemId_map;
                    invItemIdMap.Clear();
						for(int i=0; i<invItemsList.Count; i++){
							if(invItemIdMap.ContainsKey(invItemsList[i].itemId)){
								invItemIdMap[invItemsList[i].itemId].Add(invItemsList[i]);
							}else{
								List<ItemData> items = new List<ItemData>();
								items.Add(invItemsList[i]);
								invItemIdMap.Add(invItemsList[i].itemId,items);
								inventoryItems.Add(invItemsList[i]);
							}
						}
					return inventoryItems;
				}
			}
			// Reached for unknown keys and for inventory keys other than the two known ones.
			return null;
		}

        /// <summary>
        /// Unknown categories are ignored, leaving every slot unchanged.
        /// </summary>
        public void SetCurCategoryIndex(int index, String category)
        {
            if (category.Equals(CATEGORY_FOOD) || category.Equals(CATEGORY_INTERRACTION))
            {
                currentItemIndex[0] = index;
            }
            else if (category.Equals(CATEGORY_NEW))
            {
                currentItemIndex[1] = index;
            }
            else if (category.Equals(CATEGORY_DECORATIVE))
            {
                currentItemIndex[2] = index;
            }
            else if (category.Equals(CATEGORY_THEME))
            {
                currentItemIndex[3] = index;
            }
            else if (category.Equals(CATEGORY_BIRDS))
            {
                currentItemIndex[4] = index;
            }
        }

        public int GetCurCagegoryIndex(String category)
        {
            if (category.Equals(CATEGORY_FOOD) || category.Equals(CATEGORY_INTERRACTION))
            {
                return currentItemIndex[0];
            }
            else if (category.Equals(CATEGORY_NEW))
            {
                return currentItemIndex[1];
            }
            else if (category.Equals(CATEGORY_DECORATIVE))
            {
                return currentItemIndex[2];
            }
            else if (category.Equals(CATEGORY_THEME))
            {
                return currentItemIndex[3];
            }
            else if (category.Equals(CATEGORY_BIRDS))
            {
                return currentItemIndex[4];
            }

            // Unknown categories read as index 0.
            return 0;
        }

        /// <summary>
        /// Searches accessories, then decorations, then themes, returning the first match; birds
        /// are not searched.
        /// </summary>
        public ShopItemData GetItemById(String itmId)
        {
            if (!IsInitialized)
            {
                return null;
            }
            for (int i = 0; i < accessories.Count; i++)
            {
                ShopItemData item = (ShopItemData)accessories[i];

                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }

            for (int i=0; i<decorations.Count; i++)
            {
                ShopItemData item = (ShopItemData)decorations[i];
                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }
            for (int i = 0; i < themes.Count; i++)
            {
                ShopItemData item = (ShopItemData)themes[i];
                if (item.ItemId.Equals(itmId))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Any item found in accessories reports CATEGORY_INTERRACTION whatever its own Category.
        /// Themes are not searched, so a theme id returns null, as does any bird id when isItem is
        /// true.
        /// </summary>
        public String GetCategoryById(String itmId, bool isItem)
        {
            if (!IsInitialized)
            {
                return null;
            }

            if(isItem){
	            for (int i = 0; i < accessories.Count; i++)
	            {
	                ShopItemData item = (ShopItemData)accessories[i];
	                if (item.ItemId.Equals(itmId))
	                {
	                    return CATEGORY_INTERRACTION;
	                }
	            }
	            
	            for (int i=0; i<decorations.Count; i++)
	            {
	                ShopItemData item = (ShopItemData)decorations[i];
	                if (item.ItemId.Equals(itmId))
	                {
	                    return CATEGORY_DECORATIVE;
	                }
	            }
        	}else{
        		for (int i = 0; i < birds.Count; i++)
	            {
	                ShopBirdData item = (ShopBirdData)birds[i];
	                if (item.BirdId.Equals(itmId))
	                {
	                    return CATEGORY_BIRDS;
	                }
	            }
        	}
			return null;
        }

		/// <summary>
		/// Has no IsInitialized check, and birds is null until Init has run, so it must only be
		/// called after loading completes.
		/// </summary>
		public ShopBirdData GetBirdById(String birdId)
        {
            for (int i = 0; i < birds.Count; i++)
            {
                ShopBirdData bird = (ShopBirdData)birds[i];

                if (bird.BirdId.Equals(birdId))
                {
                    return bird;
                }
            }

            return null;
		}

	    /// <summary>
	    /// Expects the JSON text as a string; it overwrites the cache file but does not update the
	    /// stored version.
	    /// </summary>
	    public void SaveCacheJson(object json) {
	        FileStream fileStream = File.Create(PATH_JSON_CACHE);
	        StreamWriter writer = new StreamWriter(fileStream);
	        writer.Write((string)json);
	        writer.Close();
	    }
    }
}
