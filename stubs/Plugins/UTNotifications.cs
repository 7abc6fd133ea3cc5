// Stand-in for UTNotifications (device notifications): keeps the local notifications the game posts or schedules in a list a run can read; there is no push service and nobody taps a notification, so nothing is received and a registration id comes only from a run's own call (RegisterDevice).
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public string title, text;
		public int id;
		public IDictionary<string, string> userData;
	}

	// A posted (triggerInSeconds 0) or scheduled notification.
	public class LocalNotification
	{
		public int id, triggerInSeconds;
		public string title, text, notificationProfile;
		public IDictionary<string, string> userData;
	}

	public class Manager
	{
		public static Manager Instance { get; } = new Manager();

		public event Action<string, string> OnSendRegistrationId;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

		public readonly List<LocalNotification> Notifications = new List<LocalNotification>();
		bool enabled = true;
		int badge;

		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) { return true; }

		/// <summary>Host call: the push service hands the device's registration id to the game, as it does after Initialize on a device.</summary>
		public void RegisterDevice(string providerName, string registrationId) { OnSendRegistrationId?.Invoke(providerName, registrationId); }

		public void PostLocalNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
		{
			ScheduleNotification(0, title, text, id, userData, notificationProfile);
		}

		// A notification with the same id replaces the earlier one, as on the device.
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
		{
			CancelNotification(id);
			Notifications.Add(new LocalNotification { id = id, triggerInSeconds = triggerInSeconds, title = title, text = text, userData = userData, notificationProfile = notificationProfile });
		}

		public void CancelNotification(int id) { Notifications.RemoveAll(n => n.id == id); }
		public void CancelAllNotifications() { Notifications.Clear(); }

		// Hiding takes shown (posted) notifications off the bar; scheduled ones stay due.
		public void HideNotification(int id) { Notifications.RemoveAll(n => n.id == id && n.triggerInSeconds == 0); }
		public void HideAllNotifications() { Notifications.RemoveAll(n => n.triggerInSeconds == 0); }

		public void SetNotificationsEnabled(bool enabled) { this.enabled = enabled; }
		public bool NotificationsEnabled() { return enabled; }

		public int GetBadge() { return badge; }
		public void SetBadge(int value) { badge = value; }
	}
}
