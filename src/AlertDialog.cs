using UnityEngine;

/// <summary>
/// The one alert of a scene: a title, a text, an OK and a cancel button and a close button.
/// DialogManager fills it anew for every alert (Reset, the texts, the buttons' callbacks), so the
/// buttons do nothing of their own.
/// </summary>
public class AlertDialog : Dialog
{
	public static readonly string GREEN_BUTTON = "btn_green_normal";
	public static readonly string GREEN_BUTTON_PRESSED = "btn_green_normal_pressed";

	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel okLabel;
	public UILabel cancelLabel;
	public UIButton okButton;
	public UIButton cancelButton;
	public UIButton closeButton;

	/// <summary>
	/// The handlers of the alert shown now. The alert keeps its own list so that Reset can drop
	/// the handlers of an earlier alert (the base event can only be cleared by Dialog itself).
	/// </summary>
	public new event DialogAction onHide;

	private bool layoutKept;
	private Vector3 okButtonPosition;
	private string cancelSprite;
	private string cancelPressedSprite;

	/// <summary>
	/// Back to the scene's layout: both buttons shown in their places, the cancel button in its
	/// own colour, and no close handlers of an earlier alert.
	/// </summary>
	public void Reset ()
	{
		// The layout as the scene made it is kept before the first alert changes it (the dialog
		// may not have been active yet, so this is not done in Awake).
		if (!layoutKept) {
			okButtonPosition = okButton.transform.localPosition;
			cancelSprite = cancelButton.normalSprite;
			cancelPressedSprite = cancelButton.pressedSprite;
			layoutKept = true;
		}
		onHide = null;
		cancelButton.gameObject.SetActive (true);
		okButton.transform.localPosition = okButtonPosition;
		cancelButton.normalSprite = cancelSprite;
		cancelButton.hoverSprite = cancelSprite;
		cancelButton.pressedSprite = cancelPressedSprite;
	}

	public void setTitle (string text)
	{
		titleLabel.text = text ?? string.Empty;
	}

	public void setDescription (string text)
	{
		descriptionLabel.text = text ?? string.Empty;
	}

	public void setOkLabelText (string text)
	{
		okLabel.text = text;
	}

	public void setCancelLabelText (string text)
	{
		cancelLabel.text = text;
	}

	/// <summary>
	/// Shows the cancel button in green, for alerts whose two buttons are both ways forward (such
	/// as inventory or other tank).
	/// </summary>
	public void ChangeToGreenCancel ()
	{
		cancelButton.normalSprite = GREEN_BUTTON;
		cancelButton.hoverSprite = GREEN_BUTTON;
		cancelButton.pressedSprite = GREEN_BUTTON_PRESSED;
	}

	public override void Hide ()
	{
		base.Hide ();
		if (onHide != null) {
			onHide ();
		}
	}
}
