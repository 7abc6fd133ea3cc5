using System.Collections.Generic;
using UnityEngine;
using data;
using manager;

/// <summary>
/// The goal button's list of the current goals (GoalManager.GetCurrentGoals), each with its
/// progress; a completed goal is claimed from its row (GoalManager.ClaimGoal then shows the list
/// again). While the list is open GoalManager shows no completion dialog.
/// </summary>
public class GoalsDialog : Dialog
{
	public UIGrid goalsGrid;
	public GameObject goalItemPrefab;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	public override void Show ()
	{
		base.Show ();
		UpdateGoalView (GoalManager.getInstance ().GetCurrentGoals (false));
	}

	/// <summary>
	/// One row a goal: its title, description and progress, and a claim button once completed.
	/// </summary>
	public void UpdateGoalView (IList<GoalData> goals)
	{
		while (goalsGrid.transform.childCount > 0) {
			NGUITools.Destroy (goalsGrid.transform.GetChild (0).gameObject);
		}
		for (int i = 0; i < goals.Count; i++) {
			GoalData goal = goals [i];
			Transform row = NGUITools.AddChild (goalsGrid.gameObject, goalItemPrefab).transform;
			row.Find ("Title").GetComponent<UILabel> ().text = goal.Title;
			row.Find ("Description").GetComponent<UILabel> ().text = goal.Description;
			row.Find ("Progress").GetComponent<UILabel> ().text = goal.CurCount + "/" + goal.Count;
			row.Find ("Progress Bar").GetComponent<UISlider> ().value = goal.Count > 0 ? (float)goal.CurCount / goal.Count : 0f;
			UIButton claimBtn = row.Find ("Claim Button").GetComponent<UIButton> ();
			claimBtn.gameObject.SetActive (goal.Status == GoalData.STATUS_COMPLETED);
			EventDelegate.Add (claimBtn.onClick, () => {
				GoalManager.getInstance ().curentGoal = goal;
				GoalManager.getInstance ().ClaimGoal ();
			});
		}
		goalsGrid.Reposition ();
	}
}
