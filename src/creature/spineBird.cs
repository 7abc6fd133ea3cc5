/*
 * Sets up and drives a Spine-animated bird: Init builds the skeleton through the base class, then
 * tints colour slots, counts the random and finger animations, enlarges baby bones for teenagers
 * and adds a collider shaped from the "bounds" bounding box. Slots marked to glow are kept in
 * glowDataList, and every Update shifts their hue back and forth before the base update runs. The
 * gotoAndPlay overloads pick animations by keyframe index or name. For random and finger
 * animations they attach a one-shot Complete handler that returns the bird to swimming. birdData
 * must be assigned before Init, because Init reads its scale, colours and age.
 */
using animation;
using loader;
using manager;
using Spine;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using data;
using util;
using Spine.Unity;
using item;

namespace creature
{

    public class SpineBird : SpineAnimationController, BirdController
    {
        public int randomAnimCount = 0;
        /// <summary>
        /// Set in Init when an animation name contains the finger marker; a name that also contains
        /// the random marker is counted as random instead.
        /// </summary>
        public bool haveFingerAction = false;

        private bool updateCol = false;
        public bool startGlow = false;
		private float zCoef;
		private GameScene gameScene;

        /// <summary>
        /// Slot whose bounding-box attachment Init turns into a mesh collider; without one the bird
        /// gets a box collider.
        /// </summary>
        public static readonly string boundingBoxSlotName = "bounds";

        public static readonly int TYPE_AIR = 1;
        public static readonly int TYPE_FLOOR = TYPE_AIR + 1;

        public static readonly int TYPE_GLOW = 3;
        public static readonly float glowDif = 0.005f;
        public static readonly float glowRange = 0.1f;

		public static readonly Color zColor = new Color(0.011764706f, 0.3764706f, 0.8235294f);
		public static readonly int zMaxPercent = 60;
		public static readonly int zStartPercent = 10;

        public static readonly float minSlowGlowTime = 10f;
        public static readonly float maxSlowGlowTime = 20f;
        public static readonly float minFastGlowTime = 4f;
        public static readonly float maxFastGlowTime = 8f;
        public static readonly float minGlowDif = 0.005f;
        public static readonly float maxGlowDif = 0.05f;

        public static float WALK_SPEED = 0.2f;
        public static float FLY_SPEED_LARGE_SCREEN = 0.4f;
        public static float FLY_SPEED_NORMAL_SCREEN = 0.2f;

        public IList<GlowData> glowDataList = new List<GlowData>();

		public event Action OnFingerAnimationCompleteEvent;

        /// <summary>
        /// Starts with the large-screen fly speed; swimSpeed is settable afterwards.
        /// </summary>
        public SpineBird()
        {
            swimSpeed = FLY_SPEED_LARGE_SCREEN;
        }

        /// <summary>
        /// Glow state for one slot. It is a struct, so a copy taken out of glowDataList must be
        /// written back after AddHue or the hue change is lost.
        /// </summary>
        public struct GlowData
        {
            public SlotData data;
            public HSBColor color;
            public float dif;
            public float baseHue;
            private float curHue;
            private bool up;

            public GlowData(SlotData glowData, HSBColor glowColor)
            {
                data = glowData;
                color = glowColor;

                baseHue = curHue = color.h;
                dif = glowDif;
                up = true;
            }

            /// <summary>
            /// Moves the hue by dif each call, rising until curHue reaches baseHue + 0.05 and then
            /// falling to baseHue - 0.05. With dif 0.005 that is about ten steps up, then about
            /// twenty steps down, repeating.
            /// </summary>
            public void AddHue()
            {
                if (up)
                {
                    color.h += dif;
                    curHue += dif;

                    if (curHue >= (baseHue + glowRange / 2))
                    {
                        up = false;
                    }

                    // color.h wraps into 0..1 while curHue stays unwrapped to track the swing:
                    // from base 0.98, h goes 1.005 → 0.005, yet curHue 1.005 is still below the
                    // 1.03 turning point.
                    if (color.h > 1)
                    {
                        --color.h;
                    }
                }
                else
                {
                    color.h -= dif;
                    curHue -= dif;

                    if (curHue <= (baseHue - glowRange / 2))
                    {
                        up = true;
                    }

                    if (color.h < 0)
                    {
                        ++color.h;
                    }
                }
            }
        }

