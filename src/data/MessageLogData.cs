using System.Collections;
using MiniJSON;
using util;

namespace data
{
    /// <summary>
    /// An inbox message (get_messages_log message_log: id, sender_name, type, date_sent, extra: the
    /// JSON text the sender attached, for a clan invitation {clan_id, clan_name, icon, ...}).
    /// </summary>
    public class MessageLogData
    {
        public string id;
        public string senderName;
        public string type;
        public long dateSent;
        public ClanMessageData extra;

        public MessageLogData(IDictionary json)
        {
            id = Util.OptString(json, "id", string.Empty);
            senderName = Util.OptString(json, "sender_name", string.Empty);
            type = Util.OptString(json, "type", string.Empty);
            dateSent = Util.OptLong(json, "date_sent", 0);
            var extraJson = json.Contains("extra") && json["extra"] is string
                ? Json.Deserialize((string)json["extra"]) as IDictionary
                : json.Contains("extra") ? json["extra"] as IDictionary : null;
            if (extraJson != null)
                extra = new ClanMessageData(Util.OptString(extraJson, "clan_id", string.Empty),
                    Util.OptString(extraJson, "clan_name", string.Empty), Util.OptString(extraJson, "icon", string.Empty));
        }
    }
}
