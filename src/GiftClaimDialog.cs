using data;
using UnityEngine;

/// <summary>
/// A good just taken out of a mystery gift, with its sell price: keep it (buyBtn) or sell it
/// (cancelBtn). The caller wires both buttons.
/// </summary>
public class GiftClaimDialog : Dialog
{
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel sellPriceLabel;
	public UITexture picTex;
	public UIButton buyBtn;
	public UIButton cancelBtn;

	public void setTitle (string title)
	{
		titleLabel.text = title;
	}

	public void setDescription (string description)
	{
		descriptionLabel.text = description;
	}

	public void setSellPrice (string sellPrice)
	{
		sellPriceLabel.text = sellPrice;
	}

	/// <summary>
	/// OptimalData holds only the sell price, so the picture of the good shown before is cleared
	/// here; the caller, who knows the good, draws it into picTex.
	/// </summary>
	public void SetImage (OptimalData optimalData)
	{
		picTex.mainTexture = null;
		while (picTex.transform.childCount > 0) {
			NGUITools.Destroy (picTex.transform.GetChild (0).gameObject);
		}
	}
}
