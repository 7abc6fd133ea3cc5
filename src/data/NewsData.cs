/*
 * Copies one news record into fields, with empty or zero defaults for missing keys. The texts list
 * stays empty when the reply has no "texts" key.
 */
using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
    /// <summary>
    /// A news entry (get_news: id, title, description, img_url, date_released, tutorial_cards and
    /// texts[], one text a tutorial card).
    /// </summary>
    public class NewsData
    {
        public string id;
        public string title;
        public string descrpition;
        public string imgUrl;
        public long dateReleased;
        public int tutorialCards;
        public IList<string> texts = new List<string>();

        public NewsData(IDictionary json)
        {
            id = Util.OptString(json, "id", string.Empty);
            title = Util.OptString(json, "title", string.Empty);
            descrpition = Util.OptString(json, "description", string.Empty);
            imgUrl = Util.OptString(json, "img_url", string.Empty);
            dateReleased = Util.OptLong(json, "date_released", 0);
            tutorialCards = Util.OptInt(json, "tutorial_cards");
            if (json.Contains("texts"))
            {
                // Each entry is turned into text with ToString, so a number in the list becomes
                // its digits.
                foreach (var t in (IList)json["texts"])
                    texts.Add(t.ToString());
            }
        }
    }
}