        /// <summary>
        /// Must be set before Init, which reads scale, colours, coloursPlpl and age from it.
        /// </summary>
        public BirdData birdData { get; set; }
        public ItemController interactingItem { get; set; }
        public bool containsErrorsInFiles { get; set; }

		/// <summary>
		/// If the base load throws, the error is logged, containsErrorsInFiles is set and nothing
		/// else is configured: no scale, colours or collider.
		/// </summary>
		public override void Init(string path)
		{
            try
            {
                base.Init(path);
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                containsErrorsInFiles = true;
                return;
            }

            gameObject.transform.localScale = new Vector3(birdData.scale, birdData.scale, birdData.scale);

            playerAnim.AnimationName = "swim";
            List<SlotData> colorSlots = new List<SlotData>();
            bool pl = false;
            if (birdData.colours != null)
            {
                for (int i = 0; i < birdData.colours.Count; ++i)
                {
                    // coloursPlpl needs an entry at every index of colours; a value of 1 marks
                    // that colour as glowing.
                    pl = (birdData.coloursPlpl[i] == 1);

                    Color32 c;

                    // Glowing colours keep their hue but get full saturation and brightness, so
                    // the hue shift in GlowBird stays vivid.
                    if (pl)
                    {
                        HSBColor hsb = new HSBColor(Util.HexToColor(birdData.colours[i].ToString()));
                        hsb.s = hsb.b = 1;
                        c = hsb.ToColor();
                    }
                    else
                    {
                        c = Util.HexToColor(birdData.colours[i].ToString());
                    }

                    // Colour index i matches slots whose names contain "color" plus i+1, so index
                    // 0 collects slots named with "color1".
                    foreach (Slot slot in playerAnim.skeleton.Slots)
                    {
                        if (slot.Data.Name.Contains("color" + (i + 1)))
                        {
                            colorSlots.Add(slot.Data);
                        }
                    }

                    for (int j = 0; j < colorSlots.Count; ++j)
                    {
                        SlotData slotData = colorSlots[j];
                        // The tint is written into the slot's setup data. It reaches the visible
                        // slots when the setup pose is applied at the end of Init.
                        slotData.R = c.r / 255f;
                        slotData.G = c.g / 255f;
                        slotData.B = c.b / 255f;
                        slotData.A = c.a / 255f;

                        // Only glowing slots are tracked, and each keeps its own GlowData built
                        // from the final colour.
                        if (pl)
                        {
                            glowDataList.Add(new GlowData(slotData, new HSBColor(c)));
                        }
                    }
                    // Emptied so that the next colour index only recolours its own slots.
                    colorSlots.Clear();
                }
            }

            // randomAnimCount counts every animation whose name contains the random marker, and
            // gotoAndPlay(int) picks one of random1 to random<count>.
            foreach (Spine.Animation animation in playerAnim.skeleton.data.Animations)
            {
                if (animation.name.Contains(BaseAnimation.ANIM_NAME_RANDOM))
                {
                    ++randomAnimCount;
                }
                else if (animation.name.Contains(BaseAnimation.ANIM_NAME_FINGER))
                {
                    haveFingerAction = true;
                }
            }

            // Teenage birds get their "baby" bones enlarged by 1.3; SetBonesToDefaultScale puts
            // them back to 1.
            if (birdData.age == BirdData.teenage)
            {
                foreach (Bone bone in playerAnim.skeleton.Bones)
                {
                    if (bone.Data.Name.Contains("baby"))
                    {
                        bone.ScaleX = 1.3f;
                        bone.ScaleY = 1.3f;
                    }
                }
            }

			// Every skin is searched for bounding-box attachments in the "bounds" slot. Each one
			// found replaces the previous array, so the last match is the one used.
			Vector2[] boundingBoxVertices = null;
			int slotId = playerAnim.skeleton.FindSlotIndex(boundingBoxSlotName);
			foreach (var skin in playerAnim.skeleton.data.skins)
			{
				List<string> skinPartNames = new List<string>();
				skin.FindNamesForSlot(slotId, skinPartNames);
				for (int spnItr = 0; spnItr < skinPartNames.Count; spnItr++)
				{
					string currentAttachmentName = skinPartNames[spnItr];
					Attachment currentAttachment = skin.GetAttachment(slotId, currentAttachmentName);

					if (currentAttachment is BoundingBoxAttachment)
					{
						BoundingBoxAttachment boundingBoxAttachment = (BoundingBoxAttachment)currentAttachment;

						if (boundingBoxAttachment != null)
						{
							// Vertices come flattened as x,y pairs: [0,0, 2,0, 1,3] becomes the
							// three points (0,0), (2,0), (1,3).
							float[] vertices = boundingBoxAttachment.Vertices;
							int vertexCount = vertices.Length;
							int pointCount = vertexCount / 2;
							boundingBoxVertices = new Vector2[pointCount];

							int j = 0;
							for (int i = 0; i < vertexCount; i = i + 2)
							{
								boundingBoxVertices[j].x = (vertices[i]);
								boundingBoxVertices[j].y = (vertices[i + 1]);
								j++;
							}
						}
					}
				}
			}

			// The polygon is triangulated into a flat mesh at z 0 and used as a MeshCollider, so
			// hits follow the bird's outline.
			if (boundingBoxVertices != null)
			{
				Vector2[] polyPos = boundingBoxVertices;
				Triangulator tr = new Triangulator(polyPos);
				int[] indices = tr.Triangulate();

				Vector3[] positions = new Vector3[polyPos.Length];

				for (int i = 0; i < positions.Length; i++)
				{
					positions[i] = new Vector3(polyPos[i].x, polyPos[i].y, 0f);
				}

				Mesh msh = new Mesh();
				msh.vertices = positions;
				msh.triangles = indices;
				msh.RecalculateNormals();
				msh.RecalculateBounds();

                var _meshCollider = gameObject.AddComponent<MeshCollider>();
                _meshCollider.sharedMesh = msh;
                birdCollider = _meshCollider;
			}
			else
			{
                // Fallback: a box the size of the skeleton's data width and height, multiplied by
                // the data asset scale and centred on the object.
                var _boxCollider = gameObject.AddComponent<BoxCollider>();
                _boxCollider.size = new Vector2(playerAnim.skeleton.Data.Width, playerAnim.skeleton.Data.Height) * playerData.scale;
                _boxCollider.center = new Vector2(0f, 0f);
                birdCollider = _boxCollider;
			}

			// Applies the setup pose so the slot colours written above show on the skeleton.
			playerAnim.skeleton.SetSlotsToSetupPose (false);

        }

