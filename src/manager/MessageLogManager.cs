/*
 * Runs the player's clan inbox: it sends clan invitations to friends, fetches inbox messages,
 * accepts an invitation and deletes a message. Each operation sends one request through
 * HttpClientManager and does its work in an onSuccess callback that scene.RunOnMainThread moves to
 * the main thread. There inboxMessages and the clan dialog views are updated. On some replies,
 * accepting ends by calling RemoveMessage, which sends a second request and rebuilds the inbox
 * view from inboxMessages.
 */
using System.Collections;
using System.Collections.Generic;
using data;
using UnityEngine;
using System;
using util;
using MiniJSON;

namespace manager
{
	public class MessageLogManager
	{
		public static readonly string ACTION_ACCEPT = "accept";
		public static readonly string ACTION_REJECT = "reject";

		public static readonly string TYPE_INVITE_TO_CLAN = "invite_to_clan";
		public static readonly string TYPE_KICK_FROM_CLAN = "kick_from_clan";

		private static MessageLogManager instance;
		public GameScene scene { get; set; }

		/// <summary>
		/// A friend id is added here on every invite, before the request is sent and whatever the
		/// reply; nothing in this class removes ids.
		/// </summary>
		public List<string> invitedPlayers = new List<string>();
		public IList<MessageLogData> inboxMessages = new List<MessageLogData>();

		private MessageLogManager ()
		{
			scene = Camera.main.GetComponent<GameScene>();
		}

