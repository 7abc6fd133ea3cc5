/*
 * Steers a flying bird built on FishAI: it picks flight targets, tweens the transform there with
 * DOTween and, when a move ends, calls the completion method by name through SendMessage. The
 * nested DefaultAI chooses between free, swim, finger-reaction and bird-house actions. Its free
 * and swim actions end in the listeners below, which hand control back to ACTION_FREE, so the bird
 * keeps cycling. InitAI must run first, because it caches gameScene, spineBird, the collider
 * half-height and specieSpeed, which every later method uses. The swimSpeed field on spineBird is
 * shared: panic and swim moves can lower it, and SwimToFood resets it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using util;

namespace creature
{
    public class BirdAI : FishAI
    {
        public BirdAI ()
        {
        }

        /// <summary>
        /// Birds inside a house ignore panic.
        /// </summary>
        public override void MakePanic(Vector2 fromPos)
        {
            if (inFishHouse)
                return;

            fromPos = Util.GetWorldPositionOnPlane(fromPos, 0f);

            // Projects the bird's own position through screen space onto the z = 0 plane, so that
            // it can be compared with the projected touch point.
            var worldPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position), 0);

            float rangeFromMin = 0.2f;
            float rangeFromMax = 1.2f;
            // preX and preY each lie 0.2 to 1.2 above the current coordinate, so distMagnitude
            // lies between about 0.28 and 1.70. After dividing by 10 and subtracting from 1, dist
            // falls between about 0.83 and 0.97, so neither clamp below changes it.
            float preX = transform.position.x + UnityEngine.Random.Range(rangeFromMin, rangeFromMax);
            float preY = transform.position.y + UnityEngine.Random.Range(rangeFromMin, rangeFromMax);

            Vector2 newPos = new Vector2();

            float distX = transform.position.x - preX;
            float distY = transform.position.y - preY;

            float distMagnitude = (float)Math.Sqrt(distX * distX + distY * distY);
            float dist = distMagnitude / 10;

            dist = 1f - dist;

            if (dist > 1f)
                dist = 1f;

            if (dist <= 0.3f)
                dist = 0.3f;

            float minRandSpeedDown = -5f;
            float minRandSpeedUp = 0.7f;
            float maxRandSpeed = 10f;
            
            // The bird flees away from the touch. A touch below the bird gives a y component of +5
            // to +10; a touch above it gives -10 to -5. x works the same way.
            if (fromPos.y < worldPos.y) {
                newPos.y = UnityEngine.Random.Range(maxRandSpeed / 2f, maxRandSpeed);
            }
            else {
                newPos.y = UnityEngine.Random.Range(-maxRandSpeed, -maxRandSpeed / 2);
            }

            if (fromPos.x < worldPos.x) {
                newPos.x = UnityEngine.Random.Range(maxRandSpeed / 2, maxRandSpeed);
            }
            else {
                newPos.x = UnityEngine.Random.Range(-maxRandSpeed, -maxRandSpeed / 2);
            }

            float maxSpecieSpeed = 3;

            // The step is scaled by min(specieSpeed, 3) / 10, and half of the y component is added
            // to x. For example, specieSpeed 3, x 8 and y 6 move the bird by 0.3 × (8 + 3) = 3.3
            // in x and 0.3 × 3 = 0.9 in y.
            newPos = new Vector2(transform.position.x + (specieSpeed > maxSpecieSpeed ? maxSpecieSpeed : specieSpeed) / 10 * (
                newPos.x + newPos.y / 2),
                transform.position.y + (specieSpeed > maxSpecieSpeed ? maxSpecieSpeed : specieSpeed) / 10 * newPos.y / 2);

            // Keeps the bird's lower edge from dropping below the floor line where bottom items
            // sit.
            if (newPos.y < gameScene.bottomItemsY + halfSizeY) {
                newPos.y = gameScene.bottomItemsY + halfSizeY;
            }

			bubbleParticles.Play ();
			PanicSwim(newPos, dist, "PanicCompleteListenerFree");
        }

        /// <summary>
        /// Moves the bird to newPosition in a straight line. sweemFast keeps the raw distance as
        /// speed; otherwise the distance is multiplied by the int Range(2, 4), which gives 2 or 3,
        /// so slow moves last longer.
        /// </summary>
        public override void SetPositionSwim(Vector2 newPosition, String actionCompleted, bool sweemFast)
        {
            var worldPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position), 0);

            var x = worldPos.x - newPosition.x;
            var y = worldPos.y - newPosition.y;
            float speed;

            if (sweemFast)
            {
                speed = (float)Math.Sqrt (x * x + y * y);
            }
            else
            {
                speed = (float)Math.Sqrt (x * x + y * y) * UnityEngine.Random.Range (2, 4);
            }

            float newX;
			float newY;

            // The bird faces its direction of travel, and the target is shifted by half the scaled
            // foot offset, away from the facing side.
            if (newPosition.x > worldPos.x)
            {
				spineBird.Flip (false);
				newX = newPosition.x - transform.localScale.x * spineBird.footOffset.x / 2;
				newY = newPosition.y - transform.localScale.y * spineBird.footOffset.y / 2;
            }
            else
            {
				spineBird.Flip (true);
				newX = newPosition.x + transform.localScale.x * spineBird.footOffset.x / 2;
				newY = newPosition.y + transform.localScale.y * spineBird.footOffset.y / 2;;
            }

			// Lowers the shared swimSpeed permanently for short trips. Only SwimToFood raises it
			// again.
			if (speed < spineBird.swimSpeed) {
				spineBird.swimSpeed = speed;
			}

            // The division and multiplication by swimSpeed cancel, so time is speed² /
            // (specieSpeed × 0.7–1). With distance 2, a fast move and specieSpeed 2 at factor 1,
            // time is 2, and the tween below lasts √2 ≈ 1.41 s.
            var time = speed * speed / spineBird.swimSpeed * spineBird.swimSpeed / (specieSpeed * UnityEngine.Random.Range(0.7f, 1f));

            playerAnimTimeScale = time * animation.SpineAnimationController.FRAMES_PER_SECOND;
            float newZ = 0f;

            // Slow moves pick a random depth within the scene's z range. Fast moves go to z 0,
            // unless the bird is heading for a bird house, in which case the house's z minus 0.3
            // is used.
            if (!sweemFast){
                newZ = UnityEngine.Random.Range(gameScene.fishZMin, gameScene.fishZMax);
            }

			if (spineBird.interactingItem != null && spineBird.interactingItem.itemData.isBirdHouse) {
				newZ = spineBird.interactingItem.transform.position.z - 0.3f;
			}
			spineBird.playerAnim.timeScale = refreshTimeScale(newX, newY, (float) Math.Sqrt(time));

            // One in three moves plays a random animation, random1 to random<count>; the int
            // Range excludes its upper bound.
            if (UnityEngine.Random.Range(0, 3) == 0) {
                if (spineBird.randomAnimCount != 0) {
                    spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_RANDOM + UnityEngine.Random.Range(1, spineBird.randomAnimCount + 1).ToString());
                }
            }
            else {
                spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
            }

            // DOTween.Kill stops any earlier move without completing it, so its OnComplete message
            // never fires. CancelInvoke drops any pending Invoke calls, so an old action cannot
            // interrupt the new one.
            DOTween.Kill(transform);

            CancelInvoke();

			// When the tween ends, SendMessage calls the method named by actionCompleted on the
			// components of this GameObject.
			transform.DOMove(new Vector3(newX, newY, newZ), (float) Math.Sqrt(time), false).SetEase(Ease.Linear).OnComplete(delegate {
				gameObject.SendMessage(actionCompleted);
			});
        }

        /// <summary>
        /// The animation rate follows the move's average speed: 2.3 × distance / time, clamped to
        /// the range 0.2 to 3. For example, 1.3 units in 1 s gives 2.99, while 2 units in 0.5 s
        /// gives 9.2, clamped to 3.
        /// </summary>
        protected override float refreshTimeScale(float newX, float newY, float time)
        {
            float dist = transform.position.x - newX;
            float distY = transform.position.y - newY;
            float distMagnitude = Mathf.Sqrt(dist * dist + distY * distY);
            float speed = distMagnitude / time;
            float timeScale = 2.3f * speed;

            if (timeScale > 3f) {
                timeScale = 3f;
            }
            
            if (timeScale < 0.2f) {
                timeScale = 0.2f;
            }
            
            return timeScale;
        }
        
        /// <summary>
        /// Drops the current target once it is no longer in the dropped state. Only when there is
        /// no target does it scan all dropped food, tracking the nearest item by x gap, by y gap
        /// and by squared distance. The rules then pick a target in order: nearest overall if some
        /// item's x gap is under 2, nearest overall if it lies within 3 units (squared distance
        /// under 9), otherwise nearest by y if the squared distance is under 1.5. With no dropped
        /// food, the minimums stay at MaxValue and no target is chosen.
        /// </summary>
        protected override void SearchForFood()
        {
            if (toHuntedFood != null)
            {
                if (toHuntedFood.state != FoodItem.STATE_DROP)
                {
                    toHuntedFood = null;
                }
            }
            else
            {
                float minDist = 2;

                float MIN_FOOD_WITH_COLLIDER_DIST = 1.5f;
                float MIN_FOOD_WITH_COLLIDER_FAR = 3f;

                float minDistX = float.MaxValue;
                float minDistY = float.MaxValue;
                float minDistXY = float.MaxValue;

                FoodItem minDistXFood = null;
                FoodItem minDistYFood = null;
                FoodItem minDistXYFood = null;

                for (int i = 0; i < gameScene.foodList.Count; i++)
                {
                    FoodItem foodObj = gameScene.foodList[i].GetComponent<FoodItem>();

                    if (foodObj.state == FoodItem.STATE_DROP)
                    {
                        float dx = System.Math.Abs(transform.position.x - foodObj.transform.position.x);
                        float dy = System.Math.Abs(transform.position.y - foodObj.transform.position.y);
                        float dXY = dx * dx + dy * dy;

                        if (dx < minDistX)
                        {
                            minDistXFood = foodObj;
                            minDistX = dx;
                        }
                        if (dy < minDistY)
                        {
                            minDistYFood = foodObj;
                            minDistY = dy;
                        }
                        if (dXY < minDistXY)
                        {
                            minDistXY = dXY;
                            minDistXYFood = foodObj;
                        }
                    }
                }

                if (minDistX < minDist)
                {
                    toHuntedFood = minDistXYFood;
                }
                else if (minDistXY < MIN_FOOD_WITH_COLLIDER_FAR * MIN_FOOD_WITH_COLLIDER_FAR)
                {
                    toHuntedFood = minDistXYFood;
                }
                else if (minDistXY < MIN_FOOD_WITH_COLLIDER_DIST)
                {
                    toHuntedFood = minDistYFood;
                }

                if (toHuntedFood != null)
                {
                    SwimToFood(toHuntedFood);
                }
            }
        }

        /// <summary>
        /// Resets the shared swimSpeed to 5 or 6 (the int Range excludes 7) and makes a fast move
        /// to the food.
        /// </summary>
        public override void SwimToFood(FoodItem toHunted)
		{
            spineBird.swimSpeed = UnityEngine.Random.Range(5, 7);
			SetPositionSwim(new Vector2 (toHunted.transform.position.x, toHunted.transform.position.y), "OnSwimToFoodComplete", true);
        }

        /// <summary>
        /// After a free or panic move finishes, control goes back to the free action, which
        /// restarts the action cycle.
        /// </summary>
        protected override void PositionCompleteListenerFree() {
            base.PositionCompleteListenerFree();
            ai.DoAction(AI.Action.ACTION_FREE);
        }

        protected override void PanicCompleteListenerFree() {
            base.PanicCompleteListenerFree();
            ai.DoAction(AI.Action.ACTION_FREE);
        }
        
        /// <summary>
        /// Same floor line that MakePanic clamps to: the bird's centre sits half its collider
        /// height above the bottom items.
        /// </summary>
        public override float GetYForHatch() {
            return gameScene.bottomItemsY + halfSizeY;
        }
        
        /// <summary>
        /// Runs once; the isStart guard stops a second setup. In clean-cage mode the collider is
        /// turned off, and in edit-item mode the renderer is hidden.
        /// </summary>
        public override void InitAI()
        {
            if (isStart)
                return;

            base.InitAI();

            try {
                gameScene = Camera.main.GetComponent<GameScene>();
                spineBird = gameObject.GetComponent<SpineBird>();

                birdCollider = spineBird.birdCollider;
                halfSizeY = birdCollider.bounds.size.y / 2;
                
                if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage) {
                    birdCollider.enabled = false;
                } else if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item) {
                    gameObject.GetComponent<Renderer>().enabled = false;
                }
                
                ai = new DefaultAI();
                ai.InitFish(this);
                ai.Start();
                
                if (!spineBird.birdData.fromEgg) {
                    // Birds not hatched from an egg start at a random whole-number position, with
                    // x from -5 to 4 and y from -2 to 1, because these are int Range calls.
                    transform.position = new Vector2(UnityEngine.Random.Range(-5, 5), UnityEngine.Random.Range(-2, 2));
                }
                
                // The species string is parsed as an int and used as an index into the species
                // table, so a non-numeric or out-of-range species throws. The exception is caught
                // and logged below.
                specieSpeed = DataManager.GetInstanse().userData.configData.specie[int.Parse(spineBird.birdData.specie)].speed;

                AddBubbleParticles();

                GetComponent<Renderer>().sortingOrder = 4;
            }
            catch (Exception e)
            {
			    manager.HttpClientManager.getInstance().SendLog(e);
                Debug.LogException(e);
            }
        }

		/// <summary>
		/// Flees to newPosition with a duration shaped by spd. spdk = 1 + 2 × (1 - (1 - spd)²), so
		/// spd 0.9 gives 2.98. When the distance is below swimSpeed, time comes out as 1 and timeEx
		/// is √(1 / 2.98) ≈ 0.58 s. The duration is capped at 1 s, and the bird keeps its current
		/// z.
		/// </summary>
		public void PanicSwim(Vector2 newPosition, float spd, string actionCompleted)
		{
			var newX = newPosition.x;
			var newY = newPosition.y;

			var x = spineBird.getX() - newPosition.x;
			var y = spineBird.getY() - newPosition.y;

			if (newPosition.x < transform.position.x) {
				spineBird.Flip (true);
			} else {
				spineBird.Flip (false);
			}

			float distXY = (float) Math.Sqrt(x * x + y * y);

			if (distXY < spineBird.swimSpeed)
			{
				spineBird.swimSpeed = distXY;
			}

			float time = distXY / spineBird.swimSpeed;

			int fastSpeed = 2;

			float spdk = 1 + (fastSpeed * (1f - (1f - spd) * (1f - spd)));
			float timeEx = (float) Math.Sqrt(time/ spdk);

			if(timeEx > 1)
				timeEx = 1;

			float newZ = transform.position.z;

			// A time-based scale under 1 is raised to 1.2.
			playerAnimTimeScale = time / 5;

			if(playerAnimTimeScale < 1)
				playerAnimTimeScale = 1.2f;

			spineBird.playerAnim.timeScale = refreshTimeScale (newX, newY, timeEx);
			spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);

			DOTween.Kill(transform);

			CancelInvoke();
			transform.DOMove(new Vector3(newX, newY, newZ), timeEx, false).SetEase(Ease.Linear).OnComplete(delegate {
				gameObject.SendMessage(actionCompleted);
			});
		}

        /// <summary>
        /// Chooses the bird's next behaviour and carries it out through the owning BirdAI (fishAI).
        /// </summary>
        public class DefaultAI : AI
        {
            public DefaultAI ()
            {
            }

            public override AI.Action GetRandomAction()
            {
                // The int Range returns 1 or 2, so this picks the second or third Action value in
                // ascending value order, never the first.
                var rand = UnityEngine.Random.Range(1, 3);//skip free action

                AI.Action newAction = (Action)Enum.GetValues(typeof(Action)).GetValue(rand);

                return newAction;
            }

            public override void DoAction(AI.Action newAction)
            {
                if (fishAI.inFishHouse)
                    return;

                switch (newAction)
                {
                    case AI.Action.ACTION_FREE:
                        // Free plays the fly loop and waits for its end before choosing again.
                        // Birds with no fly frames pick a new action immediately, which then
                        // becomes the current one.
                        currentAction = newAction;
                        // The end-frame listener resumes the cycle after the fly loop finishes.
                        if (fishAI.spineBird.flyKeyFrameStart != null)
                        {
                            fishAI.spineBird.gotoAndPlay(fishAI.spineBird.flyKeyFrameStart.mIndex);
                            fishAI.spineBird.flyKeyFrameEnd.startAnimation += AnimStandEndListaner; // on animation end - do new action
                        }
                        else
                        {
                            fishAI.spineBird.interactingItem = null;

                            var action = GetRandomAction();
                            DoAction(action);
                        }
                        break;
                    case AI.Action.ACTION_SWIM:
                        // A flight target heads toward the middle of the screen: a bird above y 0
                        // moves down and a bird below moves up, by between a third of the floor
                        // depth and the full depth. x moves 3 to 6 units toward 0. For example, y
                        // 2, floor depth 4 and half-height 0.5 give a target y between -1.5 and
                        // about 1.17.
                        if (!fishAI.inFishHouse) {
                            fishAI.spineBird.interactingItem = null;

                            var bottom = Mathf.Abs(fishAI.gameScene.bottomItemsY);

                            if (fishAI.transform.position.y > 0){
                                newSwimCoords.y = UnityEngine.Random.Range(fishAI.transform.position.y - bottom + fishAI.halfSizeY, fishAI.transform.position.y - bottom / 3 + fishAI.halfSizeY);
                            } else {
                                newSwimCoords.y = UnityEngine.Random.Range(fishAI.transform.position.y + bottom / 3 - fishAI.halfSizeY, fishAI.transform.position.y + bottom - fishAI.halfSizeY);
                            }
                            if (fishAI.transform.position.x > 0){
                                newSwimCoords.x = UnityEngine.Random.Range(fishAI.transform.position.x - 6, fishAI.transform.position.x - 3);
                            } else {
                                newSwimCoords.x = UnityEngine.Random.Range(fishAI.transform.position.x + 3, fishAI.transform.position.x + 6);
                            }

                            fishAI.SetPositionSwim(newSwimCoords, "PositionCompleteListenerFree", false);
                            currentAction = newAction;
                        }
                        break;
                    case AI.Action.ACTION_FINGER:
                        // Birds without a finger animation panic away from the pointer. Otherwise
                        // canDoAction is cleared before the finger animation plays, so further
                        // finger actions are ignored while it is false.
                        if (fishAI.canDoAction)
                        {
                            if (!fishAI.spineBird.haveFingerAction)
                            {
                                fishAI.MakePanic(Input.mousePosition);
                            }
                            else
                            {
                                fishAI.canDoAction = false;
                                fishAI.spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_FINGER);
                            }

                            currentAction = newAction;
                        }

                        break;
                    case AI.Action.ACTION_GOINTO_FISHHOUSE:
                        // get free bird house
                        item.ItemController house = null;

                        house = fishAI.gameScene.GetRandomBirdHouseForFlyingBirds(null);
                        if (house != null)
                        {
                            var worldPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(fishAI.transform.position), 0);
                            var targetPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(house.transform.position), 0);

                            var distX = Math.Abs(targetPos.x - worldPos.x);

                            // The bird only flies to the house if it is more than 1 unit away
                            // horizontally and the bird's capacity value is below 2. Otherwise the
                            // bird falls back to the free action.
                            if (house != null && 
                                distX > 1 &&
                                fishAI.spineBird.birdData.capacity < 2)
                            {
                                fishAI.spineBird.interactingItem = house;

                                // Aims at the house's entry point, raised by half the bird's
                                // rendered height so that the bird's centre lines up above it.
                                newPos.x = (house.getX() + house.fishHousePoint.x);
                                newPos.y = (house.getY() + house.fishHousePoint.y) + fishAI.gameObject.GetComponent<Renderer>().bounds.size.y / 2;

                                fishAI.SetPositionSwim(newPos, "SetPositionCompleteListenerFishHouse", false);
                                currentAction = newAction;
                            }
                            else
                            {
                                DoAction(AI.Action.ACTION_FREE);
                            }
                        }
                        else
                        {
                            DoAction(AI.Action.ACTION_FREE);
                        }
                        break;
                    default:
                        DoAction(AI.Action.ACTION_FREE);
                        break;
                }
            }
        }
    }
}
