/*
 * Models a feeder whose fill level, kept in itemData.currentFullness, chooses one of its sprite
 * frames. Interact refills it to maxFullness when the player has enough coins. It prices the
 * missing amount and sets experience in proportion to how empty the feeder was, with separate
 * rates for user and friend views. ChangeState drains FishAI.EAT_VALUE. Both go through
 * setFullness, which clamps the value and shows the matching frame.
 */
using manager;
using UnityEngine;
using util;

namespace item
{
    public class FeederItem : ItemController
    {
        public static readonly float FEEDER_CHANGE_VALUE = 1f;
        public int interactionExp;
        public int interactionMoney;

        public override void initItemSettings()
        {
            base.initItemSettings();

            // An x of float.MinValue marks an unset standing point. It is then placed at the first
            // region's x offset plus half the current sprite width, and at getDeltaY plus half the
            // packed height.
            if (standingPoint1.x == float.MinValue)
            {
                standingPoint1 = new Vector2(spriteRegions[0].offset.x + curRegion.sprite.bounds.size.x / 2, getDeltaY() + curRegion.packedWH.y / 2);
            }
            setFullness(itemData.currentFullness);
        }

        public override void flip(bool isFlip)
        {
            if (isFlip == isFlipped)
            {
                return;
            }

            // The standing point's x is recomputed from the current region before the base flip
            // runs; y is kept. Flipping to the current state returns early, so nothing changes.
            standingPoint1 = new Vector2(curRegion.offset.x + curRegion.sprite.bounds.size.x / 2, standingPoint1.y);

            base.flip(isFlip);
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Interact()
        {
            data.UserData user = DataManager.GetInstanse().userData;

            // A feeder that is already full ignores the interaction.
            if (itemData.currentFullness < itemData.maxFullness)
            {
                if (Global.currentViewMode == Global.ViewMode.viewModeUser)
                {
                    // Cost is the per-unit rate times the missing fullness, rounded up. A rate of
                    // 0.5 with 3 of 10 full gives ceil(3.5) = 4.
                    interactionMoney = Mathf.CeilToInt(user.configData.feederMoney * (itemData.maxFullness - itemData.currentFullness));
                }
                else
                {
                    interactionMoney = Mathf.CeilToInt(user.configData.feederMoneyFriend * (itemData.maxFullness - itemData.currentFullness));
                }

                if (interactionMoney <= user.coin)
                {
                    float curFullness = itemData.currentFullness;
                    // Experience scales with emptiness. At 5 of 10, points is 0.5, so with
                    // feederExp 20 the reward is 10, truncated to an int.
                    float points = 1 - (curFullness / itemData.maxFullness);

                    if (Global.currentViewMode == Global.ViewMode.viewModeUser)
                    {
                        interactionExp = (int)(points * DataManager.GetInstanse().userData.configData.feederExp);
                    }
                    else
                    {
                        interactionExp = (int)(points * DataManager.GetInstanse().userData.configData.feederExpFriend);
                    }
                    setFullness(itemData.maxFullness);
                    ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_FEED, gameObject, true);
                    
                }
                else
                {
                    Util.ShowToastMassage(StringsConstants.HAVE_NOT_MONEY_FEEDER, Color.white, Constants.TOAST_TIME);
                }
            }
        }

        public override void ChangeState()
        {
            setFullness(itemData.currentFullness - FishAI.EAT_VALUE);
        }

        public void setFullness(float value)
        {
            float initialFullness = itemData.currentFullness;

            // The value is clamped to the range 0 to maxFullness, so the drain in ChangeState
            // never leaves a negative level.
            if (value > itemData.maxFullness)
            {
                itemData.currentFullness = itemData.maxFullness;
            }
            else if (value < 0)
            {
                itemData.currentFullness = 0;
            }
            else
            {
                itemData.currentFullness = value;
            }

            // The frame is ceil((frames − 1) × fill ratio), so any non-zero fill shows at least
            // frame 1. With 5 frames at 3 of 10, this gives ceil(1.2) = 2.
            int shownFrameIndex = Mathf.CeilToInt((spriteRegions.Count - 1) * (itemData.currentFullness / itemData.maxFullness));

            if (spriteRegions.Count > 0)
            {
                gotoAndStop(shownFrameIndex);
            }
        }
    }
}
