/*
 * Fills one page of a tutorial dialog with its text and a downloaded image, and routes its skip,
 * finish and arrow buttons to the scene's dynamic tutorial dialog.
 */
using UnityEngine;
using loader;
using manager;


public class DynamicTutorialItem : MonoBehaviour {
	public UILabel description;
	public UITexture texture;
	public UIButton skipBtn;
	public UIButton leftBtn;
	public UIButton rightBtn;
	public UIButton finishBtn;

	public int index;

	public string imageUrl;
	public string imagePath;

	public GameScene gameScene;



	/// <summary>
	/// Reads GameScene from the main camera, so that camera must carry one. Each call adds the four
	/// click listeners again.
	/// </summary>
	public void InitTutorialItem (string desc, string path, string url, int ind) {
		gameScene = Camera.main.GetComponent<GameScene> ();
		index = ind;
		description.text = desc;
		imagePath = path;
		imageUrl = url;
		LoadImg();
		EventDelegate.Add (skipBtn.onClick, gameScene.tutorialDialogDynamic.CloseDialog);
		EventDelegate.Add (finishBtn.onClick, gameScene.tutorialDialogDynamic.CloseDialog);
		EventDelegate.Add (leftBtn.onClick, gameScene.tutorialDialogDynamic.MoveLeft);
		EventDelegate.Add (rightBtn.onClick, gameScene.tutorialDialogDynamic.MoveRight);
	}

	/// <summary>
	/// Creates the target folder before downloading. Any exception is logged and swallowed, leaving
	/// the texture unset.
	/// </summary>
	private void LoadImg () {
		try {
			if (!System.IO.Directory.Exists(imagePath)) {
				System.IO.Directory.CreateDirectory(imagePath);
			}
			HttpClientManager.getInstance().Download(imageUrl, imagePath, false, ImgDownloadComplete);

		} catch (System.Exception e) {
			Debug.Log (e.Message +"\n"+e.StackTrace);
		}
	}

	/// <summary>
	/// Falls back to this object's own UITexture when none is assigned, and gives up if there is
	/// none. The image is looked up by the path the download reports.
	/// </summary>
	public void ImgDownloadComplete (string path) {
		if (texture == null) {
			texture = GetComponent<UITexture>();
			if (texture == null) {
				return;
			}
		}
		texture.mainTexture = DataLoader.getInstance().textures[path];
	}
}
