using System.Collections;
using System.Collections.Generic;
using data;
using UnityEngine;
using util;

namespace manager
{
	/// <summary>
	/// The club chat: the messages so far, oldest first, kept up to date by pull_message on a timer
	/// and by the replies to the player's own messages.
	/// </summary>
	public class ClanChatManager
	{
		/// <summary>
		/// Seconds between two pulls of new messages.
		/// </summary>
		public static readonly float PULL_PERIOD = 10f;

		private static ClanChatManager instance;

		private List<ChatItemData> chatItemDataList = new List<ChatItemData> ();
		private bool isChatMessageReceived;
		private Timer pullTimer;

		/// <summary>
		/// Timestamp of the newest message known; the server sends only the newer ones.
		/// </summary>
		public string lastTimestamp { get; private set; }

		private ClanChatManager ()
		{
			lastTimestamp = "0";
		}

		public static ClanChatManager GetInstance ()
		{
			if (instance == null) {
				instance = new ClanChatManager ();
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

		public List<ChatItemData> GetChatItemDataList ()
		{
			return chatItemDataList;
		}

		/// <summary>
		/// True when the last messages that came in hold one written by another player.
		/// </summary>
		public bool GetIsChatMessageReceived ()
		{
			return isChatMessageReceived;
		}

		public void ClearMessages ()
		{
			chatItemDataList.Clear ();
			lastTimestamp = "0";
			isChatMessageReceived = false;
		}

		/// <summary>
		/// Loads the messages newer than those known (all of them at first).
		/// </summary>
		public void PreloadMessages ()
		{
			UserData userData = DataManager.GetInstanse ().userData;
			if (userData.clanData == null) {
				return;
			}
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			GameScene scene = Scene;
			requestObject.onSuccess += (jsonObject) => OnMessages (scene, jsonObject);
			HttpClientManager.getInstance ().PullMessage (lastTimestamp, userData.getClanId (), requestObject);
		}

		/// <summary>
		/// Starts pulling new messages every PULL_PERIOD seconds while the player is in a club; a
		/// second call keeps the one timer.
		/// </summary>
		public void SetTimerForEventPooling ()
		{
			if (pullTimer != null) {
				return;
			}
			pullTimer = new Timer (PULL_PERIOD, true, true);
			pullTimer.completeTimerHandler += PreloadMessages;
			Scene.AddUpdateable (pullTimer);
		}

		/// <summary>
		/// The message goes out with the player's name and role; the reply brings it back with any
		/// other new ones.
		/// </summary>
		public void SendChatMessage (string message, string messageType)
		{
			UserData userData = DataManager.GetInstanse ().userData;
			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			GameScene scene = Scene;
			requestObject.onSuccess += (jsonObject) => OnMessages (scene, jsonObject);
			HttpClientManager.getInstance ().SendChatMessage (messageType, message, userData.getClanId (), userData.firstName, userData.id,
				userData.clanRole, lastTimestamp, string.Empty, requestObject);
		}

		void OnMessages (GameScene scene, object jsonObject)
		{
			scene.RunOnMainThread (delegate {
				IDictionary json = (IDictionary)jsonObject;
				if (json.Contains ("messages") && json ["messages"] != null) {
					AddMessages ((IList)json ["messages"]);
				}
			});
		}

		/// <summary>
		/// Adds the messages not known yet and redraws the chat when there were any.
		/// </summary>
		public void AddMessages (IList messages)
		{
			bool added = false;
			bool fromOthers = false;
			for (int i = 0; i < messages.Count; i++) {
				ChatItemData item = new ChatItemData ((IDictionary)messages [i]);
				if (chatItemDataList.Exists (m => m.messageId.Equals (item.messageId))) {
					continue;
				}
				chatItemDataList.Add (item);
				added = true;
				fromOthers |= !item.userId.Equals (DataManager.GetInstanse ().userData.id);
				if (double.Parse (item.timestamp) > double.Parse (lastTimestamp)) {
					lastTimestamp = item.timestamp;
				}
			}
			if (added) {
				isChatMessageReceived = fromOthers;
				if (Chat.instance != null && DataManager.GetInstanse ().userData.clanData != null) {
					Chat.instance.Init ();
				}
			}
		}
	}
}
