using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
    /// <summary>
    /// An elixir as the config lists it (config.elixirs: id, name, group_id, group_order, hue,
    /// weight, is_craft, chest_probability, probability_min/middle/max, count_probabilities[]
    /// {count, probability}); count is how many the player holds.
    /// </summary>
    public class ElixirData
    {
        /// <summary>
        /// Chance (percent) of getting count elixirs at once.
        /// </summary>
        public class CountProbability
        {
            public int count;
            public int countProbability;
        }

        public int id;
        public string name;
        public int groupId;
        public int groupOrder;
        /// <summary>
        /// Tint in degrees.
        /// </summary>
        public int hue;
        public int weight;
        public bool isCraft;
        public float chestProbability;
        public int probabilityMin;
        public int probabilityMiddle;
        public int probabilityMax;
        public int probabilityGroup;
        public IList<CountProbability> countProbabilityList = new List<CountProbability>();
        public int count;
        public int addedElixirCount;

        public ElixirData(IDictionary json)
        {
            id = Util.OptInt(json, "id");
            name = Util.OptString(json, "name", string.Empty);
            groupId = Util.OptInt(json, "group_id");
            groupOrder = Util.OptInt(json, "group_order");
            hue = Util.OptInt(json, "hue");
            weight = Util.OptInt(json, "weight");
            isCraft = Util.OptInt(json, "is_craft") == 1;
            chestProbability = ConfigData.Float(json, "chest_probability", 0);
            probabilityMin = Util.OptInt(json, "probability_min");
            probabilityMiddle = Util.OptInt(json, "probability_middle");
            probabilityMax = Util.OptInt(json, "probability_max");
            probabilityGroup = probabilityMin;
            count = Util.OptInt(json, "count");
            if (json.Contains("count_probabilities"))
            {
                foreach (IDictionary p in (IList)json["count_probabilities"])
                    countProbabilityList.Add(new CountProbability { count = Util.OptInt(p, "count"), countProbability = Util.OptInt(p, "probability") });
            }
        }
    }
}
