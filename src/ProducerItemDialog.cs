/*
 * Popup placed above a producer item that shows its claim time. On its first call, Show measures
 * the background width and the gap between the background and the timer label. On every call it
 * resets the width, formats the time, and converts the item's position and sprite height from the
 * game camera into UI camera space to place itself. A one-second Timer added to the scene's
 * updateables re-reads the claim time into the label, and Hide disposes it.
 */
using util;
using UnityEngine;
using System;
using entity;
using item;

public class ProducerItemDialog : Dialog
{
    public UISprite background;
    public UISprite arrow;
    public UILabel timerLbl;
    private GameScene gameScene;
    private int defaultSize;
    private int delta;
    private Timer claimTimer;
    private bool isFirstTime = true;

    public void Show(ProducerItem item)
    {
        base.Show();
        if (isFirstTime)
        {
            gameScene = Camera.main.GetComponent<GameScene>();
            defaultSize = background.width;
            // Width removed from the background for each leading time unit that is left out of the
            // text.
            delta = background.width - timerLbl.width;
            isFirstTime = false;
        }

        background.width = defaultSize;
        string leftTime = SecondsToFormattedTime(item.itemData.claimTime);

        timerLbl.text = leftTime;

        float dialogHeight = (background.worldCorners[1].y - background.worldCorners[0].y);
        float arrowHegint = arrow.worldCorners[2].y - arrow.worldCorners[1].y;

        // The sprite size is passed through the game and UI cameras as the distance between two
        // points, to get a height in UI space wherever the cameras stand.
        Vector2 itemRegionSize = Camera.main.WorldToScreenPoint(item.curRegion.sprite.bounds.size) - Camera.main.WorldToScreenPoint(Vector3.zero);
        Vector2 itemRegionSizeToWorld = InputController.GetInstance().uiCamera.ScreenToWorldPoint(itemRegionSize) - InputController.GetInstance().uiCamera.ScreenToWorldPoint(Vector3.zero);

        Vector2 point = Camera.main.WorldToScreenPoint(item.transform.position);
        Vector2 worldPoint = InputController.GetInstance().uiCamera.ScreenToWorldPoint(point);
        // Item centre plus half the item height plus half the dialog height plus the arrow height,
        // so the dialog's bottom sits an arrow's height above the item's top.
        transform.position = new Vector2(worldPoint.x, worldPoint.y + itemRegionSizeToWorld.y / 2 + dialogHeight / 2 + arrowHegint);

        claimTimer = new Timer(1.0f, true, true);
        claimTimer.completeTimerHandler += delegate
        {
            leftTime = SecondsToFormattedTime(item.itemData.claimTime);
            timerLbl.text = leftTime;
        };

        gameScene.AddUpdateable(claimTimer);
    }

    /// <summary>
    /// Example: 3725 gives 1h, remainder 125, then 2m 5s, so "1h 2m 5s" at full width. 125 gives
    /// "2m 5s" with the width reduced by delta. 5 gives "5s" with the width reduced by 2*delta. 0
    /// gives an empty string. Side effect: background.width is set here.
    /// </summary>
    public string SecondsToFormattedTime(int time)
    {
        string result;
        int totalSec = time;
        int hours = totalSec / 3600;
        int remainHours = totalSec - hours * 3600;
        int minute = remainHours / 60;
        remainHours = remainHours - minute * 60;
        int second = remainHours;

        result = hours + "h " + minute + "m " + second + "s";
        if (hours == 0)
        {
            background.width = defaultSize - delta;
            result = minute + "m " + second + "s";
            if (minute == 0)
            {
                background.width = defaultSize - 2 * delta;
                result = second + "s";
                if (second == 0)
                {
                    result = string.Empty;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// isFirstTime is false only after Show has run, so a timer exists to dispose. A Hide before
    /// any Show skips disposal.
    /// </summary>
    public override void Hide()
    {
        if (!isFirstTime)
        {
            claimTimer.Dispose(gameScene);
        }
        base.Hide();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
