/*
 * Holds one clan's state read from a JSON-style dictionary, plus its member records and a small
 * holder for clan message fields. The JSON constructor gives missing scalar keys defaults, builds
 * one ClanMemberData per entry of the members list and stores banned user ids as strings. Member
 * records sit in one list that callers read, replace, append to and re-sort by rating through the
 * ClanData methods, so every caller works on the same list instance.
 */
#pragma warning disable 618
using System;
using System.Collections;
using System.Collections.Generic;
using util;

namespace data {
    public class ClanData {

        /// <summary>
        /// Prefix of icon strings; getClanIconId removes this many characters (five) from the start
        /// of the icon.
        /// </summary>
        public static readonly string FLAG = "flag-";
        public static readonly string STICKER = "sticker-";
        public int ownerId;
        public int clanTypeId;
        public int requiredRating;
        public int clanLevel;
        public int currentCoin;
        public int currentElixir;
        public int clanExp;
        public string clanId;
        public string description;
        public string name;
        public string icon;
        /// <summary>
        /// Initialized here so it is empty rather than null when the JSON has no banned_users entry
        /// or the parameterless constructor is used.
        /// </summary>
        public List<string> bannedUsersList = new List<string>();
        /// <summary>
        /// Null after the parameterless constructor until setClanMembersData is called; the getter
        /// and setter pass this list by reference, so changes made outside show up here.
        /// </summary>
        private List<ClanMemberData> clanMembersData;
        public const int CLAN_TYPE_OPEN = 1;
        public const int CLAN_TYPE_CAN_INVITE = 2;
        public const int CLAN_TYPE_CLOSED = 3;

        public ClanData(IDictionary jsonObject) {
            ownerId = Util.OptInt(jsonObject, "owner_id", 0);
            clanTypeId = Util.OptInt(jsonObject, "clan_type_id", 0);
            requiredRating = Util.OptInt(jsonObject, "required_rating", 0);
            clanLevel = Util.OptInt(jsonObject, "level", 0);
            currentCoin = Util.OptInt(jsonObject, "current_coin", 0);
            currentElixir = Util.OptInt(jsonObject, "current_elixir", 0);
            // A missing icon becomes "flag-1", which getClanIconId turns into "1".
            icon = Util.OptString(jsonObject, "icon", "flag-1");
            // The numeric id is stored as text, so a missing id becomes "0".
            clanId = Util.OptInt(jsonObject, "id", 0).ToString();
            clanExp = Util.OptInt(jsonObject, "exp", 0);
            // If URL decoding throws, the raw text is kept instead; name below uses the same
            // fallback.
            try {
                description = Util.URLDecode(Util.OptString(jsonObject, "description", string.Empty));
            } catch (System.Exception) {
                description = Util.OptString(jsonObject, "description", string.Empty);
            }
            try {
                name = Util.URLDecode(Util.OptString(jsonObject, "name", string.Empty));
            } catch (System.Exception) {
                name = Util.OptString(jsonObject, "name", string.Empty);
            }

            // Unlike banned_users, members has no presence or null check here: it must be a
            // List<object> of dictionaries, or the constructor throws.
            IList<object> jsonMembers = (List<object>) jsonObject["members"];
            clanMembersData = new List<ClanMemberData>();
            for (int i = 0; i < jsonMembers.Count; i++) {
                clanMembersData.Add(new ClanMemberData((IDictionary) jsonMembers[i]));
            }

            // Banned ids are optional, and any error while reading them is swallowed, which keeps
            // the ids added before the error.
            if(jsonObject.Contains("banned_users") && jsonObject["banned_users"] != null) {
                try {
                    IList<object> bannedUsers = (List<object>) jsonObject["banned_users"];
                    for(int i = 0; i < bannedUsers.Count; i++) {
                        bannedUsersList.Add(bannedUsers[i].ToString());
                    }
                }
               catch(System.Exception) { }
             }
        }

