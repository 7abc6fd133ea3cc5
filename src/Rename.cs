/*
 * Dialog for changing the user's first name. Start caches the scene and the profile tab's name
 * label, and Show clears the input. RenameUser sends the typed name behind the loading screen. The
 * server reply is handled on the main thread by SetUserNameSuccess. A returned name equal to the
 * current first name is treated as failure and shows a toast.
 */
using UnityEngine;
using System.Collections;
using manager;
using util;

public class Rename : Dialog
{
    private GameScene gameScene;
    private string curName;
    private UILabel userName;
    public UIInput input;
    private bool isClicked = false;

    // Use this for initialization
    void Start()
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        userName = gameScene.friendsDialogScript.profileTabScript.userName;
        input.isSelected = false;
    }

    public override void Show()
    {
        base.Show();
        input.value = string.Empty;
    }

    public void RenameUser()
    {
        curName = input.value;
        DialogManager.GetInstance().ShowLoadingScreen();
        HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
        requestObj.onSuccess += HandleSetUserName;
        HttpClientManager.getInstance().RenameUser(curName, requestObj);
    }

    void HandleSetUserName(object jsonObject)
    {
        gameScene.RunOnMainThread(delegate ()
        {
            SetUserNameSuccess(jsonObject);
        });
    }

    public void SetUserNameSuccess(object obj)
    {
        // If "name" is missing, the result is an empty string. The server name is only compared;
        // the value stored below is curName, the text typed when the request was sent.
        string name = Util.OptString((IDictionary)obj, "name", string.Empty);

        if (name.Equals(DataManager.GetInstanse().userData.firstName))
        {
            DialogManager.GetInstance().HideLoadingScreen();
            Util.ShowToastMassage(StringsConstants.userRenameFailed, Color.white, Constants.TOAST_TIME);
        }
        else
        {
            DialogManager.GetInstance().HideLoadingScreen();
            // On success the name is written to user data, friend data, the profile label and the
            // friends tab, and the has-name flag is saved.
            DataManager.GetInstanse().userData.firstName = curName;
            DataManager.GetInstanse().userData.userFriendData.FirstName = curName;
            userName.text = curName;
            gameScene.friendsDialogScript.friendsTabScript.UserRenamed(curName);
            Util.ShowToastMassage(StringsConstants.userRenameSuccess, Color.white, Constants.TOAST_TIME);
            PreferenceManager.getInstance().SetHasName(true);
            // If the friends dialog is closed, it is opened on its friends tab before this dialog
            // closes.
            if (!gameScene.friendsDialogScript.IsOpen)
            {
                gameScene.friendsDialogScript.Show();
                gameScene.friendsDialogScript.FriendTabSelected();
            }
            Hide();
        }
    }

    public override void Hide()
    {
        base.Hide();
    }
}
