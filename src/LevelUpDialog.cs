/*
 * Level-up popup. Start shows the scene's craft button only once the user's level has reached the
 * elixir craft unlock level. Show waits while another dialog in the input controller's list is
 * open. It subscribes to that dialog's onHide, then unsubscribes and calls Show again when it
 * fires. Hide opens follow-up prompts keyed to the current level.
 */
using UnityEngine;
using util;
using manager;

public class LevelUpDialog : Dialog
{
    public UILabel title;
    public UILabel description;
    public UILabel level;
    public UILabel okLabel;
    public UIButton okButton;
    private GameScene gameScene;
    /// <summary>
    /// Dialog which should be opened again if is not null
    /// </summary>
    private Dialog openDialog;

    // Use this for initialization
    void Start()
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirCraftUnlockLevel)
        {
            gameScene.craftButton.gameObject.SetActive(true);
        }
        else
        {
            gameScene.craftButton.gameObject.SetActive(false);
        }
    }

    public void setTitle(string text)
    {
        title.text = text;
    }

    public void setDescription(string text)
    {
        description.text = text;
    }

    public void setLevel(string nextLevel)
    {
        level.text = "" + nextLevel;
    }

    public void setOkLabelText(string text)
    {
        okLabel.text = text;
    }

    public override void Hide()
    {
        base.Hide();
        // These three checks are independent, so if two of the levels are equal, both prompts open
        // on the same Hide.
        if (DataManager.GetInstanse().userData.level == 5)
        {
            DialogManager.GetInstance().ShowAlertDialog(string.Empty, StringsConstants.RATING_NOTE, StringsConstants.ok, StringsConstants.notNow, false, RateApp, DialogManager.GetInstance().HideAlertDialog, null, false);
        }

        if (DataManager.GetInstanse().userData.level == DataManager.GetInstanse().userData.configData.elixirCraftUnlockLevel)
        {
            gameScene.ShowElixirCraftIntroDialog();
        }

        if (DataManager.GetInstanse().userData.level == RateDialog.SHOW_RATE_DIALOG_LEVEL)
        {
            DialogManager.GetInstance().ShowRateDialogImmediate();
        }
    }

    public override void Show()
    {
        // Only the first open dialog is waited on. If another dialog is still open when that one
        // hides, Show repeats the scan and waits on the next one.
        foreach (Dialog dialog in InputController.GetInstance().dialogList)
        {
            if (dialog.IsOpen)
            {
                openDialog = dialog;
                break;
            }
        }
        if (openDialog != null)
        {
            openDialog.onHide += OnDialogHide;
        }
        else
        {
            base.Show();
        }
    }

    /// <summary>
    /// Unsubscribing first keeps a later hide of the same dialog from calling Show again. Clearing
    /// openDialog lets Show rescan the list.
    /// </summary>
    private void OnDialogHide()
    {
        openDialog.onHide -= OnDialogHide;
        openDialog = null;
        Show();
    }

    /// <summary>
    /// The store is chosen by config version: Google Play for the Google config, and the Amazon
    /// store for any other.
    /// </summary>
    public void RateApp()
    {
        DialogManager.GetInstance().HideAlertDialog();
        if (Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION))
        {
            Application.OpenURL(Constants.GOOGLE_PLAY_MARKET_URL);
        }
        else
        {
            Application.OpenURL(Constants.AMAZON_APP_STORE_URL);
        }
    }
}