        public ClanData() { }

        /// <summary>
        /// Copies only the scalar fields, so the copy has a null member list and an empty banned
        /// list.
        /// </summary>
        public ClanData clone() {
            return new ClanData {

                ownerId = ownerId,
                clanTypeId = clanTypeId,
                requiredRating = requiredRating,
                description = description,
                clanLevel = clanLevel,
                currentCoin = currentCoin,
                currentElixir = currentElixir,
                name = name,
                icon = icon,
                clanId = clanId,
                clanExp = clanExp
            };
        }

        /// <summary>
        /// Turns clanTypeId into display text; any id other than the three constants gives the
        /// error text.
        /// </summary>
        public string getClanAccessability() {
            switch (clanTypeId) {
                case CLAN_TYPE_OPEN:
                    return "Anyone can join";
                case CLAN_TYPE_CAN_INVITE:
                    return "Invite only";
                case CLAN_TYPE_CLOSED:
                    return "Closed";
                default:
                    return "ERROR CLAN TYPE ID RECEIVED!";
            }
        }

        public List<ClanMemberData> getMembersDataList() {
            return clanMembersData;
        }

        public void setClanMembersData(List<ClanMemberData> clanMembersData) {
            this.clanMembersData = clanMembersData;
        }

        public void addNewClanMember(ClanMemberData clanMemberData) {
            clanMembersData.Add(clanMemberData);
        }

        /// <summary>
        /// Sorts the shared member list in place by ascending rating, so ratings 300, 100, 200
        /// become 100, 200, 300; members with equal ratings may swap places because List.Sort is
        /// not stable.
        /// </summary>
        public void updateUserRatingInClan() {
            clanMembersData.Sort((first, second) => first.compareTo(second));
        }

        /// <summary>
        /// Removes the first FLAG.Length characters without checking the prefix, so "flag-7" gives
        /// "7"; an icon shorter than five characters makes Substring throw.
        /// </summary>
        public string getClanIconId() {
            return icon.Substring(FLAG.Length);
        }

    }

    public class ClanMemberData {
        public static readonly string ROLE_MEMBER = "member";
        public static readonly string ROLE_OWNER = "owner";
        public static readonly string ROLE_CO_OWNER = "co_owner";
        public static readonly string ROLE_KICK = "kick";
        public static readonly string ROLE_BAN = "ban";
        public int troopsDonated;
        public int troopsReceived;
        public int rating;
        public int level;
        public int positionInClan;

        public string userId;
        public string role;
        public string name;
        public string troopsDonatedTEXT = "Troops donated:";
        public string troopsReceivedTEXT = "Troops received:";

        public ClanMemberData(IDictionary clanMemberData) {
            // These three values are fixed here and are not read from the dictionary.
            troopsDonated = 48;
            troopsReceived = 125;
            positionInClan = 1;

            userId = Util.OptString(clanMemberData, "user_id", "0");
            level = Util.OptInt(clanMemberData, "level", 0);
            rating = Util.OptInt(clanMemberData, "rating", 0);
            // A missing name stays null, and a missing user_id becomes "0".
            name = Util.OptString(clanMemberData, "name", null);
            // Role has no default: the key must be present with a non-null value.
            role = clanMemberData["role"].ToString();
        }

        /// <summary>
        /// Returns only the sign of the rating difference (-1, 0 or 1); updateUserRatingInClan uses
        /// it to sort in ascending order.
        /// </summary>
        public int compareTo(ClanMemberData another) {
            if (rating == another.rating) return 0;
            else return rating > another.rating ? 1 : -1;
        }
    }

    public class ClanMessageData {
        public string clanId;
        public string clanName;
        public string clanIcon;
        public ClanMessageData(string clanId, string clanName, string clanIcon) {
            this.clanId = clanId;
            this.clanIcon = clanIcon;
            this.clanName = clanName;
        }
    }
}
