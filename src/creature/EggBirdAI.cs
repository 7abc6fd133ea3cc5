/*
 * Shows a bird that is still an egg: it replaces the bird controller's sprite regions with one
 * region cut from the egg texture, moves the egg near the nest and opens the egg dialog when
 * touched. The AnimatedBird or SpineBird component must already be on the object, because
 * InitEggBirdAI reads it on Start.
 */
using creature;
using data;
using manager;
using texturePacker;
using UnityEngine;
using util;

namespace creature
{
	public class EggBirdAI : MonoBehaviour
	{
		private GameScene gameScene;

		public BirdController birdController { get; set; }

		public EggBirdAI ()
		{
		}

        public void InitEggBirdAI()
        {
            // The sprite covers the whole texture, with its pivot at the centre and 100 pixels per
            // unit.
            var eggTexture = Resources.Load<Texture2D>("egg/Egg");

			System.Collections.Generic.IList<AtlasRegion> eggRegions = new System.Collections.Generic.List<AtlasRegion>();

			var region = new AtlasRegion (eggTexture, 0, 0, eggTexture.width, eggTexture.height);

            region.sprite = Sprite.Create(eggTexture, new Rect(0f, 0f, eggTexture.width, eggTexture.height), new Vector2(0.5f, 0.5f), 100f);

			eggRegions.Add (region);
			gameScene = Camera.main.GetComponent<GameScene> ();

            // An AnimatedBird is used when present; otherwise SpineBird is used.
            if (gameObject.GetComponent<AnimatedBird>() != null)
                birdController = gameObject.GetComponent<AnimatedBird>();
            else
                birdController = gameObject.GetComponent<SpineBird>();

            // The regions are swapped before initSettings so the controller sets itself up with
            // the egg image.
            birdController.spriteRegions = eggRegions;
            birdController.initSettings ();
        }

		private void Start() {
            InitEggBirdAI();

            // The egg moves within 0.2 s to a spot up to 1.5 units right of the nest point.
            iTween.MoveTo(this.gameObject, iTween.Hash("x", Constants.NEST_X + UnityEngine.Random.Range(0f, 1.5f), "y", Constants.NEST_Y + UnityEngine.Random.Range(0, 1), "time" , 0.2f));
        }

		private void Update()
		{
		}

        public void ChangePosition() {
        }

		public void OnTouchDown()
		{
            // Touches count only outside clean-cage and edit-item modes. An open egg or
            // friend-bird dialog is hidden first, then the egg dialog opens for this egg.
            if (GameScene.gameMode != GameScene.GameMode.game_mode_clean_cage && 
                GameScene.gameMode != GameScene.GameMode.game_mode_edit_item) {
                if (gameScene.eggDialogScript.IsOpen || gameScene.friendsBirdDialogScript.IsOpen) {
                    DialogManager.GetInstance().HideEggDialog();
                }

                DialogManager.GetInstance().ShowEggDialog(this);
			}
		}
	}
}
