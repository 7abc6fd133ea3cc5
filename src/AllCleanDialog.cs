using UnityEngine;

/// <summary>
/// Told when the last dirt of a tank is wiped away (GameScene.RemoveDirt): the tank is clean.
/// </summary>
public class AllCleanDialog : Dialog
{
	public UILabel titleLbl;
	public UILabel descriptionLbl;
	public UILabel okLbl;
	public UIButton okBtn;
	public UIButton closeBtn;

	void Awake ()
	{
		titleLbl.text = StringsConstants.allCleanTitle;
		descriptionLbl.text = StringsConstants.cleanCageDesc;
		okLbl.text = StringsConstants.ok;
		EventDelegate.Add (okBtn.onClick, Hide);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}
}
