using DG.Tweening;
using UnityEngine;
using util;

namespace creature
{
	/// <summary>
	/// A fish of a walking specie, drawn by frames (AnimatedBird) or by Spine (SpineBird): it walks to and fro along the floor line and runs
	/// 1 to 2 units away from a touch. What FishAI does through a SpineBird (hunger, food, houses) is not
	/// a walking fish's: its hunger and happiness don't fall; petting it fills its happiness, as FishAI's does.
	/// </summary>
	public class WalkingFishAI : FishAI
	{
		private BirdController bird;

		public override void InitAI ()
		{
			if (isStart)
				return;

			base.InitAI ();
			gameScene = Camera.main.GetComponent<GameScene> ();
			bird = GetComponent<BirdController> ();
			halfSizeY = GetComponent<Renderer> ().bounds.size.y / 2;
			ai = new WalkAI ();
			ai.InitFish (this);
			ai.Start ();
			if (!bird.birdData.fromEgg)
				transform.position = new Vector2 (Random.Range (-5, 5), GetYForHatch ());
		}

		public override void Update ()
		{
		}

		public override void MakePanic (Vector2 fromPos)
		{
			float away = Util.GetWorldPositionOnPlane (fromPos, 0f).x < transform.position.x ? 1f : -1f;
			SetPositionSwim (new Vector2 (transform.position.x + away * Random.Range (1f, 2f), 0), "PanicCompleteListenerFree", true);
		}

		public override void SetPositionSwim (Vector2 newPosition, string actionCompleted, bool sweemFast)
		{
			bird.Flip (newPosition.x < transform.position.x);
			bird.gotoAndPlay (BaseAnimation.ANIM_NAME_SWIM);
			DOTween.Kill (transform);
			float time = Mathf.Abs (newPosition.x - transform.position.x) / bird.swimSpeed / (sweemFast ? 4 : 1);
			transform.DOMove (new Vector3 (newPosition.x, GetYForHatch (), transform.position.z), time, false).SetEase (Ease.Linear).OnComplete (delegate {
				gameObject.SendMessage (actionCompleted);
			});
		}

		public override void OnMouseUp ()
		{
			if (InputController.GetInstance ().AllowWorldTouch () && GameScene.gameMode == GameScene.GameMode.game_mode_free && !blockTouch
				&& bird.birdData.happy < bird.birdData.maxValue * 0.9f) {
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_LOVE, bird.birdObject, true);
				bird.birdData.happy = bird.birdData.maxValue;
			}
		}

		protected override void PositionCompleteListenerFree ()
		{
			canDoAction = true;
			ai.DoAction (AI.Action.ACTION_SWIM);
		}

		protected override void PanicCompleteListenerFree ()
		{
			PositionCompleteListenerFree ();
		}

		protected override void SearchForFood ()
		{
		}

		public override void SwimToFood (FoodItem toHunted)
		{
		}

		public override float GetYForHatch ()
		{
			return gameScene.bottomItemsY + halfSizeY;
		}

		protected override float refreshTimeScale (float newX, float newY, float time)
		{
			return 1f;
		}

		/// <summary>
		/// Walks 3 to 6 units back toward the middle; a touch makes it run.
		/// </summary>
		private class WalkAI : AI
		{
			public override Action GetRandomAction ()
			{
				return Action.ACTION_SWIM;
			}

			public override void DoAction (Action newAction)
			{
				currentAction = newAction;
				float x = fishAI.transform.position.x;
				if (newAction == Action.ACTION_FINGER)
					fishAI.MakePanic (Input.mousePosition);
				else
					fishAI.SetPositionSwim (new Vector2 (x > 0 ? Random.Range (x - 6, x - 3) : Random.Range (x + 3, x + 6), 0), "PositionCompleteListenerFree", false);
			}
		}
	}
}
