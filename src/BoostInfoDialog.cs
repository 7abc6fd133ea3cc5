/*
 * Lists the boosts of one club level in a grid, and ClanBoostItem marks each row against the
 * player's own club level. Each call to InitBoostInfoDialog rebuilds the grid, and the close
 * button hides the dialog.
 */
using System.Collections.Generic;
using data;
using UnityEngine;

/// <summary>
/// A dialog with the boosts of one club level, marked against the player's club level.
/// </summary>
public class BoostInfoDialog : Dialog
{
	public GameObject gridView;
	public GameObject boostItemPrefab;
	public UILabel levelLabel;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	public void InitBoostInfoDialog (IList<ClubBoostData> boosts, int clanLevel)
	{
		ClanData clanData = DataManager.GetInstanse ().userData.clanData;
		// A player with no club counts as level 0.
		int curClanLevel = clanData != null ? clanData.clanLevel : 0;
		levelLabel.text = string.Format (StringsConstants.CLAN_LEVEL, clanLevel);
		// Old rows are removed first, so a repeated call does not stack rows.
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
		}
		for (int i = 0; i < boosts.Count; i++) {
			NGUITools.AddChild (gridView, boostItemPrefab).GetComponent<ClanBoostItem> ().InitClanBoostItem (boosts [i], clanLevel, curClanLevel);
		}
		gridView.GetComponent<UIGrid> ().Reposition ();
	}
}
