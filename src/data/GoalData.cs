using System;
using System.Collections;
using MiniJSON;
using util;

namespace data
{
    /// <summary>
    /// A goal (mission). The server (get_goals) sends its definition: id, type, value, count,
    /// min_level, max_level, cage, title, description, reward (JSON text or object, e.g.
    /// {"coin":100}) and optional params {colours_count, base_colour_names[]}. Progress (CurCount),
    /// Status and Synced are kept on the device in the goal file, one line a goal.
    /// </summary>
    public class GoalData
    {
        public const int STATUS_UNDETERMINED = 0;
        public const int STATUS_CURRENT = 1;
        public const int STATUS_COMPLETED = 2;
        public const int STATUS_CLAIMED = 3;

        /// <summary>
        /// The goal types the buy dialog reports (values of Type).
        /// </summary>
        public enum GoalTypeEnum
        {
            Purchase = 2,
            BuySameItem = 4,
            PurchaseChallenge = 12
        }

        public class GoalParams
        {
            public int coloursCount;
            public IList baseColoursNames;
            public IDictionary json;

            public GoalParams(IDictionary json)
            {
                this.json = json;
                coloursCount = Util.OptInt(json, "colours_count");
                if (json.Contains("base_colour_names"))
                    baseColoursNames = (IList)json["base_colour_names"];
            }
        }

        public long Id { get; set; }
        public int Type { get; set; }
        public int Value { get; set; }
        public int Count { get; set; }
        public int CurCount { get; set; }
        public int MinLevel { get; set; }
        public int MaxLevel { get; set; }
        /// <summary>
        /// 1-based tank index; 0 for a goal not tied to a tank.
        /// </summary>
        public int Cage { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// 1 once a claimed goal has been reported to the server.
        /// </summary>
        public int Synced { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Reward { get; set; }
        public GoalParams goalParams;

        public GoalData(IDictionary json)
        {
            Id = Util.OptLong(json, "id", 0);
            Type = Util.OptInt(json, "type");
            Value = Util.OptInt(json, "value");
            Count = Util.OptInt(json, "count");
            MinLevel = Util.OptInt(json, "min_level");
            MaxLevel = Util.OptInt(json, "max_level");
            Cage = Util.OptInt(json, "cage");
            Title = Util.OptString(json, "title", string.Empty);
            Description = Util.OptString(json, "description", string.Empty);
            Reward = json.Contains("reward") && !(json["reward"] is string) ? Json.Serialize(json["reward"]) : Util.OptString(json, "reward", "{}");
            if (json.Contains("params") && json["params"] != null)
                goalParams = new GoalParams((IDictionary)json["params"]);
        }

        /// <summary>
        /// Reads one line written by ConvertDataToString with the same separator.
        /// </summary>
        public GoalData(string line, string separator)
        {
            var f = line.Split(new[] { separator }, StringSplitOptions.None);
            Id = long.Parse(f[0]);
            Type = int.Parse(f[1]);
            Value = int.Parse(f[2]);
            Count = int.Parse(f[3]);
            CurCount = int.Parse(f[4]);
            MinLevel = int.Parse(f[5]);
            MaxLevel = int.Parse(f[6]);
            Cage = int.Parse(f[7]);
            Status = int.Parse(f[8]);
            Synced = int.Parse(f[9]);
            Title = Uri.UnescapeDataString(f[10]);
            Description = Uri.UnescapeDataString(f[11]);
            Reward = Uri.UnescapeDataString(f[12]);
            if (f[13].Length > 0)
                goalParams = new GoalParams((IDictionary)Json.Deserialize(Uri.UnescapeDataString(f[13])));
        }

        /// <summary>
        /// One line of the goal file; text fields are escaped so no separator or line break is in
        /// them.
        /// </summary>
        public string ConvertDataToString(string separator)
        {
            return string.Join(separator, Id, Type, Value, Count, CurCount, MinLevel, MaxLevel, Cage, Status, Synced,
                Uri.EscapeDataString(Title), Uri.EscapeDataString(Description), Uri.EscapeDataString(Reward),
                goalParams == null ? string.Empty : Uri.EscapeDataString(Json.Serialize(goalParams.json)));
        }

        /// <summary>
        /// Takes the server's new definition of this goal; the progress kept here stays.
        /// </summary>
        public void Update(GoalData other)
        {
            Type = other.Type;
            Value = other.Value;
            Count = other.Count;
            MinLevel = other.MinLevel;
            MaxLevel = other.MaxLevel;
            Cage = other.Cage;
            Title = other.Title;
            Description = other.Description;
            Reward = other.Reward;
            goalParams = other.goalParams;
        }
    }
}
