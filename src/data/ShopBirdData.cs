/*
 * Copies one shop fish record into properties, with empty or zero defaults for missing keys.
 */
using System.Collections;
using util;

namespace data
{
    /// <summary>
    /// A fish in the shop (get_shop_items parrots: parrot_id, title, price, buy_price_feather,
    /// level, is_new, release_date).
    /// </summary>
    public class ShopBirdData : FlingerItemData
    {
        public string BirdId { get; set; }
        public string Title { get; set; }
        public int Price { get; set; }
        public int BuyPriceFeather { get; set; }
        public int Level { get; set; }
        public bool IsNew { get; set; }
        /// <summary>
        /// The constructor leaves Url and Path unset.
        /// </summary>
        public string Url { get; set; }
        public string Path { get; set; }
        public long ReleaseDate { get; set; }

        public ShopBirdData(IDictionary json)
        {
            BirdId = Util.OptString(json, "parrot_id", string.Empty);
            Title = Util.OptString(json, "title", string.Empty);
            Price = Util.OptInt(json, "price");
            BuyPriceFeather = Util.OptInt(json, "buy_price_feather");
            Level = Util.OptInt(json, "level");
            // Only a value of exactly 1 marks the fish as new.
            IsNew = Util.OptInt(json, "is_new") == 1;
            ReleaseDate = Util.OptLong(json, "release_date", 0);
        }
    }
}
