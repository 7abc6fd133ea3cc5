using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

using util;
using MiniJSON;
using Spine.Unity;
using GooglePlayGames;
using UnityEngine.Purchasing;

using UnityEngine.UI;
using manager;
using data;
using logger;
#if UNITY_5
using UnityEngine.Advertisements;
#endif

public class GlobalScene : MonoBehaviour
{
    public delegate void Runnable ();

    private IList<Runnable> RunnableList;
    private IList<Updateable> UpdateableList;

    private IList<Runnable> temporaryRunnable;

    
    /** For sending a log once, not each tick */
    protected bool isLogSent = false;

    public virtual void Start() {
        HttpClientManager.getInstance().globalScene = this;
        RunnableList = new List<Runnable> ();
        UpdateableList = new List<Updateable> ();
        temporaryRunnable = new List<Runnable> ();
        DataManager.GetInstanse ().scene = this;
        logger.Logger.GetInstance().globalScene = this;

        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate ();

        StartCoroutine (HttpClientManager.getInstance().Download ());
    }

    public virtual void Update() {
        if(UpdateableList != null) {
            for(int i = 0; i < UpdateableList.Count; i++) {
                UpdateableList[i].Update();
            }
        }

        if(temporaryRunnable != null) {
            // Network callbacks add to it from their own thread (RunOnMainThread).
            lock(temporaryRunnable) {
                for(int i = 0; i < temporaryRunnable.Count; i++) {
                    RunnableList.Add(temporaryRunnable[i]);
                }
                temporaryRunnable.Clear();
            }
        }
        if(RunnableList != null) {
            for(int i = 0; i < RunnableList.Count; i++) {
                try {
                    RunnableList[i]();
                }catch(Exception e) {
                    Debug.Log(e.Message + "\n" + e.StackTrace);
                    HttpClientManager.getInstance().SendLog(e.StackTrace);
                }
            }
            RunnableList.Clear();
        }
    }

    public static void RestartGame ()
    {
        ClearManagers ();
        Application.LoadLevel(0);
    }

    public static void ClearManagers ()
    {
        AvailableFundsSpendingManager.ClearInstance ();
        BreedManager.ClearInstance ();
        ClanChatManager.ClearInstance();
        ClanManager.ClearInstance ();
        DataManager.ClearInstance ();
        DialogManager.ClearInstance ();
        FacebookManager.ClearInstance ();
        GoalManager.ClearInstance ();
        HttpClientManager.ClearInstance ();
        InventoryManager.ClearInstance ();
        LayoutManager.ClearInstance ();
        MessageLogManager.ClearInstance ();
        NewsManager.ClearInstance ();
        OptimalSpineManager.ClearInstance ();
        PreferenceManager.ClearInstance ();
        PurchaseManager.ClearInstance ();
        ShopDataManager.ClearInstance ();
        SoundManager.ClearInstance ();
        TutorialManager.ClearInstance ();
        UnlockedGoodsManager.ClearInstance ();
        AdManager.ClearInstance ();
        APIManager.ClearInstance();
        Global.currentViewMode = Global.ViewMode.viewModeUser;
    }


    public virtual void OnDestroy() {
        StopAllCoroutines ();
    }

    public void RunOnMainThread(Runnable run) {
        lock(temporaryRunnable) {
            if(!temporaryRunnable.Contains(run)) {
                temporaryRunnable.Add(run);
            }
        }
    }

    public void AddUpdateable(Updateable updateable) {
        UpdateableList.Add(updateable);
    }

    public void RemoveUpdateable(Updateable updateable) {
        UpdateableList.Remove(updateable);
    }

    /// <summary>
    /// Quit the game
    /// </summary>
    public virtual void QuitApplication() {
        NotificationManager.getInstance().SetNotificationsEnabled(PreferenceManager.getInstance().IsNotificationsEnabled());
        Application.Quit();
    }


 
}
