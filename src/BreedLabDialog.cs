/*
 * Runs the breeding screen: two grids list the current birds that are not eggs, split by gender,
 * and picking one bird hides every bird of the other gender whose species differs. The breed
 * button opens the elixir inventory or calls Breed directly. The roulette path goes through
 * AnimateLeftContainer, which charges coins and builds a 20-segment wheel from the config odds.
 * Each paid spin, through OnSpinButtonClicked and IncreaseColoredArea, widens the colored-one
 * share, and RotateRoulette rolls the breed type that Breed passes to BreedManager.CheckBreed. The
 * log tab loads the cross-breed history from the server once per run, caches it in logsDataList
 * and builds one selectable item per entry. A selected entry's elixir glow is animated frame by
 * frame in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace

public class BreedLabDialog : Dialog
{
	public enum BirdLabMode
	{
		breed,
		log
	}

    /// <summary>
    /// The outcome chosen by RotateRoulette; each value is set together with a matching
    /// BreedManager breed type there.
    /// </summary>
    public enum EggColorMode
    {
        coloredOne,
        coloredTwo,
        coloredThree,
        parent
    }
    
    private static readonly int RED_COLOR;

	public static BreedLabDialog instance;
    
    public UIPanel femalePanel;
	public UIGrid femaleGrid;
	public UIPanel malePanel;
	public UIGrid maleGrid;
	public UITexture femaleBird;
	public UITexture maleBird;
    public UIButton breedBtn;
    public UIToggle birdToggle;
    public UIToggle logToggle;
    public GameObject breedView;
    public GameObject logView;
    public GameObject breedItemPrefab;
	public GameObject breedLogItemPrefab;
    public GameObject particleBG;
    public GameObject particleMale;
    public GameObject particleFemale;
	
	/// <summary>
	/// Counts created breed items and forms the second half of each item's GameObject name, so
	/// alphabetic grid sorting keeps creation order within a species; InitItems resets it.
	/// </summary>
	private int itemsCounter;

	private creature.BirdController birdController;

	/// <summary>
	/// Items whose GameObjects sit in femaleGrid and maleGrid; ClearView destroys the grid children
	/// and empties the matching list together.
	/// </summary>
	private IList<BreedLabItem> breedFemaleItemList = new List<BreedLabItem>();
	private IList<BreedLabItem> breedMaleItemList = new List<BreedLabItem>();
	private IList<BreedLogItem> logItemList = new List<BreedLogItem>();
	/// <summary>
	/// Items of the other gender hidden by the species filter in FemaleSelected or MaleSelected;
	/// Show and the next pick make them visible again.
	/// </summary>
	private IList<BreedLabItem> hiddenItemList = new List<BreedLabItem>();
	/// <summary>
	/// Parsed cross-breed log entries from the last server response; it is filled once per run
	/// because isRequestSentFlag skips later requests.
	/// </summary>
	public IList<BreedLogData> logsDataList = new List<BreedLogData>();
	public BreedLabItem femaleLabItem;
	public BreedLabItem maleLabItem;

	
	/// <summary>
	/// isSelectedItem records that a first bird was picked; isFirstFemale records which gender came
	/// first. The first gender's list stays unfiltered, and picking from it again clears the other
	/// side's choice.
	/// </summary>
	private bool isSelectedItem;
	private bool isFirstFemale;
	
    private GameScene gameScene;

    public UIPanel logsPanel;
    public UIGrid logsGrid;
	private static readonly string breedBtnNormal = "breed_btn.10";
	private static readonly string breedBtnPressed = "breed_btn_pressed.10";
    /// <summary>
    /// Static, so it outlives a closed dialog: after the first logs response, InitLogs rebuilds the
    /// log items from logsDataList without a new request.
    /// </summary>
    public static bool isRequestSentFlag;

    public UITexture parentFemale;
    public UITexture parentMale;
    public UITexture child;
	public UITexture logElixir;

	public bool isSpinning;
    public UILabel selectedMaleName;
    public UILabel selectedFemaleName;
    public UILabel logSelectedMaleName;
    public UILabel logSelectedFemaleName;
    public UILabel logSelectedChildName;
    public GameObject roulette;
    public GameObject leftContainer;
    public GameObject rightContainer;
    public GameObject rouletteContainer;
    public int breedType;
    /// <summary>
    /// Percent odds for the roulette outcomes. colorProb1 is the colored-one share, including club
    /// and respin boosts. colorProbDiscreet is that share rounded up to a multiple of 5, one wheel
    /// segment per 5%.
    /// </summary>
    private float colorProb1;
    private float colorProbDiscreet;
    private float colorProb2;
    private float colorProb3;
    private float midProb;
    public UIButton finishBtn;
    public UISprite finishBtnSprite;
    private BreedLogItem currentLogItem;
    /// <summary>
    /// Index into the category's breedSpinPrices for the next spin; OnSpinButtonClicked stops
    /// raising it at the last index, so later spins cost the last price.
    /// </summary>
    public int spinCount;
    public UILabel spinLabel;
    public UILabel spinCost;
    public UILabel breedBriceLabel;
    public GameObject breedPriceContainer;
    public UIButton spinBtn;
    public UIButton closeBtn;
    /// <summary>
    /// True from AnimateLeftContainer until Breed ends. While it is set, the close button is
    /// ignored, Breed charges no coins and RotateRoulette keeps the wheel's odds instead of
    /// reloading them.
    /// </summary>
    public bool isSpinMode;
    public UISprite breedBg;
    public UISprite breedBgShort;
    public UISprite eggStick;
    /// <summary>
    /// Result of the latest RotateRoulette roll.
    /// </summary>
    public EggColorMode eggColorMode;
    public GameObject currentEggOnStick;
    public Texture question;

    /// <summary>
    /// Distance in local units from the wheel's center point to each egg icon; see the position
    /// math in AnimateLeftContainer.
    /// </summary>
    private static readonly float ROULETTE_RADIUS = 90f;
    /// <summary>
    /// Set by AddItem so the next ChangeToBreedView repositions both grids once.
    /// </summary>
    private bool reposition = false;
	
    public UIButton eggBtn1;
	public UIButton eggBtn2;
	public UIButton eggBtn3;
	public UIButton eggBtn4;
	
    private static readonly int YELLOW_COLOR = 60;
	private static readonly int GREEN_COLOR = 110;
	private static readonly int BLUE_COLOR = 240;
	private static readonly int PINK_COLOR = 290;
    
    /// <summary>
    /// -1 means no elixir. CheckElixirColor sets it; any other value forces the coloredTwo outcome
    /// in RotateRoulette.
    /// </summary>
    public int selectedElixirID = -1;

    private GameObject arrow;
    
    private Transform coloredEgg1;
    private Transform coloredEgg2;
    private Transform coloredEgg3;
    private Transform parentEgg;
    
    /// <summary>
    /// Segments of the 20-slice wheel owned by each outcome; AnimateLeftContainer makes them add up
    /// to 20, and each opening in IncreaseColoredArea moves configCount of them from parent to
    /// colored one.
    /// </summary>
    private int colored1Count = 0;
    private int colored3Count = 0;
    private int colored2Count = 0;
    private int parentCount = 0;
    
    /// <summary>
    /// An egg icon's scale is its segment count divided by scaleRatio, clamped to [minScale,
    /// maxScale]; with both bounds at 0.8, every egg ends at 0.8 (count 10 gives 2, clamped to
    /// 0.8).
    /// </summary>
    private float scaleRatio = 5f;
    private float minScale = 0.8f;
    private float maxScale = 0.8f;

	public UISprite probabilityBg;
	public UILabel probabilityLabel;
	public UILabel clubCurrentBoost;
	
	/// <summary>
	/// Segments opened per spin, which is ceil(boost / 5) of the current respin boost percent, for
	/// example 12% gives 3.
	/// </summary>
	public int configCount = 0;
	/// <summary>
	/// Per-category boost percents, one entry per respin step; respinIndex selects the entry in
	/// use.
	/// </summary>
	public int[] respinBoostPercents;
    public int respinIndex = 0;
	public GameObject probabilityTransform;
	public GameObject toastPrefab;

    /// <summary>
    /// At or below this user level, the roll is skipped and the colored-two breed type is used,
    /// unless an elixir is selected.
    /// </summary>
    private static readonly int LEVEL_FOR_MIXED_BREED_TYPE = 2;
    
    public GameObject elixirGridView;
    public GameObject elxirPrefab;
    private UIGrid elixirUiGrid;
    public UISprite elixirLogImage;
    public UISprite elixirLogMiddleImage;
    public UISprite elixirLogOverlayImage;
    private int breedExp = 0;

    public GameObject elixirContainer;
    public GameObject elixirLockedContainer;
    public UILabel unlockLabel;
    
    #region ANIMATION

    /// <summary>
    /// State for the hue glow of a group-1 elixir in the log view. curHue tracks the unwrapped hue
    /// to detect the turning points, while color.h wraps into [0, 1].
    /// </summary>
    public HSBColor color;
    public float dif;
    public float baseHue;
    private float curHue;
    private bool up;

    #endregion

    public static string userCageId = "0";
 
    /// <summary>
    /// Sprite name prefixes; the elixir's groupId is appended to each, for example bgString
    /// followed by 3 for group 3.
    /// </summary>
    public static readonly string bgString = "dynamicElixirBg-";
    public static readonly string colorString = "elixir-middle-bg-";
    public static readonly string fgString = "dynamicElixirFg-";
    /// <summary>
    /// Hue step per frame and full swing width. The glow moves up to 0.05 above and below the base
    /// hue.
    /// </summary>
    public static readonly float glowDif = 0.005f;
    public static readonly float glowRange = 0.1f;

    private data.ElixirData selectedLogItemData;
    
    /// <summary>
    /// hidePlusIcon turns true when EnableProbabilityView reaches the last boost entry;
    /// IncreaseColoredArea copies it into stopSpinning after each spin, which blocks any further
    /// segment opening.
    /// </summary>
    private bool stopSpinning;
    private bool hidePlusIcon;
    
    /// <summary>
    /// greenSegments holds every cloned segment that is not a parent segment, plus the green clones
    /// added per spin. parentSegments holds the parent-outcome clones. Hide destroys both sets; the
    /// original start segment is in neither.
    /// </summary>
    public List<GameObject> parentSegments = new List<GameObject>();
    public List<GameObject> greenSegments = new List<GameObject>();
    
    /// <summary>
    /// Angle in degrees from which the egg arcs are laid out: colored one counterclockwise below
    /// it, then colored two, colored three and parent one after another above it.
    /// </summary>
    private float startingAngle = 189f;
    
    /// <summary>
    /// Cleared after an opening in IncreaseColoredArea; the parent segments are rotated only while
    /// it is still true when an opening starts.
    /// </summary>
    public bool startTweening = true;
    public bool isFirstSpin = true;
    private bool isElixirFirstTime=true;

    public IList<ElixirItem> elixirItemList = new List<ElixirItem>();
    private IList<ElixirItem> elixirItemLockedList = new List<ElixirItem>();
    private IList<data.ElixirData> elixirList = new List<data.ElixirData>();
    private IList<data.ElixirData> elixirLockedList = new List<data.ElixirData>();

    /// <summary>
    /// The arrow is cached here because RotateRoulette resets its rotation on every roll.
    /// </summary>
    void Start()
    {
        breedBtn.normalSprite = breedBtnPressed;
        InitItems();
        
		arrow = roulette.transform.Find("Bg").Find("Arrow").gameObject;
    }

    public creature.SpineBird spineBird { get; set; }

    /// <summary>
    /// Resets the dialog to the breed tab with nothing selected, restores filtered items, refreshes
    /// availability, and rebuilds the club label and elixir grid before the button handlers are
    /// attached.
    /// </summary>
    public override void Show()
	{
		if (gameScene == null)
		{
			gameScene = Camera.main.GetComponent<GameScene>();
		}
		if (instance == null)
		{
			instance = this;

			// The alphabetic sort works together with the numeric names given in CreateBreedItem,
			// grouping the grids by species.
			maleGrid.sorting = UIGrid.Sorting.Alphabetic;
			femaleGrid.sorting = UIGrid.Sorting.Alphabetic;
		}

		ChangeToBreedView();
        
		breedBtn.normalSprite = breedBtnPressed;
		// The breed button stays disabled until both a female and a male are chosen (see
		// FemaleSelected/MaleSelected).
		breedBtn.enabled = false;
		isSelectedItem = false;

		ResetToQuestionTexture(femaleBird);
        ResetToQuestionTexture(maleBird);

		if (femaleLabItem != null)
		{
			femaleLabItem.Deselect();
		}
		if (maleLabItem != null)
		{
			maleLabItem.Deselect();
		}

		femaleLabItem = null;
		maleLabItem = null;
		
		selectedMaleName.text = String.Empty;
		selectedFemaleName.text = String.Empty;
		
		breedBtn.gameObject.SetActive(true);
		
		breedBg.gameObject.SetActive(true);
		breedBgShort.gameObject.SetActive(false);
		eggStick.gameObject.SetActive(false);
		breedPriceContainer.gameObject.SetActive(false);
		
		// Shows again any birds hidden by the last species filter; the list itself is cleared on
		// the next pick.
		for (int i = 0; i < hiddenItemList.Count; i++)
		{
			hiddenItemList[i].gameObject.SetActive(true);
		}

		UpdateBreedLabItems(breedFemaleItemList);
		UpdateBreedLabItems(breedMaleItemList);
		
		base.Show();

        birdToggle.value = true;
        maleGrid.Reposition();
        femaleGrid.Reposition();
        logsGrid.Reposition();

		// The spin price goes back to the first entry of breedSpinPrices.
		spinCount = 0;
		// Added on every Show; EventDelegate.Add keeps one. It ignores clicks while the roulette is open.
		EventDelegate.Add(closeBtn.onClick, () =>
		{
			if (!isSpinMode)
			{
				Hide();
			}
		});
		
		BlockFinishButton();
		gameScene.breedInfoSprite.gameObject.SetActive(false);

		SetEggButtons();
        
        femalePanel.GetComponent<UIScrollView>().ResetPosition();
        malePanel.GetComponent<UIScrollView>().ResetPosition();
        #region CLUB
        
		// The label shows the first boost value of each clan level entry whose Level equals the
		// user's clan level. If no entry matches, the label keeps whatever state it had.
		if (DataManager.GetInstanse ().userData.clanData != null && DataManager.GetInstanse().userData.configData.canShowClubExp) {
			for (int i = 0; i < DataManager.GetInstanse ().userData.clanLevelDataList.Count; i++) {
				if (DataManager.GetInstanse ().userData.clanLevelDataList [i].Level == DataManager.GetInstanse ().userData.clanData.clanLevel) {
					clubCurrentBoost.gameObject.SetActive (true);
					clubCurrentBoost.text = "+" + DataManager.GetInstanse ().userData.clanLevelDataList [i].ClanBoostsList[0].ClubBoostValue + "%";
				}
			}
		} else {
			clubCurrentBoost.gameObject.SetActive (false);
		}

		#endregion

        #region ELIXIR

        // Clears any elixir chosen in an earlier session, so the next roll is not forced by a
        // stale id.
        selectedElixirID = -1;
        InitElixirView(DataManager.GetInstanse().userData.configData.originalElixirDataList);
        gameScene.DisableUserElixirs();

		unlockLabel.text = DataManager.GetInstanse().userData.configData.elixirUnlockLevel.ToString();
        // The elixir grid is shown from elixirUnlockLevel on; below it, the locked panel displays
        // the unlock level set just above.
        if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
        {
	        elixirContainer.SetActive(true);
	        elixirLockedContainer.SetActive(false);
        }
        else
        {
	        elixirContainer.SetActive(false);
	        elixirLockedContainer.SetActive(true);
        }

        #endregion
    
        // Like the close handler, added on each Show and kept once. With elixirs owned and the
        // level reached, the elixir picker is opened first instead of breeding directly.
        EventDelegate.Add(breedBtn.onClick, () =>
        {
            if (DataManager.GetInstanse().userData.elixirDataList.Count != 0 && DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
            {
                gameScene.elixirInventoryDialog.isInfo = false;
                gameScene.ShowElixirInventory();
            }
            else
            {
                Breed();
            }          
        });
	}

    
    /// <summary>
    /// Adds one elixir item under the grid at the prefab's own position and repositions the grid
    /// after each item. A failure is logged with its stack and rethrown, which also stops
    /// CreateElixirList's loop.
    /// </summary>
    public void CreateElixirItem(data.ElixirData data,int index)
    {
        try
        {
            ElixirItem item = NGUITools.AddChildOriginalPosition(elixirGridView,elxirPrefab).GetComponent<ElixirItem>();
            item.Init(data,index);
            elixirItemList.Add(item);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            Debug.Log(e.StackTrace);
            throw e;
        }
    
    
        elixirUiGrid.Reposition();
    }
    
    
    /// <summary>
    /// Fully rebuilds the elixir grid from listData; Show passes the config's original elixir list.
    /// </summary>
    public void InitElixirView(IList<data.ElixirData> listData)
    {
        ClearElixirView();
    
        gameScene = Camera.main.GetComponent<GameScene>();
        elixirUiGrid = elixirGridView.GetComponent<UIGrid>();
    
        elixirList = listData;
    
        CreateElixirList();
        isElixirFirstTime = false;
        elixirUiGrid.Reposition();
    }
    
    public void CreateElixirList()
    {
        for (int i = 0; i < elixirList.Count; i++)
        {
            this.CreateElixirItem(elixirList[i],i);
        }
    }
    
    /// <summary>
    /// Destroys grid children one at a time; this ends because NGUITools.Destroy detaches the child
    /// at once, so childCount drops on each pass.
    /// </summary>
    public void ClearElixirView()
    {
        elixirItemList.Clear();
    
        while (elixirGridView.transform.childCount > 0)
        {
            NGUITools.Destroy(elixirGridView.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Staggers the elixir items' entrance tweens. Each tween is played forward, its delay is set
    /// to 0.03 s times its index (item 3 waits 0.09 s), and then all are reset to their start so
    /// they run from the beginning with those delays.
    /// </summary>
    public void AnimateElixirs()
    {
        float offset = 0.03f;
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].container.GetComponent<TweenPosition>().delay = offset;
        }
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].container.GetComponent<TweenPosition>().Play(true);
            elixirItemList[i].container.GetComponent<TweenPosition>().delay = offset * i;
        }
        ResetToBEginningElixirsTween();
    }

	public void ResetToBEginningElixirsTween()
	{
		for (int i = 0; i < elixirItemList.Count; i++)
		{
			elixirItemList[i].container.GetComponent<TweenPosition>().ResetToBeginning();
		}
	}

    public void CallOnFinish()
    {
        elixirGridView.GetComponent<UIGrid>().Reposition();
    }
    
    /// <summary>
    /// Only the id is kept; it forces the roll in RotateRoulette and is sent with the breed and to
    /// RemoveElixir.
    /// </summary>
    public void CheckElixirColor(int id, Color col)
    {
        selectedElixirID = id;        
    }

	/// <summary>
	/// The four egg buttons appear only for users below EGG_BUTTONS_LEVEL.
	/// </summary>
	public void SetEggButtons()
	{	
		if (DataManager.GetInstanse ().userData.level < util.Constants.EGG_BUTTONS_LEVEL) {			
			eggBtn1.gameObject.SetActive(true);
			eggBtn2.gameObject.SetActive(true);
			eggBtn3.gameObject.SetActive(true);
			eggBtn4.gameObject.SetActive(true);		
		} else {
			eggBtn1.gameObject.SetActive(false);
			eggBtn2.gameObject.SetActive(false);
			eggBtn3.gameObject.SetActive(false);
			eggBtn4.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Disabling the collider stops clicks on the finish button without changing its look;
    /// FinishButtonEnabled also changes the sprite.
    /// </summary>
    public void BlockFinishButton()
    {
        finishBtn.GetComponent<BoxCollider>().enabled = false;
    }

    public void UnBlockFinishButton()
    {
        finishBtn.GetComponent<BoxCollider>().enabled = true;
    }

    public void ShakeButton()
    {
        iTween.ShakePosition(finishBtn.gameObject, new Vector3(0.03f, 0.03f), 0.3f);
    }

    /// <summary>
    /// Rebuilds both bird grids only when a dialog instance exists; instance is set on the first
    /// Show.
    /// </summary>
    public static void UpdateObjects()
	{
		if (instance != null)
		{
			instance.InitItems();
		}
	}

    public void FinishAnimComplete()
    {
    }

	/// <summary>
	/// Loads the question mark texture once and caches it in question. It then shows the sibling
	/// "Empty Label", if there is one, and destroys any children of the texture, such as cloned
	/// birds, so only the placeholder stays.
	/// </summary>
	public void ResetToQuestionTexture(UITexture texture)
	{
		if (question == null)
		{
			question = Resources.Load("Graphic/Mainview/question_mark") as Texture;
		}
		texture.mainTexture = question;

		if (texture.transform.parent.Find ("Empty Label") != null) {		
			texture.transform.parent.Find ("Empty Label").gameObject.SetActive (true);
		}
		while (texture.transform.childCount > 0)
		{
			NGUITools.Destroy(texture.transform.GetChild(0).gameObject);
		}
	}

    /// <summary>
    /// Item colliders stay off until OnTweenComplete enables them on the next opening. The wheel
    /// clones are destroyed so the next AnimateLeftContainer starts from the single start segment.
    /// </summary>
    public override void Hide()
    {
		base.Hide();

		finishBtn.gameObject.SetActive(false);
		spinBtn.gameObject.SetActive(false);

		for (int i = 0; i < breedFemaleItemList.Count; i++)
		{
			breedFemaleItemList[i].boxCollider.enabled = false;
		}
		
		for (int i = 0; i < breedMaleItemList.Count; i++)
		{
			breedMaleItemList[i].boxCollider.enabled = false;
		}
		
		foreach (GameObject segment in greenSegments)
		{
			Destroy(segment);
		}
		greenSegments.Clear();

		foreach (GameObject segment in parentSegments)
		{
			Destroy(segment);
		}
		parentSegments.Clear();
	}

	/// <summary>
	/// Opens the roulette for the selected pair. It refuses when the cage is at or over
	/// BIRD_MAX_COUNT, and asks for coins when the average breed price is not covered. Otherwise it
	/// builds the wheel, places the egg icons, charges the price and slides the panels.
	/// </summary>
	public void AnimateLeftContainer()
	{

		if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () > util.Constants.BIRD_MAX_COUNT) 
		{
			util.Util.ShowToastMassage(string.Format (StringsConstants.breedCountLilitMore, util.Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
			return;
		}
		else if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () == util.Constants.BIRD_MAX_COUNT) {
			
			util.Util.ShowToastMassage (string.Format(StringsConstants.birdCountLimitEqual, util.Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
			return;
		}
		

		manager.BreedManager.GetInstanse ().setBirdClubExp(maleLabItem.birdController.birdData.sellExp);
		// The price is the integer mean of both parents' breed prices, for example (150 + 101) / 2
		// = 125.
		int price = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins)/2;
		
		if (DataManager.GetInstanse().userData.coin >= price)
		{
			// Only the list is emptied here; earlier clones were already destroyed by Hide.
			parentSegments.Clear();
			
			isFirstSpin = true;
			isSpinMode = true;

			closeBtn.gameObject.SetActive(false);
			birdToggle.gameObject.SetActive(false);
			logToggle.gameObject.SetActive(false);
			
			parentCount = 0;
			colored1Count = 0;
			colored2Count = 0;
			colored3Count = 0;
			
			#region ANIMATE SEGMENTS COLOR

			// Odds come from the male's breedCategory; the club boost is then added to the
			// colored-one share only.
			colorProb1 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb1;
			colorProb2 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb2;
			colorProb3 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb3;
			int _clubPercent = 0;
			if (DataManager.GetInstanse().userData.configData.canShowClubExp) {
				_clubPercent = manager.ClanManager.GetInstance().getClanBoostForSpinUpgrade(); 
			}
			colorProb1 += _clubPercent;
			
			// This is a ceiling to a whole segment of 5%: colorProb1 = 32 gives 6.4 > 6, so
			// dividor 7 and colorProbDiscreet 35; exactly 30 stays 6 and 30.
			int dividor = colorProb1 / 5f > (int) colorProb1 / 5 ? (int) colorProb1 / 5 + 1 : (int) colorProb1 / 5;
			colorProbDiscreet = dividor * 5;
            
			respinBoostPercents = DataManager.GetInstanse().userData.configData.respinExpandPercents[maleLabItem.birdController.birdData.breedCategory];
			// Segments the first spin will open, ceil(respinBoostPercents[0] / 5); 12 gives 3, 10
			// gives 2.
			configCount = respinBoostPercents[0] / 5f > respinBoostPercents[0] / 5 ? respinBoostPercents[0] / 5 + 1 : respinBoostPercents[0] / 5;
			
            // Integer division gives 18 degrees per segment.
            float angle = 360 / 20;
			
            Vector3 currentAngle = Vector3.zero;
			
            Transform startSegment = roulette.transform.Find("Bg").Find("Sprite");
			
            // The start segment is colored before cloning, so every clone starts with this green,
            // and slices not claimed below stay colored-one segments.
            startSegment.gameObject.GetComponent<UISprite>().color = new Color32(85, 171, 21, 255);

            // Clones slices 1 to 19 around the start segment. Colored-two slices come first, then
            // colored-three, then parent; the rest stay green. With p2 = 10, p3 = 15 and p1 = 30,
            // slices 1–2 are colored two, 3–5 colored three, 6–14 parent and 15–19 green.
            for (int i = 1; i < 20; i++)
            {
                currentAngle.z = i * angle;
                GameObject newSegment = GameObject.Instantiate(startSegment.gameObject);
                newSegment.transform.parent = startSegment.parent;
                newSegment.transform.localEulerAngles = currentAngle;
                newSegment.transform.localScale = Vector3.one;
                newSegment.transform.localPosition = startSegment.localPosition;
                greenSegments.Add(newSegment);
				
				// Marks the last club/5 slices with a separate tint; for example, a 10% club boost
				// tints slice 19. A later branch can still recolor a tinted slice.
				if (i > 20 - _clubPercent / 5) 
				{
					newSegment.GetComponent<UISprite> ().color = new Color32 (107, 197, 37, 255);
				}

                if (i <= colorProb2 / 5.0f)
                {
                    colored2Count++;
                    newSegment.GetComponent<UISprite>().color = new Color32(20, 98, 255, 255);
                }
                else if (i <= (colorProb3 + colorProb2) / 5.0f)
                {
                    colored3Count++;
                    newSegment.GetComponent<UISprite>().color = new Color32(255, 41, 33, 255);
                }
                else if(i <= (20f - colorProb1 / 5.0f))
                {
                    parentCount++;
                    newSegment.GetComponent<UISprite>().color = new Color32(255, 227, 4, 255);
                    parentSegments.Add(newSegment);
                    greenSegments.Remove(newSegment);
                }
            }
			
			// The start segment and the leftover green slices form colored one: 20 − (2 + 3 + 9) =
			// 6 in the example above.
			colored1Count = 20 - (colored2Count + colored3Count + parentCount);
			
			if (_clubPercent > 0) {
				startSegment.gameObject.GetComponent<UISprite>().color = new Color32(107, 197, 37, 255);
			}
			#endregion

			#region ANIMATE BIRDS

            float offsetY = 15.40f;
			float offsetX = 20.68006f;

			coloredEgg1 = roulette.transform.Find("Bg/Colored1 Egg");
			if (colored1Count == 0)
			{
				coloredEgg1.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg1.gameObject.SetActive(true);
				// Each egg sits at the middle of its arc. Colored one with 6 slices is centered at
				// 189 − 6 × 18 / 2 = 135°, giving x = 90·cos 135° + 20.68 ≈ −42.96 and y = 90·sin
				// 135° + 15.4 ≈ 79.04.
				float posx = ROULETTE_RADIUS * (Mathf.Cos((startingAngle - colored1Count * angle / 2) * Mathf.Deg2Rad)) + offsetX;
				float posy = ROULETTE_RADIUS * (Mathf.Sin((startingAngle - colored1Count * angle / 2) * Mathf.Deg2Rad)) + offsetY;
				adjustEggsScale(coloredEgg1, colored1Count);
				coloredEgg1.localPosition = new Vector2(posx, posy);
			}
			
			coloredEgg2 = roulette.transform.Find("Bg/Colored2 Egg");
			if (colored2Count == 0)
			{
				coloredEgg2.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg2.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * Mathf.Cos((startingAngle + (colored2Count * angle / 2)) * Mathf.Deg2Rad) + offsetX;
				float posy = ROULETTE_RADIUS * Mathf.Sin((startingAngle + (colored2Count * angle / 2)) * Mathf.Deg2Rad) + offsetY;
				adjustEggsScale(coloredEgg2, colored2Count);
				coloredEgg2.localPosition = new Vector2(posx, posy);
			}
			
			coloredEgg3 = roulette.transform.Find("Bg/Colored3 Egg");
			if (colored3Count == 0)
			{
				coloredEgg3.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg3.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * (Mathf.Cos((startingAngle + colored2Count * angle + colored3Count * angle / 2) * Mathf.Deg2Rad)) + offsetX;
				float posy = ROULETTE_RADIUS * (Mathf.Sin((startingAngle + colored2Count * angle + colored3Count * angle / 2) * Mathf.Deg2Rad)) + offsetY;
				adjustEggsScale(coloredEgg3, colored3Count);
				coloredEgg3.localPosition = new Vector2(posx, posy);
			}
			
			parentEgg = roulette.transform.Find("Bg/Parent Egg");
			if (parentCount == 0)
			{
				parentEgg.gameObject.SetActive(false);
			}
			else
			{
				parentEgg.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * (Mathf.Cos((startingAngle + colored2Count * angle + colored3Count * angle + parentCount * angle / 2) * Mathf.Deg2Rad)) + offsetX;
				float posy = ROULETTE_RADIUS * (Mathf.Sin((startingAngle + colored2Count * angle + colored3Count * angle + parentCount * angle / 2) * Mathf.Deg2Rad)) + offsetY;
				adjustEggsScale(parentEgg, parentCount);
				parentEgg.localPosition = new Vector2(posx, posy);
			}
			

			#endregion
				
			#region ANIMATE ANIMATE BUTTON AND COINS

			// The coins are taken here as soon as the roulette opens, before any spin; Breed, which
			// the roulette ends with, does not take them again.
			ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_COIN, -price,false);

			// Enabling the TweenPosition components slides the three containers into roulette
			// layout.
			leftContainer.GetComponent<TweenPosition> ().enabled = true;
			rightContainer.GetComponent<TweenPosition> ().enabled = true;
			rouletteContainer.GetComponent<TweenPosition> ().enabled = true;
			
			breedBtn.gameObject.SetActive(false);
			
			breedBg.gameObject.SetActive(false);
			breedBgShort.gameObject.SetActive(true);
			breedPriceContainer.gameObject.SetActive(false);
			
			spinCount = 0;

			respinIndex = 0;
			// A new roulette starts from the first boost entry with no spin running.
			isSpinning = false;

            #endregion
		}
		else
		{
			gameScene.buyCoinsDialogScript.Show();
		}
	}

	/// <summary>
	/// Scales an egg icon by the number of slices it covers; see scaleRatio for the clamp.
	/// </summary>
	public void adjustEggsScale(Transform egg, int count)
	{
		float eggScale = count / scaleRatio;

		if (eggScale < minScale)
		{
			eggScale = minScale;
		}
		if (eggScale >= maxScale)
		{
			eggScale = maxScale;
		}

		egg.localScale = new Vector2(eggScale, eggScale);
	}
	
	public void AnimateRightContainer()
	{
		rightContainer.GetComponent<TweenPosition> ().enabled = true;
	}

	/// <summary>
	/// Shows the price of the next spin from breedSpinPrices[spinCount]; a cost of zero or less
	/// hides both labels, which marks a free spin.
	/// </summary>
	public void AnimateRouletteContainer()
	{
		var spinCosts = DataManager.GetInstanse().userData.configData.breedSpinPrices[maleLabItem.birdController.birdData.breedCategory];

		if (spinCosts[spinCount] <= 0)
		{
			spinLabel.gameObject.SetActive(false);
			spinCost.gameObject.SetActive(false);
		}
		else
		{
			spinLabel.gameObject.SetActive(true);
			spinCost.gameObject.SetActive(true);
			spinCost.text = spinCosts[spinCount].ToString();
		}
	}

	/// <summary>
	/// Shows the averaged price once both birds are set and it is positive. It never hides the
	/// container; Show and AnimateLeftContainer do that.
	/// </summary>
	private void SetBreedPrice()
	{
		if (femaleLabItem != null && maleLabItem != null)
		{
			int price = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins)/2;
			if (price > 0)
			{
				breedBriceLabel.text = "Breed for " + price;
				breedPriceContainer.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Enables birds whose data allows breeding and disables the rest, then refreshes each shown
	/// name.
	/// </summary>
	private void UpdateBreedLabItems(IList<BreedLabItem> breedItemsList)
	{
		if (breedItemsList == null) return;
		
		for (int i = 0; i < breedItemsList.Count; i++)
		{
			if (breedItemsList[i].birdController.birdData.canBreed)
			{
				breedItemsList[i].EnableItem();
			}
			else
			{
				breedItemsList[i].DisableItem();
			}
			
			breedItemsList[i].UpdateBirdNameInView();
		}
	}

	public void UpdateTimers()
	{
		UpdateTimersInList(breedFemaleItemList);
		UpdateTimersInList(breedMaleItemList);
	}
	
	/// <summary>
	/// Birds that cannot breed yet or are not adult advance their timer display. An adult breedable
	/// bird still marked blocked is enabled again.
	/// </summary>
	public void UpdateTimersInList(IList<BreedLabItem> breedItemsList)
	{
		if (breedItemsList == null) return;

		for (int i = 0; i < breedItemsList.Count; i++)
		{
			if (breedItemsList[i].birdController.birdData.canBreed == false || breedItemsList[i].isAdult == false)
			{
				breedItemsList[i].UpdateTimer();
			}
			else if (breedItemsList[i].isBlocked)
			{
				breedItemsList[i].EnableItem();
			}
		}
	}

	/// <summary>
	/// Rebuilds both grids from every bird object that is not an egg. During a roulette
	/// (isSpinMode), the current pair and button state are kept so the running breed still has its
	/// birds.
	/// </summary>
	private void InitItems()
	{
		hiddenItemList.Clear();

		ClearView(breedFemaleItemList, femaleGrid);
		ClearView(breedMaleItemList, maleGrid);

		itemsCounter = 0;
		if (isSpinMode == false)
		{
			breedBtn.normalSprite = breedBtnPressed;
			breedBtn.enabled = false;
			isSelectedItem = false;

			ResetToQuestionTexture(femaleBird);
			ResetToQuestionTexture(maleBird);

			femaleLabItem = null;
			maleLabItem = null;
			
			selectedMaleName.text = String.Empty;
			selectedFemaleName.text = string.Empty;
		}
        femalePanel.GetComponent<UIScrollView>().ResetPosition();
        malePanel.GetComponent<UIScrollView>().ResetPosition();

        for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
		{
			birdController = DataManager.GetInstanse().birdObjects[i];
			if (!birdController.birdData.age.Equals(data.BirdData.egg))
			{
				AddItem(birdController);
			}
            
		}
        femaleGrid.Reposition();
        maleGrid.Reposition();
	}

	/// <summary>
	/// Routes the bird to the female grid when its gender equals BirdData.female, and to the male
	/// grid otherwise. It flags a deferred reposition for ChangeToBreedView.
	/// </summary>
	public void AddItem(creature.BirdController bc)
	{


		if (bc.birdData.gender.Equals(data.BirdData.female)) 
		{
			CreateBreedItem(breedFemaleItemList, femaleGrid, bc);
		}
		else 
		{
			CreateBreedItem(breedMaleItemList, maleGrid, bc);
		}

		reposition = true;
		maleGrid.Reposition();
		femaleGrid.Reposition();
	}

	public void RemoveItem(creature.BirdController bc)
	{
        if (bc.birdData.gender.Equals(data.BirdData.female))
        {
        	RemoveItemFromList (breedFemaleItemList, bc);

        }
        else
        {
        	RemoveItemFromList (breedMaleItemList, bc);
        }
	}
	
	/// <summary>
	/// Removes the first item with the same userBirdId, also from hiddenItemList, and destroys its
	/// GameObject. Returning right after the removal keeps the loop index from skipping over the
	/// shifted list.
	/// </summary>
	public void RemoveItemFromList(IList<BreedLabItem> list, creature.BirdController bc)
	{
		BreedLabItem breedItem;
		for (int i = 0; i < list.Count; i++)
		{
			breedItem = list[i];
			if (breedItem.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
			{
				list.Remove(breedItem);
				if (hiddenItemList.Contains(breedItem)) 
				{
					hiddenItemList.Remove (breedItem);
				}
				
				NGUITools.Destroy(breedItem.gameObject);
				return;
			}
		}
	}

    public void ChangeItemAge(creature.BirdController bc)
    {
        if (bc.birdData.gender.Equals(data.BirdData.female))
        {
            ChangeItemAgeInList(breedFemaleItemList, bc);

        }
        else
        {
            ChangeItemAgeInList(breedMaleItemList, bc);
        }
    }

    /// <summary>
    /// Finds the item by userBirdId and lets it refresh its age view; only the first match is
    /// changed.
    /// </summary>
    public void ChangeItemAgeInList(IList<BreedLabItem> list, creature.BirdController bc)
    {
        BreedLabItem breedItem;
        for (int i = 0; i < list.Count; i++)
        {
            breedItem = list[i];
            if (breedItem.birdController.birdData.userBirdId.Equals(bc.birdData.userBirdId))
            {
                breedItem.ChangeAge();
                return;
            }
        }
    }
    
	/// <summary>
	/// Runs one spin. When allowed, it opens configCount more colored-one slices taken from the end
	/// of the parent slices and moves the egg icons. Then it always rolls a new outcome.
	/// </summary>
	void IncreaseColoredArea()
	{
		// More segments are opened only while enough parent segments are left to turn green and no
		// spin is running; either way the roll below still happens. The spin runs until the parent
		// egg's move ends (RoulettEggController.OnSegmentOpeningComplete).
		if (parentSegments.Count > configCount && !isSpinning && !stopSpinning)
		{
			// While isSpinning is true, OnSpinButtonClicked charges nothing and does not call here
			// again.
			isSpinning = true;
			float angle = 360 / 20;
            
			// respinIndex is raised once the segments have opened (RoulettEggController), up to the
			// last boost entry, which later respins keep reading.
			configCount = respinBoostPercents[respinIndex] / 5f > respinBoostPercents[respinIndex] / 5 ? respinBoostPercents[respinIndex] / 5 + 1 : respinBoostPercents[respinIndex] / 5;
		
			for (int i = 1; i <= configCount; i++)                                                                                                                      
			{     
				// Counting from the end of parentSegments, the i-th segment from the last is
				// cloned green one depth below and the original is rotated away; the originals
				// leave the list when the parent egg's move ends.
				GameObject newSegment = Instantiate(parentSegments[parentSegments.Count - i]);
				newSegment.transform.parent = parentSegments[parentSegments.Count - i].transform.parent;

				newSegment.transform.localScale = Vector3.one;
				newSegment.transform.localPosition = parentSegments[parentSegments.Count - i].transform.localPosition;
				newSegment.GetComponent<UISprite>().depth = parentSegments[parentSegments.Count - i].GetComponent<UISprite>().depth -1;
				newSegment.GetComponent<UISprite>().color = new Color32 (85, 171, 21, 255);
				if (startTweening)
				{
					// iTween.RotateBy takes full turns, so the value is degrees over 360. With
					// configCount 3, the last parent slice turns back 54°, the next 36° and the
					// third 18°.
					iTween.RotateBy(parentSegments[parentSegments.Count - i], iTween.Hash("z", -angle * (configCount - i + 1) / 360.0f, "time", 0.49f));
				}
				greenSegments.Add(newSegment);
			}

			startTweening = false;
            
			// The discrete probability grows by 5% for every segment opened; colorProb1 grows by
			// the exact configured boost, which RotateRoulette rolls on.
			colorProbDiscreet += configCount * 5;

			colorProb1 += respinBoostPercents[respinIndex];
			
			// The colored-one arc grows by the opened slices and the parent arc shrinks by as
			// many, so the four counts still add up to 20.
			colored1Count += configCount;
			float offsetY = 15.4f;
			float offsetX = 20.68006f;
			if (colored1Count == 0)
			{
				coloredEgg1.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg1.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * Mathf.Cos((startingAngle - colored1Count * angle / 2) * Mathf.Deg2Rad) + offsetX;
				float posy = ROULETTE_RADIUS * Mathf.Sin((startingAngle - colored1Count * angle / 2) * Mathf.Deg2Rad) + offsetY;
				adjustEggsScale(coloredEgg1, colored1Count);
				// Only the colored-one and parent eggs are tweened, because only their counts
				// changed. The colored-two and colored-three eggs are set again at the same spots.
				iTween.MoveTo(coloredEgg1.gameObject, iTween.Hash("x", posx, "y", posy, "time", 0.5f, "islocal", true));
			}
			
			if (colored2Count == 0)
			{
				coloredEgg2.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg2.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * Mathf.Cos((startingAngle + (colored2Count * angle / 2)) * Mathf.Deg2Rad)+offsetX;
				float posy = ROULETTE_RADIUS * Mathf.Sin((startingAngle + (colored2Count * angle / 2)) * Mathf.Deg2Rad) + offsetY;
				adjustEggsScale(coloredEgg2, colored2Count);
				coloredEgg2.localPosition = new Vector2(posx, posy);
			}

			if (colored3Count == 0)
			{
				coloredEgg3.gameObject.SetActive(false);
			}
			else
			{
				coloredEgg3.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angle + colored3Count * angle / 2) * Mathf.Deg2Rad) + offsetX;
				float posy = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angle + colored3Count * angle / 2) * Mathf.Deg2Rad) + offsetY;
				adjustEggsScale(coloredEgg3, colored3Count);
				coloredEgg3.localPosition = new Vector2(posx, posy);
			}

			parentCount -= configCount;
			if (parentCount == 0)
			{
				parentEgg.gameObject.SetActive(false);
			}
			else
			{
				parentEgg.gameObject.SetActive(true);
				float posx = ROULETTE_RADIUS * Mathf.Cos((startingAngle + colored2Count * angle + colored3Count * angle + parentCount * angle / 2) * Mathf.Deg2Rad) + offsetX;
				float posy = ROULETTE_RADIUS * Mathf.Sin((startingAngle + colored2Count * angle+ colored3Count * angle + parentCount * angle / 2) * Mathf.Deg2Rad) + offsetY;
				adjustEggsScale(parentEgg, parentCount);
				// The oncomplete message is sent to parentEgg's GameObject when the move ends.
				// When parentCount reaches zero, the egg is hidden and no move or callback is
				// started.
				iTween.MoveTo(parentEgg.gameObject, iTween.Hash("x", posx, "y", posy, "time", 0.5f, "islocal", true,"oncomplete","OnSegmentOpeningComplete"));
			}
			
		}
		
		// The plus icon state is checked only here, after the opening, so the spin that used the
		// last boost entry still opens its slices.
		stopSpinning = hidePlusIcon;
		RotateRoulette();
	}

    public void RotateRoulette()
	{
		// The arrow's rotation is reset before each roll.
		Quaternion q = arrow.transform.rotation;
		q.z = 0;
		arrow.transform.rotation = q;
			
		// A breed without the roulette rolls on the config's odds; on the roulette (isSpinMode) the
		// odds set when it opened are kept, with the club and respin boosts added to colorProb1.
		// colorProbDiscreet, the same share rounded to whole segments, is not used in the checks below.
		if (!isSpinMode)
		{
			colorProb1 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb1;
			colorProb2 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb2;
			colorProb3 = DataManager.GetInstanse().userData.configData.breedProbabilities[maleLabItem.birdController.birdData.breedCategory].eggColoredProb3;
		}
			
		// Random.Range with int bounds excludes 100, so selected is 0.00–0.99. With p1 = 30, p2 =
		// 10 and p3 = 15: 0.30 gives colored one, 0.35 colored two, 0.50 colored three and 0.70
		// parent.
		float selected = UnityEngine.Random.Range(0, 100) / 100f;
		float parentChance = colorProb1 / 100f;
		float coloredChance = colorProb2 / 100f;
		float coloredChance2 = colorProb3 / 100f;

		float discreetProb1Chance = colorProbDiscreet / 100f;

		// Branches are checked in order: a selected elixir, then a low user level, then the random
		// roll, so the first two ignore the odds.
		if (selectedElixirID != -1)
		{
			eggColorMode = EggColorMode.coloredTwo;
			breedType = manager.BreedManager.BREED_TYPE_COLORED5;
		}
		else if (DataManager.GetInstanse().userData.level <= LEVEL_FOR_MIXED_BREED_TYPE)
		{
			eggColorMode = EggColorMode.coloredOne;
			breedType = manager.BreedManager.BREED_TYPE_COLORED2;
		}
		else if (selected <= parentChance)
		{
			eggColorMode = EggColorMode.coloredOne;
			breedType = manager.BreedManager.BREED_TYPE_COLORED3;
		}
		else if (selected <= parentChance + coloredChance)
		{
			eggColorMode = EggColorMode.coloredTwo;
			breedType = manager.BreedManager.BREED_TYPE_COLORED4;
		}
		else if (selected <= parentChance + coloredChance + coloredChance2)
		{
			eggColorMode = EggColorMode.coloredThree;
			breedType = manager.BreedManager.BREED_TYPE_COLORED6;
		}
		else
		{
			eggColorMode = EggColorMode.parent;
			breedType = manager.BreedManager.BREED_TYPE_PARENTS;
		}
	}
    
    /// <summary>
    /// Changes sprite, collider and button enabled state together, unlike BlockFinishButton, which
    /// only changes the collider.
    /// </summary>
    public void FinishButtonEnabled(bool isEnabled)
    {
        finishBtnSprite.spriteName = isEnabled ? finishBtnNormal : finishBtnPressed;
        finishBtn.GetComponent<Collider>().enabled = isEnabled;
        finishBtn.enabled = isEnabled;
    }

    private static readonly string finishBtnNormal = "btn_green_normal";
    private static readonly string finishBtnPressed = "btn_green_pressed";
    
    /// <summary>
    /// Charges the current spin's feather price and runs one spin, but only when no spin is
    /// running. A click during a spin does nothing when feathers suffice, and opens the feather
    /// shop when they do not.
    /// </summary>
    public void OnSpinButtonClicked()
    {
	    var spinCosts = DataManager.GetInstanse().userData.configData.breedSpinPrices[maleLabItem.birdController.birdData.breedCategory];
		if (DataManager.GetInstanse().userData.feather >= spinCosts[spinCount])
		{
			if (!isSpinning)
			{
				// rouletteSpin adds up the feathers spent on spins.
				ActionManager.getInstanse().rouletteSpin += spinCosts[spinCount];
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_FEATHER, -spinCosts[spinCount], false);
				IncreaseColoredArea();
				manager.GoalManager.getInstance().HandleGoal(27);
				if (spinCount < spinCosts.Length - 1)
				{
					spinCount++;
				}
			}
		}
		else
		{
			gameScene.buyFeathersDialog.Show();
		}
    }
    
	/// <summary>
	/// Shows "+N%" for the current respin boost. It hides the badge once respinIndex is past the
	/// end or the last entry was already shown. For three entries, index 2 shows its boost once and
	/// sets hidePlusIcon, and the next call hides the badge.
	/// </summary>
	public void EnableProbabilityView()
	{
		probabilityBg.gameObject.SetActive(true);
		if (respinIndex < respinBoostPercents.Length && !hidePlusIcon)
		{
			probabilityLabel.text = "+" + respinBoostPercents[respinIndex] + "%";
		}
		else
		{
			probabilityBg.gameObject.SetActive(false);
		}
		hidePlusIcon = respinIndex == respinBoostPercents.Length - 1;
	}

	/// <summary>
	/// Only the end case changes the label; the badge's visibility is left as it is.
	/// </summary>
	public void DisableProbabilityView(bool isEnd)
	{
		if (isEnd)
		{
			probabilityLabel.text = "+0%";
		}
	}
	
	/// <summary>
	/// Names the item as the 5-digit species number followed by the 5-digit counter; species "12"
	/// as the fourth item gives "0001200003". specie must parse as an integer, or int.Parse throws
	/// before the item is registered.
	/// </summary>
	public void CreateBreedItem(IList<BreedLabItem> list, UIGrid grid, creature.BirdController bc)
	{
        BreedLabItem breedLabItem = NGUITools.AddChild(grid.gameObject, breedItemPrefab).GetComponent<BreedLabItem>();
		breedLabItem.gameObject.name = int.Parse (bc.birdData.specie).ToString ("00000") + itemsCounter++.ToString("00000");
		breedLabItem.birdController = bc;
        breedLabItem.Init(bc);
		list.Add(breedLabItem);
	}
	
	/// <summary>
	/// Appends itemsCount new log items to whatever the grid already holds; InitLogs clears it
	/// first.
	/// </summary>
	public void CreateLogItems(int itemsCount)
	{
		for (int i = 0; i < itemsCount; i++)
		{
			logItemList.Add(NGUITools.AddChild(logsGrid.gameObject, breedLogItemPrefab).GetComponent<BreedLogItem>());
		}
        logsGrid.Reposition();
	}

    /// <summary>
    /// Commits the breed for the selected pair. It locks both parents for their breed period,
    /// records the species and the elixir, rolls the breed type, works out the loft level, and
    /// hands all of this to BreedManager.CheckBreed. Then it updates goals, charges coins when not
    /// on the roulette, and closes the dialog behind the loading screen.
    /// </summary>
    public void Breed()
	{
        // The same cage-capacity guard as AnimateLeftContainer, needed because the breed button
        // can reach here without the roulette.
        if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () > util.Constants.BIRD_MAX_COUNT) 
		{
			util.Util.ShowToastMassage(string.Format (StringsConstants.breedCountLilitMore, util.Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
			return;
		}
		else if (DataManager.GetInstanse ().GetUserCurCage ().getBirdCount () == util.Constants.BIRD_MAX_COUNT) {
			
			util.Util.ShowToastMassage (string.Format(StringsConstants.birdCountLimitEqual, util.Constants.BIRD_MAX_COUNT), Color.white, util.Constants.TOAST_TIME);
			return;
		}
		
        if (femaleLabItem != null && maleLabItem != null)
        {
			int price = (femaleLabItem.birdController.birdData.breedPriceCoins + maleLabItem.birdController.birdData.breedPriceCoins)/2;
            // From the roulette (isSpinMode) the price was paid when it opened.
            if (isSpinMode || DataManager.GetInstanse().userData.coin >= price)
            {
                data.BirdData fbd = femaleLabItem.birdController.birdData;
                data.BirdData mbd = maleLabItem.birdController.birdData;
                
                fbd.canBreed = false;
                mbd.canBreed = false;
                
                fbd.canShowNotification = false;
                mbd.canShowNotification = false;
                
                femaleLabItem.DisableItem();
                maleLabItem.DisableItem();
                
                // updateBreedTimeMillis restarts from each parent's own breedPeriod.
                fbd.updateBreedTimeMillis = fbd.breedPeriod;
                mbd.updateBreedTimeMillis = mbd.breedPeriod;

                manager.BreedManager.GetInstanse().newCrossBasketData = new BreedLogData();
                manager.BreedManager.GetInstanse().newCrossBasketData.firstParentId = fbd.specie;
                manager.BreedManager.GetInstanse().newCrossBasketData.secondParentId = mbd.specie;

                // Only ids above zero are recorded in the log entry, while RotateRoulette reacts
                // to any id other than -1.
                if (selectedElixirID > 0)
                {
	                manager.BreedManager.GetInstanse().newCrossBasketData.elixirId = selectedElixirID;
	                manager.BreedManager.GetInstanse().newCrossBasketData.elixirData =
		                util.Util.GetElixirDataById(selectedElixirID);
                }
                
                // The roll must run before CheckBreed, because breedType is read from it; in spin
                // mode it keeps the wheel's boosted odds.
                RotateRoulette();

				breedExp = util.Util.getClubExp(fbd.sellExp);
			
				CageLevelData cageLevelData;
				int loftLevel;
				// A loft level is sent only when the exp maps to cage level data at or above the
				// current cage's level; that data is also stored on DataManager. Otherwise −1 is
				// sent.
				if ((cageLevelData = DataManager.GetInstanse ().GetCageLevelData (breedExp)) != null && cageLevelData.level >= DataManager.GetInstanse().GetUserCurCage().level)
				{
					DataManager.GetInstanse ().cageLevelData = cageLevelData;
					loftLevel = cageLevelData.level;
				}
				else
				{
					loftLevel = -1;
				}
				
				manager.BreedManager.GetInstanse().CheckBreed(femaleLabItem.birdController, maleLabItem.birdController, breedType, breedExp,loftLevel,selectedElixirID);
                
                manager.GoalManager.getInstance().HandleGoal(22, price);
                manager.GoalManager.getInstance().HandleGoal(6, price, int.Parse(femaleLabItem.birdController.birdData.specie));
                manager.GoalManager.getInstance().SpendCoin(price);
                if (!isSpinMode)
                {
                    ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_ADD_COIN, -price, false);
                }

                // The close button and tabs were hidden when the roulette opened and come back
                // here.
                closeBtn.gameObject.SetActive(true);
                birdToggle.gameObject.SetActive(true);
                logToggle.gameObject.SetActive(true);

                if (gameScene.elixirInventoryDialog != null)
                {
                    gameScene.elixirInventoryDialog.Hide();
                }
                
                this.Hide();
                manager.DialogManager.GetInstance().ShowLoadingScreen();
                ShowParticles();
                
                // Removes one of the selected elixir, using the id as it stands, −1 included when
                // none was picked.
                gameScene.RemoveElixir(selectedElixirID, 1);
            }
            else
            {
                gameScene.buyCoinsDialogScript.Show();
            }  
            // This runs on both the paid and the not-enough-coins path, so a failed coin check
            // still ends the roulette mode.
            isSpinMode = false;
            UnBlockFinishButton();
        }
        else
        {
            util.Util.ShowToastMassage(StringsConstants.selectBirdsToBreed, Color.white, util.Constants.TOAST_TIME);
            
        }
	}

	public void OnActionCompleted()
	{
	}

    /// <summary>
    /// Does nothing when the breed tab is already shown and the dialog is open. Otherwise it hides
    /// the log's elixir image and applies a reposition deferred by AddItem.
    /// </summary>
    public void ChangeToBreedView()
	{
		if (breedView.activeSelf && IsOpen) {
			return;
		}
        logView.SetActive(false);
        breedView.SetActive(true);
		elixirLogImage.gameObject.SetActive(false);

        if (reposition)
        {
            maleGrid.Reposition();
            femaleGrid.Reposition();
	        reposition = false;
        }
	}

    /// <summary>
    /// Every switch to the log tab rebuilds the log list, with a request only on the first time.
    /// </summary>
    public void ChangeToLogView()
	{
		if (logView.activeSelf && IsOpen) {
			return;
		}
        breedView.SetActive(false);
        logView.SetActive(true);
        InitLogs();
	}

	/// <summary>
	/// Linear search of the config elixirs by id; −1 when there is no match.
	/// </summary>
	public int GetElixirHue(int elixirId)
    {
	    for (int i = 0; i < DataManager.GetInstanse().userData.configData.elixirDataList.Count; i++)
	    {
		    if (DataManager.GetInstanse().userData.configData.elixirDataList[i].id == elixirId)
		    {
			    return DataManager.GetInstanse().userData.configData.elixirDataList[i].hue;
		    }
	    }

	    return -1;
    }
    
	/// <summary>
	/// Layers background, middle and overlay sprites by groupId and tints the middle by elixir id.
	/// Group 1 also starts the hue glow, driven from Update through selectedLogItemData.
	/// </summary>
	public void ShowElixirLogImage(data.ElixirData elixirData)
	{
		elixirLogImage.gameObject.SetActive(true);
		
		elixirLogImage.spriteName = bgString+elixirData.groupId;
		elixirLogMiddleImage.spriteName = colorString +elixirData.groupId;
		elixirLogOverlayImage.spriteName = fgString+elixirData.groupId;
		elixirLogMiddleImage.color = util.Util.GetElixirColor(elixirData.id);
		selectedLogItemData = elixirData;

		if (selectedLogItemData.groupId == 1)
		{
			color = new HSBColor (util.Util.GetElixirColor(elixirData.id));
			elixirLogMiddleImage.color = color.ToColor ();

			baseHue = curHue = color.h;
			dif = glowDif;
			up = true;
		}
	}

	/// <summary>
	/// Any exception in the glow is logged instead of escaping Update.
	/// </summary>
	void Update () 
	{
		try
		{
			if (selectedLogItemData != null)
			{
				if (selectedLogItemData.groupId == 1)
				{
					GlowMiddleSprite ();
				}
			}
		} 
		catch(Exception e)
		{
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// Moves the hue by dif each frame. From base, it climbs about 10 steps of 0.005 to base +
	/// 0.05, falls about 20 steps to base − 0.05, and repeats. color.h wraps past 1 or below 0; for
	/// example, 1.003 becomes 0.003.
	/// </summary>
	public void AddHue()
	{
		if (up) 
		{
			color.h += dif;
			curHue += dif;
			if (curHue >= baseHue + glowRange / 2) 
			{
				up = false;
			}
			if (color.h > 1) 
			{
				color.h--;
			}
		} 
		else 
		{
			color.h -= dif;
			curHue -= dif;
			if (curHue <= baseHue - glowRange / 2) 
			{
				up = true;
			}
			if (color.h < 0) 
			{
				color.h++;
			}
		}
	}

	public void GlowMiddleSprite()
	{
		AddHue ();
		elixirLogMiddleImage.color = color.ToColor ();
	}

    /// <summary>
    /// Destroys the grid's children and empties the list; this ends for the reason given on
    /// ClearElixirView.
    /// </summary>
    public void ClearView(IList<BreedLabItem> list, UIGrid grid)
    {

        while (grid.transform.childCount > 0)
        {
            NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        }
        list.Clear();
    }

    /// <summary>
    /// Empties the log items and their GameObjects before a rebuild.
    /// </summary>
    public void ClearLogsView()
    {
        logItemList.Clear();

        while (logsGrid.gameObject.transform.childCount > 0)
        {
            NGUITools.Destroy(logsGrid.gameObject.transform.GetChild(0).gameObject);
        }
    }
    
    /// <summary>
    /// On a first pick, or a repeat pick when a female came first, this clears the male choice and
    /// filters males to the female's species. When a male was picked first and is still set, it
    /// enables breeding and plays the elixir entrance. In every case the female slot takes labItem.
    /// </summary>
    public void FemaleSelected(BreedLabItem labItem)
    {
	    if (!isSelectedItem || (isSelectedItem && isFirstFemale))
        {
            if (!isSelectedItem)
            {                
                isSelectedItem = true;
                isFirstFemale = true;
            }

			if (maleLabItem != null)
			{
				maleLabItem.Deselect();
			}

            maleLabItem = null;

			breedBtn.normalSprite = breedBtnPressed;
			breedBtn.enabled = false;
			
            ResetToQuestionTexture(maleBird);

            selectedMaleName.text = string.Empty;
            for (int i = 0; i < hiddenItemList.Count; i++)
            {
                hiddenItemList[i].gameObject.SetActive(true);
            }
   
            // hiddenItemList holds only the items that were hidden by the species filter, so they can be
            // shown again on the next pick or in Show.
            hiddenItemList.Clear();
            for (int i = 0; i < breedMaleItemList.Count; i++)
            {
                if (breedMaleItemList[i].birdController.birdData.specie != labItem.birdController.birdData.specie)
                {
                    breedMaleItemList[i].gameObject.SetActive(false);
	                hiddenItemList.Add(breedMaleItemList[i]);
                }
            }
            
	        // Repositions so the remaining same-species males close the gaps left by hidden items.
	        maleGrid.Reposition();
        }
	    else if (maleLabItem != null)
        {
	        breedBtn.enabled = true;
	        breedBtn.normalSprite = breedBtnNormal;
	        AnimateElixirs();
        }

		if (femaleLabItem != null)
		{
			femaleLabItem.Deselect();
		}

        femaleLabItem = labItem;

        LoadImage(femaleLabItem, femaleBird, data.BirdData.female);
        selectedFemaleName.text = femaleLabItem.birdName.text;
        selectedFemaleName.gameObject.SetActive(true);
        SetBreedPrice();
    }

    /// <summary>
    /// The mirror of FemaleSelected, with genders swapped: a male-first pick filters the females to
    /// the male's species.
    /// </summary>
    public void MaleSelected(BreedLabItem labItem)
    {  
                
        if (!isSelectedItem || (isSelectedItem && !isFirstFemale))
        {
            if (!isSelectedItem)
            {
                isSelectedItem = true;
                isFirstFemale = false;
            }
            if (femaleLabItem != null)
            {
                femaleLabItem.Deselect();
            }

	        femaleLabItem = null;
	        
			breedBtn.normalSprite = breedBtnPressed;
			breedBtn.enabled = false;
			
	        ResetToQuestionTexture(femaleBird);

	        selectedFemaleName.text = string.Empty;
	        for (int i = 0; i < hiddenItemList.Count; i++)
            {
                hiddenItemList[i].gameObject.SetActive(true);
            }
   
            hiddenItemList.Clear();
            for (int i = 0; i < breedFemaleItemList.Count; i++)
            {
                if (breedFemaleItemList[i].birdController.birdData.specie != labItem.birdController.birdData.specie)
                {
                    breedFemaleItemList[i].gameObject.SetActive(false);
	                hiddenItemList.Add(breedFemaleItemList[i]);
                }
            }
            femaleGrid.Reposition();
        }
        else if (femaleLabItem != null)
        {
	        breedBtn.enabled = true;
	        breedBtn.normalSprite = breedBtnNormal;
	        AnimateElixirs();
        }

        if (maleLabItem != null)
        {
            maleLabItem.Deselect();
        }

        maleLabItem = labItem;

        LoadImage(maleLabItem, maleBird, data.BirdData.male);
        
        selectedMaleName.text = maleLabItem.birdName.text;
        selectedMaleName.gameObject.SetActive(true); 
	    SetBreedPrice();
    }

    /// <summary>
    /// Clears the texture and lets OptimalSpineManager drop whatever it loaded into it.
    /// </summary>
    public static void ResetTexture(UITexture texture)
    {
        texture.mainTexture = null;
        manager.OptimalSpineManager.GetInstance().ResetTexture(texture);
    }
    /// <summary>
    /// Flat birds reuse the item's texture at pixel size. Spine birds are loaded through
    /// OptimalSpineManager with their colours, coloursPlpl and egg type, flipped for females.
    /// </summary>
    private void LoadImage(BreedLabItem labItem, UITexture texture, int gender)
    {
		ResetTexture(texture);

		texture.transform.parent.Find ("Empty Label").gameObject.SetActive (false);

		if (!labItem.birdController.birdData.isSpine) 
		{
			texture.mainTexture = labItem.birdTexture.mainTexture;
			texture.MakePixelPerfect();
		} 
		else 
		{
			manager.OptimalSpineManager.GetInstance().LoadOptimal(labItem.birdController.birdData.specie, new BirdProperties(labItem.birdController.birdData.colours, labItem.birdController.birdData.coloursPlpl, labItem.birdController.birdData.eggType), texture, gender == data.BirdData.female, 1f);
		}

    }

    /// <summary>
    /// Copies a live bird without its AI into the texture on the UI layer. It scales the copy so
    /// the collider height fills the texture, mirrors females on x, and shifts by the collider
    /// offset. With height 200, collider height 4 and offset (0.1, 2), the scale is 50 and the
    /// position (−5, −100). On an exception, it shows the no-image state and returns null.
    /// </summary>
    public GameObject CloneBird(GameObject gameObj, UITexture texture, int gender)
	{
		try 
		{
			var go = GameObject.Instantiate(gameObj);
			Destroy(go.GetComponent<creature.BirdAI>()); 

			spineBird = go.GetComponent<creature.SpineBird>();

			spineBird.gameObject.layer = LayerMask.NameToLayer("UI");
			spineBird.playerAnim.skeleton.SetToSetupPose();
			spineBird.playerAnim.AnimationName = string.Empty;
			spineBird.transform.parent = texture.transform;

			var boxCollider = spineBird.GetComponent<BoxCollider2D> ();

            float scale = texture.height / boxCollider.size.y;

			spineBird.transform.localScale = new Vector2 ((gender == data.BirdData.female ? -scale : scale), scale);
			spineBird.transform.localPosition = - new Vector3(boxCollider.offset.x, boxCollider.offset.y) * Mathf.Abs(spineBird.transform.localScale.x); 
			
			return go;
		} 
		catch (Exception e) 
		{
			Debug.Log (e.Message + "\n" + e.StackTrace);
			manager.OptimalSpineManager.GetInstance().ShowNoImage(texture);
		}
		return null;
	}

    /// <summary>
    /// Resets the log detail panel to placeholders and shows the loading screen; SetLogItems hides
    /// it when the list is built.
    /// </summary>
    public void InitLogs()
    {
        ClearLogsView();
        logSelectedMaleName.transform.parent.gameObject.SetActive(false);
        logSelectedFemaleName.transform.parent.gameObject.SetActive(false);
        logSelectedChildName.transform.parent.gameObject.SetActive(false);
        ResetToQuestionTexture(parentFemale);
        ResetToQuestionTexture(parentMale);
        ResetToQuestionTexture(child);

        manager.DialogManager.GetInstance().ShowLoadingScreen();

        if (!isRequestSentFlag)
        {
            manager.HttpClientManager.RequestObject request = new manager.HttpClientManager.RequestObject();
            request.onSuccess += GetLogsSuccess;
            manager.HttpClientManager.getInstance().GetCrossBreededPets(request);
        }
        else
        {
            SetLogItems();
        }
    }

    /// <summary>
    /// Unity objects may only be touched on the main thread, so the response is handled through
    /// RunOnMainThread. Every entry goes both into logsDataList and into userData.logDataList.
    /// </summary>
    public void GetLogsSuccess(object jsonObject)
    {
        gameScene.RunOnMainThread(() => 
        {
            var data = (IDictionary)jsonObject;
            IList<object> cross = (IList<object>)data["cross_breed_log"];
            logsDataList.Clear();

            for (int i = 0; i < cross.Count; i++)
            {
                IDictionary breedData = (IDictionary) cross[i];
                BreedLogData breedLogData = new BreedLogData(breedData);
                DataManager.GetInstanse().userData.logDataList.Add(breedLogData);
                logsDataList.Add(breedLogData);
            }

            // DataLoader is reset before subscribing, so SetLogItems runs for this load.
            loader.DataLoader.getInstance().Reset();
            // With a download pending, SetLogItems runs once it is done; otherwise at once.
            loader.DataLoader.getInstance().onSuccess += SetLogItems;

            if (data.Contains("resources"))
            {
                loader.DataLoader.getInstance().processBirdResources((IDictionary) data["resources"]);
            }
            if (loader.DataLoader.getInstance().downloadDataURL.Count != 0 && loader.DataLoader.getInstance().downloadDataPath.Count != 0)
            {
                // Only the first queued URL and path are passed here.
                manager.HttpClientManager.getInstance().Download(loader.DataLoader.getInstance().downloadDataURL[0], loader.DataLoader.getInstance().downloadDataPath[0], true, loader.DataLoader.getInstance().DownloadCompleted);

            }
            else
            {
                SetLogItems();
            }

            isRequestSentFlag = true;
        });
    }

    /// <summary>
    /// Keeps one log item selected. It reloads both parents and the child, as an egg when the item
    /// is one, from the entry's species and properties, and shows the elixir image only for entries
    /// with an elixir id above zero.
    /// </summary>
    public void LogItemSelected(BreedLogItem breedLogItem)
    {
        if (currentLogItem != null)
        {
            currentLogItem.Deselect();
        }
        currentLogItem = breedLogItem;

        ResetTexture(parentMale);
        ResetTexture(parentFemale);
        ResetTexture(child);

        SetLogName(logSelectedMaleName, breedLogItem.logData.fatherName);
        SetLogName(logSelectedFemaleName, breedLogItem.logData.motherName);
        SetLogName(logSelectedChildName, breedLogItem.logData.name);

		manager.OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.fatherProp, parentMale, false, 1f);
		manager.OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.motherProp, parentFemale, true, 1f);
        
        if (breedLogItem.isEgg)
        {
            breedLogItem.LoadEgg(breedLogItem.logData.childProp.eggType, child);
        }
        else
        {
            manager.OptimalSpineManager.GetInstance().LoadOptimal(breedLogItem.logData.birdsSpecie, breedLogItem.logData.childProp, child, false, 1f);
        }
        
        if (breedLogItem.logData.elixirId > 0)
        {
	        ShowElixirLogImage(breedLogItem.logData.elixirData);
        }
        else
        {
	        elixirLogImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the owned count of the elixir, or −1 when the user has none of it listed.
    /// </summary>
    public int GetElixirCount(int elixirId)
    {
        int count = -1;
        for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++)
        {
            if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirId)
            {
                count = DataManager.GetInstanse().userData.elixirDataList[i].count;
                break;
            }
        }
        
        return count;
    }

    public void SetLogName(UILabel label, string birdName)
    {
        label.text = birdName;
        label.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds one log item per entry. An entry is shown as an egg only when its pet is found in the
    /// current cage by userPetId and is still an egg; pets not found are shown as birds.
    /// </summary>
    public void SetLogItems()
    {
        CreateLogItems(logsDataList.Count);

        data.BirdData bdItem = null;
        IList<data.BirdData> birdList = DataManager.GetInstanse().GetUserCurCage().birdDataList;

        for (int i = 0; i < logsDataList.Count; i++)
        {
            bdItem = null;
            for (int j = 0; j < birdList.Count; j++)
            {
                // userBirdId is a string and is parsed for each compare; a value that is not a
                // number throws here.
                if (int.Parse(birdList[j].userBirdId) == logsDataList[i].userPetId)
                {
                    bdItem = birdList[j];
                    break;
                }
            }
            if (bdItem == null || !bdItem.age.Equals(data.BirdData.egg))
            {
                logItemList[i].Init(logsDataList[i], false);
            }
            else
            {
                logItemList[i].Init(logsDataList[i], true);
            }
        }

        logsPanel.GetComponent<UIScrollView>().ResetPosition();
        manager.DialogManager.GetInstance().HideLoadingScreen();
    }

    /// <summary>
    /// The three effect prefabs are spawned at their prefab positions with no parent, so closing
    /// the dialog does not remove them.
    /// </summary>
    private void ShowParticles()
    {
        Instantiate(particleBG);
        Instantiate(particleMale);
        Instantiate(particleFemale);
    }
    
    public void InitEggTypesDialog()
    {
        gameScene.eggTypesDialog.Show();
    }

    /// <summary>
    /// Item colliders, turned off in Hide, are enabled only when the opening tween ends. The grid
    /// anchors are set to run once.
    /// </summary>
    public override void OnTweenComplete()
    {
	    base.OnTweenComplete();
	    
		for (int i = 0; i < breedFemaleItemList.Count; i++)
		{  
			breedFemaleItemList[i].boxCollider.enabled = true;
		}
		
		for (int i = 0; i < breedMaleItemList.Count; i++)
		{
			breedMaleItemList[i].boxCollider.enabled = true;
		}
	
		maleGrid.GetComponent<UIAnchor>().runOnlyOnce = true;
		femaleGrid.GetComponent<UIAnchor>().runOnlyOnce = true;
		logsGrid.GetComponent<UIAnchor>().runOnlyOnce = true;
    }
}
