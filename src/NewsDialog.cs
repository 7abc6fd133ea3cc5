/*
 * Shows news entries in a grid. The first Show caches the scene and grid, keeps NewsManager's
 * current list, and instantiates one NewsItem per entry. Later Shows reuse those items and only
 * reposition the grid. Each Show also records the news as seen and hides the scene's news badge.
 */
using data;
using loader;
using System.Collections.Generic;
using UnityEngine;
using System;
using util;
using entity;
using manager;

public class NewsDialog : Dialog
{

    private UIGrid uiGrid;

    public GameObject gridView;
    public GameObject newsItemPrefab;
    private GameScene gameScene;
    private NewsItem newsItem;
    public GameObject gridPanel;
    private IList<NewsItem> newsItemList = new List<NewsItem>();
    private IList<NewsData> newsList = new List<NewsData>();
    private bool isFirstTime = true;

    public override void Show()
    {
        base.Show();
        InitNewsDialog(NewsManager.GetInstance().allNews);
        HideNotificationIcon();
    }

    /// <summary>
    /// A failure while building an item is logged and rethrown, which stops CreateNewsList for the
    /// remaining entries. The grid is repositioned after each item is added.
    /// </summary>
    public void CreateNewsItem(NewsData data, int index)
    {
        try
        {
            NewsItem item = NGUITools.AddChild(gridView, newsItemPrefab).GetComponent<NewsItem>();
            item.InitNewsItem(data);
            newsItemList.Add(item);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            throw e;
        }
        uiGrid.Reposition();
    }

    public void InitNewsDialog(IList<NewsData> newsData)
    {
        if (isFirstTime)
        {
            gameScene = Camera.main.GetComponent<GameScene>();
            uiGrid = gridView.GetComponent<UIGrid>();
            newsList = newsData;
            CreateNewsList();
            isFirstTime = false;
        }
        uiGrid.Reposition();
    }

    public void CreateNewsList()
    {
        for (int i = 0; i < newsList.Count; i++)
        {
            CreateNewsItem(newsList[i], i);
        }
    }

    /// <summary>
    /// The date of the first entry is saved as the last released date seen. With an empty list,
    /// nothing is saved and the badge stays.
    /// </summary>
    public void HideNotificationIcon()
    {
        if (newsList.Count > 0)
        {
            PreferenceManager.getInstance().SetLastNewsReleasedDate(newsList[0].dateReleased);
            gameScene.newsInfoBg.gameObject.SetActive(false);
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

}
