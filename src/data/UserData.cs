// get_user_info reply, top-level keys: user_id, fb_id, first_name, last_name, level, coin, feather,
// experience, cur_cage (index into cages, default 0), cages[] (CageData keys; the current tank with
// its parrots and items), config{} (ConfigData keys), clan{} (ClanData keys; absent or null without a
// clan), clan_role, clan_levels[] (ClanLevelData keys), neighbors[] (FriendData keys, the player's own
// entry among them), gifts[] (GiftData keys), elixirs[] ({id, count}; the rest comes from
// config.elixirs), themes[] ({id, spine}), inventory_items_limit, inventory_birds_limit,
// has_gift_box, app_rate_state, server_time (seconds), claimed_goals[] (goal ids).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using util;

namespace data
{
    /// <summary>
    /// The player's record as get_user_info returns it: money, level, tanks, clan, neighbours,
    /// gifts, elixirs and the server config.
    /// </summary>
    public class UserData : GlobalData
    {
        public string id;
        public string fbId;
        public string firstName;
        public string lastName;
        public int level;
        public int coin;
        public int feather;
        public long experience;
        public IList<CageData> cages = new List<CageData>();
        public CageData cageData;
        public int curCage;
        public string currentTheme;
        public ClanData clanData;
        public string clanRole;
        public IList<ClanLevelData> clanLevelDataList = new List<ClanLevelData>();
        public IList<FriendData> friendsDataList = new List<FriendData>();
        public FriendData userFriendData;
        public FriendData currentFriend;
        /// <summary>
        /// Gifts by the userItemId of the gift box that holds them.
        /// </summary>
        public Dictionary<int, IList<GiftData>> giftsList = new Dictionary<int, IList<GiftData>>();
        public List<ElixirData> elixirDataList = new List<ElixirData>();
        public Dictionary<string, bool> userThemeIdsDic = new Dictionary<string, bool>();
        public string[] userThemeIds;
        public int userInventoryItemsLimit;
        public int userInventoryBirdsLimit;
        public bool hasGiftBox;
        public int appRateState;
        public bool canSendMail = true;
        public long serverTime;
        public IList<BreedLogData> logDataList = new List<BreedLogData>();
        public long[] claimedGoalsIds;
        private IList claimedGoalsJson;
        /// <summary>
        /// Counts every gift's ExpireTime down by one second to 0; gifts at 0 are reported to the
        /// server as expired on the next sync.
        /// </summary>
        public Timer claimTimer;
        private Timer serverTimeTimer;

