/*
 * Base class for pop-up dialogs: Show activates the object, sets it near zero scale and tweens it
 * to full size, while Hide shrinks it, re-enables its colliders and deactivates it. The static
 * onDialogOpened and onDialogClosed events fire for every dialog, and onShow and onHide fire for
 * this instance only. IsReady stays false from Show until the 0.3 second scale tween reports
 * completion.
 */
using UnityEngine;
using creature;
using data;
using com.zenvelin.photon.ExitGames.Client.Photon;

public class Dialog :  MonoBehaviour
{

	public delegate void DialogAction ();

	public static event DialogAction onDialogOpened;

	public static event DialogAction onDialogClosed;

	public event DialogAction onShow;

	public event DialogAction onHide;

	public bool modalDialog { get; set; }

	public bool IsOpen { get; set; }

	public bool IsReady { get; set; }

	[HideInInspector]
	public Dialog dialogToShow;

	GameScene gameScene;

	public AudioSource clickSoundSource=null;

	// Use this for initialization
	void Start ()
	{
		gameScene = Camera.main.GetComponent<GameScene> ();
	}

	public virtual void Update ()
	{
		// Update is called once per frame

	}

	/// <summary>
	/// Scale is set near zero after the open check, so a modal dialog that is already open stays
	/// as it is shown.
	/// </summary>
	public virtual void Show ()
	{
		if (gameScene == null) {
			gameScene = Camera.main.GetComponent<GameScene> ();
		}

		if (gameScene != null) {
			gameScene.ReleaseBirdsFromFishHouse ();
		}

		ClickSound ();
    
		// A non-modal dialog that is already open is hidden first, so the close events fire before
		// the open events run again.
		if (IsOpen) {
			if (modalDialog)
				return;
			else {
				Hide ();
			}
		}
		IsReady = false;
		gameObject.transform.localScale = new Vector3 (0.001f, 0.001f, 0);
        // onDialogOpened fires before IsOpen is set and before the object is activated.
        if (onDialogOpened != null)
        {
            onDialogOpened();
        }
        IsOpen = true;
		gameObject.SetActive (IsOpen);
		if (onShow != null)
			onShow ();
	
		if (gameScene != null) {
			gameScene.lastDialog = this;
		}
		if (gameScene != null && gameScene.isSelectorOpen && IsOpen) {
			gameScene.CloseRightSelector ();
		}
		TweenDialog ();
	}

	/**
	 * make click sound
	 */ 
	public void ClickSound()
	{
		if (clickSoundSource == null) {
			clickSoundSource = Camera.main.GetComponent<AudioSource>();
		}
		SoundManager.getInstance().playSound("Click",clickSoundSource);
	}

	public virtual void TweenDialog ()
	{
		// When the scale reaches 1 after 0.3 s, iTween calls OnTweenComplete by name on this
		// object.
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", new Vector3 (1, 1, 1), "time", 0.3f, "oncomplete", "OnTweenComplete"));
	}

	public virtual void OnTweenComplete ()
	{
		// Sets the scale to exactly 1 and marks the dialog ready for input.
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		IsReady = true;
	}

	public virtual void Hide ()
	{
		gameObject.transform.localScale = new Vector3 (0.001f, 0.001f, 0);
		EnableColliders ();
		IsOpen = false;
		// Hiding clears the modal flag, so the next Show is not modal unless the flag is set
		// again.
		modalDialog = false;

		if (onDialogClosed != null) {
			onDialogClosed ();
		}

		gameObject.SetActive (IsOpen);
        
        if (onHide != null)
			onHide ();
	}
	
	/// <summary>
	/// Re-enables every BoxCollider2D and BoxCollider found under the dialog.
	/// </summary>
	void EnableColliders ()
	{
		BoxCollider2D[] colliders = gameObject.GetComponentsInChildren<BoxCollider2D> ();
		for (int i = 0; i < colliders.Length; i++) {
			colliders [i].enabled = true;
		}
		
		BoxCollider[] collidersUI = gameObject.GetComponentsInChildren<BoxCollider> ();
		for (int i = 0; i < collidersUI.Length; i++) {
			collidersUI [i].enabled = true;
		}
	}
}
