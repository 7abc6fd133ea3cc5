using System.Collections.Generic;
using UnityEngine;
using manager;

/// <summary>
/// Plays the game's sounds and music through the AudioSource each caller hands over, with clips
/// loaded once from Resources/Sounds by name, as the player's sound and music settings allow.
/// </summary>
public class SoundManager
{
	private static SoundManager instance;

	private IDictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	private SoundManager()
	{
	}

	public static SoundManager getInstance()
	{
		if (instance == null)
		{
			instance = new SoundManager();
		}
		return instance;
	}

	public static void ClearInstance()
	{
		instance = null;
	}

	/// <summary>
	/// Sounds always play, muted while sound is off, so a looping one (the fish in the tank) is
	/// heard again as soon as the player turns sound back on.
	/// </summary>
	public void playSound(string name, AudioSource source)
	{
		source.mute = PreferenceManager.getInstance().GetSound() == 0;
		Play(name, source);
	}

	/// <summary>
	/// Music plays only while it is on in the settings.
	/// </summary>
	public void playMusic(string name, AudioSource source)
	{
		if (PreferenceManager.getInstance().GetMusic() == 0)
		{
			source.Stop();
			return;
		}
		Play(name, source);
	}

	private void Play(string name, AudioSource source)
	{
		AudioClip clip;
		if (!clips.TryGetValue(name, out clip))
		{
			clip = Resources.Load<AudioClip>("Sounds/" + name);
			clips.Add(name, clip);
		}
		source.clip = clip;
		source.Play();
	}
}
