/*
 * Fetches the news list on each Init call, keeps it in allNews and saves every entry's images to
 * local storage. ShowNotificationOnIcon then turns on the news icon when the first entry is newer
 * than the stored release date. The reply is read directly as a list, with no status check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using util;
using data;
using System.IO;

namespace manager
{
	public class NewsManager
	{
		private static NewsManager instance;

		public IList<NewsData> allNews;

		public static GlobalScene scene;

		public static GameScene gameScene;

		/// <summary>
		/// scene is set once, from a LoadingScene on the main camera, so the first GetInstance call
		/// must come while that camera carries one.
		/// </summary>
		private NewsManager()
		{
			scene = Camera.main.GetComponent<LoadingScene>();
		}

		public void Init() 
		{
			allNews = new List<NewsData>();

			HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
			requestObject.onSuccess += (jsonObject) => {
				scene.RunOnMainThread(delegate {
					IList jsonCointainer = (IList)jsonObject;
					
					for (int i = 0; i < jsonCointainer.Count; i++) {
						IDictionary curItemData = (IDictionary)jsonCointainer[i];
						NewsData curData = new NewsData(curItemData);
						allNews.Add(curData);
						DownloadImages(curData);
					}
				});
			};
			HttpClientManager.getInstance().GetUserNews(requestObject);
		}

		public static NewsManager GetInstance()
		{
			if (instance == null) {
				instance = new NewsManager ();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			
			instance = null;
		}

		/// <summary>
		/// Saves the main image into NEWS_PATH. When tutorialCards is non-zero, it also saves card
		/// images into a subfolder named by the news id: for id 7 and 3 cards, 7/1.png to 7/3.png
		/// under NEWS_URL. An exception skips only the rest of this entry.
		/// </summary>
		private void DownloadImages(NewsData curData)
		{
			string path = Constants.NEWS_PATH;
			try {
				if (!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}
				HttpClientManager.getInstance().Download(curData.imgUrl, path, false, null);
				if (curData.tutorialCards != 0)
				{
					path += "/" + curData.id;
					if (!Directory.Exists(path)) {
						Directory.CreateDirectory(path);
					}
					string url;
					for (int i = 0; i < curData.tutorialCards; i++) {
						url = Constants.NEWS_URL + curData.id + "/" + (i+1) + ".png";
						HttpClientManager.getInstance().Download(url, path, false, null);
					}
				}
			} catch (Exception e) {
				Debug.Log(e.Message + "\n" + e.StackTrace);
			}
		}

		public void ShowNotificationOnIcon()
		{
			gameScene = Camera.main.GetComponent<GameScene>();
			// Only allNews[0] is compared, and nothing happens until Init's reply has filled the
			// list.
			if (allNews != null && allNews.Count > 0 && allNews [0].dateReleased > PreferenceManager.getInstance ().GetPLastNewsReleaseedDate ()) {
				gameScene.newsInfoBg.gameObject.SetActive (true);
			}
		}
	}

}
