using UnityEngine;
using System.Collections.Generic;
using data;

/// <summary>
/// The tanks as a row of cells (CageCell). As the tanks dialog it lists the player's tanks to go
/// to, and the ones still to buy; as the switch panel it lists the tanks a fish or an item can be
/// moved to, or the friend's tanks to visit.
/// </summary>
public class CagesDialog : Dialog
{
	/// <summary>
	/// The fish being moved to another tank (CageCell.SwitchBirdCage); empty or null when an item
	/// is moved or a friend's tank is chosen.
	/// </summary>
	public static string userBirdId;

	public UIGrid grid;
	public GameObject cageCellPrefab;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// The player's tanks; the one shown now cannot be chosen, the first has no "set as first"
	/// button. With canBuy, the tanks not yet bought (up to count, the tanks the config offers)
	/// follow, each at the level and price of its place.
	/// </summary>
	public void InitView (IList<CageData> cages, bool canBuy, int level, int curCage, int count)
	{
		ClearView ();
		IList<CagesConfig> configs = DataManager.GetInstanse ().userData.configData.cagesConfig;
		int cellCount = canBuy ? Mathf.Max (count, cages.Count) : cages.Count;
		for (int i = 0; i < cellCount; i++) {
			CageCell cell = CreateCell (i);
			if (i < configs.Count) {
				cell.cagesConfig = configs [i];
				cell.level = configs [i].level;
				cell.price = configs [i].price;
			}
			if (i < cages.Count) {
				InitCageCell (cell, cages [i]);
				cell.cageBtn.isEnabled = i != curCage;
				EventDelegate.Add (cell.cageBtn.onClick, cell.SwitchCageOnClick);
				cell.setDefaultBtn.gameObject.SetActive (i != 0);
				EventDelegate.Add (cell.setDefaultBtn.onClick, cell.SetDefaultCage);
			} else {
				cell.BirdCount.enabled = false;
				if (level < cell.level) {
					cell.setLockedLevel (cell.level);
				} else {
					cell.setCageName (StringsConstants.buyCage);
				}
				EventDelegate.Add (cell.cageBtn.onClick, cell.ShowDialog);
				cell.setDefaultBtn.gameObject.SetActive (false);
			}
		}
		grid.Reposition ();
	}

	/// <summary>
	/// The tanks to move to (up to count): the one at curIndex, where the fish or item is, cannot
	/// be chosen. A cell moves the fish userBirdId (isBird), or the item of ItemPropertiesDialog,
	/// or, in a friend's tank (isFriend), goes to that tank of the friend.
	/// </summary>
	public void InitSwitchCageView (IList<CageData> cages, int curIndex, string userBirdId, int count, bool isBird, bool isFriend)
	{
		CagesDialog.userBirdId = userBirdId;
		ClearView ();
		for (int i = 0; i < Mathf.Min (count, cages.Count); i++) {
			CageCell cell = CreateCell (i);
			InitCageCell (cell, cages [i]);
			cell.setDefaultBtn.gameObject.SetActive (false);
			cell.cageBtn.isEnabled = i != curIndex;
			EventDelegate.Add (cell.cageBtn.onClick, isFriend ? cell.SwitchCageOnClick : isBird ? (EventDelegate.Callback)cell.SwitchBirdCage : cell.SwitchItemCage);
		}
		grid.Reposition ();
	}

	private CageCell CreateCell (int index)
	{
		CageCell cell = NGUITools.AddChild (grid.gameObject, cageCellPrefab).GetComponent<CageCell> ();
		cell.initCageCell ();
		cell.index = index;
		return cell;
	}

	private void InitCageCell (CageCell cell, CageData cageData)
	{
		cell.cageData = cageData;
		cell.setCageName (cageData.name);
		cell.BirdCount.enabled = true;
		cell.setBirdCount (cageData.getBirdCount ());
	}

	private void ClearView ()
	{
		while (grid.transform.childCount > 0) {
			NGUITools.Destroy (grid.transform.GetChild (0).gameObject);
		}
	}
}
