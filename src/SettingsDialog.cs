using UnityEngine;
using manager;

/// <summary>
/// The settings: music, sound and notifications on or off (kept by PreferenceManager), and the
/// way to the help.
/// </summary>
public class SettingsDialog : Dialog
{
	public static readonly string MUSIC = "normalsoundtrack";

	public UIToggle musicToggle;
	public UIToggle soundToggle;
	public UIToggle notificationsToggle;
	public UIButton helpBtn;
	public UIButton closeBtn;

	private GameScene gameScene;

	void Awake ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();

		// The toggles show the kept settings before their handlers are added, so setting them
		// changes nothing.
		musicToggle.value = PreferenceManager.getInstance ().GetMusic () != 0;
		soundToggle.value = PreferenceManager.getInstance ().GetSound () != 0;
		notificationsToggle.value = PreferenceManager.getInstance ().IsNotificationsEnabled ();

		EventDelegate.Add (musicToggle.onChange, MusicChanged);
		EventDelegate.Add (soundToggle.onChange, SoundChanged);
		EventDelegate.Add (notificationsToggle.onChange, NotificationsChanged);
		EventDelegate.Add (helpBtn.onClick, ShowHelp);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	public void MusicChanged ()
	{
		PreferenceManager.getInstance ().SetMusic (musicToggle.value ? 1 : 0);
		if (musicToggle.value) {
			SoundManager.getInstance ().playMusic (MUSIC, gameScene.musicSource);
		} else {
			gameScene.musicSource.Stop ();
		}
	}

	/// <summary>
	/// The tank's fish sound runs all the time, so it is muted while the sound is off; the other
	/// sounds are played only while it is on.
	/// </summary>
	public void SoundChanged ()
	{
		PreferenceManager.getInstance ().SetSound (soundToggle.value ? 1 : 0);
		gameScene.birdSoundSource.mute = !soundToggle.value;
	}

	public void NotificationsChanged ()
	{
		PreferenceManager.getInstance ().SetNotificationsEnabled (notificationsToggle.value);
		NotificationManager.getInstance ().SetNotificationsEnabled (notificationsToggle.value);
	}

	public void ShowHelp ()
	{
		Hide ();
		gameScene.helpDialog.Show ();
	}
}
