/*
 * Fills one row of the clan boost list for a clan level, showing the boost's name, value and
 * level, and styles the row by comparing that level with the clan's current level.
 */
using System;
using UnityEngine;

public class ClanBoostItem : MonoBehaviour
{
    public UISprite boostBg;
    public UISprite boostBgOverlap;
    public UISprite boostImage;
    public UILabel percentage;
    public UILabel level;
    public UILabel requiredExp;
    public UILabel boostName;

    private data.ClubBoostData clubBoostData;

    public void InitClanBoostItem(data.ClubBoostData clubBoostData, int clanLevel, int curClanLevel)
    {
        this.clubBoostData = clubBoostData;
        this.level.text = clanLevel.ToString();
        boostName.text = clubBoostData.BoostName;
        percentage.text = "+" + clubBoostData.ClubBoostValue.ToString() + "%";
        if (clubBoostData.ClubBoostType.Equals(data.ClubBoostData.BOOST_TYPE_SPIN_UPGRADE))
            boostImage.spriteName = "spin_upgrade";
        // Styling applies only when the user has a clan. Levels above the current one show an
        // overlay and the required exp, read from clanLevelDataList at clanLevel - 2, so level 3
        // reads index 1. The row for the current level gets the selected background.
        if (DataManager.GetInstanse().userData.clanData != null)
        {
            if (curClanLevel < clanLevel)
            {
                boostBg.spriteName = "boost_list_bg";
                boostBgOverlap.gameObject.SetActive(true);
                requiredExp.gameObject.SetActive(true);
                boostName.gameObject.SetActive(false);
                requiredExp.text = "Required Exp: " + DataManager.GetInstanse().userData.clanLevelDataList[clanLevel - 2].MaxExp.ToString();
            }
            else
            {
                boostName.gameObject.SetActive(true);
                requiredExp.gameObject.SetActive(false);
                boostBgOverlap.gameObject.SetActive(false);
            }
            if (curClanLevel == clanLevel)
                boostBg.spriteName = "boost_list_bg_selected";
            else
                boostBg.spriteName = "boost_list_bg";
        }
    }
}
