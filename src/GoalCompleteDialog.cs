using System.Collections;
using UnityEngine;
using MiniJSON;
using data;
using util;

/// <summary>
/// Told when a goal is completed (GoalManager.ShowGoalCompleteDialog): the goal and its reward. Its
/// claim button is wired by GoalManager on each show to claim that goal.
/// </summary>
public class GoalCompleteDialog : Dialog
{
	public UILabel titleLbl;
	public UILabel descriptionLbl;
	public UILabel coinLbl;
	public UILabel featherLbl;
	public UILabel expLbl;
	public UIButton ClaimBtn;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// The claim handler of the goal shown before is dropped, so a click claims only this one.
	/// </summary>
	public void Show (GoalData goal)
	{
		ClaimBtn.onClick.Clear ();
		titleLbl.text = string.Format (StringsConstants.rewardNote, goal.Title);
		descriptionLbl.text = goal.Description;
		IDictionary reward = (IDictionary)Json.Deserialize (goal.Reward);
		coinLbl.text = Util.OptInt (reward, "coin").ToString ();
		featherLbl.text = Util.OptInt (reward, "feather").ToString ();
		expLbl.text = Util.OptLong (reward, "experience", 0).ToString ();
		base.Show ();
	}
}