        public UserData(IDictionary json)
        {
            id = json["user_id"].ToString();
            fbId = Util.OptString(json, "fb_id", string.Empty);
            firstName = Util.OptString(json, "first_name", string.Empty);
            lastName = Util.OptString(json, "last_name", string.Empty);
            level = Util.OptInt(json, "level", 1);
            coin = Util.OptInt(json, "coin");
            feather = Util.OptInt(json, "feather");
            experience = Util.OptLong(json, "experience", 0);
            configData = new ConfigData((IDictionary)json["config"]);

            var cagesJson = (IList)json["cages"];
            for (var i = 0; i < cagesJson.Count; i++)
                cages.Add(new CageData((IDictionary)cagesJson[i], i));
            curCage = Util.OptInt(json, "cur_cage");
            cageData = cages[curCage];
            currentTheme = cageData.themeId;

            if (json.Contains("clan") && json["clan"] != null)
                clanData = new ClanData((IDictionary)json["clan"]);
            clanRole = Util.OptString(json, "clan_role", null);
            foreach (var o in OptList(json, "clan_levels"))
                clanLevelDataList.Add(new ClanLevelData((IDictionary)o));

            foreach (var o in OptList(json, "neighbors"))
            {
                var friend = new FriendData((IDictionary)o);
                friendsDataList.Add(friend);
                if (friend.Id.Equals(id))
                    userFriendData = friend;
            }

            foreach (var o in OptList(json, "gifts"))
            {
                var gift = new GiftData((IDictionary)o);
                if (!giftsList.ContainsKey(gift.UserItemId))
                    giftsList.Add(gift.UserItemId, new List<GiftData>());
                giftsList[gift.UserItemId].Add(gift);
            }

            // The player's elixirs carry only id and count; the rest is the config's entry.
            var configElixirs = OptList((IDictionary)json["config"], "elixirs");
            foreach (var o in OptList(json, "elixirs"))
            {
                var entry = (IDictionary)o;
                foreach (var c in configElixirs)
                {
                    if (Util.OptInt((IDictionary)c, "id") != Util.OptInt(entry, "id"))
                        continue;
                    var elixir = new ElixirData((IDictionary)c);
                    elixir.count = Util.OptInt(entry, "count");
                    elixirDataList.Add(elixir);
                    break;
                }
            }

            var themes = OptList(json, "themes");
            userThemeIds = new string[themes.Count];
            for (var i = 0; i < themes.Count; i++)
            {
                var theme = (IDictionary)themes[i];
                userThemeIds[i] = theme["id"].ToString();
                userThemeIdsDic[userThemeIds[i]] = Util.OptInt(theme, "spine") == 1;
            }

            userInventoryItemsLimit = Util.OptInt(json, "inventory_items_limit");
            userInventoryBirdsLimit = Util.OptInt(json, "inventory_birds_limit");
            hasGiftBox = Util.OptInt(json, "has_gift_box") == 1;
            appRateState = Util.OptInt(json, "app_rate_state", Constants.APP_CAN_RATE);
            serverTime = Util.OptLong(json, "server_time", Util.GetUnixTimestamp(DateTime.Now) / 1000);
            claimedGoalsJson = OptList(json, "claimed_goals");
            manager.SpecialOfferManager.GetInstance().Init(OptList(json, "offers"));
            manager.UnlockedGoodsManager.GetInstance().Init(OptList(json, "unlocked_goods"));

            claimTimer = new Timer(1f, true, true);
            claimTimer.completeTimerHandler += () =>
            {
                foreach (var gifts in giftsList.Values)
                    foreach (var gift in gifts)
                        if (gift.ExpireTime > 0)
                            gift.ExpireTime--;
            };
        }

        private static IList OptList(IDictionary json, string key)
        {
            return json.Contains(key) && json[key] != null ? (IList)json[key] : new List<object>();
        }

        /// <summary>
        /// The tank the chest stands in is the first one.
        /// </summary>
        public bool isChestEmpty
        {
            get { return cages[0].isChestEmpty; }
        }

        public CageData getCageDataByUserCageId(string userCageId)
        {
            for (var i = 0; i < cages.Count; i++)
            {
                if (cages[i].userCageId.Equals(userCageId))
                    return cages[i];
            }
            return null;
        }

        public void setCurCageByCageId(string userCageId)
        {
            for (var i = 0; i < cages.Count; i++)
            {
                if (cages[i].userCageId.Equals(userCageId))
                    curCage = i;
            }
        }

        public string getClanId()
        {
            return clanData != null ? clanData.clanId : string.Empty;
        }

        /// <summary>
        /// Fills claimedGoalsIds from the goal ids that get_user_info reported as claimed.
        /// </summary>
        public void GetClaimedGoasIds()
        {
            claimedGoalsIds = new long[claimedGoalsJson.Count];
            for (var i = 0; i < claimedGoalsIds.Length; i++)
                claimedGoalsIds[i] = Convert.ToInt64(claimedGoalsJson[i]);
        }

        /// <summary>
        /// Keeps serverTime running: one second per second of the game scene's loop.
        /// </summary>
        public void setServerTimeTimer()
        {
            serverTimeTimer = new Timer(1f, true, true);
            serverTimeTimer.completeTimerHandler += () => serverTime++;
            Camera.main.GetComponent<GameScene>().AddUpdateable(serverTimeTimer);
        }

        /// <summary>
        /// Drops the player's state, keeping the object so an id can be set on it before the game
        /// restarts and loads that user.
        /// </summary>
        public void clear()
        {
            id = fbId = firstName = lastName = currentTheme = clanRole = null;
            level = 1;
            coin = feather = curCage = 0;
            experience = 0;
            cages.Clear();
            cageData = null;
            clanData = null;
            clanLevelDataList.Clear();
            friendsDataList.Clear();
            userFriendData = currentFriend = null;
            giftsList.Clear();
            elixirDataList.Clear();
            userThemeIdsDic.Clear();
            userThemeIds = null;
            logDataList.Clear();
            claimedGoalsIds = null;
        }
    }
}
