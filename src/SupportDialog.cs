/*
 * Collects a support message (title, email and details) and sends it by mail through
 * HttpClientManager, along with a star rating set through Init. Awake sets the labels, clears the
 * inputs and wires the close and submit buttons. Submit sends only when the title or the details
 * are non-empty; otherwise it just closes. After sending, the user is marked unable to send mail,
 * and the send time is stored as Unix seconds. The dialog clears and closes only once the server
 * reports success.
 */
using UnityEngine;
using System;
using manager;

public class SupportDialog : Dialog
{
    public UILabel dialogTitleLbl;
    public UILabel supportHintLbl;
    public UILabel titleLbl;
    public UILabel emailLbl;
    public UILabel detailLbl;
    public UILabel submitLbl;

    public UIButton closeBtn;
    public UIButton submitBtn;

    public UIInput titleInput;
    public UIInput emailInput;
    public UIInput detailInput;

    /// <summary>
    /// Rating passed in through Init; it stays 0 if Init is never called.
    /// </summary>
    int rateStars;
    public GameScene gameScene;
    
    void Awake ()
    {
        dialogTitleLbl.text = StringsConstants.support_dialog_title_str;
        supportHintLbl.text = StringsConstants.support_hint_str;
        titleLbl.text = StringsConstants.support_title_str;
        emailLbl.text = StringsConstants.support_email_str;
        detailLbl.text = StringsConstants.support_detail_str;
        submitLbl.text = StringsConstants.support_submit_str;

        gameScene = Camera.main.GetComponent<GameScene>();
        titleInput.value = string.Empty;
        emailInput.value = string.Empty;
        detailInput.value = string.Empty;
        
        EventDelegate.Add(closeBtn.onClick, Hide);
        EventDelegate.Add(submitBtn.onClick, () =>
        {
            // An email alone does not count as content; the title or the details must be filled
            // in.
            if (titleInput.value != string.Empty || detailInput.value != string.Empty)
            {
                HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
                requestObject.onSuccess += 
                    (jsonObject) =>
                {
                    gameScene.RunOnMainThread( () =>
                    {
                        titleInput.value = string.Empty;
                        emailInput.value = string.Empty;
                        detailInput.value = string.Empty;
                        Hide();
                    });
                };
                
                HttpClientManager.getInstance().SendMail(emailInput.value, titleInput.value, detailInput.value, rateStars, requestObject);
                // The flag and the timestamp are set as soon as the request is made, without
                // waiting for its result.
                DataManager.GetInstanse().userData.canSendMail = false;
                // Seconds since 1970-01-01 UTC, cut to a whole number by the int cast.
                PreferenceManager.getInstance().SetLastMailSendDate((int) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
            }
            else
                Hide();
        } );
    }

    public void Init(int rating = 0)
    {
        rateStars = rating;
    }
}
