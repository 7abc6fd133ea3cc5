/*
 * Copies one shop item or theme record into properties, with empty or zero defaults for missing
 * keys. Url, Path and HasItem are not set by the constructor.
 */
using System.Collections;
using util;

namespace data
{
    /// <summary>
    /// An item or theme in the shop (get_shop_items items: item_id, name, description, category,
    /// price, sale_price, buy_price_feather, level, is_new, spine, release_date).
    /// </summary>
    public class ShopItemData : FlingerItemData
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public int Price { get; set; }
        public int SalePrice { get; set; }
        public int BuyPriceFeather { get; set; }
        public int Level { get; set; }
        public bool IsNew { get; set; }
        public bool HasItem { get; set; }
        public bool isSpine { get; set; }
        public string Url { get; set; }
        public string Path { get; set; }
        public long ReleaseDate { get; set; }

        public ShopItemData(IDictionary json)
        {
            ItemId = Util.OptString(json, "item_id", string.Empty);
            Name = Util.OptString(json, "name", string.Empty);
            Description = Util.OptString(json, "description", string.Empty);
            Category = Util.OptString(json, "category", string.Empty);
            Price = Util.OptInt(json, "price");
            // Read after Price so it can fall back to it: price 100 and no sale_price give
            // SalePrice 100.
            SalePrice = Util.OptInt(json, "sale_price", Price);
            BuyPriceFeather = Util.OptInt(json, "buy_price_feather");
            Level = Util.OptInt(json, "level");
            // Only a value of exactly 1 counts as true, here and for spine below.
            IsNew = Util.OptInt(json, "is_new") == 1;
            isSpine = Util.OptInt(json, "spine") == 1;
            ReleaseDate = Util.OptLong(json, "release_date", 0);
        }
    }
}
