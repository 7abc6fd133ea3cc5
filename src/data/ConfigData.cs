// get_user_info "config" keys: leveling[] (experience at the start of each level, from level 0),
// species[] ({id, name, speed}), elixirs[] (ElixirData keys), breed_categories[] ({category,
// egg_colored_prob1..3, spin_prices[], respin_expand_percents[]}), hsv_ranges{colour name: [[hue
// min, max], [saturation min, max], [brightness min, max]]}, cages[] (CagesConfig keys),
// cage_levels[] ({level, exp}), action_rewards{action name: reward object, or a list of them picked
// by the action's number}, walking_species[], swimming_species[], male_female_species[], and the
// plain values read below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using util;

namespace data
{
    /// <summary>
    /// Game tables and switches the server sends with the player's record.
    /// </summary>
    public class ConfigData
    {
        /// <summary>
        /// Holds the name and speed of one species, stored in specie under its id. A missing name
        /// becomes empty and a missing speed becomes 1.
        /// </summary>
        public class Specie
        {
            public string name;
            public float speed;
        }

        /// <summary>
        /// Holds the three coloured-egg chances of one breed category, in percent.
        /// RouletteEggDialog gives the plain egg whatever is left of 100: for 10, 5 and 1 the plain
        /// egg shows 84%.
        /// </summary>
        public class BreedProbability
        {
            public float eggColoredProb1;
            public float eggColoredProb2;
            public float eggColoredProb3;
        }

        /// <summary>
        /// Holds one [min, max] pair read from hsv_ranges.
        /// </summary>
        public class Range
        {
            public int min;
            public int max;
        }

        /// <summary>
        /// Hue (degrees; a max of 360 or more wraps past red), saturation and brightness (percent).
        /// </summary>
        public class HsvRange
        {
            /// <summary>
            /// Holds one Range per inner pair, in the order the config lists them, so index 0 is
            /// hue, 1 saturation and 2 brightness.
            /// </summary>
            public IList<Range> range = new List<Range>();
        }

        /// <summary>
        /// Holds experience values in config order, so the index is the level, starting at level 0.
        /// </summary>
        public IList<int> leveling = new List<int>();
        public Dictionary<int, Specie> specie = new Dictionary<int, Specie>();
        /// <summary>
        /// Holds every elixir in config order. The two lists below split the same objects by
        /// is_craft, so an elixir's count is shared between them.
        /// </summary>
        public IList<ElixirData> elixirDataList = new List<ElixirData>();
        public IList<ElixirData> craftedElixirDataList = new List<ElixirData>();
        public IList<ElixirData> originalElixirDataList = new List<ElixirData>();
        /// <summary>
        /// The first crafted elixir of each group, by group id.
        /// </summary>
        public Dictionary<int, ElixirData> craftedElixirByGroupId = new Dictionary<int, ElixirData>();
        /// <summary>
        /// These three tables are keyed by breed category. A category that appears twice keeps the
        /// values of its last entry.
        /// </summary>
        public Dictionary<int, BreedProbability> breedProbabilities = new Dictionary<int, BreedProbability>();
        public Dictionary<int, int[]> breedSpinPrices = new Dictionary<int, int[]>();
        public Dictionary<int, int[]> respinExpandPercents = new Dictionary<int, int[]>();
        public Dictionary<string, HsvRange> hsvRangeTable = new Dictionary<string, HsvRange>();
        public IList<CagesConfig> cagesConfig = new List<CagesConfig>();
        public IList<CageLevelData> cageLevels = new List<CageLevelData>();
        /// <summary>
        /// Holds the raw reward objects, or null when the config has no action_rewards.
        /// </summary>
        public IDictionary actionRewards;
        public IList<string> walkingBirdSpecie = new List<string>();
        public IList<string> swimmingBirdSpecie = new List<string>();
        public IList<string> maleFemaleBirdSpecie = new List<string>();
        /// <summary>
        /// Empty arrays when the key is missing or null, because List supplies an empty list.
        /// </summary>
        public string[] coin_skus;
        public string[] feather_skus;
        public int updateVersion;
        public string updateDialogText;
        public string updateDialogUrl;
        /// <summary>
        /// Each flag in this group is true only when its value reads as 1; any other number is
        /// false.
        /// </summary>
        public bool disablePayment;
        public bool showAds;
        public bool showAdPackage;
        public int adRewardFeathers;
        public int elixirUnlockLevel;
        public int elixirCraftUnlockLevel;
        public bool canShowClubExp;
        public int friendChestElixirProb;
        public int minPeriodToSetNotification;
        public int shopItemsVersion;
        public bool enableEaster;
        public bool enableGifts;
        public int easterGiftDelayForFriend;
        public int themeUnlockFeather;
        public int itemUnlockFeather;
        public int fishUnlockFeather;
        public int maxMembersInClan;
        public bool showGoals;
        public int goalVersion;
        public int goalLimit;
        public int oysterProduceTime;
        /// <summary>
        /// Hunger and happiness speeds default to 1 when missing, and the feeder values default to
        /// 0.
        /// </summary>
        public float hungerSpeed;
        public float happySpeed;
        public float feederMoney;
        public float feederMoneyFriend;
        public float feederExp;
        public float feederExpFriend;

