/*
 * Turns one server record of an item into an object. Each key is read with a fallback, so a
 * missing key leaves a default instead of failing. The position text is cut into key:value pairs,
 * and x and y are rescaled from the 800x480 layout to the current screen size. The type text
 * drives the is* checks, and GetUserItemId exposes the id through the GlobalData base.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using util;

namespace data
{
    /// <summary>
    /// An item placed in a tank or kept in the inventory. Server keys: user_item_id, item_id,
    /// user_cage_id, name, pack_id, type (food, birdhouse, producer, collect, easter_collect,
    /// standable, decorative, ...), item_type, sell_price_coins, claim_time and expire_time
    /// (seconds), fullness, max_fullness, and position "dir:1,x:400,y:240,onOff:false,flip:1,zoom:0"
    /// with x and y on an 800x480 screen (-1: not placed yet), as the game sends it back.
    /// </summary>
    public class ItemData : GlobalData, FlingerItemData
    {
        public static readonly int TYPE_BOTTOM = 1;
        public string userItemId;
        public string itemId = string.Empty;
        public string userCageId;
        public string name;
        public string packId;
        /// <summary>
        /// Starts empty, so an item built with the parameterless constructor answers false to every
        /// is* check.
        /// </summary>
        public string itemTypeString = string.Empty;
        public int itemType;
        public int sellPriceCoins;
        public int claimTime;
        public int expireTime;
        public float currentFullness;
        public float maxFullness;
        /// <summary>
        /// -1 marks an item that is not placed; both constructors keep it when no usable coordinate
        /// arrives.
        /// </summary>
        public float x = -1;
        public float y = -1;
        /// <summary>
        /// 1 as drawn, -1 mirrored.
        /// </summary>
        public float isFlipped = 1;
        public float zoomValue;
        public bool onOff;
        /// <summary>
        /// Neither constructor sets Url or Path.
        /// </summary>
        public string Url { get; set; }
        public string Path { get; set; }
        public long ReleaseDate { get; set; }

        public ItemData()
        {
        }

        public ItemData(IDictionary json)
        {
            userItemId = Util.OptString(json, "user_item_id", string.Empty);
            itemId = Util.OptString(json, "item_id", string.Empty);
            userCageId = Util.OptString(json, "user_cage_id", string.Empty);
            name = Util.OptString(json, "name", string.Empty);
            // Must come after itemId is read: with no pack_id and item_id "57", packId becomes
            // "57".
            packId = Util.OptString(json, "pack_id", itemId);
            // "decorative" matches none of the is* checks below.
            itemTypeString = Util.OptString(json, "type", "decorative");
            itemType = Util.OptInt(json, "item_type");
            sellPriceCoins = Util.OptInt(json, "sell_price_coins");
            claimTime = Util.OptInt(json, "claim_time");
            expireTime = Util.OptInt(json, "expire_time");
            currentFullness = ConfigData.Float(json, "fullness", 0);
            maxFullness = ConfigData.Float(json, "max_fullness", 0);
            // A missing position yields one empty piece, which the length check skips, so x and y
            // stay -1.
            foreach (var part in Util.OptString(json, "position", string.Empty).Split(','))
            {
                var pair = part.Split(':');
                // Pieces without exactly one colon are ignored; "dir" passes this check but has no
                // case below.
                if (pair.Length != 2)
                    continue;
                var value = pair[1].Trim();
                switch (pair[0].Trim())
                {
                    case "x":
                        // Example: x:400 on a 1280-pixel-wide screen gives 400 / 800 * 1280 = 640;
                        // any negative value becomes the -1 marker.
                        x = Number(value) < 0 ? -1 : Number(value) / 800 * Screen.width;
                        break;
                    case "y":
                        y = Number(value) < 0 ? -1 : Number(value) / 480 * Screen.height;
                        break;
                    case "flip":
                        // Any negative value mirrors; 0 and positive values keep the item as
                        // drawn.
                        isFlipped = Number(value) < 0 ? -1 : 1;
                        break;
                    case "zoom":
                        zoomValue = Number(value);
                        break;
                    case "onOff":
                        // Only "true" in any letter case, or "1", switches it on.
                        onOff = value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("1");
                        break;
                }
            }
        }

        private static float Number(string text)
        {
            // The invariant culture reads "0.5" the same on devices whose locale uses a decimal
            // comma; text that is not a number throws.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public bool isFeed { get { return itemTypeString.Equals("food"); } }
        public bool isBirdHouse { get { return itemTypeString.Equals("birdhouse"); } }
        public bool isTypeProducer { get { return itemTypeString.Equals("producer"); } }
        public bool isStandable { get { return itemTypeString.Equals("standable"); } }
        public bool isTypeEasterCollect { get { return itemTypeString.Equals("easter_collect"); } }
        /// <summary>
        /// An easter_collect item counts as a collect item too.
        /// </summary>
        public bool isTypeCollect { get { return itemTypeString.Equals("collect") || isTypeEasterCollect; } }

        public override string GetUserItemId()
        {
            return userItemId;
        }
    }
}
