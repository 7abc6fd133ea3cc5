/*
 * Builds a tutorial from news data, with one card per tutorial page, each loading its image from a
 * news URL. Cards are laid out in a row and paged by sliding their parent.
 * InitDynamicTutorialDialog is the entry point: its first call measures the card width and loads
 * the card prefab that CreateTutorialItem needs. Each rebuild clears the old cards, creates the
 * new ones, sets the first and last cards' buttons, and positions the row so the first card shows.
 * Closing opens the gift dialog when the user has no gift box.
 */
using manager;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using util;

public class TutorialDialogDynamic : Dialog {

    public GameObject tutorialObjects;
    GameObject tutorialPrefab;
	float itemWidth;

    NewsData newsData;
    
	IList<DynamicTutorialItem> dynamicTutorialItemList = new List<DynamicTutorialItem>();
    IList<GameObject> tutorialObjectList = new List<GameObject>();
    /// <summary>
    /// Guards the one-time measurement and prefab load.
    /// </summary>
    bool firstTime = true;
    GameScene gameScene;
    
    public void CreateTutorialItem(NewsData newsData, int index)
    {
        try
        {
            DynamicTutorialItem dynamicTutorialItem = NGUITools.AddChild(tutorialObjects,tutorialPrefab).GetComponent<DynamicTutorialItem>();
            tutorialObjectList.Add( dynamicTutorialItem.gameObject );
            // Card index i uses text i and the image (i + 1).png under the news id. For id 7 and
            // index 0, that is NEWS_URL followed by "7/1.png".
            dynamicTutorialItem.InitTutorialItem(newsData.texts[index],Constants.NEWS_PATH + "/" + newsData.id, Constants.NEWS_URL + newsData.id + "/"  + (index + 1) + ".png", index);
            dynamicTutorialItemList.Add(dynamicTutorialItem);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            Debug.Log(ex.StackTrace);
            // Errors are logged and then rethrown, so one failing card stops the rest of the
            // build.
            throw ex;
        }
    }
    public void InitDynamicTutorialDialog(NewsData newsData)
    {
        // With no cards the method returns before clearing, so cards from a previous build stay
        // shown.
        if (newsData.tutorialCards == 0) return;
        
        if (firstTime)
        {
            firstTime = false;
            gameScene = Camera.main.GetComponent<GameScene>();
            Vector2 itemSize = Util.GetWorldPositionOnPlane(new Vector2(Screen.width / 3, Screen.height / 3), 0) -
                               Util.GetWorldPositionOnPlane(Vector2.zero, 0);
            
            itemWidth = itemSize.x;
            tutorialPrefab = Resources.Load("Prefabs/Dynamic Tutorial Item") as GameObject;
        }

        this.newsData = newsData;

        ClearDialog();

        CreateDynamicTutorialList(newsData);

        for (int i = 1; i < newsData.tutorialCards; i++)
        {
            // Indexes the object list by card number, which relies on CreateTutorialItem adding
            // exactly one object per card.
            tutorialObjectList[i].transform.position = new Vector2(tutorialObjectList[i - 1].transform.position.x + itemWidth,
                                                              tutorialObjectList[i - 1].transform.position.y);
        }
        
        
        // Resets the row's x so the first card is in view after earlier paging.
        tutorialObjects.transform.localPosition = new Vector3(0,tutorialObjects.transform.localPosition.y,tutorialObjects.transform.localPosition.z);
    }


    public void CreateDynamicTutorialList(NewsData newsData)
    {
        for (int i = 0; i < newsData.tutorialCards; i++)
        {
            CreateTutorialItem(newsData,i);
        }
        // With zero cards there is nothing to configure. With one card, that card gets both the
        // first-card and the last-card setup.
        if (dynamicTutorialItemList.Count == 0) return;
        dynamicTutorialItemList[0].leftBtn.gameObject.SetActive(false);
        int lastIndex = dynamicTutorialItemList.Count - 1;
        dynamicTutorialItemList[lastIndex].rightBtn.gameObject.SetActive(false);
        dynamicTutorialItemList[lastIndex].skipBtn.gameObject.SetActive(false);
        dynamicTutorialItemList[lastIndex].finishBtn.gameObject.SetActive(true);
    }

    public void ClearDialog()
    {
        // The lists are emptied before the children are destroyed, so no entry points to a
        // destroyed object. The loop relies on NGUITools.Destroy taking each child off at once.
        dynamicTutorialItemList.Clear();
        tutorialObjectList.Clear();
        while (tutorialObjects.transform.childCount > 0)
        {
            NGUITools.Destroy(tutorialObjects.transform.GetChild(0).gameObject);
        }
    }
    
	public void Show(bool isFirstTime = false) {
		base.Show();
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}
    
	public void MoveRight () {
		// Slides by one card width; there is no bound at the first or last card.
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", -itemWidth, "time", 0.4f));
	}
	
	public void MoveLeft () {
		iTween.MoveAdd(tutorialObjects, iTween.Hash("x", itemWidth, "time", 0.4f));
	}
	
	public void CloseDialog () {
		Hide();
	}
	
	
	public override void Hide() {
		base.Hide();
		
		if (!DataManager.GetInstanse().userData.hasGiftBox) {
			Camera.main.GetComponent<GameScene>().giftContentDialogScript.Show();
		}

	}
	
	public override void TweenDialog() {
	}
}
