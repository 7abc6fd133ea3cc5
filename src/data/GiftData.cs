using System.Collections;
using util;

namespace data
{
    /// <summary>
    /// A gift lying in one of the player's gift boxes (get_user_info gifts: id, user_item_id of the
    /// box, type item|bird|coin|feather|elixir, good_id (the item, bird or elixir id, or the amount
    /// of coins or seastars), expire_time (seconds left)).
    /// </summary>
    public class GiftData
    {
        public int Id { get; set; }
        public int UserItemId { get; set; }
        public string Type { get; set; }
        public int Good_id { get; set; }
        /// <summary>
        /// Seconds left; at 0 the gift is reported to the server as expired.
        /// </summary>
        public long ExpireTime { get; set; }

        public GiftData(IDictionary json)
        {
            Id = Util.OptInt(json, "id");
            UserItemId = Util.OptInt(json, "user_item_id");
            Type = Util.OptString(json, "type", string.Empty);
            Good_id = Util.OptInt(json, "good_id");
            ExpireTime = Util.OptLong(json, "expire_time", 0);
        }
    }
}
