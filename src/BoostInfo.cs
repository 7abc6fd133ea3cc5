using System.Collections.Generic;
using data;
using UnityEngine;

/// <summary>
/// The club dialog's boost panel: every club level's boosts, the club's own level marked; the back
/// button returns to the club's room.
/// </summary>
public class BoostInfo : MonoBehaviour
{
	public GameObject gridView;
	public GameObject boostItemPrefab;
	public UIButton backBtn;

	public void InitBoostInfoDialog (IList<ClanLevelData> clanLevelDataList, int curClanLevel)
	{
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy (gridView.transform.GetChild (0).gameObject);
		}
		for (int i = 0; i < clanLevelDataList.Count; i++) {
			for (int j = 0; j < clanLevelDataList [i].ClanBoostsList.Count; j++) {
				ClanBoostItem item = NGUITools.AddChild (gridView, boostItemPrefab).GetComponent<ClanBoostItem> ();
				item.InitClanBoostItem (clanLevelDataList [i].ClanBoostsList [j], clanLevelDataList [i].Level, curClanLevel);
			}
		}
		gridView.GetComponent<UIGrid> ().Reposition ();
	}
}