        public void EggHatch()
        {
            // Looks up GameScene on the main camera on every call and hands this bird to it.
            Camera.main.GetComponent<GameScene>().EggHatched(this);
        }

        /// <summary>
        /// Undoes the 1.3 teenage scaling that Init applies to "baby" bones.
        /// </summary>
        public void SetBonesToDefaultScale()
        {
            foreach (Bone bone in playerAnim.skeleton.Bones)
            {
                if (bone.Data.Name.Contains("baby"))
                {
                    bone.ScaleX = 1;
                    bone.ScaleY = 1;
                }
            }
        }

        public void setName(string name)
        {
            birdData.name = name;
        }

        void Start()
        {
            try
            {
                base.Start();

                // Eggs are drawn at sorting order 3 and other ages at 2; birdData may still be
                // null here, which gives 2.
                if (birdSpriteRenderer != null)
                {
                    if (birdData != null && birdData.age == BirdData.egg)
                    {
                        birdSpriteRenderer.sortingOrder = 3;
                    }
                    else
                    {
                        birdSpriteRenderer.sortingOrder = 2;
                    }
                }
                // Cached for later use; it must sit on the main camera for this lookup to find it.
                gameScene = Camera.main.GetComponent<GameScene>();
            }
            catch (Exception e)
            {
                HttpClientManager.getInstance().SendLog(e);

                Debug.LogException(e);
            }
        }