        /// <summary>
        /// Reads everything once from the parsed config object. Each optional list key yields
        /// nothing when it is absent, but an entry of the wrong shape throws an invalid-cast
        /// exception and stops the whole read.
        /// </summary>
        public ConfigData(IDictionary json)
        {
            foreach (var o in List(json, "leveling"))
                leveling.Add(Convert.ToInt32(o));
            // A species id that appears twice keeps only its later entry.
            foreach (var o in List(json, "species"))
            {
                var s = (IDictionary)o;
                specie[Util.OptInt(s, "id")] = new Specie { name = Util.OptString(s, "name", string.Empty), speed = Float(s, "speed", 1f) };
            }
            foreach (var o in List(json, "elixirs"))
            {
                var elixir = new ElixirData((IDictionary)o);
                elixirDataList.Add(elixir);
                // is_craft 1 sends an elixir to originalElixirDataList. Every other elixir goes to
                // craftedElixirDataList, and is also a candidate for craftedElixirByGroupId.
                if (elixir.isCraft)
                {
                    originalElixirDataList.Add(elixir);
                    continue;
                }
                craftedElixirDataList.Add(elixir);
                // Only the first elixir of a group, in config order, enters the dictionary. Later
                // elixirs with the same group id are left out, and this check keeps Add from
                // throwing on them.
                if (!craftedElixirByGroupId.ContainsKey(elixir.groupId))
                    craftedElixirByGroupId.Add(elixir.groupId, elixir);
            }
            foreach (var o in List(json, "breed_categories"))
            {
                var b = (IDictionary)o;
                var category = Util.OptInt(b, "category");
                // Missing chances become 0. That leaves the whole 100 to the plain egg in
                // RouletteEggDialog.
                breedProbabilities[category] = new BreedProbability
                {
                    eggColoredProb1 = Float(b, "egg_colored_prob1", 0),
                    eggColoredProb2 = Float(b, "egg_colored_prob2", 0),
                    eggColoredProb3 = Float(b, "egg_colored_prob3", 0)
                };
                // A category without spin_prices or respin_expand_percents gets an empty array,
                // not null.
                breedSpinPrices[category] = Ints(List(b, "spin_prices"));
                respinExpandPercents[category] = Ints(List(b, "respin_expand_percents"));
            }
            // hsv_ranges is an object rather than a list, so it is read without List. When the key
            // is absent, hsvRangeTable stays empty.
            if (json.Contains("hsv_ranges"))
            {
                foreach (DictionaryEntry e in (IDictionary)json["hsv_ranges"])
                {
                    var hsv = new HsvRange();
                    foreach (var r in (IList)e.Value)
                    {
                        // Only the first two numbers of each pair are used. A pair with fewer than
                        // two numbers throws an index-out-of-range exception.
                        var bounds = Ints((IList)r);
                        hsv.range.Add(new Range { min = bounds[0], max = bounds[1] });
                    }
                    hsvRangeTable[e.Key.ToString()] = hsv;
                }
            }
            foreach (var o in List(json, "cages"))
                cagesConfig.Add(new CagesConfig((IDictionary)o));
            // The foreach casts each entry to IDictionary, so a non-object entry throws here.
            foreach (IDictionary c in List(json, "cage_levels"))
                cageLevels.Add(new CageLevelData { level = Util.OptInt(c, "level"), exp = Util.OptInt(c, "exp") });
            // Kept unparsed, because a reward can be one object or a list picked by the action's
            // number.
            actionRewards = json.Contains("action_rewards") ? (IDictionary)json["action_rewards"] : null;
            foreach (var o in List(json, "walking_species"))
                walkingBirdSpecie.Add(o.ToString());
            foreach (var o in List(json, "swimming_species"))
                swimmingBirdSpecie.Add(o.ToString());
            foreach (var o in List(json, "male_female_species"))
                maleFemaleBirdSpecie.Add(o.ToString());
            // Turns every entry into its string form, in config order.
            coin_skus = Strings(List(json, "coin_skus"));
            feather_skus = Strings(List(json, "feather_skus"));

            updateVersion = Util.OptInt(json, "update_version");
            updateDialogText = Util.OptString(json, "update_dialog_text", string.Empty);
            updateDialogUrl = Util.OptString(json, "update_dialog_url", string.Empty);
            disablePayment = Util.OptInt(json, "disable_payment") == 1;
            showAds = Util.OptInt(json, "show_ads") == 1;
            showAdPackage = Util.OptInt(json, "show_ad_package") == 1;
            adRewardFeathers = Util.OptInt(json, "ad_reward_feathers");
            elixirUnlockLevel = Util.OptInt(json, "elixir_unlock_level");
            elixirCraftUnlockLevel = Util.OptInt(json, "elixir_craft_unlock_level");
            canShowClubExp = Util.OptInt(json, "can_show_club_exp") == 1;
            friendChestElixirProb = Util.OptInt(json, "friend_chest_elixir_prob");
            minPeriodToSetNotification = Util.OptInt(json, "min_period_to_set_notification");
            shopItemsVersion = Util.OptInt(json, "shop_items_version");
            enableEaster = Util.OptInt(json, "enable_easter") == 1;
            enableGifts = Util.OptInt(json, "enable_gifts") == 1;
            easterGiftDelayForFriend = Util.OptInt(json, "easter_gift_delay_for_friend");
            themeUnlockFeather = Util.OptInt(json, "theme_unlock_feather");
            itemUnlockFeather = Util.OptInt(json, "item_unlock_feather");
            fishUnlockFeather = Util.OptInt(json, "fish_unlock_feather");
            maxMembersInClan = Util.OptInt(json, "max_members_in_clan");
            showGoals = Util.OptInt(json, "show_goals") == 1;
            goalVersion = Util.OptInt(json, "goal_version");
            goalLimit = Util.OptInt(json, "goal_limit");
            oysterProduceTime = Util.OptInt(json, "oyster_produce_time");
            hungerSpeed = Float(json, "hunger_speed", 1f);
            happySpeed = Float(json, "happy_speed", 1f);
            feederMoney = Float(json, "feeder_money", 0);
            feederMoneyFriend = Float(json, "feeder_money_friend", 0);
            feederExp = Float(json, "feeder_exp", 0);
            feederExpFriend = Float(json, "feeder_exp_friend", 0);
        }

