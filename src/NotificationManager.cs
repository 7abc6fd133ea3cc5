/*
 * Wraps the UTNotifications manager behind a lazily created singleton. Init hooks its registration
 * and receive events, starts it, and leaves notifications disabled until SetNotificationsEnabled
 * turns them on. Scheduling, cancelling, hiding and badge calls go straight to
 * UTNotifications.Manager.Instance. Received notifications are gathered in a local list that
 * CancelAll and HideAll empty. New registration ids are passed on to the server through
 * HttpClientManager.
 */
using System.Collections.Generic;

public class NotificationManager
{
	public const int LocalNotificationId = 1;

	protected const int ScheduledNotificationId = 2;

	protected const int RepeatingNotificationId = 3;

	public static readonly int EGG_HATCH_NOTIFICATION_ID = 11;

	private static NotificationManager instance;

	protected readonly string NOTIFICATION_ICON = "notification_icon";

	/// <summary>
	/// Grows through OnNotificationsReceived and is emptied by CancelAll and HideAll; hiding a
	/// single notification leaves it unchanged.
	/// </summary>
	private List<UTNotifications.ReceivedNotification> m_receivedNotifications = new List<UTNotifications.ReceivedNotification>();

	private NotificationManager()
	{
	}

	public static NotificationManager getInstance()
	{
		if (instance == null)
		{
			instance = new NotificationManager();
		}
		return instance;
	}

	public void Init()
	{
		UTNotifications.Manager manager = UTNotifications.Manager.Instance;
		// Both handlers are attached before Initialize runs, and SetNotificationsEnabled(false)
		// comes after it, so notifications stay off after Init until they are enabled elsewhere.
		manager.OnSendRegistrationId += SendRegistrationId;
		manager.OnNotificationsReceived += OnNotificationsReceived;
		manager.Initialize(false, 0, false);
		SetNotificationsEnabled(false);
	}

	protected void CreateLocalNotification(string title, string text)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("user", "data");
		UTNotifications.Manager.Instance.PostLocalNotification(title, text, LocalNotificationId, dictionary, null);
	}

	public void CreateScheduledNotification(int seconds, string title, string text, int id)
	{
		UTNotifications.Manager.Instance.ScheduleNotification(seconds, title, text, id, null, NOTIFICATION_ICON);
	}

	protected void CancelScheduledNotification(int id)
	{
		UTNotifications.Manager.Instance.CancelNotification(id);
	}

	protected void IncrementBadge()
	{
		// Reads the current badge and writes it back one higher, so a badge of 3 becomes 4.
		int badge = UTNotifications.Manager.Instance.GetBadge() + 1;
		UTNotifications.Manager.Instance.SetBadge(badge);
	}

	protected void CancelAll()
	{
		UTNotifications.Manager.Instance.CancelAllNotifications();
		UTNotifications.Manager.Instance.SetBadge(0);
		m_receivedNotifications.Clear();
	}

	public void SetNotificationsEnabled(bool enabled)
	{
		UTNotifications.Manager.Instance.SetNotificationsEnabled(enabled);
	}

	protected void HideNotification(int id)
	{
		UTNotifications.Manager.Instance.HideNotification(id);
	}

	protected void HideAll()
	{
		UTNotifications.Manager.Instance.HideAllNotifications();
		m_receivedNotifications.Clear();
	}

	protected void SendRegistrationId(string providerName, string registrationId)
	{
		manager.HttpClientManager.RequestObject requestObject = new manager.HttpClientManager.RequestObject();
		requestObject.onSuccess += delegate
		{
		};
		manager.HttpClientManager.getInstance().SaveGCMRegistrationId(providerName, registrationId, requestObject);
	}

	protected void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
	{
		m_receivedNotifications.AddRange(receivedNotifications);
	}

	public void ScheduleHatchNotification(int seconds, string title, string text)
	{
		// A zero or negative delay does nothing and leaves any earlier hatch notification in
		// place. Otherwise the old notification with the same id is cancelled first, so only one
		// hatch notification stays scheduled.
		if (seconds > 0)
		{
			UnityEngine.Debug.Log("ENTEEER");
			CancelScheduledNotification(EGG_HATCH_NOTIFICATION_ID);
			UnityEngine.Debug.Log("HAAAAAAAAAATCH");
			CreateScheduledNotification(seconds, title, text, EGG_HATCH_NOTIFICATION_ID);
			UnityEngine.Debug.Log("UUUUUUPPPPS");
		}
	}
}