        void Update()
        {
            try
            {
                // Glow colours are updated before the base update, so the slot colours applied in
                // GlowBird are in place when the base class advances the animation.
                GlowBird();

                base.Update();
            }
            catch (Exception e)
            {
                // isLogSent limits the remote report to the first failure; later failures are only
                // logged locally, once per frame while they repeat.
                if (!isLogSent)
                {
                    HttpClientManager.getInstance().SendLog(e);
                    isLogSent = true;
                }
                Debug.LogException(e);
            }
        }

        public void GlowBird()
        {
            // Each glowing slot advances one hue step per frame. The struct copy is stored back
            // into the list before the slot data gets the new colour.
            for (int i = 0; i < glowDataList.Count; ++i)
            {
                GlowData glowData = glowDataList[i];

                SlotData glowSlotData = glowData.data;

                glowData.AddHue();

                Color32 nextColor = glowData.color.ToColor();

                glowDataList[i] = glowData;

                glowSlotData.R = nextColor.r / 255f;
                glowSlotData.G = nextColor.g / 255f;
                glowSlotData.B = nextColor.b / 255f;
                glowSlotData.A = nextColor.a / 255f;
            }

            if (playerAnim != null)
            {
                // Pushes the updated slot-data colours onto the live skeleton slots.
                playerAnim.skeleton.SetSlotsToSetupPose(true);
            }
        }

        #region implemented abstract members of BirdController

        public data.GlobalData GetData()
        {
            // Exposes birdData through the interface's GlobalData type.
            return birdData;
        }

        #endregion

        #region implemented abstract members of AnimationController

        /// <summary>
        /// gotoAndPlay(int) reads flyKeyFrameStart and eatKeyFrameStart, so those two must be
        /// assigned before it is called.
        /// </summary>
        public animation.AnimationController.KeyFrame walkKeyFrameStart { get; set; }

        public animation.AnimationController.KeyFrame walkKeyFrameLoop { get; set; }

        public animation.AnimationController.KeyFrame walkKeyFrameEnd { get; set; }

        public animation.AnimationController.KeyFrame fingerKeyFrameStart { get; set; }

        public animation.AnimationController.KeyFrame fingerKeyFrameLoop { get; set; }

        public animation.AnimationController.KeyFrame fingerKeyFrameEnd { get; set; }

        public animation.AnimationController.KeyFrame flyKeyFrameStart { get; set; }

        public animation.AnimationController.KeyFrame flyKeyFrameLoop { get; set; }

        public animation.AnimationController.KeyFrame flyKeyFrameEnd { get; set; }

        public animation.AnimationController.KeyFrame standKeyFrameStart { get; set; }

        public animation.AnimationController.KeyFrame standKeyFrameLoop { get; set; }

        public animation.AnimationController.KeyFrame standKeyFrameEnd { get; set; }

        public animation.AnimationController.KeyFrame eatKeyFrameStart { get; set; }

        public animation.AnimationController.KeyFrame eatKeyFrameLoop { get; set; }

        public animation.AnimationController.KeyFrame eatKeyFrameEnd { get; set; }

        public Vector2 footOffset { get; set; }

        public Vector2 packedSize
        {
            get
            {
                // Always zero for this Spine bird.
                return Vector2.zero;
            }
        }

        public float swimSpeed { get; set; }

        public IList<texturePacker.AtlasRegion> spriteRegions { get; set; }

        public UnityEngine.GameObject birdObject
        {
            get
            {
                return gameObject;
            }
        }

        public Renderer birdSpriteRenderer
        {
            // Does a GetComponent lookup on every access rather than caching the renderer.
            get
            {
                return GetComponent<Renderer>();
            }
        }

        public UnityEngine.Transform birdTransform
        {
            get
            {
                return transform;
            }
        }

        public IList<animation.AnimationController.KeyFrame> randomKeyFrames { get; set; }

        /// <summary>
        /// This bird does nothing when the interface calls these members.
        /// </summary>
        public void setOffset(System.Xml.XmlAttributeCollection xmlAttributes)
        {
        }

        public void addKeyframe(System.Xml.XmlNodeList keyFrameTag)
        {
        }

        public void CurFrameComplete(animation.AnimationController pActor, animation.AnimationController.KeyFrame pFrame)
        {
        }

        public void addBasicKeyframe(System.Xml.XmlAttributeCollection attributes, animation.AnimationController.KeyFrame startKeyframe, animation.AnimationController.KeyFrame endKeyframe, animation.AnimationController.KeyFrame loopKeyframe, string name)
        {
        }

