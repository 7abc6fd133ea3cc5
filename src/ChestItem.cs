/*
 * Controls a chest item with two frames: full (frame 0) and empty (frame 1). Interact and
 * ChangeState both open it through SetFullness(EMPTY). Opening marks the cage's chest empty in
 * user data, notifies the server and action manager, syncs the cage and adds elixirs in the game
 * scene. It then flies one popup per gained elixir from the chest with iTween. Scout view blocks
 * the change with a toast, and setting the current fullness again does nothing.
 */
using util;
using manager;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using data;

public class ChestItem : item.ItemController
{
	public static readonly int FULL = 1;
	public static readonly int EMPTY = 2;
	/// <summary>
	/// Tracks the shown fullness so SetFullness can skip repeats; initItemSettings syncs it from
	/// isEmpty.
	/// </summary>
	private int curFullness = EMPTY;

    public bool isEmpty { get; set; }

    public override void initItemSettings()
    {
        base.initItemSettings();
        if (isEmpty)
        {
            gotoAndStop(1);
            curFullness = EMPTY;
        }
        else
        {
            gotoAndStop(0);
            curFullness = FULL;
        }
    }

    public override void Interact()
    {
        SetFullness(EMPTY);
    }

    /// <summary>
    /// Unlike Interact, this writes isChestEmpty before calling SetFullness, so the flag is set
    /// even when scout mode makes SetFullness return early.
    /// </summary>
    public override void ChangeState()
    {
        DataManager.GetInstanse().userData.cageData.isChestEmpty = true;
        SetFullness(EMPTY);
    }        

    private void OnLongTouch()
    {
    }

    /// <summary>
    /// For each entry with a positive added count, creates an ElixirPopup under the UI camera and
    /// files it in the friend or user elixir list by view mode. It places the popup over the chest,
    /// then tweens it along a two-point path; at the end iTween calls OnElixirComplete on the
    /// popup.
    /// </summary>
    public void AnimateElixirs(IList<ElixirData> elixirDataList)
    {
        Vector2 manWorldPos = new Vector2(this.transform.position.x, this.transform.position.y);
        Vector2 manScreenPos = Camera.main.WorldToScreenPoint(manWorldPos);
        Vector2 initialPoint = InputController.GetInstance().uiCamera.WorldToScreenPoint(manScreenPos);

        for (int i = 0; i < elixirDataList.Count; i++)
        {
            if (elixirDataList[i].addedElixirCount > 0)
            {
               
                GameObject go = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, Resources.Load("Prefabs/ElixirPopup") as GameObject);
                ElixirPopupPrefab elixirTile = go.GetComponent<ElixirPopupPrefab>();
                elixirTile.elixirData = elixirDataList[i];

                if(Global.currentViewMode == Global.ViewMode.viewModeFriend)
                    gameScene.friendsElixirsList.Add(go);
                else
                    gameScene.userElixirsList.Add(go);
                
                // The chest's world position goes to screen space via the main camera, then back
                // to world via the UI camera, so the popup appears over the chest in the UI layer.
                Vector2 v = Camera.main.WorldToScreenPoint(this.transform.position);
                v = InputController.GetInstance().uiCamera.ScreenToWorldPoint(v);
                go.transform.position = v;

                v = InputController.GetInstance().uiCamera.WorldToScreenPoint(gameScene.breedLabBtn.gameObject.transform.position);
                v = Util.GetWorldPositionOnPlane(v, 0);

                float chestY = transform.position.y;
                float chestX = transform.position.x;
                float chestX2 = chestX / 2;
                float chestY2 = chestY / 2;
                // The path's middle point sits at a fraction of the chest's x (x/1.5 for friends,
                // x/2 otherwise), around half its y ±0.2. For example, a chest at (3, 2) in user
                // view gives a middle point at x 1.5, y 0.8–1.2.
                float chestX3 = chestX / 1.5f;
                // endX is taken from the x of the converted button position,
                // plus 4.
                float endX = v.x + 4f;
                float endX2 = gameScene.breedLabBtn.gameObject.transform.position.x / 10;
                float positionY = gameScene.breedLabBtn.gameObject.transform.position.y;
                float positionZ = gameScene.breedLabBtn.gameObject.transform.position.z;
                Vector2 vEnd = InputController.GetInstance().uiCamera.WorldToScreenPoint(new Vector3(endX2, positionY, positionZ));
                vEnd = Util.GetWorldPositionOnPlane(vEnd, 0);
                Hashtable itweenOptions = new Hashtable();
                itweenOptions.Add("oncomplete", "OnElixirComplete");
                itweenOptions.Add("easetype", iTween.EaseType.linear);
                itweenOptions.Add("onCompleteTarget", go);
                Vector3 randomPoint;
                Vector3 endPoint;
                // In friend view all popups fly together in 1 s to endX. In user view each popup
                // gets a random 0.1–0.6 s delay and a 0.8–1.5 s duration, and end points spread by
                // index, so the third popup ends at x = 1.2.
                if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
                {
                    itweenOptions.Add("time", 1);
                    randomPoint = new Vector2(chestX3, UnityEngine.Random.Range(chestY2 - 0.2f, chestY2 + 0.2f));
                    endPoint = new Vector2(endX, chestY + UnityEngine.Random.Range(-0.3f, 0.3f));
                }
                else
                {
                    itweenOptions.Add("delay", UnityEngine.Random.Range(0.1f, 0.6f));
                    itweenOptions.Add("time", UnityEngine.Random.Range(0.8f, 1.5f));
                    randomPoint = new Vector2(chestX2, UnityEngine.Random.Range(chestY2 - 0.2f, chestY2 + 0.2f));
                    endPoint = new Vector2(i * 0.6f, chestY + UnityEngine.Random.Range(-0.3f, 0.3f));
                }
                // Both path points are converted from main-camera world space to UI-camera world
                // space, matching the space the popup lives in.
                randomPoint = InputController.GetInstance().uiCamera.ScreenToWorldPoint((Vector2)Camera.main.WorldToScreenPoint(randomPoint));
                endPoint = InputController.GetInstance().uiCamera.ScreenToWorldPoint((Vector2)Camera.main.WorldToScreenPoint(endPoint));
                itweenOptions.Add("path", new Vector3[] { randomPoint, endPoint });
                
                iTween.MoveTo(go, itweenOptions);
            }
        }
    }

	/// <summary>
	/// The scout-mode and unchanged-value returns come before any data, server or scene update, so
	/// a repeated call sends no request and grants no elixirs.
	/// </summary>
	public void SetFullness (int value)
	{
		if (Global.currentViewMode == Global.ViewMode.viewModeScout) {
			Util.ShowToastMassage (StringsConstants.scoutMode, Color.white, Constants.TOAST_TIME);
			return;
		}
		if (curFullness == value) {
			return;
		}

        DataManager.GetInstanse().userData.cageData.isChestEmpty = true;
        curFullness = value;

		HttpClientManager.getInstance ().setOpenChest (DataManager.GetInstanse ().userData.cageData.userCageId,new HttpClientManager.RequestObject());
        ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CHEST, gameObject, true);

        gameScene.callSyncCage();
       
		// Only emptying grants elixirs; AnimateElixirs reads gameScene.addedElixirList right after
		// AddElixir runs.
		if (value == EMPTY) {
			gotoAndStop (1);
			gameScene.AddElixir ();
			AnimateElixirs (gameScene.addedElixirList);
		}
		else {
			gotoAndStop (0);
		}
	}
}
