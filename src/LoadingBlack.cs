/*
 * Animated black loading screen. Each time the elapsed time passes the current interval, Update
 * shows the next tip text, wrapping to the first after the last. It then picks a new random
 * interval between 2 and 8 seconds. DotAnimation grows the dot label every half second and clears
 * it once it is full. onLoadingBlackHide fires onHide once and drops its subscribers.
 */
using UnityEngine;
using manager;
using util;

public class LoadingBlack : MonoBehaviour
{
    public UILabel loadingLabel;
    public UILabel dotLabel;
    public bool isOpen = false;

    private float currontTime = 0;
    private readonly float MIN_TIME = 2f;
    private readonly float MAX_TIME = 8f;
    /// <summary>
    /// The first tip appears after 4 seconds. After that, Update replaces this with a random
    /// interval each time.
    /// </summary>
    private float LABEL_CHANGE_TIME = 4f;
    private readonly float DOT_ANIM_TIME = 0.5f;
    private int textIndex = 0;
    private float dotCurrTime = 0;
    string[] LOADING_TEXTS = {StringsConstants.loading_text_fishaerewakingup,
                                 StringsConstants.loading_text_swimmingthere,
                                 StringsConstants.loading_text_gettingready,
                                 StringsConstants.loading_text_cleantheoxean,
                                 StringsConstants.loading_text_gettingbackfromafriend,
                                 StringsConstants.loading_text_attendingfishybusiness,
                                 StringsConstants.loading_text_gettingdressed,
                                 StringsConstants.loading_text_shopping,
                                 StringsConstants.loading_text_gettingready};


    private bool isInputsDisabled = true;

    public event Dialog.DialogAction onHide;

    public void onLoadingBlackHide()
    {
        if (onHide != null)
        {
            onHide();
            onHide = null;
        }
    }

    public void Start()
    {
        currontTime = 0;
        textIndex = 0;
    }

    public void Update()
    {
        if (currontTime >= LABEL_CHANGE_TIME)
        {
            currontTime = 0;
            // The index is checked before it is read. After the last tip it equals Length, so it
            // wraps to 0 here.
            if (textIndex >= LOADING_TEXTS.Length)
            {
                textIndex = 0;
            }
            loadingLabel.text = LOADING_TEXTS[textIndex];
            ++textIndex;
            LABEL_CHANGE_TIME = Random.Range(MIN_TIME, MAX_TIME);
        }
        currontTime += Time.deltaTime;
        DotAnimation();

    }

    public void DotAnimation()
    {
        // Sequence: "", " .", " . .", " . . ." (six characters), and on the next tick the label is
        // cleared.
        if (dotCurrTime >= DOT_ANIM_TIME && dotLabel.text.Length < 6)
        {
            dotCurrTime = 0;
            dotLabel.text += " .";
        }
        else if (dotCurrTime >= DOT_ANIM_TIME && dotLabel.text.Length == 6)
        {
            dotCurrTime = 0;
            dotLabel.text = string.Empty;
        }
        dotCurrTime += Time.deltaTime;
    }

    void OnTouchDown()
    {
    }
}
