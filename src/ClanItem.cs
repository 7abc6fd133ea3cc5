/*
 * Shows one club's flag, name, level and member count against the config's maximum (7 members of
 * 30 shows "7/30"). A tap opens that club's room through ClanDialog's static instance.
 */
using data;
using UnityEngine;

/// <summary>
/// One club in the join or search list; a tap opens the club's room.
/// </summary>
public class ClanItem : MonoBehaviour
{
	public UISprite clanIcon;
	public UILabel clanNameLabel;
	public UILabel membersCountLabel;
	public UILabel clanLevelLabel;

	private ClanData clanData;
	private bool isFromSearch;

	public void InitClanItem (ClanData clanData, bool isFromSearch)
	{
		this.clanData = clanData;
		this.isFromSearch = isFromSearch;
		clanIcon.spriteName = clanData.icon;
		clanNameLabel.text = clanData.name;
		membersCountLabel.text = clanData.getMembersDataList ().Count + "/" + DataManager.GetInstanse ().userData.configData.maxMembersInClan;
		clanLevelLabel.text = string.Format (StringsConstants.CLAN_LEVEL, clanData.clanLevel);
		// Clearing first keeps a reused row from also opening a club set earlier.
		GetComponent<UIButton> ().onClick.Clear ();
		EventDelegate.Add (GetComponent<UIButton> ().onClick, OpenClan);
	}

	public void OpenClan ()
	{
		ClanDialog.instance.ShowClanInfo (clanData, isFromSearch);
	}
}
