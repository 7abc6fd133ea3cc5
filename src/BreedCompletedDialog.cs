using UnityEngine;
using data;
using manager;

/// <summary>
/// Told when a breed is done (BreedManager.CheckBreed): the two parents now expect the egg shown,
/// which is already in the tank.
/// </summary>
public class BreedCompletedDialog : Dialog
{
	public UILabel titleLbl;
	public UILabel descriptionLbl;
	public UITexture eggTexture;
	public UIButton okBtn;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (okBtn.onClick, Hide);
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	public void Show (string motherName, string fatherName, BirdData egg)
	{
		titleLbl.text = StringsConstants.breedTitle;
		descriptionLbl.text = string.Format (StringsConstants.breedNote, motherName, fatherName);
		OptimalSpineManager.GetInstance ().ResetTexture (eggTexture);
		OptimalSpineManager.GetInstance ().LoadRouletteEgg (egg.eggType, egg.colours, eggTexture, egg.coloursPlpl);
		base.Show ();
	}
}
