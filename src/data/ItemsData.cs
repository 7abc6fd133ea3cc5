using System.Collections.Generic;
using System.Xml;

namespace data
{
    /// <summary>
    /// The items' layouts read from items_data.xml: each item's attributes by its "id" attribute,
    /// and the attributes of its frames in file order.
    /// </summary>
    public class ItemsData
    {
        public IDictionary<string, IDictionary<string, string>> items = new Dictionary<string, IDictionary<string, string>>();
        public IDictionary<string, IList<IDictionary<string, string>>> frames = new Dictionary<string, IList<IDictionary<string, string>>>();
        private string lastItemId;

        public void AddItem(XmlAttributeCollection attributes)
        {
            var item = ToDictionary(attributes);
            lastItemId = item["id"];
            items[lastItemId] = item;
            frames[lastItemId] = new List<IDictionary<string, string>>();
        }

        /// <summary>
        /// Adds a frame to the item added last.
        /// </summary>
        public void AddFrame(XmlAttributeCollection attributes)
        {
            if (attributes != null)
                frames[lastItemId].Add(ToDictionary(attributes));
        }

        private static IDictionary<string, string> ToDictionary(XmlAttributeCollection attributes)
        {
            var result = new Dictionary<string, string>();
            foreach (XmlAttribute a in attributes)
                result[a.Name] = a.Value;
            return result;
        }
    }
}
