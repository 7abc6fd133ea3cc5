using UnityEngine;
using creature;
using data;
using manager;
using util;

/// <summary>
/// A fish of the tank in the breed lab's female or male list (BreedLabDialog.CreateBreedItem): its
/// picture, name and age, and while it may not breed (young, or waiting after a breed) the time
/// left. Its click selects it as the mother or the father.
/// </summary>
public class BreedLabItem : MonoBehaviour
{
	public UITexture birdTexture;
	public UILabel birdName;
	public UILabel ageLabel;
	public UILabel timerLabel;
	public UISprite selectedSprite;
	public BoxCollider boxCollider;

	public BirdController birdController;

	public bool isAdult;

	/// <summary>
	/// The fish may not be picked now (DisableItem); BreedLabDialog enables it again once it may.
	/// </summary>
	public bool isBlocked;

	private bool isSelected;

	private static readonly Color blockedColor = Color.gray;

	public void Init (BirdController bc)
	{
		birdController = bc;
		BirdData bd = bc.birdData;
		if (bd.isSpine) {
			OptimalSpineManager.GetInstance ().LoadOptimal (bd.specie, new BirdProperties (bd.colours, bd.coloursPlpl, bd.eggType), birdTexture, bd.gender == BirdData.female, 1f);
		} else {
			birdTexture.mainTexture = bd.texture;
		}
		Deselect ();
		ChangeAge ();
		UpdateBirdNameInView ();
	}

	/// <summary>
	/// The fish has grown up (or is shown the first time).
	/// </summary>
	public void ChangeAge ()
	{
		isAdult = birdController.birdData.age == BirdData.adult;
		ageLabel.text = birdController.birdData.getAgeAsString ();
		if (birdController.birdData.canBreed) {
			EnableItem ();
		} else {
			DisableItem ();
		}
	}

	public void UpdateBirdNameInView ()
	{
		birdName.text = birdController.birdData.name;
	}

	/// <summary>
	/// A young fish stays blocked until it grows up.
	/// </summary>
	public void EnableItem ()
	{
		if (!isAdult) {
			DisableItem ();
			return;
		}
		isBlocked = false;
		birdTexture.color = Color.white;
		timerLabel.gameObject.SetActive (false);
	}

	public void DisableItem ()
	{
		isBlocked = true;
		birdTexture.color = blockedColor;
		timerLabel.gameObject.SetActive (true);
		UpdateTimer ();
	}

	/// <summary>
	/// The time until a young fish grows up, or until a grown one may breed again.
	/// </summary>
	public void UpdateTimer ()
	{
		BirdData bd = birdController.birdData;
		timerLabel.text = isAdult
			? StringsConstants.NEXT_BREED_TEXT + " " + Util.convertTimeInSecondsToString (bd.updateBreedTimeMillis / 1000)
			: StringsConstants.GROWS_TEXT + " " + Util.convertTimeInSecondsToString (bd.ageChangeTimeSeconds);
	}

	public void Deselect ()
	{
		isSelected = false;
		selectedSprite.gameObject.SetActive (false);
	}

	/// <summary>
	/// Sent by the UI camera on a tap. The lab deselects the fish picked before on that side.
	/// </summary>
	void OnClick ()
	{
		if (isBlocked) {
			Util.ShowToastMassage (isAdult ? StringsConstants.CANT_BREED_OFTEN : StringsConstants.CANT_BREED_BABY, Color.white, Constants.TOAST_TIME);
			return;
		}
		if (isSelected) {
			return;
		}
		if (birdController.birdData.gender == BirdData.female) {
			BreedLabDialog.instance.FemaleSelected (this);
		} else {
			BreedLabDialog.instance.MaleSelected (this);
		}
		isSelected = true;
		selectedSprite.gameObject.SetActive (true);
	}
}
