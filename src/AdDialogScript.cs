/*
 * Runs the fullscreen ad dialog: a downloaded image scaled to cover the screen, a click area over
 * most of it and a close button. While it is open, the 2D UI root is hidden and every other
 * enabled box collider is off. The first Show loads the image through Init, and the download
 * callback does the hiding and disabling; later Shows do both directly. Hide only raises isReady,
 * and the next Update re-enables the recorded colliders, deactivates the dialog and shows the UI
 * root again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using util;

public class AdDialogScript : MonoBehaviour {

	public BoxCollider closeBtnCollider;

	private bool isFirstTime = true;
	private bool isReady;

	private Vector2 imageSize;
	public SpriteRenderer imageRenderer;

	private AdData data;

	private GameObject uiRoot;

	private IList<GameObject> objects = new List<GameObject>();

	public static AdDialogScript instance;

	private AdIconScript adIcon;

	public bool IsOpen {
		get;
		set;
	}

	void Start () {
		adIcon = AdManager.GetInstance().adIcon;
		// Puts the close button's corner on the top-right screen corner at z 0: the corner's world
		// point minus half the collider size, scaled by the x scale on both axes.
		closeBtnCollider.gameObject.transform.position = Util.GetWorldPositionOnPlane(
			new Vector2(Screen.width, Screen.height), 0) - (Vector2)closeBtnCollider.size*closeBtnCollider.gameObject.transform.localScale.x/2;
		closeBtnCollider.gameObject.transform.position = new Vector3 (closeBtnCollider.gameObject.transform.position.x, closeBtnCollider.gameObject.transform.position.y, 0);
	}
	
	public void Show() {
		if (IsOpen)
			return;

		if (isFirstTime) {
			uiRoot = GameObject.Find("UI Root (2D)");
			Init(AdManager.GetInstance().adData);
			isFirstTime = false;
		} else {
			uiRoot.SetActive(false);
			DisableColliders();
			// DisableColliders can switch off the close button too, so it is enabled again
			// afterwards.
			this.closeBtnCollider.enabled = true;
		}

		IsOpen = true;
		base.gameObject.SetActive(IsOpen);
	}

	private void DisableColliders () {
		BoxCollider collider;
		BoxCollider2D collider2d;
		GameObject[] gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		// On an object that has a BoxCollider only that one is checked; a BoxCollider2D is checked
		// only when there is none. Just the colliders this call disables are recorded, so
		// EnableColliders turns back on nothing that was already off.
		foreach (GameObject gameObject in gameObjects) {
			collider = gameObject.GetComponent<BoxCollider>();
			if (collider != null) {
				if (collider.enabled) {
					this.objects.Add(gameObject);
					collider.enabled = false;
				} 
			} else {
				collider2d = gameObject.GetComponent<BoxCollider2D>();
				if (collider2d != null && collider2d.enabled) {
					this.objects.Add(gameObject);
					collider2d.enabled = false;
				} 
			}
		}
	}

	private void EnableColliders () {
		GameObject gameObject;
		BoxCollider collider;
		BoxCollider2D collider2d;
		for (int i = 0; i < this.objects.Count; i ++) {
			gameObject = this.objects[i];
			// Objects destroyed while the dialog was open compare equal to null and are skipped.
			if (gameObject != null) {
				collider = gameObject.GetComponent<BoxCollider>();
				if (collider != null) {
					if (!collider.enabled) {
						collider.enabled = true;
					} 
				} else {
					collider2d = gameObject.GetComponent<BoxCollider2D>();
					if (collider2d != null && !collider2d.enabled) {
						collider2d.enabled = true;
					} 
				}
			}
		}
		this.objects.Clear();
	}

	public void Hide () {
		if (!IsOpen)
			return;
		isReady = true;
	}

	public void PlayNow() {
		AdManager.GetInstance().SetRewardTimer();
		if (Debug.isDebugBuild) {
			Debug.Log("playnow = " + data.actionUrl);
		}
		PlayerPrefs.SetString(AdManager.AD_APP_ID, this.data.id.ToString());
		Application.OpenURL(this.data.actionUrl);
		AdManager.GetInstance().DestroyAdIcon();
		Hide();
	}

	public void Init(AdData adData) {
		this.data = adData;

		LoadImage();
	}

	public void LoadImage () {
		APIManager.GetInstance().Download(this.data.imageUrl, AdConstants.SHOP_BACKGROUND_PATH, path => {
			Texture2D tex = APIManager.GetInstance().textures[path];
			data.setImage(tex);
			imageRenderer.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			float dist = imageRenderer.transform.position.z;
			Vector2 size = Util.GetWorldPositionOnPlane(new Vector2(Screen.width, Screen.height), dist) - Util.GetWorldPositionOnPlane(Vector2.zero, dist);
			float scaleX = size.x*AdConstants.PIXEL_TO_UNIT/tex.width;
			float scaleY = size.y*AdConstants.PIXEL_TO_UNIT/tex.height;
			// The larger scale makes the image cover the screen and crop one axis. For example, a
			// 10x6-unit screen and a 1000x500 px texture give scaleX 1 and scaleY 1.2, so 1.2 is
			// used.
			float multiply = scaleX > scaleY ? scaleX : scaleY;
			imageRenderer.gameObject.transform.localScale = new Vector3(multiply, multiply, 1);
			uiRoot.SetActive(false);
			DisableColliders();
			BoxCollider tmp = imageRenderer.gameObject.AddComponent<BoxCollider>();
			// The size is in local space, so it is divided by the scale; the resulting world-space
			// click area is the screen less twice the close button's size on each axis.
			tmp.size = new Vector3((size.x - closeBtnCollider.size.x*2)/imageRenderer.gameObject.transform.localScale.x, 
			                       (size.y - closeBtnCollider.size.y*2)/imageRenderer.gameObject.transform.localScale.y);
			this.closeBtnCollider.enabled = true;
		});
	}

	public void Update () {
		if (isReady) {
			EnableColliders();
			IsOpen = false;
			base.gameObject.SetActive(false);
			uiRoot.SetActive(true);
			isReady = false;
		}	
	}
}
