/*
 * Holds one chat entry, built either from a server dictionary or from separate values. Text fields
 * that may be URL-encoded are decoded with Util.URLDecode: sender name, message and, in the
 * dictionary constructor, target name. Whenever decoding throws, the raw text is kept instead. The
 * TYPE_ constants list string values for messageType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace data
{
    public class ChatItemData
    {
        public static readonly string TYPE_MESSAGE = "message";
        public static readonly string TYPE_STICKER = "sticker";
        public static readonly string TYPE_PROMOTE = "promote";
        public static readonly string TYPE_DEMOTE = "demote";
        public static readonly string TYPE_KICK = "kick";
        public static readonly string TYPE_JOIN = "join";
        public static readonly string TYPE_LEAVE = "leave";
        public static readonly string TYPE_BAN = "ban";
        public static readonly string TYPE_DONATE_MONEY = "donate_money";
        public static readonly string TYPE_ASK_FOR_REVENGE = "ask_for_revenge";
        public static readonly string TYPE_ACCEPT_REVENGE = "accept_revenge";
        public static readonly string TYPE_CLAN_REVENGE_RESULT = "clan_revenge_result";
        public static readonly string TYPE_ASK_TROOPS = "ask_troops";
        public static readonly string TYPE_SHARE_FIGHT_RESULT = "share_fight_log";
        public static readonly string TYPE_ADD_CLUB_EXP = "add_club_exp";
      
        /// <summary>
        /// Every string field starts as an empty string rather than null, so a field that a
        /// constructor does not set still reads as empty.
        /// </summary>
        public string timestamp = string.Empty;
        public string userName = string.Empty;
        public string message = string.Empty;
        public string userId = string.Empty;
        public string messageType = string.Empty;
        public string targetName = string.Empty;
        public string targetUserId = string.Empty;
        public string role = string.Empty;
        public string messageId = string.Empty;
        public string askerName = string.Empty;
        /// <summary>
        /// Neither constructor assigns these counts, so they stay 0 unless set after construction.
        /// </summary>
        public int starCount;
        public int wonPercent;
        public int curClanCapacity;
        public int maxClanCapacity; 
        public IDictionary extraObject;

        /// <summary>
        /// Keys are read through Util.OptString with a fallback. A missing key therefore gives
        /// empty text, or "0" for timestamp, instead of an exception.
        /// </summary>
        public ChatItemData(IDictionary curJsonObj)
        {
            timestamp = util.Util.OptString(curJsonObj, "timestamp", "0");
            // Any exception from decoding, not only a malformed encoding, leaves the field with
            // the undecoded text.
            try
            {
                userName = util.Util.URLDecode(util.Util.OptString(curJsonObj, "sender_name", string.Empty));
            }
            catch (Exception e)
            {
                userName = util.Util.OptString(curJsonObj, "sender_name", string.Empty);
            }

            try
            {
                message = util.Util.URLDecode(util.Util.OptString(curJsonObj, "message", string.Empty));
            }
            catch (Exception e)
            {
                message = util.Util.OptString(curJsonObj, "message", string.Empty);
            }

            userId = util.Util.OptString(curJsonObj, "sender_user_id", string.Empty);
            messageType = util.Util.OptString(curJsonObj, "type", string.Empty);
            try
            {
                targetName =util.Util.URLDecode(util.Util.OptString(curJsonObj, "target_name", string.Empty));
            }
            catch (Exception e)
            {
                targetName =util.Util.OptString(curJsonObj, "target_name", string.Empty);
            }
            targetUserId = util.Util.OptString(curJsonObj, "target_user_id", string.Empty);
            role = util.Util.OptString(curJsonObj, "role", string.Empty);
            messageId = util.Util.OptString(curJsonObj, "message_id", string.Empty);
            // extraObject stays null when the key is missing or holds null. A non-null value must
            // be a dictionary, or the cast throws.
            if (curJsonObj.Contains("extra_object") && curJsonObj["extra_object"] != null)
                extraObject = (IDictionary) curJsonObj["extra_object"];
        }

        /// <summary>
        /// Builds an entry from separate values. Only the name and message are decoded; targetName,
        /// targetUserId, messageId and askerName keep their empty defaults.
        /// </summary>
        public ChatItemData(string timeString, string userName, string message, string userId,
            string messageType, string role)
        {
            timestamp = timeString;
            try
            {
                this.userName =  util.Util.URLDecode(userName);
            }
            catch (Exception e)
            {
                this.userName = userName;
            }

            try
            {
                this.message =  util.Util.URLDecode(message);
            }
            catch (Exception e)
            {
                this.message = message;
            }

            this.userId = userId;
            this.messageType = messageType;
            this.role = role;
        }
    }
}