        /// <summary>
        /// A missing key or a null value gives a new empty list, so the loops above run zero times.
        /// A value that is not a list throws an invalid-cast exception.
        /// </summary>
        private static IList List(IDictionary json, string key)
        {
            return json.Contains(key) && json[key] != null ? (IList)json[key] : new List<object>();
        }

        /// <summary>
        /// Converts each entry in order: [3, 7] becomes {3, 7}. An empty list gives an empty array.
        /// </summary>
        private static int[] Ints(IList list)
        {
            var result = new int[list.Count];
            for (var i = 0; i < result.Length; i++)
                result[i] = Convert.ToInt32(list[i]);
            return result;
        }

        /// <summary>
        /// Calls ToString on each entry, so a null entry throws.
        /// </summary>
        private static string[] Strings(IList list)
        {
            var result = new string[list.Count];
            for (var i = 0; i < result.Length; i++)
                result[i] = list[i].ToString();
            return result;
        }

        /// <summary>
        /// Internal, so ElixirData reads its chest_probability the same way. InvariantCulture makes
        /// a string such as "0.25" parse with a dot whatever the device's language, giving 0.25f. A
        /// missing or null value returns defaultValue.
        /// </summary>
        internal static float Float(IDictionary json, string key, float defaultValue)
        {
            return json.Contains(key) && json[key] != null
                ? Convert.ToSingle(json[key], CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }
}
