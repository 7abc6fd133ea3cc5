/*
 * Routes each frame's touch, mouse and Escape input either to open dialogs or to the world through
 * ScreenController, and turns UI colliders on and off as dialogs open and close. Start finds the
 * scene objects, caches every Dialog under the dialog container and subscribes to the Dialog open
 * and close events. Update then scans that cached list to decide who gets each input.
 * AllowWorldTouch and CheckElixirOrEgg gate a press before it reaches the world, and
 * CheckElixirOrEgg can itself consume the press. The touchedColliders buffer and the inputData
 * object are reused across frames and methods.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using creature;

public class InputController : MonoBehaviour{
    /// <summary>
    /// Never assigned, so it holds the default 0 and is compared against counts of open dialogs.
    /// </summary>
    private static readonly int NO_OPEN_DIALOG;
	public Camera uiCamera;
	public GameObject uiPanel;
	public GameObject uiRoot;
	private GameScene gameScene;
	private Collider2D[] touchedColliders;
	private ScreenController screenController;
	private bool dragging;
	private bool newTouch;
    private bool longPressDetected;
    private float touchTime;
    private Collider2D colliderTodrag;
	private CagesDialog dialogToDrag;
	private readonly static int SINGLE_OPEN_DIALOG = 1;
	private readonly static int DIALOG_OPEN_IN_DIALOG = 2;
	private readonly static float LONG_TOUCH_TIME = 1f;
	/// <summary>
	/// One instance is shared by every OnLongTouch message; a receiver writes ForwardToDescedants
	/// into it to change how the long press is latched.
	/// </summary>
	private InputData inputData = new InputData();

	public GameObject dialogContainer;
	public Dialog[] dialogList;
	private Dialog openDialog;
	public static bool gamePaused = false;
	public static InputController instance;
	private bool isLogSent = false;

    public bool IsUIEnabled
    {
        get;
        set;
    }

	/// <summary>
	/// Start stores the scene component in instance, so once it has run this returns that
	/// component.
	/// </summary>
	public static InputController GetInstance()
	{
		if (instance == null)
		{
			instance = new InputController();
		}
		return instance;
	}

	void Awake() {

	}

	void Start(){
		try
		{
			uiRoot = GameObject.Find("UI Root (2D)");
			uiCamera = GameObject.Find("Camera").GetComponent<Camera>();
			uiPanel = GameObject.Find("UI Panel");
			dialogContainer = GameObject.Find("Dialog Container");
			screenController = GameObject.Find("ScreenLayer").GetComponent<ScreenController>();
			instance = this;
			gameScene = Camera.main.GetComponent<GameScene>();
			IsUIEnabled = true;
			// Passing true includes inactive children, so dialogs that are hidden now are still in
			// the list that every input check scans.
			dialogList = dialogContainer.GetComponentsInChildren<Dialog>(true);
			Dialog.onDialogOpened += DisableUITouches;
			Dialog.onDialogClosed += EnableUITouches;
		}
		catch (Exception e)
		{
            manager.HttpClientManager.getInstance().SendLog(e);
			Debug.LogException(e);
		}
	}

	void Update(){
		try
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Counting stops at two: with dialogs A and B open in list order, A is stored in
				// openDialog and the loop breaks on B, so openDialog is the first open dialog and
				// dialogCount ends as 0, 1 or 2.
				int dialogCount = 0;
				foreach (Dialog dialog in dialogList)
				{
					if (dialog.IsOpen)
					{
						dialogCount++;
						if (dialogCount == DIALOG_OPEN_IN_DIALOG)
						{
							break;
						}
						openDialog = dialog;
					}
				}
				
				// A lone shop dialog that shows its content steps back to its menu instead of
				// closing.
				if (dialogCount == SINGLE_OPEN_DIALOG && gameScene.ShopDialogScript.IsOpen && gameScene.ShopDialogScript.CurrentMode == ShopDialog.ShopMode.content)
				{
					gameScene.ShopDialogScript.BackToMenuPanel();
				}
				else if (dialogCount != NO_OPEN_DIALOG)
				{
					// While the breed lab spins, or when the open dialog can't be closed here (UI
					// root inactive or dialog modal), Escape only shakes the breed lab button.
					if (openDialog is BreedLabDialog && ((BreedLabDialog)openDialog).isSpinMode)
					{
						gameScene.breedLabScript.ShakeButton();
					}
					else if (uiRoot.activeSelf && !openDialog.modalDialog)
					{
                        openDialog.Hide();
                    }
					else
					{
						gameScene.breedLabScript.ShakeButton();
					}
				} 
				// The ad dialog is not in dialogList; hiding it raises dialogCount so the quit
				// prompt below is not shown on the same press.
				if (AdDialogScript.instance != null && AdDialogScript.instance.IsOpen)
				{
					dialogCount++;
					AdDialogScript.instance.Hide();
				}
				// With nothing open, Escape closes the chat; while the loading screen is up
				// without a connection it offers only quitting; otherwise the cage is synced
				// before the exit prompt.
				if (dialogCount == NO_OPEN_DIALOG)
				{
					if (gameScene.chatScript.isOpen)
					{
						gameScene.chatScript.Close();
					}
					else if (gameScene != null && gameScene.loadingBlackDialog.isOpen && !manager.HttpClientManager.CheckForInternetConnection())
					{
						manager.DialogManager.GetInstance().ShowOkDialog(null, StringsConstants.NO_NETWORK, StringsConstants.quit,
							delegate ()
							{
								gameScene.QuitApplication();
							});
						// Returning here skips the rest of this frame's input, including the
						// mouse-up handling.
						return;
					}
					else
					{

						gameScene.callSyncCage();
						manager.DialogManager.GetInstance().ShowAlertDialog(null,
								StringsConstants.exitGameMessage, StringsConstants.quit, StringsConstants.cancel, false,
								delegate () {
									gameScene.QuitApplication();
								},
								delegate () {
									manager.DialogManager.GetInstance().HideAlertDialog();
								});

					}
				}
			}
			if (Input.touchCount > 0 && !gameScene.isSelectorOpen)
			{
                // While the loading dialog is open, the whole frame's touch and mouse handling is
                // skipped.
                if (gameScene.loadingDialog.isOpen)
                {
                    return;
                }

                Touch touch = Input.touches[0];
                
				bool dialogIsOpen = false;
				// touchTime marks when the touch began or last moved, so a stationary touch's age
				// is measured from that moment.
				if (touch.phase != TouchPhase.Stationary)
				{
					touchTime = Time.time;
                    longPressDetected = false;
                }
				bool uiHit = false;
				// Only the first open dialog is checked; if it is tagged Alert Dialog the touch
				// counts as a UI hit, so a tap outside it does not close it.
				foreach (Dialog dialog in dialogList)
				{
					if (dialog.IsOpen)
					{
						if (dialog.tag.Equals("Alert Dialog"))
						{
							uiHit = true;
						}
						dialogIsOpen = true;
						break;
					}
				}
				if (dialogIsOpen)
				{
					if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
					{
						gameScene.RemoveCleanParticles();
					}

					// The buffer is sized to the number of dialogs, and OverlapPointNonAlloc
					// returns no more hits than it can hold.
					if (touchedColliders == null || touchedColliders.Length != dialogList.Length)
					{
						touchedColliders = new Collider2D[dialogList.Length];
					}						
					Vector2 p = uiCamera.ScreenToWorldPoint(touch.position);

					int hitCount = Physics2D.OverlapPointNonAlloc(p, touchedColliders);
					for (int i = 0; i < hitCount; i++)
					{
						Collider2D col = touchedColliders[i];
						if (col.gameObject.GetComponent<Dialog>() != null)
						{
							// As written, OnTouchDown goes to the hit dialog's collider on every
							// phase except Began; the first dialog hit ends the search.
							if (touch.phase != TouchPhase.Began)
							{
								col.SendMessage("OnTouchDown", inputData, SendMessageOptions.DontRequireReceiver);
							}
							uiHit = true;
							break;
						}
					}

					// A touch that hit no dialog: on its first frame the first open and ready
					// dialog is hidden while the UI root is active, so each tap outside closes one
					// dialog.
					if (!uiHit)
					{
						if (touch.phase == TouchPhase.Began)
						{
							foreach (Dialog dialog in dialogList)
							{
								if (dialog.IsOpen && dialog.IsReady && uiRoot.activeSelf)
								{
                                    dialog.Hide();
                                    break;
								}
							}
							Array.Clear(touchedColliders, 0, touchedColliders.Length);
						}
						if (touch.phase == TouchPhase.Ended)
						{
							uiHit = false;
							Array.Clear(touchedColliders, 0, touchedColliders.Length);
						}
					}
					else if (gameScene.friendsDialogScript.IsOpen)
					{
						for (int k = 0; k < hitCount; k++)
						{
							Collider2D col = touchedColliders[k];
							if (touch.phase == TouchPhase.Stationary)
							{
								if (!longPressDetected && Time.time - touchTime > LONG_TOUCH_TIME)
								{
									col.gameObject.SendMessage("OnLongTouch", inputData, SendMessageOptions.DontRequireReceiver);
									if (!inputData.ForwardToDescedants)
									{
                                        longPressDetected = true;
                                    }
								}
							}
							else
							{
                                longPressDetected = false;
                                touchTime = Time.time;
                            }
						}
					}
					// Clearing leaves no collider references in the shared buffer between frames.
					Array.Clear(touchedColliders, 0, touchedColliders.Length);
				}
				else
				{
					// With no dialog open, a hit on a chat or UI collider keeps the touch from the
					// world; otherwise it becomes a down on Began and a drag on later phases.
					bool uiTouched = false;
					Vector2 p = uiCamera.ScreenToWorldPoint(Input.mousePosition);
					if (touchedColliders == null || touchedColliders.Length != dialogList.Length)
					{
						touchedColliders = new Collider2D[dialogList.Length];
					}
					int hitCount = Physics2D.OverlapPointNonAlloc(p, touchedColliders);
					for (int i = 0; i < hitCount; i++)
					{
						Collider2D col = touchedColliders[i];
						if (col.gameObject.tag.Equals("Chat Dialog") || col.gameObject.tag.Equals("UI"))
						{
							// A chat or UI collider was hit: the world should not get the
							// touch.
							uiTouched = true;
							break;
						}
					}
					if (!uiTouched)
					{
						if (touch.phase == TouchPhase.Began)
						{
							// Egg and elixir pickups are checked only at touch start; a claimed elixir
							// or opened egg consumes the touch, as on the mouse path.
							if (CheckElixirOrEgg(touch.position))
							{
								screenController.ScreenTouchDown(touch.position);
							}
						}
						else
						{

							screenController.ScreenTouch(touch.position);
						}
					}
					// The touch-up is sent even when the touch lay on chat or UI, so a drag that
					// ends over the UI still finishes.
					if (touch.phase == TouchPhase.Ended)
					{
						screenController.ScreenTouchUp(touch.position);
					}
				}
			}
			// The mouse press path runs when the touch path did not, so in the editor or on desktop
			// clicks drive the world the same way and a device's mirrored touch is not handled twice.
			else if (Input.GetMouseButton(0))
			{
				if (AllowWorldTouch())
				{
					if (Input.GetMouseButtonDown(0))
					{
						screenController.ScreenTouchDown(Input.mousePosition);
					}
					else
					{
						screenController.ScreenTouch(Input.mousePosition);
					}
				}
			}
			// Mouse-up always ends the touch, so clean mode stops even under an open dialog.
			if (Input.GetMouseButtonUp(0))
			{
				screenController.ScreenTouchUp(Input.mousePosition);
			}
		}
		catch (Exception e)
		{
            // Only the first exception is sent to the server, so an error repeating every frame is
            // logged remotely once, while each one still reaches the console.
            if (!isLogSent)
            {
                manager.HttpClientManager.getInstance().SendLog(e);
                isLogSent = true;
            }
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Returns true only when a mouse press may reach the world: no loading dialog, no open dialog,
	/// no chat collider under the pointer, no UI collider unless allowTouchUnderUI, and on the
	/// press frame nothing consumed by CheckElixirOrEgg; because that check claims elixirs and
	/// opens eggs, calling this on a press frame has those effects.
	/// </summary>
	public bool AllowWorldTouch(bool allowTouchUnderUI = false)
	{
		if (gameScene.loadingDialog.isOpen)
		{
			return false;
		}
		foreach (Dialog dialog in dialogList)
		{
			if (dialog.IsOpen)
			{
				return false;
			}
		}
		Vector2 p = uiCamera.ScreenToWorldPoint(Input.mousePosition);
		if (touchedColliders == null || touchedColliders.Length != dialogList.Length)
		{
			touchedColliders = new Collider2D[dialogList.Length];
		}
		int hitCount = Physics2D.OverlapPointNonAlloc(p, touchedColliders);
		for (int i = 0; i < hitCount; i++)
		{
			Collider2D col = touchedColliders[i];
			if (col.gameObject.tag.Equals("Chat Dialog") ||
				(col.gameObject.tag.Equals("UI") && !allowTouchUnderUI))
			{
				return false;
			}
		}
		if (Input.GetMouseButtonDown(0))
		{
			if (!CheckElixirOrEgg(Input.mousePosition))
			{
				return false;
			}
		}
		return true;
    }

	/// <summary>
	/// Returns false when the touch was consumed: first a UI-camera ray looks for a ready elixir
	/// popup to claim, then a main-camera ray for an egg whose dialog opens; only the first match
	/// acts, and true means the touch goes on to the world.
	/// </summary>
	public bool CheckElixirOrEgg(Vector2 touchPosition)
	{
		Ray ray = uiCamera.ScreenPointToRay(touchPosition);
		RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll (ray);
		int count = hits.Length;
		for (int i = 0; i < count; i++) {
			ElixirPopupPrefab elixirPopup = hits[i].transform.GetComponent<ElixirPopupPrefab> ();
			if (elixirPopup != null && elixirPopup.isReady) {
				elixirPopup.ClaimElixir ();
				return false;
			}
		}

		ray = Camera.main.ScreenPointToRay(touchPosition);
		hits = Physics2D.GetRayIntersectionAll(ray);
		count = hits.Length;
		for (int i = 0; i < count; i++)
		{
			SpineEggBird egg = hits[i].transform.GetComponent<SpineEggBird>();
			if (egg != null)
			{
				egg.ShowEggDialog();
				return false;
			}
		}
		return true;
    }

	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
            gamePaused = true;
            manager.PreferenceManager.getInstance().SetLastPlayTime(util.Util.GetUnixTimestamp(DateTime.Now));
            NotificationManager.getInstance().SetNotificationsEnabled(manager.PreferenceManager.getInstance().IsNotificationsEnabled());
        }
        else
		{
			long currentTime = util.Util.GetUnixTimestamp(DateTime.Now);
			long lastTime = manager.PreferenceManager.getInstance().GetLastPlayTime();
			// The difference is divided by 1000 with integer division before the comparison, so
			// 125999 becomes 125.
			if ((currentTime - lastTime) / 1000 >= util.Constants.PASSED_TIME_SECONDS_REALOAD)
			{
				// The reload branch leaves gamePaused true; only a short absence clears it here.
				gameScene.setCage(null, DataManager.GetInstanse().userData.cages[DataManager.GetInstanse().userData.curCage].userCageId);
			}
			else
			{
				gamePaused = false;
			}
        }
	}

	public void EnableUITouches()
	{
		// Unity's overloaded == reports a destroyed component as null, so a handler called through
		// the static dialog events after this object is gone returns early.
		if (this == null)
		{
			return;
		}
		// While loading, colliders stay disabled.
		if (gameScene.loadingDialog.isOpen)
		{
			return;
		}
		// If a dialog is still open after another closed, only the first open one regains its
		// colliders and the rest of the UI stays off.
		foreach (Dialog dialog in dialogList)
		{
			if (dialog.IsOpen)
			{
				BoxCollider[] colliders = dialog.GetComponentsInChildren<BoxCollider>();
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = true;
				}
				return;
			}
		}
		BoxCollider[] colliders2 = uiCamera.GetComponentsInChildren<BoxCollider>();
		for (int j = 0; j < colliders2.Length; j++)
		{
			colliders2[j].enabled = true;
		}
		SetChatState(true);
		if (AdManager.GetInstance().adIcon != null)
		{
			AdManager.GetInstance().adIcon.GetComponent<BoxCollider>().enabled = true;
		}
		IsUIEnabled = true;
	}

	public void DisableUITouches()
	{
		if (this == null)
		{
			return;
		}
		// A missing panel means the cached scene references are gone, so they are looked up again
		// before use.
		if (uiPanel == null)
		{
			uiCamera = GameObject.Find("Camera").GetComponent<Camera>();
			uiPanel = GameObject.Find("UI Panel");
			dialogContainer = GameObject.Find("Dialog Container");
			screenController = GameObject.Find("ScreenLayer").GetComponent<ScreenController>();
		}
		BoxCollider[] colliders2 = uiPanel.GetComponentsInChildren<BoxCollider>();
		for (int j = 0; j < colliders2.Length; j++)
		{
			colliders2[j].enabled = false;
		}
		// Every open dialog is disabled here, while EnableUITouches re-enables only the first open
		// one.
		foreach (Dialog dialog in dialogList)
		{
			if (dialog.IsOpen)
			{
				BoxCollider[] colliders = dialog.GetComponentsInChildren<BoxCollider>();
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = false;
				}
			}
		}
		SetChatState(false);
		if (AdManager.GetInstance().adIcon != null)
		{
			AdManager.GetInstance().adIcon.GetComponent<BoxCollider>().enabled = false;
		}
		IsUIEnabled = false;
	}

	public void SetChatState(bool enabled)
	{
		// Chat colliders change only while the chat is open.
		if (gameScene.chatScript.isOpen)
		{
			BoxCollider[] colliders = gameScene.chatScript.GetComponentsInChildren<BoxCollider>();
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = enabled;
			}
		}
	}

    /// <summary>
    /// Carries the answer a receiver of OnLongTouch gives back to the long-press loop in Update.
    /// </summary>
    public class InputData
	{
		public bool ForwardToDescedants { get; set; }
	}
}
