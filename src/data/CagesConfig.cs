using System.Collections;
using util;

namespace data
{
    /// <summary>
    /// What one more tank costs (config.cages: level, price, type "coin" or "feather").
    /// </summary>
    public class CagesConfig
    {
        public static readonly string TYPE_COIN = "coin";
        public static readonly string TYPE_FEATHER = "feather";
        public int level;
        public int price;
        private string type;

        public CagesConfig(IDictionary json)
        {
            level = Util.OptInt(json, "level");
            price = Util.OptInt(json, "price");
            type = Util.OptString(json, "type", TYPE_COIN);
        }

        public string getType()
        {
            return type;
        }
    }
}