        public void onStartAnimation(animation.AnimationController pActor, animation.AnimationController.KeyFrame listenerKeyFrame)
        {
        }

        public void AnimateWalk()
        {
        }

        public void AnimateStand()
        {
        }

        public void AnimateFinger()
        {
        }

        public void OnCompletedFirstMove()
        {
        }

        public void OnCompletedSecondMove()
        {
        }

        public float getX()
        {
            // Reads the transform's world position, not a local or screen position.
            return birdTransform.position.x;
        }

        public float getY()
        {
            return birdTransform.position.y;
        }

        public UnityEngine.GameObject getGameObject()
        {
            return birdObject;
        }

        public void play()
        {
        }

        public void stop()
        {
        }

        public void flip(bool isFlip)
        {
            // Delegates to the base class Flip.
            Flip(isFlip);
        }

        public void flipY(bool isFlipY)
        {
            base.flipY(isFlipY);
        }

        /// <summary>
        /// The fly-start frame plays swim and the eat-start frame eat; any other frame plays a
        /// random animation, or swim when the bird has none.
        /// </summary>
        public void gotoAndPlay(int frameIndex)
        {
            if (frameIndex == flyKeyFrameStart.mIndex)
            {
                gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
            }
            else if (frameIndex == eatKeyFrameStart.mIndex)
            {
                gotoAndPlay(BaseAnimation.ANIM_NAME_EAT);
            }
            else if (randomAnimCount != 0)
            {
                // The int overload of Random.Range excludes its upper bound, so with a count of 3
                // the result is random1, random2 or random3.
                gotoAndPlay(BaseAnimation.ANIM_NAME_RANDOM + UnityEngine.Random.Range(1, randomAnimCount + 1));
            }
            else
            {
                gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
            }
        }

        public void gotoAndPlay(string animName)
        {
            // Random and finger animations get a Complete handler that removes itself after its
            // first call. A bird left in such an animation therefore returns to swimming once,
            // when the animation finishes.
            base.gotoAndPlay(animName);
            if (animName.Contains(BaseAnimation.ANIM_NAME_RANDOM))
            {
                playerAnim.state.Complete += OnRandomAnimComplete;
            }
            else if (animName.Equals(BaseAnimation.ANIM_NAME_FINGER))
            {
                playerAnim.state.Complete += OnFingerActionComplete;
            }
        }

        public void gotoAndPlay(string anim, float timeScale)
        {
            base.gotoAndPlay(anim, timeScale);
        }

        void OnRandomAnimComplete(AnimationState state, int trackIndex, int loopCount)
        {
            // Swim is restored only if a random animation is still current, so an animation
            // started in the meantime is not overridden.
            if (playerAnim.AnimationName.Contains(BaseAnimation.ANIM_NAME_RANDOM))
            {
                gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
            }
            playerAnim.state.Complete -= OnRandomAnimComplete;
        }

        /// <summary>
        /// Requires a FishAI component on the same object. It re-enables actions and switches its
        /// bird back to swim, but only if the finger animation is still current.
        /// </summary>
        void OnFingerActionComplete(AnimationState state, int trackIndex, int loopCount)
        {
            if (playerAnim.AnimationName.Equals(BaseAnimation.ANIM_NAME_FINGER))
            {
                gameObject.GetComponent<FishAI>().canDoAction = true;
                gameObject.GetComponent<FishAI>().spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
            }
            // Listeners are notified on every finger completion, including when another animation
            // has already replaced the finger one.
            if (OnFingerAnimationCompleteEvent != null)
            {
                OnFingerAnimationCompleteEvent();
            }
            playerAnim.state.Complete -= OnFingerActionComplete;
        }

        public float getDeltaY()
        {
            // Always zero for this bird.
            return 0f;
        }

        public void initSettings()
        {
        }

        public bool startWalkAnimAfterEat { get; set; }

        /// <summary>
        /// Assigned in Init to either the mesh collider from the bounding box or the fallback box
        /// collider.
        /// </summary>
        public UnityEngine.Collider birdCollider;

        #endregion
    }
}
