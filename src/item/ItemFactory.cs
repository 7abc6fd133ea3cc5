/*
 * Builds item game objects. Create adds the controller component that matches the first true flag
 * in ItemData, attaches the data, and gives it sprite regions from a texture atlas. Each pack's
 * atlas is loaded once and cached in DataManager's itemsTextureList. CreateChestItem builds a
 * chest item from fixed data and from textures under Resources. Both methods call initItemSettings
 * only after itemData and spriteRegions are set, because subclasses such as ProducerItem read
 * itemData in that call.
 */
using System;
using System.Collections.Generic;
using item;
using data;
using UnityEngine;
using texturePacker;
using util;

namespace item
{
    /// <summary>
    /// Factory class for creating itemBase block
    /// </summary>
    public class ItemFactory
    {
        /// <summary>
        /// Chest position in an 800x480 reference layout, scaled to the real screen in
        /// CreateChestItem. On a 1600x960 screen it becomes x = 650/800*1600 = 1300 and y =
        /// 130/480*960 = 260.
        /// </summary>
        static readonly Vector2 chestPos = new Vector2 (650, 130);   
        /// <summary>
        /// Set lazily by getInstance; the constructor is private, so that is the only way to obtain
        /// an instance.
        /// </summary>
        public static ItemFactory instance;

        private ItemFactory ()
        {
        }

        /// <summary>
        /// The first call creates the instance and later calls return it. There is no locking.
        /// </summary>
        public static ItemFactory getInstance ()
        {
            if (instance == null) {
                instance = new ItemFactory ();
            }
            return instance;
        }

        public GameObject Create (ItemData itemData)
        {
            ItemController controller;
            GameObject controllerObject = new GameObject ("ItemObject" + itemData.itemId);
            // The flags are tested in this order and the first true one wins, so data with both
            // isFeed and isStandable gets a FeederItem. Data with none of the flags gets a plain
            // ItemController.
            if (itemData.isFeed) {
                controller = controllerObject.AddComponent<FeederItem> ();
            } else if (itemData.isStandable) {
                controller = controllerObject.AddComponent<StickerItem> ();
            } else if (itemData.isTypeCollect) {
                controller = controllerObject.AddComponent<CollectionItem> ();
            } else if (itemData.isTypeProducer) {
                controller = controllerObject.AddComponent<ProducerItem> ();
            } else if(itemData.isBirdHouse){
                controller = controllerObject.AddComponent<BirdHouseItem> ();
            } else {
                controller = controllerObject.AddComponent<ItemController> ();
            }
            controller.itemData = itemData;
            TextureAtlas textureAtlas;
    		// The first item of a pack loads its atlas from itemPackPath + "/" + packId + "/pack"
    		// and stores it. Every later item with the same packId reuses the stored atlas.
    		if (!DataManager.GetInstanse().itemsTextureList.ContainsKey(itemData.packId)) {
    			textureAtlas = new TextureAtlas (DataManager.GetInstanse ().itemPackPath + "/" + itemData.packId + "/pack");
    			DataManager.GetInstanse().itemsTextureList.Add(itemData.packId, textureAtlas);
    		} else {
    			textureAtlas = DataManager.GetInstanse ().itemsTextureList[itemData.packId];
    		}

            // The atlas regions whose name is the itemId become this item's frames.
            controller.spriteRegions = textureAtlas.findRegions (itemData.itemId);
            controller.initItemSettings ();
            return controllerObject;
    		
        }

        public GameObject CreateChestItem (bool isChestEmpty)
        {
            // Chest data is built entirely in code; userItemId "-1" and an empty cage id set it
            // apart from items loaded from the server.
            ItemData chestItemData = new ItemData();
            chestItemData.userItemId = "-1";
            chestItemData.userCageId = String.Empty;
            chestItemData.itemType = ItemData.TYPE_BOTTOM;

            chestItemData.isFlipped = 1;
            chestItemData.x = chestPos.x/800 * Screen.width;
            chestItemData.y = chestPos.y/480 * Screen.height;

            GameObject controllerObject = new GameObject ("ItemObjectChest");
            ChestItem controller = controllerObject.AddComponent<ChestItem> ();
            controller.isEmpty = isChestEmpty;
            controller.itemData = chestItemData;
            controller.itemData.itemTypeString = "chest";
            // Loads every texture under Resources/items/chest. Each one becomes a full-size region
            // with a centred pivot at 100 pixels per unit, in the order LoadAll returns them.
            Texture2D[] textureArray = Resources.LoadAll<Texture2D> ("items/chest");

            IList<AtlasRegion> tempList = new List<AtlasRegion> ();
            AtlasRegion atlasRegion = null;
            for (int i = 0; i < textureArray.Length; i++) {
                atlasRegion = new AtlasRegion (textureArray [i], 0, 0, textureArray [i].width, textureArray [i].height);
                atlasRegion.sprite = Sprite.Create (textureArray [i], new Rect (0, 0, textureArray [i].width, textureArray [i].height), new Vector2 (0.5f, 0.5f), 100);
                tempList.Add (atlasRegion);
            }
            controller.spriteRegions = tempList;
            controller.initItemSettings ();
            return controllerObject;
        }
    }
}
