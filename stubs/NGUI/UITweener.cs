// Stand-in for NGUI's tween components (UITweener, TweenPosition, TweenScale): while enabled they move from `from` to `to`
// (or back) over `duration` after `delay`, then disable themselves.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay, duration = 1f;
	float factor, wait = -1f;
	int direction = 1;

	protected abstract void Sample(float f);

	void OnEnable() { wait = delay; }

	void Update()
	{
		if (wait > 0f) { wait -= Time.deltaTime; return; }
		factor = Mathf.Clamp01(factor + direction * (duration > 0f ? Time.deltaTime / duration : 1f));
		Sample(factor);
		if (factor == (direction > 0 ? 1f : 0f))
			enabled = false;
	}

	public void Play(bool forward)
	{
		direction = forward ? 1 : -1;
		wait = delay;
		enabled = true;
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	// Back to the start of the current direction, shown at once.
	public void ResetToBeginning()
	{
		factor = direction > 0 ? 0f : 1f;
		wait = delay;
		Sample(factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	bool set;
	// A tween added to an object starts and ends where the object is, until from and to are set.
	void Awake() { if (!set) { from = to = transform.localPosition; set = true; } }
	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	bool set;
	void Awake() { if (!set) { from = to = transform.localScale; set = true; } }
	protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}
