/*
 * Drives a gift or collection item whose frame shows how many gifts it holds and which opens gift
 * dialogs when tapped. In user view the count comes from userData.giftsList, keyed by the parsed
 * userItemId; in friend view it is random. Start picks the frame from that count, forcing frame 0
 * when the related feature flag is off (enableGifts for the gift box id, enableEaster otherwise).
 * A tap in normal mode refreshes the count and then shows the owner's gift list, lets a friend
 * send a gift once the configured delay has passed, or shows a scout-mode toast.
 */
using System.Collections.Generic;
using util;
using manager;
using UnityEngine;
using data;
using System;

namespace item
{
    public class CollectionItem : ItemController
    {
        /// <summary>
        /// Gift count, also used as the frame index; it stays 0 when neither branch sets it.
        /// </summary>
        private int size;

        public CollectionItem()
        {
        }

        public override void Start()
        {
            base.Start();
            // With short-circuit ||, the giftsList lookup runs only outside friend view, and
            // userItemId must parse as an int.
            if (Global.currentViewMode == Global.ViewMode.viewModeFriend || 
                DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId)))
            {
                if (Global.currentViewMode == Global.ViewMode.viewModeUser)
                {
                    size = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)].Count;
                }
                else
                {
                    if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
                    {
                        // Integer Random.Range excludes 4, so a friend's item shows 1 to 3 gifts.
                        size = UnityEngine.Random.Range(1, 4);
                    }
                }
                // The frame is set before the feature-flag checks, which may override it to 0.
                curFrameIndex = size;

                if (itemData.itemId.Equals(StringsConstants.GIFT_BOX_ID))
                {
                    if (Global.currentViewMode == Global.ViewMode.viewModeFriend || Global.currentViewMode == Global.ViewMode.viewModeUser)
                    {
                        if (!DataManager.GetInstanse().userData.configData.enableGifts)
                        {
                            curFrameIndex = 0;
                        }
                    }
                }
                else
                {
                    if (Global.currentViewMode == Global.ViewMode.viewModeFriend || Global.currentViewMode == Global.ViewMode.viewModeUser)
                    {
                        if (!DataManager.GetInstanse().userData.configData.enableEaster)
                        {
                            curFrameIndex = 0;
                        }
                    }
                }

            }
            setCurRegion();
        }

        public override void Update()
        {
            base.Update();
        }

        public override bool OnMouseDown()
        {
            if (!base.OnMouseDown())
            {
                return false;
            }

            if (GameScene.gameMode != GameScene.GameMode.game_mode_normal)
            {
                return false;
            }

            OpenGiftDialog();            
            return true;
        }

        public void OpenGiftDialog()
        {
            if (Global.currentViewMode == Global.ViewMode.viewModeUser)
            {                
                if (DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId)))
                {
                    size = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)].Count;
                }
            }
            else
            {
                // Outside user view the count is re-rolled as 0–3, unlike Start's 1–3.
                size = UnityEngine.Random.Range(0, 4);
            }
            SetGiftDialog();
        }

        public void SetGiftDialog()
        {            
            // The owner gets the gift dialog only outside edit mode and only when this item has an
            // entry in giftsList; otherwise nothing happens.
            if (Global.currentViewMode == Global.ViewMode.viewModeUser && GameScene.gameMode != GameScene.GameMode.game_mode_edit_item)
            {
                IList<GiftData> giftDataList = new List<GiftData>();
                if (DataManager.GetInstanse().userData.giftsList.ContainsKey(int.Parse(itemData.userItemId)))
                {
                    giftDataList = DataManager.GetInstanse().userData.giftsList[int.Parse(itemData.userItemId)];
                    DialogManager.GetInstance().ShowGiftDialog(giftDataList, this);
                }
            }                      
            else if (Global.currentViewMode == Global.ViewMode.viewModeFriend )
            {
                if (DataManager.GetInstanse().userData.configData.enableGifts)
                {

	                long sentGiftDate = PreferenceManager.getInstance().GetSentGifByReceiver(DataManager.GetInstanse().userData.currentFriend.Id);
	                bool canSendGift = true;
	                long passedSec = 0;

	                // Current time in Unix milliseconds, divided down to seconds below for
	                // comparison with the stored send time. A stored value of -1 skips the check
	                // and allows sending.
	                long nowMillis = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

	                if (sentGiftDate != -1)
	                {
	                    long now = (nowMillis / 1000);
	                    passedSec = now - sentGiftDate;
	                    // The delay is configured in minutes, hence the * 60; a 90-minute delay
	                    // needs 5400 s.
	                    canSendGift = passedSec >= DataManager.GetInstanse().userData.configData.easterGiftDelayForFriend * 60;
	                }

	                if (canSendGift)
	                {
	                    DialogManager.GetInstance().ShowGiftsListDialog(this);
	                }
	                else
	                {
	                    // The remaining time is split into hours, minutes and seconds, with zero
	                    // parts left out. For example, 3725 s left gives "1h 2m 5s ".
	                    long timeLeft = DataManager.GetInstanse().userData.configData.easterGiftDelayForFriend * 60 - passedSec;
	                    long hours = timeLeft / 3600;
	                    long minutes = (timeLeft % 3600) / 60;
	                    long sec = (timeLeft % 3600) % 60;
	                    string delay = string.Empty;

	                    if (hours > 0)
	                    {
	                        delay += hours + "h ";
	                    }
	                    if (minutes > 0)
	                    {
	                        delay += minutes + "m ";
	                    }
	                    if (sec > 0)
	                    {
	                        delay += sec + "s ";
	                    }

	                    Util.ShowToastMassage(StringsConstants.cantPutGift + delay, Color.white, Constants.TOAST_TIME);
	                }
				}
            }
            else if (Global.currentViewMode == Global.ViewMode.viewModeScout)
            {
                Util.ShowToastMassage(StringsConstants.scoutMode, Color.white, Constants.TOAST_TIME);
            }
        }
    }
}
