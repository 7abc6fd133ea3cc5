using System.Collections;
using util;

namespace data
{
    /// <summary>
    /// A special offer's content and price (price, discount_price, currency "coin"|"feather", sku,
    /// coin_amount, feather_amount, theme_id, theme_name, creature_id, creature_name; "0" where the
    /// offer holds none).
    /// </summary>
    public class RewardData
    {
        public enum RewardType
        {
            type_coin,
            type_feather,
            type_theme,
            type_creature
        }

        public string Price { get; set; }
        public string DiscountPrice { get; set; }
        public bool isFeatherCurrency { get; set; }
        public string Sku { get; set; }
        public string CoinAmount { get; set; }
        public string FeatherAmount { get; set; }
        public string ThemeId { get; set; }
        public string ThemeName { get; set; }
        public string CreatureId { get; set; }
        public string CreatureName { get; set; }

        public RewardData(IDictionary json)
        {
            Price = Util.OptString(json, "price", "0");
            DiscountPrice = Util.OptString(json, "discount_price", Price);
            isFeatherCurrency = Util.OptString(json, "currency", "coin").Equals("feather");
            Sku = Util.OptString(json, "sku", string.Empty);
            CoinAmount = Util.OptString(json, "coin_amount", "0");
            FeatherAmount = Util.OptString(json, "feather_amount", "0");
            ThemeId = Util.OptString(json, "theme_id", "0");
            ThemeName = Util.OptString(json, "theme_name", string.Empty);
            CreatureId = Util.OptString(json, "creature_id", "0");
            CreatureName = Util.OptString(json, "creature_name", string.Empty);
        }
    }
}

namespace system.datacontract
{
    /// <summary>
    /// Reward kinds for Util.AnimateMoney's type (1 coins and 2 seastars fly to their counters).
    /// </summary>
    public static class RewardType
    {
        public const int ELIXIR_CLAIM_POPUP = 4;
    }
}
