using UnityEngine;
using data;

/// <summary>
/// Opened from an egg of the breed roulette (GameScene.ShowRouletteEggDialog): that egg, its name
/// and the chance the roll gives it, from the config's odds for the breed category of the chosen
/// male (BreedLabDialog.RotateRoulette rolls on the same odds).
/// </summary>
public class RouletteEggDialog : Dialog
{
	public UILabel titleLbl;
	public UILabel chanceLbl;
	public GameObject eggContainer;
	public UIButton closeBtn;

	void Awake ()
	{
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	/// <summary>
	/// eggObject is one of the roulette's eggs, known by its name.
	/// </summary>
	public void Show (string title, GameObject eggObject)
	{
		titleLbl.text = title;
		chanceLbl.text = GetChance (eggObject.name) + "%";
		while (eggContainer.transform.childCount > 0) {
			NGUITools.Destroy (eggContainer.transform.GetChild (0).gameObject);
		}
		NGUITools.AddChild (eggContainer, eggObject).transform.localPosition = Vector3.zero;
		base.Show ();
	}

	private float GetChance (string eggName)
	{
		BreedLabDialog lab = BreedLabDialog.instance;
		ConfigData.BreedProbability odds = DataManager.GetInstanse ().userData.configData.breedProbabilities [lab.maleLabItem.birdController.birdData.breedCategory];
		switch (eggName) {
		case "Colored1 Egg":
			return odds.eggColoredProb1;
		case "Colored2 Egg":
			return odds.eggColoredProb2;
		case "Colored3 Egg":
			return odds.eggColoredProb3;
		default:
			return 100f - odds.eggColoredProb1 - odds.eggColoredProb2 - odds.eggColoredProb3;
		}
	}
}
