using System.Collections.Generic;
using UnityEngine;
using manager;

/// <summary>
/// Plays the game's sounds and music through the AudioSource each caller hands over, with clips
/// loaded once from Resources/Sounds by name. Nothing plays while the player has turned sound
/// (or music) off in the settings.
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

	public void playSound(string name, AudioSource source)
	{
		Play(name, source, PreferenceManager.getInstance().GetSound() != 0);
	}

	public void playMusic(string name, AudioSource source)
	{
		Play(name, source, PreferenceManager.getInstance().GetMusic() != 0);
	}

	private void Play(string name, AudioSource source, bool enabled)
	{
		if (source == null)
		{
			return;
		}
		if (!enabled)
		{
			source.Stop();
			return;
		}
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
