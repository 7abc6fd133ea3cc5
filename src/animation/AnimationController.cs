namespace animation
{
	using System.Collections.Generic;
	using UnityEngine;
	using texturePacker;

	/// <summary>
	/// Frame animation of atlas regions on a SpriteRenderer: one frame per interval, wrapping to
	/// frame 0 after the last one. A keyframe's startAnimation listeners run whenever playback
	/// reaches its frame index.
	/// </summary>
	public abstract class AnimationController : BaseAnimation
	{
		public delegate void KeyFrameListener (AnimationController pActor, KeyFrame pFrame);

		/// <summary>
		/// A named frame index; listeners run when playback reaches it.
		/// </summary>
		public class KeyFrame
		{
			public int mIndex;
			public string mFrameName;
			public KeyFrameListener startAnimation;
			public FrameSettings frameSettings;

			public KeyFrame () : this (0, string.Empty)
			{
			}

			public KeyFrame (int index, string frameName, KeyFrameListener listener = null, FrameSettings settings = null)
			{
				mIndex = index;
				mFrameName = frameName;
				startAnimation = listener;
				frameSettings = settings;
			}
		}

		/// <summary>
		/// What an end keyframe does: go back to loopKeyFrame after delayValue seconds.
		/// </summary>
		public class FrameSettings
		{
			public KeyFrame loopKeyFrame;
			public float delayValue;
		}

		public IList<AtlasRegion> spriteRegions { get; set; }
		public SpriteRenderer spriteRenderer;
		public AtlasRegion curRegion;
		public int curFrameIndex;
		public bool isFlipped { get; set; }
		public bool isAnimPlay { get; set; }
		public float pauseSeconds { get; set; }

		/// <summary>
		/// Seconds each frame stays on screen.
		/// </summary>
		protected float secondsPerFrame = 0.04F;
		protected float frameTimeCounter = 0.0F;
		protected bool isLogSent;

		private List<KeyFrame> keyFrames = new List<KeyFrame> ();

		/// <summary>
		/// Shows the first frame on the object's SpriteRenderer and gives the object a touch
		/// collider of the frame's size; spriteRegions must be set first.
		/// </summary>
		public void initSettings ()
		{
			if (spriteRenderer == null) {
				spriteRenderer = GetComponent<SpriteRenderer> ();
			}
			if (spriteRenderer == null) {
				spriteRenderer = gameObject.AddComponent<SpriteRenderer> ();
			}
			curFrameIndex = 0;
			setCurRegion ();
			BoxCollider2D boxCollider = GetComponent<BoxCollider2D> ();
			if (boxCollider == null) {
				boxCollider = gameObject.AddComponent<BoxCollider2D> ();
			}
			if (curRegion != null && curRegion.sprite != null) {
				boxCollider.size = curRegion.sprite.bounds.size;
			}
		}

		public void addKeyFrame (KeyFrame keyFrame)
		{
			keyFrames.Add (keyFrame);
		}

		/// <summary>
		/// Shows frame curFrameIndex (kept within the frames there are).
		/// </summary>
		public void setCurRegion ()
		{
			if (spriteRegions == null || spriteRegions.Count == 0) {
				return;
			}
			curFrameIndex = Mathf.Max (0, Mathf.Min (curFrameIndex, spriteRegions.Count - 1));
			curRegion = spriteRegions [curFrameIndex];
			if (spriteRenderer != null) {
				spriteRenderer.sprite = curRegion.sprite;
			}
		}

		public virtual void Start ()
		{
		}

		public virtual void Update ()
		{
			if (!isAnimPlay || spriteRegions == null || spriteRegions.Count < 2) {
				return;
			}
			if (pauseSeconds > 0) {
				pauseSeconds -= Time.deltaTime;
				return;
			}
			pauseSeconds = 0;
			frameTimeCounter += Time.deltaTime;
			if (frameTimeCounter < secondsPerFrame) {
				return;
			}
			frameTimeCounter = 0;
			curFrameIndex = (curFrameIndex + 1) % spriteRegions.Count;
			setCurRegion ();
			int shownIndex = curFrameIndex;
			// A listener may jump elsewhere; the other keyframes of the frame shown still run.
			foreach (KeyFrame keyFrame in keyFrames.ToArray ()) {
				if (keyFrame.mIndex == shownIndex && keyFrame.startAnimation != null) {
					keyFrame.startAnimation (this, keyFrame);
				}
			}
		}

		public void play ()
		{
			isAnimPlay = true;
		}

		public void stop ()
		{
			isAnimPlay = false;
		}

		/// <summary>
		/// Holds the current frame for the given seconds, then plays on.
		/// </summary>
		public void pause (float seconds)
		{
			pauseSeconds = seconds;
		}

		public void gotoAndPlay (int frameIndex)
		{
			curFrameIndex = frameIndex;
			frameTimeCounter = 0;
			setCurRegion ();
			isAnimPlay = true;
		}

		public void gotoAndStop (int frameIndex)
		{
			curFrameIndex = frameIndex;
			setCurRegion ();
			isAnimPlay = false;
		}

		public void SetAnimationRateInSeconds (float animationRateInSeconds)
		{
			secondsPerFrame = animationRateInSeconds;
		}

		/// <summary>
		/// Mirrors the object horizontally (true) or shows it as drawn (false), by the sign of its
		/// x scale, so a scale already mirrored by the caller stays mirrored.
		/// </summary>
		public virtual void flip (bool isFlip)
		{
			isFlipped = isFlip;
			Vector3 scale = transform.localScale;
			scale.x = isFlip ? -Mathf.Abs (scale.x) : Mathf.Abs (scale.x);
			transform.localScale = scale;
		}

		/// <summary>
		/// Turns the object upside down (true) or upright (false).
		/// </summary>
		public void flipY (bool isFlipY)
		{
			Vector3 scale = transform.localScale;
			scale.y = isFlipY ? -Mathf.Abs (scale.y) : Mathf.Abs (scale.y);
			transform.localScale = scale;
		}

		/// <summary>
		/// Height of the transparent strip trimmed off the top of the current frame, in world
		/// units at the object's scale.
		/// </summary>
		public float getDeltaY ()
		{
			if (curRegion == null) {
				return 0f;
			}
			return (curRegion.originalWH.y - curRegion.offset.y - curRegion.packedWH.y) * transform.localScale.y;
		}

		/// <summary>
		/// Left edge of the frame shown, in world units.
		/// </summary>
		public virtual float getX ()
		{
			return spriteRenderer == null ? transform.position.x : spriteRenderer.bounds.center.x - Mathf.Abs (spriteRenderer.bounds.extents.x);
		}

		/// <summary>
		/// Bottom edge of the frame shown, in world units.
		/// </summary>
		public virtual float getY ()
		{
			return spriteRenderer == null ? transform.position.y : spriteRenderer.bounds.center.y - Mathf.Abs (spriteRenderer.bounds.extents.y);
		}
	}
}
