/*
 * Describes one bird as read from a server dictionary: identity, gender, growth stage, needs,
 * prices, timers, colours and display scale. The dictionary constructor parses everything at once.
 * It turns the stage string into an age code with setAge, splits colour strings into codes and
 * integer suffixes, and scales the size for large screens and for adult birds. The remaining
 * methods answer questions about the loaded values. Two of them consult species lists in
 * DataManager's shared config, which must therefore be loaded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using util;
using UnityEngine;

namespace data
{
    public class BirdData : GlobalData, FlingerItemData
    {
        public float happy = 3;
        public float dirt = 2;
        public float hunger = 3;
        public int level = 1;
        public int maxValue = 100;
        public int ageChangeTimeSeconds = 128;
        public bool canBreed = true;
        public Texture texture;
        public string userBirdId = null;
        public string birdId = null;
        public string name = null;
        public string birthDate = null;
        public int price = 0;
        public int sellPriceCoins = 0;
        public int buyPriceFeather = 0;
        public int sellPriceFeather = 0;
        public long updatedAtMillis;
        public long breedTimerUpdatedAtMillis;
        public long updateBreedTimeMillis;

        public bool isResLaded = true;
        public string specie;
        public string color;
        public IList<int> coloursPlpl = new List<int>();
        public IList<string> coloursList = new List<string>();
        public bool fromEmbed;
        public int gender;
        /// <summary>
        /// Gender codes: female is 0 and male is 1. getGenderString treats every value other than 1
        /// as female.
        /// </summary>
        public static readonly int female = 0; //FEMALE
        public static readonly int male = female + 1; //MALE
        public string title;
        public int salePercent;
        public int sellExp;
        public int age;
        /// <summary>
        /// Stage codes are egg 1, teenage 2 and adult 3. A bird whose stage string matches none of
        /// these keeps age 0.
        /// </summary>
        public static readonly int egg = 1; //EGG
        public static readonly int teenage = egg + 1; //TEENAGE
        public static readonly int adult = teenage + 1; //ADULT
        public int breedPeriod;
        public int teenPeriod;
        public int eggPeriod;
        public string birdTextureName;
        public bool swimFlag;
        public IList coloursOriginalList;
        public IList colours;
        public IList baseColorsNames;
        public string Url { get; set; }
        public string Path { get; set; }
        public int eggType;
        public long ReleaseDate { get; set; }
        public int breedCategory;
        public int breedPriceCoins;
        public int capacity;
        public bool isSpine = true;
        public float scale;
        public bool canShowNotification;
        public bool fromEgg;
        /// <summary>
        /// The dictionary constructor divides an adult's scale by this factor, so an adult is drawn
        /// at twice its listed scale.
        /// </summary>
        public static readonly float BABY_SCALE = 0.5f;

        public BirdData()
        {
        }

        /// <summary>
        /// Keys read through the indexer must be present with parseable values, or the constructor
        /// throws. Keys read through Util.OptInt or OptLong, or checked with Contains, may be
        /// absent. happiness and cleanness are parsed as floats, but hunger is parsed as an int
        /// before it goes into a float field, so a fractional hunger makes int.Parse throw.
        /// </summary>
        public BirdData(IDictionary birdDataJson)
        {
            userBirdId = birdDataJson["user_parrot_id"].ToString();
            birdId = birdDataJson["parrot_id"].ToString();
            name = birdDataJson["name"].ToString();
            gender = int.Parse(birdDataJson["gender"].ToString());
            maxValue = int.Parse(birdDataJson["max_value"].ToString());
            happy = float.Parse(birdDataJson["happiness"].ToString());
            hunger = int.Parse(birdDataJson["hunger"].ToString());
            birthDate = birdDataJson["birthdate"].ToString();
            string ageString = birdDataJson["stage"].ToString();
            setAge(ageString);
            canBreed = Util.OptInt(birdDataJson, "can_breed") != 0;
            sellExp = Util.OptInt(birdDataJson, "sell_exp");
            specie = birdDataJson["specie"].ToString();
            level = Util.OptInt(birdDataJson, "level");
            price = int.Parse(birdDataJson["price"].ToString());
            sellPriceCoins = int.Parse(birdDataJson["sell_price_coins"].ToString());
            buyPriceFeather = Util.OptInt(birdDataJson, "buy_price_feather");
            sellPriceFeather = Util.OptInt(birdDataJson, "sell_price_feather");
            salePercent = Util.OptInt(birdDataJson, "sele");
            ageChangeTimeSeconds = int.Parse(birdDataJson["age"].ToString());
            color = birdDataJson["colors"].ToString();
            capacity = Util.OptInt(birdDataJson, "capacity", 1);
            // A colour of "null" or "0", in any letter case, is replaced by the bird id, so colour
            // lookups such as CageData.getBirdsByColor still have a value to match.
            if (color == null || String.Compare(color, "null", StringComparison.OrdinalIgnoreCase) == 0
                              || String.Compare(color, "0", StringComparison.OrdinalIgnoreCase) == 0)
            {
                color = birdId;
            }

            dirt = float.Parse(birdDataJson["cleanness"].ToString());
            // Seconds become milliseconds: a remain_breed_seconds of 120 gives 120000. 5*60 is
            // passed to OptLong as the fallback.
            updateBreedTimeMillis = Util.OptLong(birdDataJson, "remain_breed_seconds", 5 * 60) * 1000;
            updatedAtMillis = Util.GetUnixTimestamp(DateTime.Now);
            breedTimerUpdatedAtMillis = Util.GetUnixTimestamp(DateTime.Now);
            // Each period value is multiplied by 60000, turning minutes into milliseconds: 5
            // becomes 300000. The product fits in an int only for values up to 35791.
            breedPeriod = Util.OptInt(birdDataJson, "breed_period", 5 * 60) * 1000 * 60;
            eggPeriod = Util.OptInt(birdDataJson, "egg_period", 5 * 60) * 1000 * 60;
            teenPeriod = Util.OptInt(birdDataJson, "teen_period", 5 * 60) * 1000 * 60;
            if (birdDataJson.Contains("properties"))
            {
                IDictionary properties = (IDictionary)birdDataJson["properties"];
                coloursOriginalList = (IList)properties["colours"];
                var colourCodeLength = 8;
                // Same split as BirdProperties: the first eight characters go into coloursList as
                // the colour code. Any remainder is parsed as an integer suffix into coloursPlpl,
                // with 0 when there is none. Both lists grow in step.
                for (var i = 0; i < coloursOriginalList.Count; i++)
                {
                    if (coloursOriginalList[i].ToString().Length > colourCodeLength)
                    {
                        coloursList.Add(coloursOriginalList[i].ToString().Substring(0, colourCodeLength));
                        coloursPlpl.Add(int.Parse(coloursOriginalList[i].ToString()
                            .Substring(colourCodeLength, coloursOriginalList[i].ToString().Length - colourCodeLength)));
                    }
                    else
                    {
                        coloursPlpl.Add(0);
                        coloursList.Add(coloursOriginalList[i].ToString());
                    }
                }

                // colours is the same list object as coloursList, not a copy, so a change made
                // through one shows in the other.
                colours = (IList) coloursList;
                baseColorsNames = (IList)properties["base_colour_names"];
                eggType = int.Parse(properties["egg_type"].ToString());
            }
            // Without a spine key, isSpine keeps its default of true. With one, only a non-null
            // value that parses to 1 makes it true.
            if (birdDataJson.Contains("spine"))
                isSpine = birdDataJson["spine"] != null && int.Parse(birdDataJson["spine"].ToString()) == 1;
            if (birdDataJson.Contains("breed_category")) breedCategory = int.Parse(birdDataJson["breed_category"].ToString());
            if (birdDataJson.Contains("breed_price_coins")) breedPriceCoins = int.Parse(birdDataJson["breed_price_coins"].ToString());
            scale = float.Parse(birdDataJson["scale"].ToString());
            if (Global.SCREEN_DIAGONAL > Constants.MINI_TABLET_DIAGONAL)
                scale = scale * Constants.SCALE_FOR_BIG_DISPLAYS;
            // Example: an adult with a scale of 0.4 ends at 0.8, applied after any big-display
            // multiplication.
            if (age == adult) scale /= BABY_SCALE;
        }

        public override string GetUserItemId()
        {
            return userBirdId;
        }

        public bool isSwimmingBirdSpecie()
        {
            return DataManager.GetInstanse().userData.configData.swimmingBirdSpecie.Contains(specie);
        }

        public string getAgeAsString()
        {
            if (age == egg)
            {
                return "egg";
            }

            if (age == teenage)
            {
                return "teenage";
            }

            // Unrecognised codes, including the default 0, give null.
            return age == adult ? "adult" : null;
        }

        public void setAge(string ageString)
        {
            if (ageString.Equals("teenage"))
            {
                age = teenage;
            }
            else if (ageString.Equals("egg"))
            {
                age = egg;
            }
            else if (ageString.Equals("adult"))
            {
                age = adult;
            }
        }

        /// <summary>
        /// Same mapping as setAge, except that an unrecognised string returns int.MinValue instead
        /// of leaving a field unchanged.
        /// </summary>
        public static int convertAge(string ageString)
        {
            if (ageString.Equals("teenage"))
            {
                return teenage;
            }

            if (ageString.Equals("egg"))
            {
                return egg;
            }

            return ageString.Equals("adult") ? adult : int.MinValue;
        }

        public void setCanBreed(int canBreedInt)
        {
            canBreed = canBreedInt != 0;
        }

        public string getGenderString()
        {
            return gender == male ? "male" : "female";
        }

        public static string getGenderSting(int pGender)
        {
            return pGender == male ? "male" : "female";
        }

        /// <summary>
        /// The discount applies to the coin price when it is positive and to the feather price
        /// otherwise, and the cast truncates. Example: price 99 with salePercent 15 gives 99 -
        /// 14.85 = 84.15, returned as 84.
        /// </summary>
        public int getSalePrice()
        {
            if (price > 0)
            {
                return (int) (price - price * (salePercent / 100d));
            }

            return (int) (buyPriceFeather - buyPriceFeather * (salePercent / 100d));
        }

        public bool underSale()
        {
            return salePercent > 0;
        }

        public bool IsMaleFemaleBirdSpecie()
        {
            return DataManager.GetInstanse().userData.configData.maleFemaleBirdSpecie.Contains(specie);
        }

        /// <summary>
        /// The copy shares reference fields such as colours, coloursPlpl and baseColorsNames with
        /// the original. Some fields are not copied, among them salePercent, eggType, texture,
        /// coloursList and coloursOriginalList, so the copy's getSalePrice applies no discount.
        /// </summary>
        public BirdData clone()
        {
            return new BirdData
            {
                userBirdId = userBirdId,
                birdId = birdId,
                name = name,
                age = age,
                happy = happy,
                dirt = dirt,
                hunger = hunger,
                birthDate = birthDate,
                title = title,
                level = level,
                price = price,
                sellPriceCoins = sellPriceCoins,
                buyPriceFeather = buyPriceFeather,
                sellPriceFeather = sellPriceFeather,
                sellExp = sellExp,
                maxValue = maxValue,
                ageChangeTimeSeconds = ageChangeTimeSeconds,
                canBreed = canBreed,
                specie = specie,
                birdTextureName = birdTextureName,
                gender = gender,
                color = color,
                fromEmbed = fromEmbed,
                updatedAtMillis = updatedAtMillis,
                breedTimerUpdatedAtMillis = breedTimerUpdatedAtMillis,
                updateBreedTimeMillis = updateBreedTimeMillis,
                scale = scale,
                eggPeriod = eggPeriod,
                teenPeriod = teenPeriod,
                breedPeriod = breedPeriod,
                colours = colours,
                coloursPlpl = coloursPlpl,
                breedCategory = breedCategory,
                breedPriceCoins = breedPriceCoins,
                isSpine = isSpine,
                capacity = capacity,
                baseColorsNames = baseColorsNames
            };
        }
    }
}
