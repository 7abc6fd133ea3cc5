/*
 * Holds one player cage ("Tank" by default name): its theme, size, name, items and birds, plus
 * counting and colour-matching queries over the bird list. The dictionary constructor picks one of
 * two parse paths. init runs when the JSON carries the bird list; it fills both lists and starts a
 * claim timer. initNotLoaded runs when only a summary with a stored bird count is present.
 * isLoaded records which path ran, and getBirdCount and addBirdData switch on it. The colour
 * queries convert each bird colour from hex to hue, saturation and brightness and test it against
 * ranges in DataManager's config table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using util;
using UnityEngine;

namespace data
{
    public class CageData
    {
        /// <summary>
        /// Matches BirdData.male (female 0 plus 1), so getGenderComparison agrees with BirdData's
        /// gender codes.
        /// </summary>
        public int MALE = 1;
        public string userCageId = null;
        public string userId = null;
        public string name = null;

        public bool isDirty;

        public string title = null;

        public string themePath = null;

        public bool themeFromEmbed = false;

        public bool isChestEmpty = false;

        public string themeId = null;


        public bool isLoaded = false;
        /// <summary>
        /// Bird count taken from the summary JSON. It is read and incremented only while isLoaded
        /// is false.
        /// </summary>
        private int birdCountIfCageNotLoaded = 0;
        public IList<BirdData> birdDataList { get; set; }
        public IList<ItemData> itemDataList { get; set; }
        public int maxBirdCount = 0;
        public int width;
        public int height;
        public int index;
        public string order;
        public int FEMALE;

        public bool isResLoaded = false;
        public int exp = 0;
        public int level = 0;

        public CageData()
        {
        }

        /// <summary>
        /// Only the presence of the parrots key decides the path, so a loaded cage with an empty
        /// parrots list still goes through init.
        /// </summary>
        public CageData(IDictionary cageDataJson, int pIndex)
        {
            index = pIndex;
            if (cageDataJson.Contains("parrots"))
            {
                init(cageDataJson);
            }
            else
            {
                initNotLoaded(cageDataJson);
            }
        }

        public IList<ItemData> GetItemDataList()
        {
            return itemDataList;
        }

        public void init(IDictionary cageJson)
        {
            
            // isLoaded is set before any key is read, so it stays true even if a later key fails.
            // Any exception is caught and logged; fields parsed so far keep their values and the
            // rest keep their defaults. items and parrots must be List<object> instances holding
            // dictionaries, or the casts throw.
            try
            {
                isLoaded = true;
                themeId = cageJson["current_theme"].ToString();
                maxBirdCount = Util.OptInt(cageJson, "max_parrot");
                isChestEmpty = Util.OptInt(cageJson, "cageChestMoneyIsUsed", 1) == 1;
                themeFromEmbed = Util.OptInt(cageJson, "from_embed") == 1;
                isDirty = int.Parse(cageJson["dirty"].ToString()) != 0;
                // An empty or missing name, or the literal "null", becomes "Tank " plus the
                // one-based index: index 0 gives "Tank 1".
                name = (Util.OptString(cageJson, "name", string.Empty)).Equals(string.Empty)
                    ? "Tank " + (index + 1)
                    : Util.OptString(cageJson, "name", string.Empty);
                if (name.Equals("null")) name = "Tank " + (index + 1);
                userId = cageJson["user_id"].ToString();
                userCageId = cageJson["user_cage_id"].ToString();
                width = int.Parse(cageJson["screen_width"].ToString());
                height = int.Parse(cageJson["screen_height"].ToString());
                order = Util.OptString(cageJson, "cage_order", "1");
                var itemListJson = (List<object>) cageJson["items"];
                itemDataList = new List<ItemData>();
                for (var i = 0; i < itemListJson.Count; i++)
                {
                    itemDataList.Add(new ItemData((IDictionary) itemListJson[i]));
                }

                var birdListJson = (List<object>) cageJson["parrots"];
                birdDataList = new List<BirdData>();
                for (var j = 0; j < birdListJson.Count; j++)
                {
                    birdDataList.Add(new BirdData((IDictionary) birdListJson[j]));
                }

                exp = int.Parse(cageJson["exp"].ToString());
                level = int.Parse(cageJson["level"].ToString());
                // Runs last, after itemDataList exists, because the timer's handler walks that
                // list.
                SetTimerForClaimables();
            }
            catch (Exception e)
            {
                Debug.LogError("error in parsing cage json :" + e.StackTrace + " " + e.Message);
            }
        }

        /// <summary>
        /// Leaves isLoaded false and both lists null, so methods that walk birdDataList without a
        /// null check need a loaded cage. A missing max_parrot or cage_parrot_counts falls back to
        /// 6.
        /// </summary>
        public void initNotLoaded(IDictionary cageJson)
        {
            try
            {
                maxBirdCount = Util.OptInt(cageJson, "max_parrot", 6);
                birdCountIfCageNotLoaded = Util.OptInt(cageJson, "cage_parrot_counts", 6);
                userCageId = cageJson["user_cage_id"].ToString();
                name = (Util.OptString(cageJson, "name", string.Empty)).Equals(string.Empty)
                    ? "Tank " + (index + 1)
                    : Util.OptString(cageJson, "name", string.Empty);
                order = Util.OptString(cageJson, "cage_order", "1");
            }
            catch (Exception e)
            {
                Debug.Log("error in parsing cage json : " + e);
            }
        }

        /// <summary>
        /// Matches the colour string exactly. For birds whose JSON colour was "null" or "0", that
        /// string is the bird id.
        /// </summary>
        public IList<BirdData> getBirdsByColor(string color)
        {
            IList<BirdData> result = new List<BirdData>();
            for (int i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].color.Equals(color))
                {
                    result.Add(birdDataList[i]);
                }
            }

            return result;
        }

        public IList<BirdData> getBirdsBySpecie(string specie)
        {
            IList<BirdData> result = new List<BirdData>();
            for (int i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].specie.Equals(specie))
                {
                    result.Add(birdDataList[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Compares birdId, not userBirdId. When several birds share a birdId, the first in list
        /// order is returned; null means none matched.
        /// </summary>
        public BirdData getBidDataById(string birdId)
        {
            for (int i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].birdId.Equals(birdId))
                {
                    return birdDataList[i];
                }
            }

            return null;
        }

        public int getBirdCountById(string id)
        {
            var result = 0;
            for (var i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].birdId.Equals(id))
                    result++;
            }

            return result;
        }

        public int GetBirdCountByColorCntAndSpecie(string specie, int colorCnt)
        {
            return 0;
        }

        /// <summary>
        /// Pairs each colour of the bird with a distinct requested colour name whose hue,
        /// saturation and brightness ranges contain it, and returns the paired colours in bird
        /// order. Returns null when any bird colour falls in no requested range, or when some
        /// requested name stays unpaired. Example: names red and blue with one red colour and one
        /// blue colour return both colours. Two red colours return null, because blue is never
        /// found.
        /// </summary>
        public IList<object> GetUniqColursBySpecie(BirdData data, IList colourNames)
        {
            var result = new List<object>();
            var foundColourNames = new List<object>();
            var isSet = false;
            var isAllRangeCheck = false;
            var colorCnt = 0;
            var tableRange = DataManager.GetInstanse().userData.configData.hsvRangeTable;
			foreach (var t in data.colours)
			{
				for (var j = 0; j < colourNames.Count; j++)
				{
					isSet = false;
					isAllRangeCheck = false;
					var color = tableRange[colourNames[j].ToString()];
					var curColor = (Color32) Util.HexToColor(t.ToString());
					var hsbColor = new HSBColor(curColor);
					// Hue is scaled to 0–360 and saturation and brightness to 0–100, truncated to
					// integers, to compare with the table's integer ranges.
					var h = (int) (hsbColor.h * 360f);
					var s = (int) (hsbColor.s * 100f);
					var b = (int) (hsbColor.b * 100f);

					int maxH, minH;
					// A hue range whose max reaches 360 wraps around: a range of 340 to 380 also
					// accepts 0 to 20. The second test below keeps the unwrapped range, so 340 to
					// 359 still match.
					if (color.range[0].max >= 360)
					{
						maxH = color.range[0].max - 360;
						minH = 0;
					}
					else
					{
						maxH = color.range[0].max;
						minH = color.range[0].min;
					}

					if ((h >= minH && h <= maxH) ||
					    (h >= color.range[0].min && h <= color.range[0].max))
						if (s >= color.range[1].min && s <= color.range[1].max
						                            && b >= color.range[2].min && b <= color.range[2].max)
						{
							isAllRangeCheck = true;
							// A colour that falls in the range of a name already paired stops the
							// name loop for that colour without pairing it. It still counts as in
							// range, so it does not cause a null return.
							if (!foundColourNames.Contains(colourNames[j].ToString()))
							{
								foundColourNames.Add(colourNames[j].ToString());
								isSet = true;
							}
							else
							{
								break;
							}
						}

					if (isSet)
					{
						result.Add(data.colours[colorCnt]);
						break;
					}
				}

				// A single bird colour that matches no requested name is enough to reject the
				// bird.
				if (!isAllRangeCheck)
				{
					return null;
				}

				colorCnt++;
			}

			// Counts the requested names that were paired. All of them must be, so a bird with
			// fewer distinct colours than names is rejected.
			var itemCnt = 0;
			for (var i = 0; i < colourNames.Count; i++)
			{
				for (var j = 0; j < foundColourNames.Count; j++)
					if (colourNames[i].Equals(foundColourNames[j]))
					{
						itemCnt++;
						break;
					}
			}

			if (itemCnt != colourNames.Count)
				return null;
			return result;
		}

        /// <summary>
        /// Counts non-egg birds of the given species whose colours pair one-to-one with the
        /// requested names. It then checks again that each name's range holds at least one paired
        /// colour. Birds for which GetUniqColursBySpecie returns null are skipped.
        /// </summary>
        public int GetBirdWithExactColorCnt(string specie, IList colours)
        {
            var result = 0;
            var isAllRangeCheck = false;
            var hasUnmatchedColour = false;
            var uniqColours = new List<object>();
            var tableRange = DataManager.GetInstanse().userData.configData.hsvRangeTable;
            for (var i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].age == BirdData.egg)
                    continue;
                if (birdDataList[i].specie.Equals(specie))
                {
                    // The cast works because GetUniqColursBySpecie builds a List<object>. A null
                    // result passes through the cast and is skipped below.
                    uniqColours = (List<object>)GetUniqColursBySpecie(birdDataList[i], colours);
                    if (uniqColours == null) 
                        continue;
                    if (colours.Count == uniqColours.Count)
                    {
                        hasUnmatchedColour = false;
                        for (var j = 0; j < colours.Count; j++)
                        {
                            isAllRangeCheck = false;
                            for (var k = 0; k < uniqColours.Count; k++)
                            {
                                var color = tableRange[colours[j].ToString()];
                                var curColor = (Color32) Util.HexToColor(uniqColours[k].ToString());
                                var hsbColor = new HSBColor(curColor);
                                var h = (int) (hsbColor.h * 360f);
                                var s = (int) (hsbColor.s * 100f);
                                var b = (int) (hsbColor.b * 100f);

                                int maxH, minH;
                                if (color.range[0].max >= 360)
                                {
                                    maxH = color.range[0].max - 360;
                                    minH = 0;
                                }
                                else
                                {
                                    maxH = color.range[0].max;
                                    minH = color.range[0].min;
                                }

                                if ((h >= minH && h <= maxH) ||
                                    (h >= color.range[0].min && h <= color.range[0].max))
                                    if (s >= color.range[1].min && s <= color.range[1].max
                                        && b >= color.range[2].min && b <= color.range[2].max)
                                        isAllRangeCheck = true;
                            }

                            if (!isAllRangeCheck)
                            {
                                hasUnmatchedColour = true;
                                break;
                            }
                        }

                        if(!hasUnmatchedColour)
                            result++;
                    }
                }
            }


            return result;
        }

        public int getBirdCount()
        {
            if (isLoaded)
            {
                return birdDataList.Count;
            }
            return birdCountIfCageNotLoaded;
        }

        /// <summary>
        /// On a summary-only cage the bird itself is not stored; only the count goes up.
        /// </summary>
        public void addBirdData(BirdData addingBirdData)
        {
            if (isLoaded)
            {
                birdDataList.Add(addingBirdData);
            }
            else
            {
                birdCountIfCageNotLoaded++;
            }
        }

        /// <summary>
        /// Items added to a summary-only cage are dropped, because it keeps no item list or item
        /// count.
        /// </summary>
        public void addItemData(ItemData addingItemData)
        {
            if (isLoaded)
            {
                itemDataList.Add(addingItemData);
            }
        }

        /// <summary>
        /// Builds a cage from a friend's cage JSON. dirty, cageChestMoneyIsUsed, user_id and
        /// user_cage_id are cast directly to string, so they must arrive as strings. On any failure
        /// the exception is logged and the partly filled cage is returned rather than null.
        /// </summary>
        public static CageData getCageInfo(IDictionary friendJson)
        {
            CageData cageTemp = null;
            try
            {
                cageTemp = new CageData();
                cageTemp.itemDataList = new List<ItemData>();
                cageTemp.birdDataList = new List<BirdData>();
                cageTemp.isDirty = int.Parse((string) friendJson["dirty"]) != 0;
                cageTemp.isChestEmpty = int.Parse((string) friendJson["cageChestMoneyIsUsed"]) == 1;
                cageTemp.userId = (string) friendJson["user_id"];
                cageTemp.userCageId = (string) friendJson["user_cage_id"];
                cageTemp.width = int.Parse(friendJson["screen_width"].ToString());
                cageTemp.height = int.Parse(friendJson["screen_height"].ToString());
                cageTemp.themeFromEmbed = Util.OptInt(friendJson, "from_embed") == 1;

                var itemListJson = (List<object>) friendJson["items"];
                for (var i = 0; i < itemListJson.Count; i++)
                {
                    cageTemp.itemDataList.Add(new ItemData((IDictionary) itemListJson[i]));
                }

                var birdListJson = (List<object>) friendJson["parrots"];
                for (var i = 0; i < birdListJson.Count; i++)
                {
                    cageTemp.birdDataList.Add(new BirdData((IDictionary) birdListJson[i]));
                }
            }
            catch (Exception e)
            {
                Debug.Log("error parsing get cage info : " + e);
            }

            return cageTemp;
        }

        /// <summary>
        /// Returns 0 when males outnumber females, 1 when females outnumber males, and -1 on a tie,
        /// including an empty cage. Any gender other than MALE counts as female: three males and
        /// two females give 0.
        /// </summary>
        public int getGenderComparison()
        {
            int femaleCount = 0;
            int maleCount = 0;
            for (int i = 0; i < birdDataList.Count; i++)
            {
                if (birdDataList[i].gender == MALE)
                {
                    maleCount++;
                }
                else
                {
                    femaleCount++;
                }
            }

            if (maleCount > femaleCount)
                return 0;
            if (femaleCount > maleCount)
                return 1;
            return -1;
        }

        /// <summary>
        /// Counts distinct (colour, species) pairs by keeping the first bird of each pair in
        /// tempList. Birds that share a colour but not a species count separately. The cost grows
        /// with the square of the bird count.
        /// </summary>
        public int getDifferentBirdCount()
        {
            int differentBirdCount = 0;

            IList<BirdData> tempList = new List<BirdData>();
            for (int i = 0; i < birdDataList.Count; i++)
            {
                BirdData curBirdData = birdDataList[i];
                bool isSet = false;
                for (int j = 0; j < tempList.Count; j++)
                {
                    BirdData tempBirdData = tempList[j];
                    if (tempBirdData.color.Equals(curBirdData.color) && tempBirdData.specie.Equals(curBirdData.specie))
                    {
                        isSet = true;
                        break;
                    }
                }

                if (!isSet)
                {
                    differentBirdCount++;
                    tempList.Add(curBirdData);
                }
            }

            return differentBirdCount;
        }
        
        /// <summary>
        /// Sums each bird's capacity. The BirdData dictionary constructor defaults capacity to 1,
        /// so with default capacities this equals the bird count.
        /// </summary>
        public int GetFishesCntByCapacity()
        {
            var result = 0;
            for (var i = 0; i < birdDataList.Count; i++)
            {
                result += birdDataList[i].capacity;
            }

            return result;
        }

        /// <summary>
        /// specie is stored as a string and parsed here, so a non-numeric species string throws
        /// FormatException.
        /// </summary>
        public int getBirdCount(int specie)
        {
            if (birdDataList == null)
            {
                return 0;
            }

            var result = 0;
            for (int i = 0; i < birdDataList.Count; i++)
            {
                BirdData curBirdData = birdDataList[i];
                if (int.Parse(curBirdData.specie) == specie)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the places where birdId changes from one list entry to the next. This equals the
        /// number of distinct ids only when equal ids sit together: A, A, B gives 2, but A, B, A
        /// gives 3.
        /// </summary>
        public int getBirdTypeCount()
        {
            if (birdDataList == null || birdDataList.Count == 0)
            {
                return 0;
            }

            var lastBirdId = birdDataList[0].birdId;
            var birdIndex = 1;
            var count = 1;
            for (; birdIndex < birdDataList.Count; birdIndex++)
            {
                if (!birdDataList[birdIndex].birdId.Equals(lastBirdId))
                {
                    lastBirdId = birdDataList[birdIndex].birdId;
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Each item's itemId is parsed as an int, so every item id must be numeric.
        /// </summary>
        public int getItemCount(int id)
        {
            if (itemDataList == null)
            {
                return 0;
            }

            int result = 0;
            for (int i = 0; i < itemDataList.Count; i++)
            {
                ItemData curItemData = itemDataList[i];
                if (int.Parse(curItemData.itemId) == id)
                {
                    result++;
                }
            }

            return result;
        }

        public int getItemCount()
        {
            if (itemDataList != null)
                return itemDataList.Count;
            return 0;
        }

        /// <summary>
        /// The handler reads itemDataList each time it fires, so items added later are counted down
        /// as well. claimTime drops by one per firing and stops at 0.
        /// </summary>
        public void SetTimerForClaimables()
        {
            claimTimer = new Timer(1f, true, true);
            claimTimer.completeTimerHandler += () =>
            {
                for (var i = 0; i < itemDataList.Count; i++)
                {
                    var item = itemDataList[i];
                    if (item.claimTime > 0)
                        item.claimTime--;
                }
            };
        }

        /// <summary>
        /// Assigned by SetTimerForClaimables. Within this class only init calls it, so cages built
        /// by initNotLoaded or getCageInfo leave it null.
        /// </summary>
        public Timer claimTimer;
    }
}