		public static MessageLogManager GetInstance()
		{
			if (instance == null) {
				instance = new MessageLogManager ();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			instance = null;
		}

		/// <summary>
		/// Needs the user's clanData to be set; reading its fields would throw otherwise. The clan
		/// details go out as a JSON params string, and the accept and reject choices go out as a
		/// JSON actions string keyed action_1 and action_2.
		/// </summary>
		public void SendInviteToCLubMessage(string friendID)
		{
			IDictionary paramsDict = new Dictionary<string, object> ();
			paramsDict.Add ("clan_id", DataManager.GetInstanse ().userData.clanData.clanId);
			paramsDict.Add ("clan_name", DataManager.GetInstanse ().userData.clanData.name);
			paramsDict.Add ("icon", DataManager.GetInstanse ().userData.clanData.icon);
			paramsDict.Add ("requiredRating", DataManager.GetInstanse ().userData.clanData.requiredRating);
			paramsDict.Add ("banned_users", DataManager.GetInstanse ().userData.clanData.bannedUsersList);
			string paramsJsonString = Json.Serialize(paramsDict);

			invitedPlayers.Add (friendID);

			IDictionary actionsDict = new Dictionary<string, object> ();
			actionsDict.Add ("action_1", ACTION_ACCEPT);
			actionsDict.Add ("action_2", ACTION_REJECT);
			string actionJsonsTring = Json.Serialize (actionsDict);

			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			// The toast and hiding the loading screen follow any success callback; the reply's
			// status is not read.
			requestObject.onSuccess += delegate(object jsonObject) {
				scene.RunOnMainThread(delegate {
					Util.ShowToastMassage(StringsConstants.success, Color.white, Constants.TOAST_TIME_SLOW);
					DialogManager.GetInstance().HideLoadingScreen();
				});
			};
			
			HttpClientManager.getInstance().SendInboxMessage(friendID, DataManager.GetInstanse().userData.firstName, TYPE_INVITE_TO_CLAN, paramsJsonString, actionJsonsTring, requestObject);
		}

		public void GetInboxMessages()
		{
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += InboxMessagesSuccess;

			HttpClientManager.getInstance ().GetUserMessages (requestObject);
		}

		/// <summary>
		/// Runs as the GetUserMessages callback. Only an ok reply changes state, and its
		/// message_log entry must be a List&lt;object&gt; for the cast to succeed.
		/// </summary>
		public void InboxMessagesSuccess(object json)
		{
			scene.RunOnMainThread(delegate {
				IDictionary responseData = (IDictionary)json;
				
				if (responseData["status"].ToString().Equals("ok"))
				{
					IList jsonData = (List<object>) responseData["message_log"];
					// The reply holds the whole inbox, so it replaces the messages of an earlier fetch.
					inboxMessages.Clear();
					for (int i = 0; i < jsonData.Count; i++)
					{
						MessageLogData logData = new MessageLogData((IDictionary)jsonData[i]);
						inboxMessages.Add(logData);
						
						// The stored date moves forward inside the loop, so each message is
						// compared with the newest date seen so far. With a stored 100 and
						// messages dated 120, 110 and 130, the check passes for 120 and 130, and
						// the stored value ends at 130. The indicators are only ever switched on
						// here.
						if (logData.dateSent > PreferenceManager.getInstance().GetLastMessagesDate())
						{
							 PreferenceManager.getInstance().SetLastMessagesDate(logData.dateSent);
							 scene.clanDialog.inboxToggle.transform.Find("Notification").gameObject.SetActive(true);
							 scene.clubInfoSprite.gameObject.SetActive(true);
						}
					}
				}
			});
		}

		/// <summary>
		/// Joins the clan named in the message's extra data and handles the reply by its status.
		/// ok, no_clan and full_clan delete the message through RemoveMessage. low_rating and
		/// banned_user only show a toast and keep the message. Any other status only hides the
		/// loading screen.
		/// </summary>
		public void AcceptInvitation(MessageLogData logData)
		{
			DialogManager.GetInstance().HideAlertDialog();
			DialogManager.GetInstance().ShowLoadingScreen();
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread(delegate {
					DialogManager.GetInstance().HideLoadingScreen();
					IDictionary jsonContainer = (IDictionary)jsonObject;
					if (jsonContainer["status"].ToString().Equals("ok")) {
						if (jsonContainer["clan"] != null) {
							// A clan object in the reply replaces the stored clan data and makes
							// the user a plain member; without it the old clan data stays.
							DataManager.GetInstanse().userData.clanData = new ClanData((IDictionary)jsonContainer["clan"]);
							DataManager.GetInstanse().userData.clanRole = ClanMemberData.ROLE_MEMBER;
						}

						ClanManager.GetInstance().updateClanAndChatViewAfterJoin();
						//Remove the message
						RemoveMessage(logData);
						
					} else if (jsonContainer["status"].ToString().Equals("no_clan")) {
						RemoveMessage(logData);
						Util.ShowToastMassage(StringsConstants.NO_CLAN_MESSAGE, Color.white, Constants.TOAST_TIME);
						
					} else if (jsonContainer["status"].ToString().Equals("full_clan")) {
						RemoveMessage(logData);
						Util.ShowToastMassage(StringsConstants.CLAN_IS_FULL, Color.white, Constants.TOAST_TIME);
						
					} else if (jsonContainer["status"].ToString().Equals("low_rating")) {
						Util.ShowToastMassage(string.Format(StringsConstants.REQUIRED_INVITE_LEVEL, Util.OptString(jsonContainer, "required_rating", null)), Color.white, Constants.TOAST_TIME_SLOW);
						
					} else if (jsonContainer["status"].ToString().Equals("banned_user")) {
						Util.ShowToastMassage(StringsConstants.HAVE_BEEN_BANNED, Color.white, Constants.TOAST_TIME_SLOW);
					}
				});
			};

			HttpClientManager.getInstance().JoinClan(logData.extra.clanId, DataManager.GetInstanse().userData.id,DataManager.GetInstanse().userData.firstName, DataManager.GetInstanse().userData.level, "1", requestObject);
		}

		/// <summary>
		/// The message is deleted on the server first. The local list and view change only in the
		/// success callback, so a failed request leaves the row in place.
		/// </summary>
		public void RemoveMessage(MessageLogData data)
		{
			DialogManager.GetInstance().HideAlertDialog();
			DialogManager.GetInstance().ShowLoadingScreen();
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread(delegate {
					DialogManager.GetInstance().HideLoadingScreen();
					// All inbox rows are destroyed and built again from the list, without the
					// message if it was still there.
					while (scene.clanDialog.inboxgridView.transform.childCount > 0)  {
						// The loop ends only because childCount drops after each call, so each
						// destroyed child must leave the grid at once.
						NGUITools.Destroy(scene.clanDialog.inboxgridView.transform.GetChild (0).gameObject);
					}
					if (MessageLogManager.GetInstance().inboxMessages.Contains(data)) {
						MessageLogManager.GetInstance().inboxMessages.Remove(data);
					}
					scene.clanDialog.InitInboxView();
				});
			};
			HttpClientManager.getInstance().RemoveInboxMessage(data.id, requestObject);
		}
	}
}
