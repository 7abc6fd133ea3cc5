using UnityEngine;

/// <summary>
/// Shows the photo of the tank that GameScene.ScreenShot has just taken and saved.
/// </summary>
public class ScreenShotDialog : Dialog
{
	public UILabel titleLbl;
	public UITexture photo;
	public UIButton closeBtn;

	void Awake ()
	{
		titleLbl.text = StringsConstants.screenShot;
		EventDelegate.Add (closeBtn.onClick, Hide);
	}

	public void setSprite (Texture2D screenShot)
	{
		photo.mainTexture = screenShot;
	}
}
