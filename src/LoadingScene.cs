using data;
using manager;
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using util;

public class LoadingScene : GlobalScene
{
    private string userId;
    private bool isInitilized;
    private bool restoring;
    public AlertDialog alertDialogScript { get; set; }
    int current;
    IDictionary getResourcesJson;

    List<string> downloadDataURL;
    List<string> downloadDataPath;

    public Sprite loadingBg;
    public Camera cm;
    public UISlider progressBarSlider;
    ProgressBar progressBar;

    public override void Start()
    {
        try
        {
            ShopDataManager.ClearInstance();
            GoalManager.ClearInstance();
            alertDialogScript = LayoutManager.GetInstance().GetLayoutByName<AlertDialog>(LayoutManager.ALERT_DIALOG);
            setBackground();
            base.Start();

            Global.deviceModel = SystemInfo.deviceModel;
            Global.osVersion = SystemInfo.operatingSystem;

            Global.playStartTime = Util.GetUnixTimestamp(DateTime.Now);
            PreferenceManager.getInstance().SetPlayStartTime(Global.playStartTime);

            Util.ComputeSize();

            downloadDataURL = new List<string>();
            downloadDataPath = new List<string>();

            progressBar = progressBarSlider.GetComponent<ProgressBar>();
            if (PreferenceManager.CheckUserId())
            {
                RunOnMainThread(() =>
                {
                    Debug.Log("=============start3");
                    progressBar.changeStep();
                });
                userId = PreferenceManager.GetUserID();
                GetUserInfo();
            }
            else
            {
                Debug.Log("=============start4");
                if (Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION))
                {
                    Debug.Log("=============start5");
                    GoogleAuthenticateFirstTime();
                    Debug.Log(" Google auth-y -- calling GoogleAuthenticateFirstTime()");
                }
                else
                {
                    Debug.Log("=============start6");
                    CheckForNewUser();
                }
            }
        }
        catch (Exception e)
        {
            HttpClientManager.getInstance().SendLog(e);
            Debug.LogError("=============start exception " + e.Message);
            Debug.LogException(e);
        }
    }

    public void CheckForNewUser()
    {
        HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
        request.onSuccess += CheckForNewUserSuccess;
        HttpClientManager.getInstance().checkForNewUser(request);
    }

    public void HideAlertDialog()
    {
        alertDialogScript.Hide();
    }

    private void setBackground()
    {
        GameObject go = new GameObject("background");
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sortingOrder = -1;
        sr.sprite = loadingBg;

        //计算与屏幕契合的缩放值
        float horizontal = sr.sprite.bounds.size.x;
        float vertical = sr.sprite.bounds.size.y;
        float worldScreenHeight = cm.orthographicSize * 2.25f;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        float xLen = worldScreenWidth / horizontal;
        float yLen = worldScreenHeight / vertical;
        float biggerVlaue = xLen > yLen ? xLen : yLen;
#if UNITY_5_6
        go.transform.localScale = new Vector2(biggerVlaue, biggerVlaue);
#else
        go.transform.localScale = new Vector3(biggerVlaue, biggerVlaue);
#endif
    }

    public void CheckForNewUserSuccess(object jsonObject)
    {
        IDictionary returnObject = (IDictionary)jsonObject;
        if (int.Parse(returnObject["status"].ToString()) == 0)
        {
            progressBar.changeStep();
            RunOnMainThread(newUser);
        }
        else
        {
            userId = returnObject["user_id"].ToString();
            restoring = true;
        }
    }

    public void CreateNewUser()
    {
        progressBar.changeStep();
        newUser();
    }

    public void newUser()
    {
        HideAlertDialog();
        Debug.Log("======================= New User");
        PreferenceManager.getInstance().SetHasName(false);
        PreferenceManager.getInstance().SetMusic(1);
        PreferenceManager.getInstance().SetSound(1);
        int[] size = {800, 480};
        HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
        request.onSuccess += GetUserInfoSuccess;
        HttpClientManager.getInstance().getUserInfo(null, "-1", null, -1, -1, -1, size, null, "en", true, request);
    }

    public void GetUserInfo()
    {
        Debug.Log("======================= User Info");
        int[] size = {800, 480};
        HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
        request.onSuccess += GetUserInfoSuccess;
        HttpClientManager.getInstance().getUserInfo(userId, null, null, PreferenceManager.getInstance().getCoins(), PreferenceManager.getInstance().getFeather(), Int64.Parse(PreferenceManager.getInstance().getExperience()), size, null, "en", false, request);
    }

    public void GetUserInfoSuccess(object jsonObject)
    {
        RunOnMainThread(() =>
        {
            Debug.Log("======================= user Info Success");
            DataManager.GetInstanse().userData = new UserData((IDictionary)jsonObject);
            if (DataManager.GetInstanse().userData.configData.updateVersion > int.Parse(Constants.APP_VERSION))
            {
                RunOnMainThread(CheckForceUpdate);
            }
            else
            {
                PreferenceManager.getInstance().saveUserData(true, true, true);
                AddUpdateable(DataManager.GetInstanse().userData.claimTimer);
                if (manager.SpecialOfferManager.GetInstance().OfferExists())
                {
                    AddUpdateable(manager.SpecialOfferManager.GetInstance().offerTimer);
                }

                RunOnMainThread(DataManager.GetInstanse().userData.GetClaimedGoasIds);
                HttpClientManager.getInstance().syncUserCageId = DataManager.GetInstanse().userData.cageData.userCageId;

                HttpClientManager.getInstance().cageOwnerId = DataManager.GetInstanse().userData.cageData.userId;
                GetResources();
                NewsManager.GetInstance().Init();
            }
        });
    }


    public void CheckForceUpdate()
    {
        DialogManager.GetInstance().ShowOkDialog(null, DataManager.GetInstanse().userData.configData.updateDialogText, StringsConstants.update, new EventDelegate.Callback(() =>
        {
            OpenUpdateUrl();
        }), null);
    }

    public void OpenUpdateUrl()
    {
        Application.OpenURL(DataManager.GetInstanse().userData.configData.updateDialogUrl);
    }

    public void GetResources()
    {
        Debug.Log("======================= GetResources");
        PreferenceManager.SetUserId(DataManager.GetInstanse().userData.id);
        HttpClientManager.getInstance().userId = DataManager.GetInstanse().userData.id;
        HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
        request.onSuccess += GetResourcesSuccess;
        HttpClientManager.getInstance().getResources(Global.sizeString, "high", request);
    }

    public void GetResourcesSuccess(object jsonObject)
    {
        getResourcesJson = (IDictionary)jsonObject;

        if (getResourcesJson != null)
        {
            RunOnMainThread(processResources);
        }
    }

    public void GetInventoryItems()
    {
        HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
        request.onSuccess += GetInventorySuccess;
        HttpClientManager.getInstance().GetInventoryItems(request);
    }

    public void GetInventorySuccess(object jsonObject)
    {
        RunOnMainThread(() =>
        {
            IDictionary returnObject = (IDictionary)jsonObject;
            IList<object> parrots = (List<object>)returnObject["parrots"];
            for (int i = 0; i < parrots.Count; i++)
            {
                BirdData birdData = new BirdData((IDictionary)parrots[i]);
                InventoryManager.GetInstance().setCreaturesList(birdData);
            }

            IDictionary resources = (IDictionary)returnObject["resources"];

            if (resources != null)
            {
                processBirdResources(resources);
                processItemResources(resources);
            }
            Debug.Log("===================== GetInventorySuccess");
            HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);

            IList<object> items = (List<object>)returnObject["items"];
            for (int i = 0; i < items.Count; i++)
            {
                ItemData itemData = new ItemData((IDictionary)items[i]);
                InventoryManager.GetInstance().setItemsList(itemData);
            }
        });
    }

    public void RestoreUser()
    {
        HideAlertDialog();
        progressBar.changeStep();
        PreferenceManager.SetUserId(userId);
        PreferenceManager.getInstance().SetTutorialPassed(true);
        PreferenceManager.getInstance().SetHasName(true);
        PreferenceManager.getInstance().SetMusic(1);
        PreferenceManager.getInstance().SetSound(1);
        PreferenceManager.getInstance().SetJustConnected(true);
        PreferenceManager.getInstance().ClearUserData();
        GetUserInfo();
    }

    public override void Update()
    {
        try
        {
            base.Update();
            if (restoring)
            {
                Debug.Log("======================== Restoring");
                DialogManager.GetInstance().ShowAlertDialog(StringsConstants.restoringMessage,
                                                                StringsConstants.restoreDesc,
                                                                StringsConstants.restore, StringsConstants.newGame, false,
                                                                RestoreUser, CreateNewUser, null, true);
                restoring = false;
            }
            if (isInitilized)
            {
                Debug.Log("======================= LaodGamesene");
                Application.LoadLevel("GameScene");
            }

            if (Input.GetKeyDown(KeyCode.Escape) && !alertDialogScript.IsOpen)
            {
                DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.exitGameMessage,
                                                            StringsConstants.quit, StringsConstants.cancel, false,
                    () =>
                    {
                        QuitApplication();
                    },
                    ()=>
                    {
                        HideAlertDialog();
                    }, null, true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("==================== Exception " + e.Message);
            if (!isLogSent)
            {
                HttpClientManager.getInstance().SendLog(e);
                isLogSent = true;
            }
            Debug.LogException(e);
        }
    }

    void DownloadCompleted(string url)
    {
        Debug.Log("=====================DownloadCompleted");
        current++;
        if (current < downloadDataURL.Count)
        {
            HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
        }
        else
        {
            isInitilized = true;
            progressBar.changeStep();
        }
    }

    void processResources()
    {
        IDictionary jsonObject = getResourcesJson;

        Debug.Log("============== URL : " + jsonObject["url"]);
        processBirdResources(jsonObject);
        processItemResources(jsonObject);
        processBackResources(jsonObject);
        
        progressBar.stepTimes[1] *= downloadDataURL.Count;
        progressBar.changeStep();
        GetInventoryItems();
    }

    void processBirdResources(IDictionary jsonObject)
    {
        String url = jsonObject["url"].ToString();
        DataManager.GetInstanse().birdPackPath = Application.persistentDataPath + "/birds";
        DataManager.GetInstanse().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
        
        List<object> originalDatas = (List<object>)jsonObject["birds"];
        List<object> textureXmlDatas = (List<object>)jsonObject["birds_xmls"];

        for (int i = 0; i < originalDatas.Count; i++)
        {
            IDictionary resourceData = (IDictionary)originalDatas[i];
            String birdName = resourceData["specie"].ToString();
            String itemPath = DataManager.GetInstanse().birdPackPath + "/" + birdName;
            if (!System.IO.Directory.Exists(itemPath))
            {
                System.IO.Directory.CreateDirectory(itemPath);
            }
            List<object> datas = (List<object>)resourceData["images"];
            for (int j = 0; j < datas.Count; j++)
            {
                String tmpUrl = url + datas[j].ToString();
                downloadDataURL.Add(tmpUrl);
                downloadDataPath.Add(itemPath);
            }
        }

        for (int i = 0; i < textureXmlDatas.Count; i++)
        {
            String tmpUrl = url + textureXmlDatas[i].ToString();
            if (!System.IO.Directory.Exists(DataManager.GetInstanse().birdXmlPath))
            {
                System.IO.Directory.CreateDirectory(DataManager.GetInstanse().birdXmlPath);
            }
            downloadDataURL.Add(tmpUrl);
            downloadDataPath.Add(DataManager.GetInstanse().birdXmlPath);
        }
    }

    void processBackResources(IDictionary jsonObject)
    {
        String url = jsonObject["url"].ToString();
        Global.themeURL = url;
        IDictionary background = (IDictionary)jsonObject["back"];
        // process background
        String name = background["name"].ToString();
        bool spine = Util.OptInt(background, "spine", 1) == 1;
        DataManager.GetInstanse().backGroundId = name;
        DataManager.GetInstanse().backgroundPath = Application.persistentDataPath + "/backgrounds/" + name;
        if (!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(name))
            DataManager.GetInstanse().userData.userThemeIdsDic.Add(name, spine);
        string backPath = DataManager.GetInstanse().backgroundPath;
        if (!System.IO.Directory.Exists(backPath))
        {
            System.IO.Directory.CreateDirectory(backPath);
        }
        List<object> background_datas = (List<object>)background["images"];
        for (int i = 0; i < background_datas.Count; i++)
        {
            String tmpUrl = background_datas[i].ToString();
            tmpUrl = url + tmpUrl;
            downloadDataURL.Add(tmpUrl);
            downloadDataPath.Add(backPath);
        }
    }

    void processItemResources(IDictionary jsonObject)
    {
        String url = jsonObject["url"].ToString();
        DataManager.GetInstanse().itemPackPath = Application.persistentDataPath + "/items";
        DataManager.GetInstanse().itemXmlPath = Application.persistentDataPath + "/items/items_xmls";

        if (jsonObject.Contains("items_xmls"))
        {
            String tmpUrl = url + jsonObject["items_xmls"].ToString();
            if (!System.IO.Directory.Exists(DataManager.GetInstanse().itemXmlPath))
            {
                System.IO.Directory.CreateDirectory(DataManager.GetInstanse().itemXmlPath);
            }
            downloadDataURL.Add(tmpUrl);
            downloadDataPath.Add(DataManager.GetInstanse().itemXmlPath);
        }
        
        List<object> originalDatas = (List<object>)jsonObject["items"];

        for (int i = 0; i < originalDatas.Count; i++)
        {
            IDictionary resourceData = (IDictionary)originalDatas[i];
            String itemName = resourceData["name"].ToString();
            String itemPath = DataManager.GetInstanse().itemPackPath + "/" + itemName;
            if (!System.IO.Directory.Exists(itemPath))
            {
                System.IO.Directory.CreateDirectory(itemPath);
            }
            List<object> datas = (List<object>)resourceData["images"];
            for (int j = 0; j < datas.Count; j++)
            {
                String tmpUrl = url + datas[j].ToString();
                downloadDataURL.Add(tmpUrl);
                downloadDataPath.Add(itemPath);
            }
        }
    }

#region Google Plus Login

    public void GoogleAuthenticateFirstTime()
    {
        try
        {
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("Success = " + success);
                if (success)
                {
                    PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(true);
                    Debug.Log("Google auth -- GoogleAuthenticateFirstTime() success: Social.Active.localUser.id = " + Social.Active.localUser.id);
                    Debug.Log("Google auth -- GoogleAuthenticateFirstTime() success: Social.localUser.id = " + Social.localUser.id);
                    HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
                    request.onSuccess += CheckForGoogleConnectedAccountSuccess;
                    HttpClientManager.getInstance().checkForGoogleConnectedAccount(Social.Active.localUser.id, request);
                }
                else
                {
                    Debug.Log("Google auth --  GoogleAuthenticateFirstTime() NO success");
                    CheckForNewUser();
                }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("catch " + e.Message);
            Debug.Log(e.Message + "\n" + e.StackTrace);
        }
}

    public void CheckForGoogleConnectedAccountSuccess(object jsonObject)

    {
        Debug.Log("Google auth -- CheckForGoogleConnectedAccountSuccess");
        IDictionary returnObject = (IDictionary) jsonObject;
        if (int.Parse(returnObject["status"].ToString()) == 0)
        {
            progressBar.changeStep();
            Debug.Log("Google auth -- no connected account - create new one");
            RunOnMainThread(newUser);
        }
        else
        {
            userId = returnObject["user_id"].ToString();
            Debug.Log("Google auth -- Restore the existing account " + userId);
            RunOnMainThread(RestoreUser);

        }
    }
    #endregion
}
