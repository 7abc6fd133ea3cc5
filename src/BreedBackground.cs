/*
 * Shows a breeding backdrop that fades in and out, then removes itself. It runs as a chain of
 * iTween callbacks: Start, then Show, Wait, Hide and DeleteObject. Each step names the next one by
 * string, so renaming a method breaks the chain. While the backdrop is up, the "crossbreed" music
 * plays and bird sounds are muted when the sound preference is nonzero. DeleteObject undoes both
 * before destroying the object.
 */
using UnityEngine;
using manager;

public class BreedBackground : MonoBehaviour {
	
	GameScene gameScene;
	
	public ParticleSystem pc;
	
	float waitingTime;
	
	/// <summary>
	/// Fade duration in seconds, used for both the fade-in and the fade-out.
	/// </summary>
	float delta = 1f;
	
	void Start () {
		
		gameScene = Camera.main.GetComponent<GameScene>();
		
		SoundManager.getInstance().playMusic("crossbreed", gameScene.musicSource);
		if (PreferenceManager.getInstance().GetSound() != 0) {
			gameScene.birdSoundSource.mute = true;
		}
		
		// Example: startLifetime 4, duration 5 and delta 1 give 2 + 5 - 2 - 1 = 4 seconds. Adding
		// both fades, the backdrop stays up for startLifetime/2 + duration - 1 seconds in total.
		waitingTime = pc.startLifetime / 2 + pc.duration - 2 * delta - 1;
		
		// A zero-time fade hides the object at once, so Show always starts from transparent.
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 0f, "onComplete", "Show"));
	}
	
	void Show () {
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", (delta), "onComplete", "Wait"));
	}
	
	void Wait () {
		Invoke("Hide", waitingTime);
	}
	
	void Hide () {
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", delta, "onComplete", "DeleteObject"));
	}
	
	void DeleteObject () {
		SoundManager.getInstance().playMusic("normalsoundtrack", gameScene.musicSource);
		if (PreferenceManager.getInstance().GetSound() != 0) {
			gameScene.birdSoundSource.mute = false;
		}
		Destroy(gameObject);
	}
	
}
