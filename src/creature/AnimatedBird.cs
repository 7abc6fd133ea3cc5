/*
 * Drives a frame-based bird sprite: it reads the foot offset and keyframe ranges from XML
 * attributes, registers keyframes with the base AnimationController and hooks end-of-range events
 * so animations loop back with an optional delay. The BirdController members mostly forward to the
 * base class. The sprite regions must be set before addKeyframe runs, because every parsed index
 * is clamped against spriteRegions.Count. birdData must be set before setName, and the swim
 * keyframes must be loaded before any jump to the swim start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using animation;
using data;
using item;
using texturePacker;
using UnityEngine;
using util;

namespace creature
{
    public class AnimatedBird : AnimationController, BirdController
    {
        /// <summary>
        /// Attribute names read from the bird and keyframe XML nodes; addKeyframe reads a
        /// keyframe's type through TAG_BIRD_ATTRIBUTE_NAME, which holds the same "name" text as
        /// TAG_KEYFRAME_ATTRIBUTE_NAME.
        /// </summary>
        public static readonly string TAG_BIRD_ATTRIBUTE_FOOT_X = "footX";
        public static readonly string TAG_BIRD_ATTRIBUTE_FOOT_Y = "footY";

        public static readonly string TAG_BIRD_ATTRIBUTE_NAME = "name";
        
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_START = "start";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_END = "end";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_NAME = "name";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_INDEX = "index";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_LOOP = "loop";
        public static readonly string TAG_KEYfRAME_ATTRIBUTE_DELAY = "delay";

        public static readonly int TYPE_AIR = 1;

        /// <summary>
        /// Evaluates to 2.
        /// </summary>
        public static readonly int TYPE_FLOOR = TYPE_AIR + 1;

        public static float WALK_SPEED = 0.2f;

        public static float FLY_SPEED_LARGE_SCREEN = 0.4f;

        public static float FLY_SPEED_NORMAL_SCREEN = 0.2f;

        /// <summary>
        /// The constructor sets this to FLY_SPEED_LARGE_SCREEN (0.4).
        /// </summary>
        public float swimSpeed { get; set; }

        /// <summary>
        /// The swim range is stored under the fly names; all six stay null until addKeyframe meets
        /// a "swim" or "eat" entry.
        /// </summary>
        public KeyFrame flyKeyFrameStart { get; set; }
        public KeyFrame flyKeyFrameLoop { get; set; }
        public KeyFrame flyKeyFrameEnd { get; set; }
        public KeyFrame eatKeyFrameStart { get; set; }
        public KeyFrame eatKeyFrameLoop { get; set; }
        public KeyFrame eatKeyFrameEnd { get; set; }

        public Vector2 footOffset { get; set; }

        public BirdData birdData { get; set; }

        /// <summary>
        /// Needs at least one sprite region, or the index throws.
        /// </summary>
        public Vector2 packedSize { get { return spriteRegions [0].packedWH; } }

        public ItemController interactingItem { get; set; }

        public GameObject birdObject { get { return this.gameObject; } }

        public Transform birdTransform { get { return this.transform; } }
        public Renderer birdSpriteRenderer { get { return spriteRenderer; } }

        public bool isFlipped { 
            get { return base.isFlipped; }
            set { base.isFlipped = value; }
        }
        /// <summary>
        /// Holds only the start frame of each random range; it is created on the first "random"
        /// entry and stays null if there is none.
        /// </summary>
        public IList<KeyFrame> randomKeyFrames { get; set; }
        public IList<string> randomAnimations { get; set; }

        public IList<AtlasRegion> spriteRegions{ get { return base.spriteRegions;} set { base.spriteRegions = value;} }

        public AnimatedBird ()
        {
            swimSpeed = FLY_SPEED_LARGE_SCREEN;
        }

        public void setName (string name)
        {
            birdData.name = name;
        }

        /// <summary>
        /// Foot position in pixels becomes world units; for example, footX 50 with pixelsToUnits
        /// 100 gives 0.5. A missing attribute makes the indexer return null, and reading .Value
        /// then throws.
        /// </summary>
        public void setOffset (XmlAttributeCollection xmlAttributes)
        {
            var offsetPoint = new Vector2 ();

            offsetPoint.x = float.Parse (xmlAttributes [TAG_BIRD_ATTRIBUTE_FOOT_X].Value);
            offsetPoint.y = float.Parse (xmlAttributes [TAG_BIRD_ATTRIBUTE_FOOT_Y].Value);

            offsetPoint.Set(offsetPoint.x / Global.pixelsToUnits, offsetPoint.y / Global.pixelsToUnits);

            footOffset = offsetPoint;
        }

        /// <summary>
        /// Each node is dispatched on its name attribute: "swim" and "eat" each get a fresh
        /// start/loop/end trio, "random" adds a pair of frames, and any other name is ignored.
        /// </summary>
        public void addKeyframe(XmlNodeList keyFrameTag) {
            string keyFrameTypeName = string.Empty;

            foreach (XmlNode keyFrameNode in keyFrameTag) {
                keyFrameTypeName = keyFrameNode.Attributes[TAG_BIRD_ATTRIBUTE_NAME].Value;

                if (keyFrameTypeName.Equals("swim")) {
                    flyKeyFrameStart = new KeyFrame();
                    flyKeyFrameLoop = new KeyFrame();
                    flyKeyFrameEnd = new KeyFrame();
                    addBasicKeyframe(keyFrameNode.Attributes, flyKeyFrameStart, flyKeyFrameEnd, flyKeyFrameLoop, "swim");
                }
                else if (keyFrameTypeName.Equals("eat")) {
                    eatKeyFrameStart = new KeyFrame();
                    eatKeyFrameLoop = new KeyFrame();
                    eatKeyFrameEnd = new KeyFrame();

                    addBasicKeyframe(keyFrameNode.Attributes, eatKeyFrameStart, eatKeyFrameEnd, eatKeyFrameLoop, "eat");
                }
                else if(keyFrameTypeName.Equals("random")) {
                    if (randomKeyFrames == null) {
                        randomKeyFrames = new List<KeyFrame>(3);
                    }

                    // For index 2, start 30 and end 40, this registers frames named "rand2" at 30
                    // and 40. The end frame carries CurFrameComplete, so reaching it jumps back to
                    // the swim start.
                    var randKeyFrameStart = new KeyFrame(
                        int.Parse(keyFrameNode.Attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value),
                        "rand" + int.Parse(keyFrameNode.Attributes[TAG_KEYFRAME_ATTRIBUTE_INDEX].Value)
                        );

                    var randKeyFrameEnd = new KeyFrame(
                        int.Parse(keyFrameNode.Attributes[TAG_KEYFRAME_ATTRIBUTE_END].Value),
                        "rand" + int.Parse(keyFrameNode.Attributes[TAG_KEYFRAME_ATTRIBUTE_INDEX].Value),
                        CurFrameComplete
                        );
                    
                    randomKeyFrames.Add(randKeyFrameStart);
                    
                    addKeyFrame(randKeyFrameStart);
                    addKeyFrame(randKeyFrameEnd);
                }
            }
        }

        public void play()  {
            base.play();
        }

        /// <summary>
        /// Needs flyKeyFrameStart to be loaded, so a random range only works once a "swim" entry
        /// has been read.
        /// </summary>
        public void CurFrameComplete (AnimationController pActor, KeyFrame pFrame)
        {
            gotoAndPlay (flyKeyFrameStart.mIndex);
        }

        /// <summary>
        /// Sorting order 2 is set after base setup so the base cannot overwrite it. Every failure
        /// here is reported.
        /// </summary>
        public override void Start() {
            try {
                base.Start();

                birdSpriteRenderer.sortingOrder = 2;
            } catch(Exception e) {
                manager.HttpClientManager.getInstance().SendLog(e);
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Update runs every frame, so the isLogSent flag limits the remote report to the first
        /// failure, while each failure is still written to the console.
        /// </summary>
        public override void Update() {
            try {
                base.Update();
            } catch(Exception e) {
                if (!isLogSent) {
                    manager.HttpClientManager.getInstance().SendLog(e);
                    isLogSent = true;
                }
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Start and end indices are clamped to spriteRegions.Count; for example, end 40 with 30
        /// regions becomes 30. The names take the form name + "start", "end" or "loop". Without a
        /// loop attribute, the end frame gets no FrameSettings and so no loop-back.
        /// </summary>
        public void addBasicKeyframe(XmlAttributeCollection attributes, 
            KeyFrame startKeyframe, KeyFrame endKeyframe, KeyFrame loopKeyframe, string name) {
            startKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value);

            if (startKeyframe.mIndex > spriteRegions.Count)
                startKeyframe.mIndex = spriteRegions.Count;
            
            startKeyframe.mFrameName = name + "start";

            endKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_END].Value);

            if (endKeyframe.mIndex > spriteRegions.Count)
                endKeyframe.mIndex = spriteRegions.Count;

            endKeyframe.mFrameName = name + "end";

            addKeyFrame(startKeyframe);
            addKeyFrame(endKeyframe);

            if (attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP] != null) {
                loopKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value);

                if (loopKeyframe.mIndex > spriteRegions.Count)
                    loopKeyframe.mIndex = spriteRegions.Count;

                loopKeyframe.mFrameName = name + "loop";

                // The two attributes are compared as text, so "05" and "5" count as different and
                // the loop frame is registered separately. When the text is equal, the start frame
                // already sits at that index.
                if (!attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value.Equals(attributes[TAG_KEYFRAME_ATTRIBUTE_START].Value))
                {
                    addKeyFrame(loopKeyframe);
                }

                loopKeyframe.mIndex = int.Parse(attributes[TAG_KEYFRAME_ATTRIBUTE_LOOP].Value);

                if (loopKeyframe.mIndex > spriteRegions.Count)
                    loopKeyframe.mIndex = spriteRegions.Count;

                loopKeyframe.mFrameName = name + "loop";

                // The end frame keeps a reference to the loop frame and the optional delay, and
                // onStartAnimation reads them when playback reaches the end.
                endKeyframe.frameSettings = new FrameSettings();
                endKeyframe.frameSettings.loopKeyFrame = loopKeyframe;

                if (attributes[TAG_KEYfRAME_ATTRIBUTE_DELAY] != null) {
                    endKeyframe.frameSettings.delayValue = float.Parse(attributes[TAG_KEYfRAME_ATTRIBUTE_DELAY].Value);
                }

                endKeyframe.startAnimation += onStartAnimation;
            }
        }

        /// <summary>
        /// When playback reaches a range's end frame, this pauses for the configured delay and then
        /// restarts at the loop frame. Frames without settings pass through unchanged.
        /// </summary>
        public void onStartAnimation (AnimationController pActor, KeyFrame listenerKeyFrame)
        {
            if(listenerKeyFrame.frameSettings!=null){
                pause (listenerKeyFrame.frameSettings.delayValue);
                gotoAndPlay (listenerKeyFrame.frameSettings.loopKeyFrame.mIndex);
            }
        }

        /// <summary>
        /// Foot x in world space: the sprite's centre, shifted to its left edge, plus footOffset.x,
        /// with the offset scaled by localScale.x so that a mirrored sprite mirrors it. For
        /// position 0, width 2 and foot 0.3, scale 1 gives -0.7 and scale -1 gives 0.7.
        /// </summary>
        public override float getX() {
			return transform.position.x + (footOffset.x - spriteRenderer.bounds.size.x / 2) * transform.localScale.x;
        }

		/// <summary>
		/// The bottom edge of the bounds plus footOffset.y; unlike getX, this is not multiplied by
		/// scale.
		/// </summary>
		public override float getY() {
            return transform.position.y - spriteRenderer.bounds.size.y / 2 + footOffset.y;
        }

        public override GlobalData GetData() {
            return birdData;
        }

        public GameObject getGameObject() {
            return birdObject;
        }

        public void stop() {
            base.stop();
        }

        public void Flip(bool isFlip) {
            base.flip(isFlip);
        }

        public void flipY(bool isFlipY) {
            base.flipY(isFlipY);
        }

        /// <summary>
        /// Swim and eat map to the start frames of their ranges. Any other name, including the
        /// random and finger names that BirdAI passes, falls through to frame 0.
        /// </summary>
        public void gotoAndPlay(string animName) {
            int frameIndex = 0;
            if (animName.Equals (BaseAnimation.ANIM_NAME_SWIM)) {
                frameIndex = flyKeyFrameStart.mIndex;
            }
            else if (animName.Equals (BaseAnimation.ANIM_NAME_EAT)) {
                frameIndex = eatKeyFrameStart.mIndex;
            }
            base.gotoAndPlay (frameIndex);
        }

        public void gotoAndPlay(int frameIndex) {
            base.gotoAndPlay (frameIndex);
        }

        public float getDeltaY() {
            return base.getDeltaY();
        }

        /// <summary>
        /// `new` hides the base method so that it can satisfy BirdController publicly.
        /// </summary>
        public new void initSettings () {
            base.initSettings ();
        }
    }
}
