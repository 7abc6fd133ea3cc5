/*
 * Wraps a Spine SkeletonAnimation that Init builds at run time from a folder holding
 * skeleton.atlas.txt, skeleton.png and skeleton.json, and adds playback flags, a pause timer,
 * mirroring and touch state around it. Init must run before gotoAndPlay or gotoAndStop, since both
 * use playerAnim. Update only counts down pauses and wraps frameTimeCounter; the Spine component
 * does the animating.
 */
namespace animation
{
	using UnityEngine;
	using Spine.Unity;
	using Spine;
	using Spine.Unity.Modules;
	using texturePacker;
	using creature;
	using loader;
	using data;

    public class SpineAnimationController : BaseAnimation
	{
		public static readonly int BACKGROUND_WIDTH = 1920;
		public static readonly int BACKGROUND_HEIGHT = 1080;
		public static float FRAMES_PER_SECOND = 0.01F;
		public AtlasAsset atlasData;
		public SkeletonDataAsset playerData;
		public SkeletonAnimation playerAnim;
		protected float secondsPerFrame = 0.04F;
		protected float frameTimeCounter = 0.0F;
		protected bool isLogSent;
		public BirdData birdData;

		public bool isAnimPlay { get; set; }

		public bool isFlipped { get; set; }

		public float pauseSeconds { get; set; }

		public bool IsTouchDown { get; set; }

		public virtual void OnTouchDown()
		{
			IsTouchDown = true;
		}

		public virtual void OnTouchDrag()
		{

		}

		public virtual void OnTouchUp()
		{
			IsTouchDown = false;
		}

        public void initSettings()
		{
			isFlipped = false;
			BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
			// The collider starts at zero size, so it catches no touches until something resizes
			// it.
			collider.size = Vector2.zero;
		}

		public override GlobalData GetData()
		{
			// The SpineBird's data is read once and cached in birdData.
			if (birdData == null)
			{
				birdData = gameObject.GetComponent<SpineBird>().birdData;
			}
			return birdData;
		}

		public virtual float getX()
		{
			return transform.position.x;
		}

		public virtual float getY()
		{
			return transform.position.y;
		}

		public float getDeltaY(AtlasRegion region)
		{
			// With an original height of 100, offset y of 10, packed height of 80 and y scale of
			// 0.5, the result is (100 - 10 - 80) * 0.5 = 5.
			return (region.originalWH.y - region.offset.y - region.packedWH.y) * transform.localScale.y;
		}

		public virtual void Start()
		{

		}

		public virtual void Update()
		{
			if (isAnimPlay)
			{
				if (pauseSeconds > 0)
				{
					pauseSeconds -= Time.deltaTime;
					return;
				}
				else
				{
					pauseSeconds = 0;
				}
				frameTimeCounter += Time.deltaTime;
				if (frameTimeCounter > secondsPerFrame)
				{
					frameTimeCounter = 0;
				}
			}
		}

		public virtual void Flip(bool isFlip)
		{
			// Only a change of state mirrors, so calling Flip(true) twice leaves the object
			// flipped once.
			if (isFlip == isFlipped)
			{
				return;
			}
			isFlipped = isFlip;
			Vector3 scale = transform.localScale;
			scale.x *= -1;
			transform.localScale = scale;
		}

		/// <summary>
		/// Turns the object upside down (true) or upright (false).
		/// </summary>
		public void flipY(bool isFlip)
		{
			Vector3 scale = transform.localScale;
			// Taking the absolute value makes repeated calls give the same result, unlike the sign
			// toggle in Flip.
			scale.y = isFlip ? -Mathf.Abs (scale.y) : Mathf.Abs (scale.y);
			transform.localScale = scale;
		}

		public void gotoAndStop()
		{
			playerAnim.AnimationName = "random";
			isAnimPlay = false;
		}

		public void gotoAndPlay(string animName)
		{
			playerAnim.AnimationName = animName;
			isAnimPlay = true;
		}

		public void gotoAndPlay(string animName, float timeScale)
		{
			// Track 0 loops the animation; a timeScale of 2 plays it at twice normal speed.
			TrackEntry entry = playerAnim.state.SetAnimation(0, animName, true);
			entry.timeScale = timeScale;
			isAnimPlay = true;
		}

		public void play()
		{
			isAnimPlay = true;
		}

		public void stop()
		{
			isAnimPlay = false;
		}

		public void pause(float seconsds)
		{
			pauseSeconds = seconsds;
		}

		public void SetAnimationRateInSeconds(float animationRateInSeconds)
		{
			secondsPerFrame = animationRateInSeconds;
		}

		public virtual void Init(string path)
		{
			atlasData = ScriptableObject.CreateInstance<AtlasAsset>();
			playerData = ScriptableObject.CreateInstance<SkeletonDataAsset>();
			atlasData.atlasFile = new MyTextAsset();
			atlasData.atlasFile.text = System.IO.File.ReadAllText(path + "/skeleton.atlas.txt");
			atlasData.atlasFile.bytes = System.IO.File.ReadAllBytes(path + "/skeleton.atlas.txt");
			atlasData.atlasFile.name = "skeleton.atlas";
			atlasData.materials = DataLoader.getInstance().GetMaterialByTexturePath(path + "/skeleton.png", false);
			playerData.atlasAssets = new AtlasAsset[1];
			playerData.atlasAssets[0] = atlasData;
			playerData.skeletonJSON = new MyTextAsset();
			playerData.skeletonJSON.text = System.IO.File.ReadAllText(path + "/skeleton.json");
			playerData.skeletonJSON.bytes = System.IO.File.ReadAllBytes(path + "/skeleton.json");
			playerData.skeletonJSON.name = "skeleton";
			playerAnim = gameObject.AddComponent<SkeletonAnimation>();
			playerAnim.skeletonDataAsset = playerData;
			// Resetting the atlas and then the skeleton data makes them rebuild from the files
			// just assigned, and the new AnimationState is built from that data.
			playerAnim.skeletonDataAsset.atlasAssets[0].Reset();
			playerAnim.skeletonDataAsset.Reset();
			playerAnim.state = new Spine.AnimationState(playerAnim.skeletonDataAsset.GetAnimationStateData());
			playerAnim.calculateNormals = true;
			playerAnim.loop = true;
			playerAnim.Reset();
			// SetMix reads playerAnim.skeleton, so it must follow the Reset above.
			SetMix();
		}

		private void SetMix()
		{
			Spine.ExposedList<Spine.Animation> animations = playerAnim.skeleton.data.Animations;
			float mixDuration = 0.3f;
			// Each unordered pair gets a 0.3 second mix in both directions; with 4 animations that
			// is 6 pairs and 12 mixes.
			for (int fromAnimIndex = 0; fromAnimIndex < animations.Items.Length - 1; fromAnimIndex++)
			{
				Spine.Animation fromAnimation = animations.Items[fromAnimIndex];
				for (int toAnimIndex = fromAnimIndex + 1; toAnimIndex < animations.Items.Length; toAnimIndex++)
				{
					Spine.Animation toAnimation = animations.Items[toAnimIndex];

					playerAnim.skeletonDataAsset.GetAnimationStateData().SetMix(fromAnimation.Name, toAnimation.Name, mixDuration);
					playerAnim.skeletonDataAsset.GetAnimationStateData().SetMix(toAnimation.Name, fromAnimation.Name, mixDuration);
				}
			}
		}
	}
}
