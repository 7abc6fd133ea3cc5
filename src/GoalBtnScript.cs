using UnityEngine;

/// <summary>
/// Put on the goal button while it is first brought in after the tutorial (GameScene.AnimateGoalBtn);
/// iTween sends it the ends of the two tweens. While it is there, GoalManager leaves the button
/// alone.
/// </summary>
public class GoalBtnScript : MonoBehaviour
{
	/// <summary>
	/// The button has grown in the middle of the screen: it now shrinks back and flies to its
	/// place.
	/// </summary>
	public void OnFirstTweenComplete ()
	{
		Camera.main.GetComponent<GameScene> ().GoalBtnTweenComplete ();
	}

	/// <summary>
	/// The button is in its place: it can be pressed, and is no longer being brought in.
	/// </summary>
	public void OnSecondTweenComplete ()
	{
		GetComponent<UIButton> ().enabled = true;
		Destroy (this);
	}
}
