using System.Collections;
using data;
using UnityEngine;
using util;

namespace manager
{
	/// <summary>
	/// The player's club: role checks, join, leave, role changes of members and the club's boost.
	/// Replies come on another thread, so their handling moves to the main thread.
	/// </summary>
	public class ClanManager
	{
		private static ClanManager instance;

		private ClanManager ()
		{
		}

		public static ClanManager GetInstance ()
		{
			if (instance == null) {
				instance = new ClanManager ();
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		// Camera.main is read on the main thread only, as Unity allows: a request takes the scene before its reply comes.
		GameScene Scene {
			get { return Camera.main.GetComponent<GameScene> (); }
		}

		/// <summary>
		/// True when the club is the player's own and the player's role in it is the given one.
		/// </summary>
		bool HasRole (ClanData clanData, string role)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			return clanData != null && userData.clanData != null && userData.getClanId ().Equals (clanData.clanId) && role.Equals (userData.clanRole);
		}

		public bool isOwner (ClanData clanData)
		{
			return HasRole (clanData, ClanMemberData.ROLE_OWNER);
		}

		public bool isCoOwner (ClanData clanData)
		{
			return HasRole (clanData, ClanMemberData.ROLE_CO_OWNER);
		}

		/// <summary>
		/// The spin-upgrade boost of the player's club level in percent; 0 without a club.
		/// </summary>
		public int getClanBoostForSpinUpgrade ()
		{
			UserData userData = DataManager.GetInstanse ().userData;
			if (userData.clanData == null) {
				return 0;
			}
			for (int i = 0; i < userData.clanLevelDataList.Count; i++) {
				if (userData.clanLevelDataList [i].Level == userData.clanData.clanLevel) {
					return userData.clanLevelDataList [i].getBoostValueByType (ClubBoostData.BOOST_TYPE_SPIN_UPGRADE);
				}
			}
			return 0;
		}

		public void joinClan (ClanData clanData)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			GameScene scene = Scene;
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread (delegate {
					DialogManager.GetInstance ().HideLoadingScreen ();
					IDictionary json = (IDictionary)jsonObject;
					string status = Util.OptString (json, "status", string.Empty);
					if (status.Equals ("ok")) {
						DataManager.GetInstanse ().userData.clanData = new ClanData ((IDictionary)json ["clan"]);
						DataManager.GetInstanse ().userData.clanRole = ClanMemberData.ROLE_MEMBER;
						updateClanAndChatViewAfterJoin ();
					} else if (status.Equals ("no_clan")) {
						Util.ShowToastMassage (StringsConstants.NO_CLAN_MESSAGE, Color.white, Constants.TOAST_TIME);
					} else if (status.Equals ("full_clan")) {
						Util.ShowToastMassage (StringsConstants.CLAN_IS_FULL, Color.white, Constants.TOAST_TIME);
					} else if (status.Equals ("low_rating")) {
						Util.ShowToastMassage (string.Format (StringsConstants.LOW_LEVEL, Util.OptString (json, "required_rating", null)), Color.white, Constants.TOAST_TIME_SLOW);
					} else if (status.Equals ("banned_user")) {
						Util.ShowToastMassage (StringsConstants.HAVE_BEEN_BANNED, Color.white, Constants.TOAST_TIME_SLOW);
					}
				});
			};
			HttpClientManager.getInstance ().JoinClan (clanData.clanId, userData.id, userData.firstName, userData.level, "1", requestObject);
		}

		/// <summary>
		/// After leaving, the chat empties and the club dialog shows the clubs to join.
		/// </summary>
		public void leaveClan (ClanData clanData)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			GameScene scene = Scene;
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread (delegate {
					DialogManager.GetInstance ().HideLoadingScreen ();
					DataManager.GetInstanse ().userData.clanData = null;
					DataManager.GetInstanse ().userData.clanRole = null;
					ClanChatManager.GetInstance ().ClearMessages ();
					Scene.InitClubButtonExpBar ();
					if (Chat.instance != null) {
						Chat.instance.ClearAllChatItems ();
						Chat.instance.InitChat ();
					}
					if (ClanDialog.instance != null) {
						ClanDialog.instance.JoinTabSelected (false, null);
					}
				});
			};
			HttpClientManager.getInstance ().LeaveClan (clanData.clanId, userData.id, userData.firstName, userData.clanRole, requestObject);
		}

		/// <summary>
		/// role is the member's new role, or ROLE_KICK / ROLE_BAN to put the member out. The reply's
		/// club redraws the member list, and its messages go to the chat.
		/// </summary>
		public void promoteOrDemoteUser (ClanData clanData, ClanMemberData clanMemberData, string role, string messageType, string clanId)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			GameScene scene = Scene;
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread (delegate {
					DialogManager.GetInstance ().HideLoadingScreen ();
					IDictionary json = (IDictionary)jsonObject;
					if (!Util.OptString (json, "status", string.Empty).Equals ("ok")) {
						Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
						return;
					}
					DataManager.GetInstanse ().userData.clanData = new ClanData ((IDictionary)json ["clan"]);
					ClanChatManager.GetInstance ().AddMessages ((IList)json ["messages"]);
					if (ClanDialog.instance != null) {
						ClanDialog.instance.ShowMyRoom ();
					}
				});
			};
			HttpClientManager.getInstance ().SetRoleInClan (userData.id, clanMemberData.userId, userData.firstName, clanMemberData.name, role, messageType,
				clanId, userData.clanRole, ClanChatManager.GetInstance ().lastTimestamp, requestObject);
		}

		/// <summary>
		/// The player has just become a member: the club bar, the chat (loaded and polled) and the
		/// club dialog's room follow the new club.
		/// </summary>
		public void updateClanAndChatViewAfterJoin ()
		{
			Scene.InitClubButtonExpBar ();
			ClanChatManager.GetInstance ().ClearMessages ();
			ClanChatManager.GetInstance ().PreloadMessages ();
			ClanChatManager.GetInstance ().SetTimerForEventPooling ();
			if (Chat.instance != null) {
				Chat.instance.InitChat ();
			}
			if (ClanDialog.instance != null && ClanDialog.instance.IsOpen) {
				ClanDialog.instance.ShowMyRoom ();
			}
		}
	}
}
