using UnityEngine;
using util;

namespace creature
{
	/// <summary>
	/// A fish of a walking specie: it moves like any fish, but along the floor line only.
	/// </summary>
	public class WalkingFishAI : BirdAI
	{
		public override void SetPositionSwim (Vector2 newPosition, string actionCompleted, bool sweemFast)
		{
			base.SetPositionSwim (new Vector2 (newPosition.x, GetYForHatch ()), actionCompleted, sweemFast);
		}

		/// <summary>
		/// Runs 1 to 2 units away from the touch along the floor.
		/// </summary>
		public override void MakePanic (Vector2 fromPos)
		{
			if (inFishHouse)
				return;

			float away = Util.GetWorldPositionOnPlane (fromPos, 0f).x < transform.position.x ? 1f : -1f;
			bubbleParticles.Play ();
			PanicSwim (new Vector2 (transform.position.x + away * Random.Range (1f, 2f), GetYForHatch ()), 1f, "PanicCompleteListenerFree");
		}
	}
}
