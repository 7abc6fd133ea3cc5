/*
 * Describes one clan level read from a dictionary: its id, level number, experience bounds and the
 * boosts it grants. The constructor reads an optional boosts list into ClubBoostData records, and
 * getBoostValueByType looks up a boost value by its type.
 */
#pragma warning disable 618
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using util;

namespace data {
    public class ClanLevelData {
        public IList<ClubBoostData> ClanBoostsList = new List<ClubBoostData>();
        public ClanLevelData(IDictionary clanLevelJSON) {
            // Any error is logged and swallowed, so properties not yet read stay 0 and the list
            // keeps only the boosts added before the error.
            try {
                Id = Util.OptInt(clanLevelJSON, "id", 0);
                Level = Util.OptInt(clanLevelJSON, "level", 0);
                MinExp = Util.OptInt(clanLevelJSON, "min_exp", 0);
                MaxExp = Util.OptInt(clanLevelJSON, "max_exp", 0);
                if(clanLevelJSON.Contains("boosts")) {
                    IList<object> boosts = (List<object>)clanLevelJSON["boosts"];
                    for(int i = 0, count = boosts.Count; i<count; i++) {
                        ClubBoostData boost = new ClubBoostData((IDictionary)boosts[i]);
                        ClanBoostsList.Add(boost);
                    }
                }
            }
            catch(Exception e) {
                Debug.Log(e.Message + " " + e.StackTrace);
            }
        }
        public int Id { get; set; }
        public int Level { get; set; }
        public int MinExp { get; set; }
        public int MaxExp { get; set; }

        /// <summary>
        /// Gives the value of the first boost whose type equals the given text, or 0 if none match;
        /// with boosts (spin_upgrade, 5) and (spin_upgrade, 8), the result is 5.
        /// </summary>
        public int getBoostValueByType(string type) {
            int result = 0;
            for(int i = 0; i < ClanBoostsList.Count; i++) {
                if(ClanBoostsList[i].ClubBoostType.Equals(type)) {
                    return ClanBoostsList[i].ClubBoostValue;
                }
            }
            return result;
        }
    }
}
