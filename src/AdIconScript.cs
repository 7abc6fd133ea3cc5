/*
 * Serves as the clickable ad icon: a click, or a 5-second timer started once after ready is set,
 * opens the shared ad dialog. Auto-opening is limited per ad by a count kept through
 * PreferenceManager. Other threads can queue delegates here, and each frame Update moves them from
 * a locked intake list to a run list and runs them on the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using util;
using manager;

public class AdIconScript : MonoBehaviour {

	public delegate void Runnable();

	public static readonly int DEFAULT_CAMERA_SIZE = 3;

	#region thread callbacks
	private IList<Runnable> RunnableList = new List<Runnable>();
	private IList<Runnable> temporaryRunnable = new List<Runnable>();
	#endregion

	public bool ready;
	public GameScene gameScene;
	public Texture2D adTexture;

	private AdDialogScript adDialogScript;
	private bool timerSeted = false;

	void Start () {
		gameScene = Camera.main.GetComponent<GameScene>();
	}

	public void ShowAdDialog() {
		if (adDialogScript == null) {
			adDialogScript = (Instantiate(Resources.Load("Prefabs/AdDialog")) as GameObject).GetComponent<AdDialogScript>();
			AdDialogScript.instance = adDialogScript;
			// Scales the dialog by camera size over 3, so an orthographic size of 6 doubles it.
			adDialogScript.gameObject.transform.localScale *= Camera.main.orthographicSize/DEFAULT_CAMERA_SIZE;
		}

		// While a loading dialog is open, Show waits for that dialog's onHide instead of opening
		// over it.
		if (gameScene.loadingDialog.isOpen) {
			gameScene.loadingDialog.onHide += adDialogScript.Show;
		} else if (gameScene.loadingBlackDialog.isOpen) {
			gameScene.loadingBlackDialog.onHide += adDialogScript.Show;
		} else {
			adDialogScript.Show();
		}
	}
	
	public void OnMouseDown () {
		if (!ready)
			return;

		this.ShowAdDialog();
	}

	void Update () {
		// timerSeted makes this check run once per icon, even when no timer ends up being started.
		if (ready && !timerSeted) {
			timerSeted = true;
			AdData data = AdManager.GetInstance().adData;
			int count = PreferenceManager.getInstance().GetInterstatialAdCount(data.id);
			if (Debug.isDebugBuild) {
				Debug.Log("count = " + count);
			}
			if (Debug.isDebugBuild) {
				Debug.Log("PreferenceManager.getInstance().IsTutorialPassed() = " + PreferenceManager.getInstance().IsTutorialPassed());
			}
			// The ad auto-shows fullscreenCount times. For example, a fullscreenCount of 2 allows
			// counts 0 and 1.
			if (count < data.fullscreenCount) {
				if (Camera.main.GetComponent<GameScene>().tutorialDialogScript == null || !Camera.main.GetComponent<GameScene>().tutorialDialogScript.IsOpen) {
					if (Camera.main.GetComponent<GameScene>().alertDialogScript == null || !Camera.main.GetComponent<GameScene>().alertDialogScript.IsOpen) {
						// The count is raised when the timer is scheduled, not when the dialog
						// appears.
						PreferenceManager.getInstance().SetInterstatialAdCount(data.id, ++ count);
						Timer timer = new Timer(5f, false, true);
						timer.completeTimerHandler += () => {
							ShowAdDialog();
							Camera.main.GetComponent<GameScene>().RemoveUpdateable(timer);
						};
						Camera.main.GetComponent<GameScene>().AddUpdateable(timer);
					}
				}
			}
		}
		// Delegates run after the lock is released, so adding threads wait only for the copy; any
		// delegate queued while the list runs is run on the next frame.
		if (temporaryRunnable != null) {
			lock (temporaryRunnable) {
				for (int i = 0; i < temporaryRunnable.Count; i ++) {
					RunnableList.Add(temporaryRunnable[i]);
				}
				temporaryRunnable.Clear();
			}
		}
		if (RunnableList != null) {
			for (int i = 0; i < RunnableList.Count; i ++) {
				RunnableList[i]();
			}
			RunnableList.Clear();
		}
	}

	/// <summary>
	/// Skips a delegate that is already queued. The intake list is locked, so another thread may
	/// add while Update moves the list.
	/// </summary>
	public void RunOnMainThread(Runnable run) {
		lock (temporaryRunnable) {
			if (!this.temporaryRunnable.Contains(run)) {
				this.temporaryRunnable.Add(run);
			}
		}
	}

}
