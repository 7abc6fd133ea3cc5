/*
 * Star rating dialog. Awake sets the labels and wires the buttons and one handler per star. Awake
 * and Show clear the stars and disable send. Five stars report the app as rated and open the
 * store. One to four stars close the dialog and open the support dialog with the count. NeverAsk
 * reports an opt-out the same way. Both reports, on success or error, are finished on the main
 * thread, which hides the loading screen and sets userData.appRateState.
 */
using UnityEngine;
using manager;
using util;
using entity;

public class RateDialog : Dialog
{
    public UILabel titleLbl;
    public UILabel descriptionLbl;
    public UILabel sendLbl;
    public UILabel laterLbl;
    public UIButton sendBtn;
    public UIButton laterBtn;
    public UIButton closeBtn;

    public UIButton[] starBtns;
    public UISprite[] starBtnSprites;

    /// <summary>
    /// Sprite names used by the send button: the pressed look while disabled, the normal look once
    /// enabled.
    /// </summary>
    public static readonly string disabled_btn_str = "btn_green_normal_pressed";
    public static readonly string enabled_btn_str = "btn_green_normal";
    public static readonly string star_bg_str = "rate-star";
    /// <summary>
    /// Read by LevelUpDialog.Hide to open this dialog at that level.
    /// </summary>
    public static readonly int SHOW_RATE_DIALOG_LEVEL = 7;
    public static readonly int DIALOG_MUST_SHOW_COUNT = 4;

    private GameScene gameScene;
    private int rateStars = 0;

    public override void Show()
    {
        base.Show();

        rateStars = 0;

        DisableSendBtn();
        for (int i = 0; i < starBtns.Length; i++)
        {
            HideStar(i);
        }
    }

    void Awake()
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        titleLbl.text = StringsConstants.RATING_NOTE;
        sendLbl.text = StringsConstants.ok;
        laterLbl.text = StringsConstants.notNow;
        EventDelegate.Add(sendBtn.onClick, SendRating);
        EventDelegate.Add(closeBtn.onClick, Hide);
        EventDelegate.Add(laterBtn.onClick, Hide);
    
        DisableSendBtn();
        for (int i = 0; i < starBtns.Length; i++)
        {
            // A per-iteration copy is needed because a for loop's variable is shared. Capturing i
            // would give every handler starBtns.Length.
            int index = i;
            HideStar(index);
            EventDelegate.Add(starBtns[index].onClick, () =>
            {                
                StarClicked(index);
            });        
        }
    }

    /// <summary>
    /// Example: clicking index 2 hides all stars, shows stars 0 to 2, and sets rateStars to 3.
    /// </summary>
    public void StarClicked(int starIndex)
    {
        if (!sendBtn.isEnabled)
        {
            EnableSendBtn();
        }

        for (int i = 0; i < starBtns.Length; i++)
        {
            HideStar(i);
        }
        for (int i = 0; i < starIndex+1; i++)
        {
            ShowStar(i);
        }
        rateStars = starIndex + 1;
        Debug.LogError(rateStars + string.Empty);
    }

    public void HideStar(int index)
    {
        starBtnSprites[index].color = new Color(1, 1, 1, 0);
    }

    public void ShowStar(int index)
    {
        starBtnSprites[index].color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// All four sprite states get the same name so the button looks pressed in every state.
    /// isEnabled false blocks clicks until a star is picked.
    /// </summary>
    public void DisableSendBtn()
    {
        sendBtn.normalSprite = disabled_btn_str;
        sendBtn.hoverSprite = disabled_btn_str;
        sendBtn.pressedSprite = disabled_btn_str;
        sendBtn.disabledSprite = disabled_btn_str;
        sendBtn.isEnabled = false;
        Debug.LogError("DisableSendBtn");
    }

    public void EnableSendBtn()
    {
        sendBtn.normalSprite = enabled_btn_str;
        sendBtn.hoverSprite = enabled_btn_str;
        sendBtn.pressedSprite = enabled_btn_str;
        sendBtn.disabledSprite = enabled_btn_str;
        sendBtn.isEnabled = true;
        Debug.LogError("EnableSendBtn");
    }

    public void SendRating()
    {
        Debug.LogError("stars = " + rateStars);
        // With no star chosen, pressing send does nothing.
        if (rateStars > 0)
        {
            if (rateStars == 5)
            {
                RateApp();
            }
            else
            {
                Hide();
                DialogManager.GetInstance().ShowSupportDialog(rateStars);
            }
        }
    }

    public void IncrementShowedCount()
    {
        int value = PreferenceManager.getInstance().GetRateDialogShowedCount() + 1;
        PreferenceManager.getInstance().SetRateDialogShowedCount(value);
    }

    public int GetRateDialogShowedCount()
    {
        return PreferenceManager.getInstance().GetRateDialogShowedCount();
    }

    public void RateApp()
    {
        Hide();
        DialogManager.GetInstance().ShowLoadingScreen();

        HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
        // A failed report still opens the store: the rating is given there.
        requestObj.onSuccess += RateComplete;
        requestObj.onError += delegate(string errorMessage) { RateComplete(null); };
        HttpClientManager.getInstance().CheckReviewState(Constants.APP_RATED, requestObj);
    }

    public void RateComplete(object jsonObject)
    {
        // Work is done inside RunOnMainThread before touching the UI or user data.
        gameScene.RunOnMainThread(delegate()
        {
            DialogManager.GetInstance().HideLoadingScreen();
            // Set even after a failed report, since the error handler calls this with null.
            DataManager.GetInstanse().userData.appRateState = Constants.APP_RATED;
            if (Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION))
            {
                Application.OpenURL(Constants.GOOGLE_PLAY_MARKET_URL);
            }
            else
            {
                Application.OpenURL(Constants.AMAZON_APP_STORE_URL);
            }
        });
    }

    public void NeverAsk()
    {
        Hide();
        DialogManager.GetInstance().ShowLoadingScreen();

        HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();
        requestObj.onSuccess += NeverAskComplete;
        // As with RateApp, an error still runs the completion, so the opt-out is stored locally
        // either way.
        requestObj.onError += delegate(string errorMessage) { NeverAskComplete(null); };
        HttpClientManager.getInstance().CheckReviewState(Constants.NEVER_SHOW_RATE, requestObj);
    }

    public void NeverAskComplete(object jsonObject)
    {        
        gameScene.RunOnMainThread(delegate()
        {
            DialogManager.GetInstance().HideLoadingScreen();
            DataManager.GetInstanse().userData.appRateState = Constants.NEVER_SHOW_RATE;
        });
    }
}
