/*
 * One news row. InitNewsItem fills the title and description, starts the image downloads, and
 * wires the tutorial button when the news has tutorial cards. The button closes the news dialog
 * and opens the dynamic tutorial for this news. The header image goes to the news folder, and
 * ImgDownloadComplete takes its texture from DataLoader under the finished path. Card images go to
 * a per-news subfolder with no completion handler.
 */
using data;
using loader;
using manager;
using util;
using System.IO;
using UnityEngine;
using System;

public class NewsItem : MonoBehaviour
{

	public UITexture texture;
	public UILabel title;
	public UILabel desc;
	public UIButton tutorialBtn;
    private GameScene gameScene;
    private NewsData newsData;

	public void InitNewsItem(NewsData curData)
	{
        newsData = curData;
        gameScene = Camera.main.GetComponent<GameScene>();
        title.text = newsData.title;
		desc.text = newsData.descrpition;
        LoadImages(newsData);
        // With zero cards, the early return also skips adding the click handler.
        if(curData.tutorialCards == 0)
        {
            tutorialBtn.gameObject.SetActive(false);
            return;
        }
        EventDelegate.Add(tutorialBtn.onClick, () =>
        {  
            gameScene.newsDialog.Hide();
            gameScene.tutorialDialogDynamic.Show(false);
            gameScene.tutorialDialogDynamic.InitDynamicTutorialDialog(newsData);           
        });
        // Zero cards already returned above, so the else branch runs only for a negative count.
        if (newsData.tutorialCards > 0)
        {
            tutorialBtn.gameObject.SetActive(true);
        }
        else
        {
            tutorialBtn.gameObject.SetActive(false);
        }
    }

    private void LoadImages(NewsData curData)
    {
        string folder = Constants.NEWS_PATH;
        try
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            HttpClientManager.getInstance().Download(curData.imgUrl, folder, false, ImgDownloadComplete);
            if(curData.tutorialCards == 0)
            {
                return;
            }
            folder = folder + "/" + curData.id;
            string imgUrl;

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // Example: id 12 with 3 cards fetches NEWS_URL + "12/1.png" through "12/3.png" into
            // NEWS_PATH/12.
            for (int i = 0; i < newsData.tutorialCards; i++)
            {
                imgUrl = Constants.NEWS_URL + newsData.id + "/" + (i + 1) + ".png";
                HttpClientManager.getInstance().Download(imgUrl, folder, false, null);
            }
        }
        catch (Exception e)
        {
            // A failure in folder creation or in starting a download is logged, and the remaining
            // downloads are skipped.
            Debug.Log(e.Message + "\n" + e.StackTrace);
        }

    }

    public void ImgDownloadComplete(String path)
    {
        // Falls back to a UITexture on this object. If there is none, the image is not applied.
        if (texture == null)
        {
            texture = GetComponent<UITexture>();
            if (texture == null)
            {
                return;
            }
        }
        texture.mainTexture = DataLoader.getInstance().textures[path];
    }
}
