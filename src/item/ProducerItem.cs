/*
 * Runs an item as a producer with three animation phases (produce, open, close) on one frame
 * sequence, and lets the owner claim its output. initItemSettings maps each phase to frame indices
 * and registers its start and end keyframes. It also hooks each end frame that has a loop so
 * playback jumps back to the loop frame. It then opens the item if it is unexpired and nothing is
 * pending, or stops it if expired. Interact claims a ready item: it plays produce, sets claimTime
 * locally and sends a ClaimPearl request. Update reopens the item once claimTime is back at 0
 * while it is closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using data;
using util;
using manager;
using GameCenter;
using animation;

namespace item
{
    public class ProducerItem : ItemController
    {
        /// <summary>
        /// Suffixes joined to a phase name to form keys in keyFramesAttributes, such as "open" +
        /// "loop".
        /// </summary>
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_START = "start";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_END = "end";
        public static readonly string TAG_KEYFRAME_ATTRIBUTE_LOOP = "loop";
        protected KeyFrame produceKeyFrameStart;
        protected KeyFrame produceKeyFrameLoop;
        protected KeyFrame produceKeyFrameEnd;
        protected KeyFrame openKeyFrameStart;
        protected KeyFrame openKeyFrameLoop;
        protected KeyFrame openKeyFrameEnd;
        protected KeyFrame closeKeyFrameStart;
        protected KeyFrame closeKeyFrameLoop;
        protected KeyFrame closeKeyFrameEnd;
        /// <summary>
        /// Plays at 18 frames per second.
        /// </summary>
        private const float FRAME_SECONDS = 1.0f / 18;

        /// <summary>
        /// Maps phase name plus suffix to a frame index. A loop value of -1 means that phase has no
        /// loop.
        /// </summary>
        protected IDictionary<string, int> keyFramesAttributes = new Dictionary<string, int>();

        public ProducerItem ()
        {
        }

        /// <summary>
        /// Records that the open animation has been started, so Update does not restart it on every
        /// frame.
        /// </summary>
        private bool IsOpen{ get; set; }

        public override void initItemSettings ()
        {
            base.initItemSettings ();
            // Frame ranges are produce 0-19, open 21-41 and close 42-50. Dictionary.Add throws on
            // a repeated key, so initItemSettings can run only once per instance.
            keyFramesAttributes.Add ("producestart", 0);
            keyFramesAttributes.Add ("produceend", 19);
            keyFramesAttributes.Add ("produceloop", 0);
            keyFramesAttributes.Add ("openstart", 21);
            keyFramesAttributes.Add ("openend", 41);
            keyFramesAttributes.Add ("openloop", 29);
            keyFramesAttributes.Add ("closestart", 42);
            keyFramesAttributes.Add ("closeend", 50);
            keyFramesAttributes.Add ("closeloop", -1);

            // closeKeyFrameLoop is not created: closeloop is -1, so addBasicKeyframe never touches
            // the null passed for it.
            produceKeyFrameStart = new KeyFrame (0, String.Empty, null, null);
            produceKeyFrameLoop = new KeyFrame (0, String.Empty, null, null);
            produceKeyFrameEnd = new KeyFrame (0, String.Empty, null, null);
            openKeyFrameStart = new KeyFrame (0, String.Empty, null, null);
            openKeyFrameLoop = new KeyFrame (0, String.Empty, null, null);
            openKeyFrameEnd = new KeyFrame (0, String.Empty, null, null);
            closeKeyFrameStart = new KeyFrame (0, String.Empty, null, null);
            closeKeyFrameEnd = new KeyFrame (0, String.Empty, null, null);

            addBasicKeyframe (produceKeyFrameStart, produceKeyFrameEnd, produceKeyFrameLoop, "produce");
            addBasicKeyframe (openKeyFrameStart, openKeyFrameEnd, openKeyFrameLoop, "open");
            addBasicKeyframe (closeKeyFrameStart, closeKeyFrameEnd, null, "close");
            SetAnimationRateInSeconds(FRAME_SECONDS);
            // If expireTime is above 0 and claimTime is 0, the open animation starts from frame
            // 21. If claimTime is above 0, neither branch runs and the animation is left as the
            // base set it. If expireTime is 0 or less, playback stops.
            if (itemData.expireTime > 0) {
                if (itemData.claimTime == 0) {
                    gotoAndPlay (openKeyFrameStart.mIndex);
                    IsOpen = true;
                }
            } else {
                stop ();
            }
        }

        /// <summary>
        /// Looks up the start and end indices under name+"start" and name+"end" and registers both
        /// frames. If the loop index is not -1, reaching the end frame jumps back to the loop
        /// index. For "open", frame 41 jumps to 29, so frames 29-41 repeat. For "produce", frame 19
        /// jumps to 0.
        /// </summary>
        protected void addBasicKeyframe (KeyFrame startKeyframe, KeyFrame endKeyframe, KeyFrame loopKeyframe, string name)
        {
            startKeyframe.mFrameName = name + "start";
            startKeyframe.mIndex = keyFramesAttributes [startKeyframe.mFrameName];
            endKeyframe.mFrameName = name + "end";
            endKeyframe.mIndex = keyFramesAttributes [endKeyframe.mFrameName];
            addKeyFrame (startKeyframe);
            addKeyFrame (endKeyframe);
            if (keyFramesAttributes [name + TAG_KEYFRAME_ATTRIBUTE_LOOP] != -1) {
                loopKeyframe.mFrameName = name + "loop";
                loopKeyframe.mIndex = keyFramesAttributes [loopKeyframe.mFrameName];
                // A loop keyframe equal to the start index is not added again. For produce both
                // are 0, so the jump lands on the start frame that is already registered.
                if (!keyFramesAttributes [name + TAG_KEYFRAME_ATTRIBUTE_LOOP].Equals (keyFramesAttributes [name + TAG_KEYFRAME_ATTRIBUTE_START])) {
                    addKeyFrame (loopKeyframe);
                }
                // The delegate captures loopKeyframe, so later changes to that object's mIndex
                // would change the jump target.
                endKeyframe.startAnimation += delegate(AnimationController pActor, KeyFrame pFrame) {
                    gotoAndPlay (loopKeyframe.mIndex);
                };
            }
        }

        public override void Interact ()
        {
            // Claiming works only in the user's own view mode; other modes ignore taps.
            if (Global.currentViewMode == Global.ViewMode.viewModeUser) {
                // An expireTime of 0 means the box has expired, so only a toast is shown.
                if (itemData.expireTime == 0) {
                    Util.ShowToastMassage ("Your Magic Box has expired. Buy a new one!", Color.white, Constants.TOAST_TIME);
                } else if (itemData.claimTime > 0) {
                    DialogManager.GetInstance ().ShowProducerItemDialog (this);
                } else {
                    // Clearing IsOpen before claimTime is set lets Update reopen the box only when
                    // claimTime returns to 0. If oysterProduceTime is 0, it reopens on the next
                    // frame.
                    IsOpen = false;
                    ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_CLAIM_PEARL, gameObject, true);
                    gotoAndPlay (produceKeyFrameStart.mIndex);
                    // claimTime is set locally before the server call; the request object has no
                    // callbacks attached here.
                    itemData.claimTime = DataManager.GetInstanse ().userData.configData.oysterProduceTime;
                    HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
                    HttpClientManager.getInstance ().ClaimPearl (itemData.userItemId, requestObject);
                }

            }
        }

        public override void Start ()
        {
            base.Start ();
        }

        public override void Update ()
        {
            base.Update ();
            // Requires all three conditions: unexpired, closed, and nothing pending. Reopening
            // also hides any producer dialog left open.
            if (itemData.expireTime > 0 && !IsOpen && itemData.claimTime == 0) {
                gotoAndPlay (openKeyFrameStart.mIndex);
                IsOpen = true;
                DialogManager.GetInstance ().HideProducerItemDialog ();
            }
        }
    }
}
