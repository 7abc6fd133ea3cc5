/*
 * Manages a bird house that holds up to three birds and shows one eye object per bird inside.
 * AcceptBird evicts the oldest bird through the game scene when full. ReleaseBird and ReleaseBirds
 * reactivate birds and clear their FishAI house state. ShowEyes and HideEyes switch the eye
 * objects and their blink timers to match the count. Start creates the three eye objects from the
 * Eyes textures, which ShowEyes and HideEyes index, so it must run before them. A tap in normal
 * mode releases all birds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using util;
using manager;
using data;
using DG.Tweening;

namespace item
{
	public class BirdHouseItem : ItemController
	{
		/// <summary>
		/// Also the number of eye objects created in Start; ShowEyes and HideEyes index
		/// birdHouseEyes up to this count.
		/// </summary>
		private int birdsMaxCount = 3;
		public List<GameObject> birdsInside = new List<GameObject>();
		public List<GameObject> birdHouseEyes = new List<GameObject>();
		public BirdHouseItem ()
        {
		}

		/// <summary>
		/// When full, the first-added bird is flown out and removed before the new one is added.
		/// Birds A, B, C followed by D leaves B, C, D.
		/// </summary>
		public override void AcceptBird (GameObject birdGameObject)
		{
            if (birdsInside.Count == birdsMaxCount) 
            {
                GameObject birdToRelease = birdsInside[0];
                gameScene.FlyFromItem(this, birdToRelease);
                birdsInside.Remove(birdToRelease);
            }
			birdsInside.Add (birdGameObject);
            ShowEyes();
		}

		public override void ReleaseBird (GameObject birdGameObject)
		{
			if (birdsInside.Count > 0) 
            {				
                // Kill stops any DOTween tween on the bird's transform before it is reactivated,
                // so a running tween doesn't keep moving it.
                DOTween.Kill(birdGameObject.transform);
                birdGameObject.GetComponent<FishAI>().inFishHouse = false;
                birdGameObject.GetComponent<FishAI>().SetInteractingItem(null);
                birdGameObject.SetActive(true);
				
                // Remove has no effect if the bird isn't inside, but the eyes are still refreshed.
                birdsInside.Remove(birdGameObject);

                ShowEyes();
            }
		}

		/// <summary>
		/// Each non-null bird has its tweens killed, is flown out by the game scene, has its FishAI
		/// house state cleared and is set to swim. The list is cleared only after the loop so
		/// indices stay valid during it.
		/// </summary>
		public void ReleaseBirds ()
		{
            for (int i = 0; i < birdsInside.Count; i++)
            {

                if (birdsInside[i] != null)
                {
                    DG.Tweening.DOTween.Kill(birdsInside[i].transform);                    
                    gameScene.FlyFromItem(this, birdsInside[i]);                    
                    birdsInside[i].GetComponent<FishAI>().inFishHouse = false;
                    birdsInside[i].GetComponent<FishAI>().SetInteractingItem(null);
                    birdsInside[i].SetActive(true);
                    birdsInside[i].GetComponent<FishAI>().ai.DoAction(FishAI.AI.Action.ACTION_SWIM);
                }                

                // Hides every eye object, pauses its timer and clears inHouse, so a later ShowEyes
                // restarts it.
                for (int j = 0; j < birdHouseEyes.Count; j++)
                {
                    birdHouseEyes[j].GetComponent<BirdHouseItemEyes>().timer.pause();
                    birdHouseEyes[j].GetComponent<BirdHouseItemEyes>().inHouse = false;
                    birdHouseEyes[j].SetActive(false);
                }
            }
            birdsInside.Clear();
		}

        /// <summary>
        /// Eye slot i stands for the i-th bird inside. Slots below the bird count are shown, and
        /// only those not already inHouse get their timer reset and started, so a running blink
        /// isn't restarted. The remaining slots up to birdsMaxCount are hidden and paused. With two
        /// birds, eyes 0 and 1 show and eye 2 hides.
        /// </summary>
        public void ShowEyes()
        {
            UpdateEyesPosition();

            int i = 0;
            for (i = 0; i < birdsInside.Count; i++)
            {
                if (!birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse)
                {
                    birdHouseEyes[i].SetActive(true);
                    birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = true;                    
                    birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.reset();
                    birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.start();
                }
            }

            for (; i < birdsMaxCount; i++)
            {
                birdHouseEyes[i].SetActive(false);
                birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = false;
                birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.pause();
            }            
        }

        public void HideEyes()
        {
            for (int i = 0; i < birdsMaxCount; i++)
            {
                birdHouseEyes[i].SetActive(false);
                birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().inHouse = false;
                birdHouseEyes[i].GetComponent<BirdHouseItemEyes>().timer.pause();
            }            
        }

        /// <summary>
        /// isDragging and cursorPosition are recorded before the base check, even when the base
        /// rejects the touch. In any mode but normal, this returns false without starting the
        /// long-touch timer.
        /// </summary>
        public override bool OnMouseDown()
        {
            isDragging = false;
            cursorPosition = Util.GetWorldPositionOnPlane(Input.mousePosition, 0);

            if (!base.OnMouseDown())
            {
                return false;
            }
                        
            if (GameScene.gameMode == GameScene.GameMode.game_mode_normal)
            {
                ReleaseBirds();
            }            
            else
            {
                return false;
            }
            longTouchTimer = 0;
            isTouchStarted = true;
            return true;
        }

        public override void Start()
        {
            base.Start();
          
            Texture2D [] textures = Resources.LoadAll<Texture2D>("Eyes");
            GameObject eyesObject = null;
            BirdHouseItemEyes eyes = null;
            for (int i = 0; i < birdsMaxCount; i++)
            {
                eyesObject = new GameObject();
                eyes = eyesObject.AddComponent<BirdHouseItemEyes>();
                // textures[i] needs at least three textures under Resources/Eyes. Each eye takes
                // the house's sorting order and starts hidden.
                eyes.InitEyes(textures[i], gameScene);                
                eyes.transform.parent = this.gameObject.transform;
                eyes.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1); ;
                eyes.sRenderer.sortingOrder = spriteRenderer.sortingOrder;
                birdHouseEyes.Add(eyesObject);
                eyesObject.SetActive(false);
            }

            UpdateEyesPosition();
        }


        public void UpdateEyesPosition()
        {            
            BirdHouseItemEyes eyes;
            for (int i = 0; i < birdHouseEyes.Count; i++)
            {
                eyes = birdHouseEyes[i].GetComponent<BirdHouseItemEyes>();

                // The local position offsets from the centre by minus half the first region's
                // packed width and height, scaled by the house's localScale. It then adds
                // fishHousePoint and half the eye size, with z fixed at -0.2.
                float pX = eyes.width / 2 + fishHousePoint.x;
                float pY = eyes.height / 2 + fishHousePoint.y;

                birdHouseEyes[i].transform.localPosition = new Vector3(-spriteRegions[0].packedWH.x / 2 * this.gameObject.transform.localScale.x + pX,
                                                   -spriteRegions[0].packedWH.y / 2 * this.gameObject.transform.localScale.y + pY, -0.2f);
            }
        }            

		public override void Update ()
		{
			base.Update ();
		}
	}
}
