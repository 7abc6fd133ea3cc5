/*
 * Profile tab. Start wires the rename button and shows the Facebook login button only when there
 * is no Facebook id. On the Amazon config it hides Google sign-in. For users without a Facebook
 * id, it shows a red login prompt until the Google Plus connect dialog has been viewed.
 * ChangeToSignInBtn and ChangeToSignOutBtn swap the Google buttons and, for those users, set the
 * note to the red prompt or a green saved message. UpdateProfile refreshes the name and level,
 * then restricts touches.
 */
using UnityEngine;
using manager;
using data;
using util;

public class ProfileTab : MonoBehaviour
{
    private GameScene gameScene;
    public UITexture picture;
    public UILabel userName;
    public UILabel level;
    public Camera uiCamera;
    public GameObject FBButton;
    public GameObject gplusSignInBtn;
    public GameObject gplusSignOutBtn;
    public UIButton renameBtn;
    public UILabel loginTxt;
    public Color redColor;
    public Color greenColor;

    // Use this for initialization

    void Start()
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        EventDelegate.Add(renameBtn.onClick, gameScene.renameUserScript.Show);
        // A null or empty fbId is treated as no Facebook account, here and in the later checks.
        if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals(string.Empty))
        {
            FBButton.SetActive(true);
        }
        else
        {
            FBButton.SetActive(false);
        }
        // Only the sign-in button is hidden. The sign-out button keeps whatever state the scene
        // gave it.
        if (Constants.CONFIG_VERSION.Equals(Constants.AMAZON_CONFIG_VERSION))
        {
            gplusSignInBtn.SetActive(false);
        }

        if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals(string.Empty))
        {
            if (!PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed())
            {
                loginTxt.gameObject.SetActive(true);
                loginTxt.text = StringsConstants.LOGIN_PROGRESS;
                loginTxt.color = redColor;
            }
            else
            {
                loginTxt.gameObject.SetActive(false);
            }
        }
        else
        {
            loginTxt.gameObject.SetActive(false);
        }
    }

    public void UpdateProfile()
    {
        // First and last name are joined with a space, so an empty last name leaves a trailing
        // space.
        userName.text = DataManager.GetInstanse().userData.firstName + " " + DataManager.GetInstanse().userData.lastName;
        level.text = DataManager.GetInstanse().userData.level.ToString();
        EnableTouches();
    }

    public void FBLogIn()
    {
        FacebookManager.GetInstance().FacebookLogin();
        // The button is hidden as soon as login starts, without waiting for its result.
        FBButton.SetActive(false);
    }

    public void GPlusSignIn()
    {
        gameScene.GoogleAuthenticate();
    }

    public void GPlusSignOut()
    {
        gameScene.GooglePlusSignOut();
    }

    public void ChangeToSignInBtn()
    {
        gplusSignOutBtn.SetActive(false);
        gplusSignInBtn.SetActive(true);
        if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals(string.Empty))
        {
            loginTxt.gameObject.SetActive(true);
            loginTxt.text = StringsConstants.LOGIN_PROGRESS;
            loginTxt.color = redColor;
        }
    }

    public void ChangeToSignOutBtn()
    {
        gplusSignInBtn.SetActive(false);
        gplusSignOutBtn.SetActive(true);
        if (DataManager.GetInstanse().userData.fbId == null || DataManager.GetInstanse().userData.fbId.Equals(string.Empty))
        {
            loginTxt.gameObject.SetActive(true);
            loginTxt.text = StringsConstants.GAME_SAVED;
            loginTxt.color = greenColor;
        }
    }

    public void f()
    {
        DialogManager.GetInstance().HideAlertDialog();
    }

    /// <summary>
    /// Turns off every BoxCollider under the UI panel, then turns back on those under an open
    /// friends dialog and those under this tab. Only these stay touchable. The order matters:
    /// enabling after the blanket disable restores colliders that are also under the panel.
    /// </summary>
    public void EnableTouches()
    {
        BoxCollider[] boxColliders = InputController.GetInstance().uiPanel.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < boxColliders.Length; i++)
        {
            boxColliders[i].enabled = false;
        }
        if (FriendsDialog.instance != null && FriendsDialog.instance.IsOpen)
        {
            boxColliders = FriendsDialog.instance.GetComponentsInChildren<BoxCollider>();
            for (int i = 0; i < boxColliders.Length; i++)
            {
                boxColliders[i].enabled = true;
            }
        }
        boxColliders = gameObject.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < boxColliders.Length; i++)
        {
            boxColliders[i].enabled = true;
        }
    }
}
