/*
 * Holds one boost entry read from a dictionary: a numeric id and value, plus type and name text;
 * ClanLevelData.getBoostValueByType matches ClubBoostType against a requested type.
 */
#pragma warning disable 618
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using util;
namespace data {
    public class ClubBoostData {
        public static readonly string BOOST_TYPE_SPIN_UPGRADE = "spin_upgrade";
        public static readonly string BOOST_TYPE_CLUB_EXP = "add_club_exp";
        public ClubBoostData(IDictionary boostJson) {
            // Missing numbers become 0 and missing text becomes null; an error is only logged,
            // leaving later properties at their defaults.
            try {
                Id = Util.OptInt(boostJson, "clan_boost_id", 0);
                ClubBoostValue = Util.OptInt(boostJson, "boost_value", 0);
                ClubBoostType = Util.OptString(boostJson, "boost_type", null);
                BoostName = Util.OptString(boostJson, "boost_name", null);
            }
            catch(Exception e) {
                Debug.Log(e.Message + " " + e.StackTrace);
            }
        }
        public int Id { get; set; }
        public int ClubBoostValue { get; set; }
        public string ClubBoostType { get; set; }
        public string BoostName { get; set; }
    }
}
