using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using adapter;
using data;
using manager;
using logger;
using animation;
using texturePacker;
using item;
using creature;

using util;
using Facebook.Unity;
using System.IO;
using loader;

using MiniJSON;
using Spine.Unity;



public partial class GameScene : GlobalScene
{
	public static readonly float zMaxLimit = 25f;
	public static readonly float zMinLimit = -8f;
	public static readonly float zMaxNearLimit = 3f;
	public static readonly float zMinFarLimit = 1f;
	public Vector2 spongeVec = new Vector2();
	public Vector2 topBarWH;
	public Vector2 bottomBarWH;
	private CoordComparator coordComparator = new CoordComparator ();
	public List<BaseAnimation> allObjects = new List<BaseAnimation>();
	public List<BaseAnimation> allBirdsCheckY = new List<BaseAnimation>();
	public List<BaseAnimation> allItemsCheckY = new List<BaseAnimation>();

	private Timer timerItemPositionUpdate;

	public static GameMode gameMode;
	public GameMode prevGameMode;

	private string backgroundName;
	private string cageName;
	public GameObject cageViewButton;
	public UIButton coinButton;
	public UIButton featherButton;
	public UIButton shopBtn;
	public UIButton feedBtn;
	public GameObject breedLabBtn;
	public GameObject clanDialogBtn;
	public UIButton settingsBtn;
	public GameObject friendNameObject;

	public UILabel friendName;
	public UILabel coinsLabel;
	public UILabel feathersLabel;
	public UILabel userLevelLabel;
	public UILabel expValueLabel;
	public UILabel birdCountLabel;
	public UILabel cageNameLabel;
	public UILabel clubLevelLabel;
	public UILabel clubProgressBarValue;
	public UISlider expProgressBar;
	public UISlider happyProgressBar;
	public UISlider hungerProgressBar;
	public UISlider clubProgressBar;

	public UIToggle cleanToggle;
	public UIToggle itemToggle;
	public UIToggle birdToggle;
	public UIToggle handToggle;
	public UIToggle feedToggle;

	private UIToggle currentToggle;

	public Loading loadingDialog;
	public LoadingBlack loadingBlackDialog;

	public GameObject bottomLeftAnchor;
	public GameObject bottomRightAnchor;
	private Timer timerUpdateStats;

	public AudioSource musicSource;
	public AudioSource birdSoundSource;
	public AudioSource clickSoundSource;
	public AudioSource cleanSoundSource;
	public AudioSource eggHatchSoundSource;
	public AudioSource wheelSource;

	public GameObject goalButton;
	private Vector3 goalBtnPos;
	private Vector3 goalBtnScale;

	private int coins;
	private int feathers;
	private int userLevel;
	private int birdCount;
	private long experience;
	private int expMaxVal;
	private int expMinVal;

	private Timer timerHappyHungerProgressBar;

	private bool fillingCageFirstTime = false;

	CageData cageSetRunnableCageData;
	FriendData cageSetRunnableFriendData;
	CageData friendCage;
	string userCageId;

	public UIButton chatButton;
	public UIButton chatRoomButton;
	public UIButton cagesBtn;
	public UIButton friendsBtn;
	public UIButton cageViewBtn;
	public UIButton newsBtn;
	public UISprite notificationImage;
	public int instantGrowCount = 0;

	public bool setBgSize = false;
	public UISprite breedInfoSprite;
	public UISprite shopInfoSprite;
	public UISprite clubInfoSprite;
	float bgWidth;
	float bgHeight;
	GameObject newBackground;
	string cageSetUserCageId;

	private Timer breedPeriodTimer;
	private Timer eggTimer;
	private Timer checkAdExistsTimer;

	public Color disabledButtonsColor;
	public Color pressedButtonsColor;
	private Vector3 breedBtnPosition;
	private Vector3 friendBtnPosition;
	private Vector3 cageBtnPosition;
	private Vector3 chatBtnPosition;
	public GameObject goalButtonPosition;
	public GameObject clubExpPosition;
	public UIButton specialOfferBtn;
	public UILabel specialOfferTimeLbl;
	public UIButton rightSelectorBtn;
	public UIButton birdButton;
	public UIButton getFreeSeastarBtn;
	public UISprite fishAnimIcon;
	public UISprite newsInfoBg;
	public GameObject mainViewPanel;
	public UISprite rightSelectorBg;
	public UISprite selectedToolImage;
	public bool isSelectorOpen;
	public float bottomItemsY;
	public float topItemsY;
	public float bottomColliderMaxY;
	public float bottomColliderMinY;
	public Collider2D bgBottomCollider;
	public Color blueToastColor;
	public Color darkToastColor;
	public float fishZMin;
	public float fishZMax;
	public GameObject coinPrefab;
	private float selectorAnimSpeed = 0.3f;
	private bool firstUpdate = true;
	private bool allowSelectorTouch = true;

	public BirdDialog birdDialogScript { get; set; }

	public CagesDialog cagesDialogScript { get; set; }

	public CagesDialog cagesSwitchDialogScript { get; set; }

	public GoalsDialog goalsDialogScript { get; set; }

	public RenameBird renameBirdScript { get; set; }

	public AllCleanDialog allCleanDialogScript { get; set; }

	public BreedCompletedDialog breedCompletedScript { get; set; }

	public RenameCage renameCageScript { get; set; }

	public Rename renameUserScript { get; set; }

	public GiftsListDialog giftsListDialogScript { get; set; }

	public GiftDialog giftDialogScript { get; set; }

	public FriendsBirdDialog friendsBirdDialogScript { get; set; }

	public GoalCompleteDialog goalCompleteDialogScript { get; set; }

	public ItemPropertiesDialog itemPropertiesDialogScript { get; set; }

	public ShopDialog ShopDialogScript { get; set; }

	public FriendsDialog friendsDialogScript { get; set; }

	public Chat chatScript { get; set; }

	public ScreenShotDialog screenShotDialogScript { get; set; }

	public TutorialDialog tutorialDialogScript { get; set; }

	public TutorialDialogDynamic tutorialDialogDynamic { get; set; }

	public BirdBuyDialog birdBuyDialogScript { get; set; }

	public EggDialog eggDialogScript { get; set; }

	public ItemBuyDialog itemBuyDialogScript { get; set; }

	public ClaimedGiftDialog claimedGiftDialogScript { get; set; }

	public GiftContentDialog giftContentDialogScript { get; set; }

	public ProducerItemDialog producerItemDialog { get; set; }

	public BuyCoinsDialog buyCoinsDialogScript { get; set; }

	public BuyFeathersDialog buyFeathersDialog { get; set; }

	public SettingsDialog settingsDialog { get; set; }

	public HelpDialog helpDialog { get; set; }

	public BreedLabDialog breedLabScript { get; set; }

	public EggTypesDialog eggTypesDialog { get; set; }

	public ClanDialog clanDialog { get; set; }

	public CraftIntroDialog craftIntroDialog { get; set; }

	public ElixirInfoDialog elixirInfoDialog { get; set; }

	public GiftClaimDialog giftClaimDialog { get; set; }

	public RouletteEggDialog rouletteEggDialogScript { get; set; }

	public BoostInfoDialog boostInfoDialogScript { get; set; }

	public SpecialOfferDialog specialOfferDialog { get; set; }

	public BirdListDialog birdListDialog { get; set; }

	public ElixirCraftDialog elixirCraftDialog { get; set; }

	public ElixirInventoryDialog elixirInventoryDialog { get; set; }

	public ElixirClaimDialog elixirClaimDialog { get; set; }

	public NewsDialog newsDialog { get; set; }

	public Dialog lastDialog { get; set; }

	public AlertDialog alertDialogScript { get; set; }

	public LevelUpDialog levelUpDialogScript { get; set; }

	public List<GameObject> foodList { get; set; }

	public InputController inputController { get; set; }

	public bool hideMainViewFlag { get; set; }

	public bool showMainViewFlag { get; set; }

	public SupportDialog supportDialog { get; set; }

	public RateDialog rateDialogScript { get; set; }

	private bool enableShopBtn = true;

	public void initHungerTimer()
	{
		int birdAvailableCount = 0;
		float hunger = 0;
		float happy = 0;
		for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++) {
			BirdController birdController = DataManager.GetInstanse().birdObjects[i];
			if (birdController.birdData.age != BirdData.egg) {
				birdAvailableCount++;
				hunger += birdController.birdData.hunger / birdController.birdData.maxValue;
				happy += birdController.birdData.happy / birdController.birdData.maxValue;
			}
		}
		// A tank without grown fish shows empty bars.
		setCageHunger (hunger / Mathf.Max(1, birdAvailableCount));
		setCageHappyness (happy / Mathf.Max(1, birdAvailableCount));
	}

 	public void setCageHappyness(float persent)
	{
		happyProgressBar.value = persent;
	}

	public void setCageHunger(float persent)
	{
		hungerProgressBar.value = persent;
	}

	public void HideBottomWidgets()
	{
		if (cageViewButton == null) {
			cageViewButton = GameObject.Find ("Cage View Button");
			bottomLeftAnchor = GameObject.Find ("BottomLeftAnchor");
			bottomRightAnchor = GameObject.Find ("BottomRightAnchor");
		}
		cageViewButton.SetActive (false);
		bottomLeftAnchor.SetActive (false);
		bottomRightAnchor.SetActive (false);
	}

	public void ShowBottomWidgets()
	{
		cageViewButton.SetActive (true);
		bottomLeftAnchor.SetActive (true);
		bottomRightAnchor.SetActive (true);
	}

	public override void Start ()
	{
		try{
		cageName = DataManager.GetInstanse ().userData.cageData.name;
		coins = DataManager.GetInstanse().userData.coin;
		feathers = DataManager.GetInstanse().userData.feather;
		userLevel = DataManager.GetInstanse().userData.level;
		birdCount = DataManager.GetInstanse ().userData.cageData.birdDataList.Count;
		experience = DataManager.GetInstanse ().userData.experience;
		expMaxVal = DataManager.GetInstanse ().userData.configData.leveling [DataManager.GetInstanse ().userData.level];
		expMinVal = DataManager.GetInstanse ().userData.configData.leveling [DataManager.GetInstanse ().userData.level - 1];
		
		base.Start ();

		if(FB.IsInitialized)
			FB.ActivateApp();
		else
			FB.Init(() => {FB.ActivateApp();});

		gameMode = GameMode.game_mode_interaction;
		CalculateTopBottomBounds ();

		PurchaseManager.GetInstance ().Init (this);
		Debug.Log ("INIT");
		NotificationManager.getInstance().Init ();
		Debug.Log ("DONEss");
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

		AddUpdateable (DataManager.GetInstanse().userData.claimTimer);
		AddUpdateable (DataManager.GetInstanse().userData.cages[0].claimTimer);
		DbAdapter.GetInstance ();

		DataManager.GetInstanse().itemObjects.Clear();
		DataManager.GetInstanse().birdObjects.Clear();
		foodList = new List<GameObject>();

		musicSource = gameObject.AddComponent<AudioSource> ();
		musicSource.volume = 0.7f;
		birdSoundSource = gameObject.AddComponent<AudioSource> ();
		cleanSoundSource = gameObject.AddComponent<AudioSource> ();
		eggHatchSoundSource = gameObject.AddComponent<AudioSource> ();
		wheelSource = gameObject.AddComponent<AudioSource> ();
		wheelSource.playOnAwake = false;
		clickSoundSource = Camera.main.GetComponent<AudioSource> ();
		musicSource.loop = true;
		birdSoundSource.loop = true;
		showMainViewFlag = true;

		SoundManager.getInstance ().playMusic ("normalsoundtrack", musicSource);
		SoundManager.getInstance ().playSound ("bgBirdSound", birdSoundSource);

			goalsDialogScript = LayoutManager.GetInstance().GetLayoutByName<GoalsDialog>(LayoutManager.GOALS_DIALOG);

		SoundManager.getInstance ().playMusic ("normalsoundtrack", musicSource);
		SoundManager.getInstance ().playSound ("bgBirdSound", birdSoundSource);

			cagesDialogScript = LayoutManager.GetInstance().GetLayoutByName<CagesDialog>(LayoutManager.CAGES_DIALOG);
			cagesSwitchDialogScript = LayoutManager.GetInstance().GetLayoutByName<CagesDialog>(LayoutManager.CAGES_SWITCH_PANEL);

			itemPropertiesDialogScript = LayoutManager.GetInstance().GetLayoutByName<ItemPropertiesDialog>(LayoutManager.ITEM_PROPERTIES);

			renameBirdScript = LayoutManager.GetInstance().GetLayoutByName<RenameBird>(LayoutManager.RENAME_CONTAINER);
			renameCageScript = LayoutManager.GetInstance().GetLayoutByName<RenameCage>(LayoutManager.CAGE_RENAME_CONTAINER);
			renameUserScript = LayoutManager.GetInstance().GetLayoutByName<Rename>(LayoutManager.PROFILE_RENAME_CONTAINER);

			ShopDialogScript = LayoutManager.GetInstance().GetLayoutByName<ShopDialog>(LayoutManager.SHOP_DIALOG);

			allCleanDialogScript = LayoutManager.GetInstance().GetLayoutByName<AllCleanDialog>(LayoutManager.ALL_CLEAN_DIALOG);

			breedCompletedScript = LayoutManager.GetInstance().GetLayoutByName<BreedCompletedDialog>(LayoutManager.BREED_COMPLETED_DIALOG);

			goalCompleteDialogScript = LayoutManager.GetInstance().GetLayoutByName<GoalCompleteDialog>(LayoutManager.GOAL_COMPLETE);

			friendsDialogScript = LayoutManager.GetInstance().GetLayoutByName<FriendsDialog>(LayoutManager.FRIENDS_DIALOG);

			screenShotDialogScript = LayoutManager.GetInstance().GetLayoutByName<ScreenShotDialog>(LayoutManager.SCREEN_SHOT);

		alertDialogScript = LayoutManager.GetInstance().GetLayoutByName<AlertDialog>(LayoutManager.ALERT_DIALOG);

		levelUpDialogScript = LayoutManager.GetInstance().GetLayoutByName<LevelUpDialog>(LayoutManager.LEVEL_UP_DIALOG);

			tutorialDialogScript = LayoutManager.GetInstance().GetLayoutByName<TutorialDialog>(LayoutManager.TUTORIAL_DIALOG);

			tutorialDialogDynamic = LayoutManager.GetInstance().GetLayoutByName<TutorialDialogDynamic>(LayoutManager.TUTORIAL_DIALOG_DYNAMIC);

			birdBuyDialogScript = LayoutManager.GetInstance().GetLayoutByName<BirdBuyDialog>(LayoutManager.BIRD_BUY_DIALOG);

			itemBuyDialogScript = LayoutManager.GetInstance().GetLayoutByName<ItemBuyDialog>(LayoutManager.ITEM_BUY_DIALOG);

			claimedGiftDialogScript = LayoutManager.GetInstance().GetLayoutByName<ClaimedGiftDialog>(LayoutManager.CLAIMED_GIFT_DIALOG);

			giftContentDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftContentDialog>(LayoutManager.GIFT_CONTENT_DIALOG);

			producerItemDialog = LayoutManager.GetInstance().GetLayoutByName<ProducerItemDialog>(LayoutManager.PRODUCER_ITEM_DIALOG);

			eggDialogScript = LayoutManager.GetInstance().GetLayoutByName<EggDialog>(LayoutManager.EGG_DIALOG);

			buyCoinsDialogScript = LayoutManager.GetInstance().GetLayoutByName<BuyCoinsDialog>(LayoutManager.BUY_COINS_DIALOG);
			buyFeathersDialog = LayoutManager.GetInstance().GetLayoutByName<BuyFeathersDialog>(LayoutManager.BUY_FEATHERS_DIALOG);
			settingsDialog = LayoutManager.GetInstance().GetLayoutByName<SettingsDialog>(LayoutManager.SETTINGS_DIALOG);
			helpDialog = LayoutManager.GetInstance().GetLayoutByName<HelpDialog>(LayoutManager.HELP_DIALOG);

			breedLabScript = LayoutManager.GetInstance().GetLayoutByName<BreedLabDialog>(LayoutManager.BREED_LAB_DIALOG);

			clanDialog = LayoutManager.GetInstance().GetLayoutByName<ClanDialog>(LayoutManager.CLAN_DIALOG);

			craftIntroDialog = LayoutManager.GetInstance().GetLayoutByName<CraftIntroDialog>(LayoutManager.CRAFT_INTRO_DIALOG);
			elixirInfoDialog = LayoutManager.GetInstance().GetLayoutByName<ElixirInfoDialog>(LayoutManager.ELIXIR_INFO_DIALOG);

			giftClaimDialog = LayoutManager.GetInstance().GetLayoutByName<GiftClaimDialog>(LayoutManager.GIFT_CLAIM_DIALOG);

			rouletteEggDialogScript = LayoutManager.GetInstance().GetLayoutByName<RouletteEggDialog>(LayoutManager.ROULETTE_EGG_DIALOG);

			boostInfoDialogScript = LayoutManager.GetInstance().GetLayoutByName<BoostInfoDialog>(LayoutManager.BOOST_INFO_DIALOG);

			birdListDialog = LayoutManager.GetInstance().GetLayoutByName<BirdListDialog>(LayoutManager.BIRD_LIST_DIALOG);

			elixirCraftDialog = LayoutManager.GetInstance().GetLayoutByName<ElixirCraftDialog>(LayoutManager.ELIXIR_CRAFT_DIALOG);
			elixirInventoryDialog = LayoutManager.GetInstance().GetLayoutByName<ElixirInventoryDialog>(LayoutManager.ELIXIR_INVENTORY_DIALOG);
			elixirClaimDialog = LayoutManager.GetInstance().GetLayoutByName<ElixirClaimDialog>(LayoutManager.ELIXIR_CLAIM_DIALOG);

			newsDialog = LayoutManager.GetInstance().GetLayoutByName<NewsDialog>(LayoutManager.NEWS_DIALOG);

			specialOfferDialog = LayoutManager.GetInstance().GetLayoutByName<SpecialOfferDialog>(LayoutManager.SPECIAL_OFFER_DIALOG);

			chatScript = LayoutManager.GetInstance().GetLayoutByName<Chat>(LayoutManager.CHAT_DIALOG);
			eggTypesDialog = LayoutManager.GetInstance().GetLayoutByName<EggTypesDialog>(LayoutManager.EGG_TYPES_DIALOG);
		supportDialog = LayoutManager.GetInstance().GetLayoutByName<SupportDialog>(LayoutManager.SUPPORT_DIALOG);
		rateDialogScript = LayoutManager.GetInstance().GetLayoutByName<RateDialog>(LayoutManager.RATE_DIALOG);

		timerItemPositionUpdate = new Timer (10, true, true);
		timerItemPositionUpdate.completeTimerHandler += this.itemPositionUpdate;
		AddUpdateable(this.timerItemPositionUpdate);




		Vector2 worldPos = Util.GetWorldPositionOnPlane(Vector2.zero, 0);
		fishZMin = worldPos.x/2;
		worldPos = Util.GetWorldPositionOnPlane (new Vector2(Screen.width, 0), 0);
		fishZMax = worldPos.x/2;

		bottomItemsY = Util.GetWorldPositionOnPlane(new Vector2(0 , Screen.height/8), 0).y;
		topItemsY = Util.GetWorldPositionOnPlane(new Vector2(0 , Screen.height), 0).y;
		sceneBubbleObj = Resources.Load("Prefabs/SceneBubbleParticle") as GameObject;
		sceneBubbleParticles = (Instantiate(sceneBubbleObj) as GameObject).GetComponent<ParticleSystem>();
		sceneBubbleMinMaxXPosition = new Vector2(Util.GetWorldPositionOnPlane(Vector2.zero, 0).x , Util.GetWorldPositionOnPlane(new Vector2(Screen.width , 0), 0).x);
		sceneBubbleParticles.GetComponent<SpriteRenderer>().sortingOrder = 2;

		initCage(true);

		timerUpdateStats = new Timer(1 * 60, true, true);
		timerUpdateStats.completeTimerHandler += UpdateStats;
		AddUpdateable(timerUpdateStats);


		ShopDataManager.scene = this;
			ShopDataManager.GetInstance ().onShopDataLoadComplete += ()=>{EnableShopBtn();};
		initUI ();

		MessageLogManager.GetInstance ().GetInboxMessages ();



		timerHappyHungerProgressBar = new Timer(5, true, true);
        timerHappyHungerProgressBar.completeTimerHandler += this.initHungerTimer;
        AddUpdateable(this.timerHappyHungerProgressBar);

        birdDialogScript = LayoutManager.GetInstance().GetLayoutByName<BirdDialog>(LayoutManager.BIRD_DIALOG);
        birdDialogScript.onShow += () =>
        {
            BoxCollider[] colliders = InputController.GetInstance().uiPanel.GetComponentsInChildren<BoxCollider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].tag.Equals("Bottom Right"))
                {
                    colliders[i].enabled = true;
                }
            }
        };
        friendsBirdDialogScript = LayoutManager.GetInstance().GetLayoutByName<FriendsBirdDialog>(LayoutManager.FRIENDS_BIRD_DIALOG);
        giftsListDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftsListDialog>(LayoutManager.GIFTS_LIST_DIALOG);
        giftDialogScript = LayoutManager.GetInstance().GetLayoutByName<GiftDialog>(LayoutManager.GIFT_DIALOG);

        inputController = Camera.main.GetComponent<InputController>();
        
        EventDelegate.Add(coinButton.onClick, () =>
        {
                if (!DataManager.GetInstanse().userData.configData.disablePayment)
                    buyCoinsDialogScript.Show();
        });
        
        EventDelegate.Add(featherButton.onClick, () =>
        {
                if (!DataManager.GetInstanse().userData.configData.disablePayment)
                    buyFeathersDialog.Show();
        });
        
        EventDelegate.Add(settingsBtn.onClick, () =>
        {
            settingsDialog.Show();
        });
        
        EventDelegate.Add(goalButton.GetComponent<UIButton>().onClick, () =>
        {
            goalsDialogScript.Show();
        });
        
		EventDelegate.Add(birdButton.onClick, () => {
				birdListDialog.Show();
		});

		if(!AdvertManager.GetInstance().AdExists())
			HideGetFreeSeastarBtn();

		AdManager.GetInstance().InitData(DataManager.GetInstanse().userData.configData.showAds, 
			DataManager.GetInstanse().userData.configData.showAdPackage && Constants.CONFIG_VERSION.Equals(Constants.GOOGLE_CONFIG_VERSION));

        EventDelegate.Add(getFreeSeastarBtn.onClick, () =>
        {
			if(AdvertManager.GetInstance().AdExists()){
				AdvertManager.GetInstance().ShowAd(() => {
					ActionManager.getInstanse().DoAction(
						ActionManager.Actions.ACTION_ADD_FEATHER,DataManager.GetInstanse().userData.configData.adRewardFeathers,false
					);
					Util.AnimateMoney(DataManager.GetInstanse().userData.configData.adRewardFeathers, this, false, Vector2.zero, false, 2, 0);
					try{
#if UNITY_IOS
			Debug.Log("Send  Analytics Ios");
			IOSStoreKitBinding.logAppEvent("free_seastars",new string[]{"seastars"},new string[]{DataManager.GetInstanse().userData.configData.adRewardFeathers+""});
#endif
					}
					catch (System.Exception e)
					{
						Debug.Log(e.Message + "\n" + e.StackTrace);
					}
				});
			} else {
				Util.ShowToastMassage(StringsConstants.NO_VIDEO_AVAILABLE, Color.white, Constants.TOAST_TIME);
			}
        });
#if UNITY_IOS
			MyGameCenterManager.GetInstance ().getGCButton ().onClick.AddListener (() => { Social.ShowAchievementsUI(); });
#endif

		if(PreferenceManager.getInstance().IsGooglePlusConnectDialogViewed())
			GoogleAuthenticate();


		DataManager.GetInstanse().SendSyncRequest();
		DataManager.GetInstanse().userData.setServerTimeTimer();

		chatScript.StartChatTimers ();

			breedPeriodTimer = new Timer(1, true, true);
			breedPeriodTimer.completeTimerHandler += this.breedPeriodTimerCompliate;
			AddUpdateable(breedPeriodTimer);

			eggTimer = new Timer(1, true, true);
			eggTimer.completeTimerHandler += this.eggTimerComplete;
			AddUpdateable(eggTimer);

			checkAdExistsTimer = new Timer(10, true, true);
			checkAdExistsTimer.completeTimerHandler += this.checkAddTimerComplete;
			AddUpdateable(checkAdExistsTimer);

		cleanParticles = (Resources.Load("Prefabs/CleanParticleSystem") as GameObject).GetComponent<ParticleSystem>();
		screenTouchParticles = (Resources.Load("Prefabs/ScreenTouchParticleSystem") as GameObject).GetComponent<ParticleSystem>();
		bgParticles = (Instantiate(Resources.Load("Prefabs/BgParticleSystem")) as GameObject).GetComponent<ParticleSystem>();
		if (bgParticles != null) {
			bgParticles.loop = true;
			bgParticles.playOnAwake = true;
			bgParticles.playbackSpeed = 0.25f;
			bgParticles.GetComponent<Renderer>().sortingOrder = 1;
		}

		breedBtnPosition = breedLabBtn.transform.localPosition;
		friendBtnPosition = friendsBtn.transform.localPosition;
		cageBtnPosition = cagesBtn.transform.localPosition;
		chatBtnPosition = chatRoomButton.transform.localPosition;

		BlockButtonsByLevel ();	

		try{
			
		}catch(System.Exception e){
			logger.Logger.GetInstance ().DebugLog ("googleAnalytics  "+e.Message);
		}

		goalButton.GetComponent<TweenPosition> ().enabled = true;

		InitClubButtonExpBar ();

		if(SpecialOfferManager.GetInstance().OfferExists()
			&&SpecialOfferManager.GetInstance().currOfferData.EndDate>0){
			specialOfferBtn.gameObject.SetActive(true);
			specialOfferTimeLbl.text = Util.convertTimeInSecondsToString(SpecialOfferManager.GetInstance().currOfferData.EndDate);
			SpecialOfferManager.GetInstance().offerTimer.completeTimerHandler += this.offerTimerComplete;
			AddUpdateable(SpecialOfferManager.GetInstance().offerTimer);
		}
		else
			specialOfferBtn.gameObject.SetActive(false);

		selectedToolImage.spriteName = fingerImgName;

		sponge = GameObject.Find("cleanSponge");
		HideSponge();

		rightSelectorBgPositionsX = new Vector2(rightSelectorBg.transform.position.x - (rightSelectorBg.worldCorners[2].x - rightSelectorBg.worldCorners[0].x), rightSelectorBg.transform.position.x);

		NewsManager.GetInstance ().ShowNotificationOnIcon ();
		ShowElixirCraftButton ();
		}catch(Exception e)
		{
			HttpClientManager.getInstance().SendLog(e);
			Debug.LogException(e);
		}
	}

	public void ShowElixirCraftButton()
	{
		if (DataManager.GetInstanse ().userData.level >= DataManager.GetInstanse ().userData.configData.elixirCraftUnlockLevel) {
			if (Global.currentViewMode != Global.ViewMode.viewModeFriend) {
				craftButton.gameObject.SetActive (true);
			}
		} else {
			craftButton.gameObject.SetActive (false);
		}
	}

	public void InitPlayGAmeClient()
	{
		Social.ShowAchievementsUI ();
	}

	public void ShowElixirCraftIntroDialog()
	{
		if (craftIntroDialog != null) {
			craftIntroDialog.Show ();
			ShowElixirCraftButton ();
		}
	}

	public void ShowElixirInventory(){
		if (elixirInventoryDialog != null) {
			elixirInventoryDialog.Show ();
		}
	}

	public void ShowElixirClaimDialog(int elixirId)
	{
		if (elixirClaimDialog != null) {
			elixirClaimDialog.Show ();
			elixirClaimDialog.InitElixirClaim (elixirId);
		}
	}

	public void ShowElixirCraftDialog()
	{
		if (elixirCraftDialog != null) {
			elixirCraftDialog.Show ();
		}
	}

	public void ShowGetFreeSeastarBtn()
	{
		getFreeSeastarBtn.gameObject.SetActive (true);
	}

	public void HideGetFreeSeastarBtn()
	{
		getFreeSeastarBtn.gameObject.SetActive (false);
	}

	public void ShowNewsDialog()
	{
		newsDialog.Show ();
	}

	public void InitClubButtonExpBar()
	{
		if ((DataManager.GetInstanse ().userData.clanData != null) && (DataManager.GetInstanse ().userData.configData.canShowClubExp)) {
			clubProgressBar.gameObject.SetActive (true);
			SetClubSlider ();
			clubLevelLabel.text = DataManager.GetInstanse ().userData.clanData.clanLevel.ToString ();
		} else {
			clubProgressBar.gameObject.SetActive (false);
		}
	}

	public void SetClubSlider()
	{
		IList<ClanLevelData> clanLevelData = DataManager.GetInstanse ().userData.clanLevelDataList;
		ClanData clubData = DataManager.GetInstanse ().userData.clanData;
		float min;
		for (int i = 0; i < clanLevelData.Count; i++) {
			if (clubData.clanLevel == clanLevelData [i].Level) {
				min = DataManager.GetInstanse ().userData.clanLevelDataList [i].MinExp;
				if(i < clanLevelData.Count - 1)
				{
					clubProgressBar.value = (float)(clubData.clanExp - min) / (float)(clanLevelData[i + 1].MinExp - min);
					clubProgressBarValue.text = clubData.clanExp + "/" + clanLevelData[i + 1].MinExp;
				}
				else
				{
					clubProgressBar.value = (float)(clubData.clanExp - min) / (float)(clanLevelData[i].MaxExp - min);
					clubProgressBarValue.text = clubData.clanExp + "/" + clanLevelData[i].MaxExp;
				}
			}
		}
	}
	public void ShowMainViewPanel()
	{
		if (showMainViewFlag == false) {
			hideMainViewFlag = false;
			showMainViewFlag = true;
		} else {
			hideMainViewFlag = true;
			showMainViewFlag = false;
		}
	}

	public void BubbleTimerHandler()
	{
		int bubbleCount = UnityEngine.Random.Range (1, 4);
		for (int i = 0; i < bubbleCount; i++)
		{
			GameObject go = (GameObject) Instantiate(Resources.Load("Prefabs/bubble"));
		}
	}

	private GameObject sceneBubbleObj;
	private GameObject sponge;
	private ParticleSystem cleanParticles;
	private ParticleSystem currentCleanParticle;
	private ParticleSystem sceneBubbleParticles;
	private ParticleSystem screenTouchParticles;
	private ParticleSystem currentScreenTouchParticles;
	private ParticleSystem bgParticles;
	private Vector3 sceneBubblePos;
	private Vector2 sceneBubbleMinMaxXPosition;
	private Vector2 sceneBubbleMinMaxYPosition;
	private Vector2 sceneBubbleMinMaxZPosition;
	private Vector2 rightSelectorBgPositionsX;
	private float nextBubblePosChangeTime;
	private static readonly string fingerImgName = "fingerImg";
	private static readonly string spongeImgName = "spongeImg";
	private static readonly string feederImgName = "feederImg";
	private static readonly string decorImgName = "decorImg";
	private static readonly string fishImgName = "fishImg";

	public void ShowSponge(Vector2 touchPosition)
	{
		if (sponge == null) {
			sponge = GameObject.Find ("cleanSponge");
			if (sponge == null) {
				return;
			}
		}
		spongeVec = Util.GetWorldPositionOnPlane(touchPosition, 0);
		sponge.transform.position = spongeVec;
		sponge.SetActive(true);
	}

	public void UpdateSpongePosition(Vector2 touchPosition)
	{
		if (sponge == null) {
			return;
		}
		spongeVec = Util.GetWorldPositionOnPlane(touchPosition, 0);
		sponge.transform.position = spongeVec;
	}

	public void HideSponge()
	{
		if(sponge == null) {
			return;
		}
		sponge.SetActive(false);
	}

  public void PanicSwim(Vector2 touchPosition)
  {
		float maxRange = 1.2f;
		float minRange = 0.5f;
	  for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
	  {
		  GameObject birdObject = DataManager.GetInstanse().birdObjects[i].birdObject;

		  Vector2 wPos = Util.GetWorldPositionOnPlane(touchPosition, 0); // Find position in the virtual world where we clicked
		  Vector2 ObjectPosition = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(birdObject.transform.position), 0);

			float distance = (float)Math.Sqrt((ObjectPosition.x - wPos.x) * (ObjectPosition.x - wPos.x) + (ObjectPosition.y - wPos.y) * (ObjectPosition.y - wPos.y));

			if (distance > minRange && distance < maxRange) {
				if (birdObject.GetComponent<FishAI>() != null)
					birdObject.GetComponent<FishAI>().MakePanic(touchPosition);
	        }
        
    }
  }

  public void AddFood(Vector2 touchPosition)
  {
	Vector2 feedPosition = Util.GetWorldPositionOnPlane(touchPosition, 0);
    GameObject food;
    float k = 0.1f;
	ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_FEED, null, false);
    for (int l = 0; l < 4; l++)
    {
	  food = ((GameObject) Instantiate(Resources.Load("Prefabs/food")));
	  food.GetComponent<Renderer>().sortingOrder = 2;
	  food.transform.position = feedPosition;
	  feedPosition.Set(feedPosition.x + k, feedPosition.y);
      k += 0.1f;
      foodList.Add(food);
    }
  }

	public void ShowRouletteEggDialog(UILabel title, GameObject eggObject)
	{
		rouletteEggDialogScript.Show(title.text, eggObject);
	}

	public void BlockButtonsByLevel()
	{
		SetChatButtonMode ();
	}

	public void SetCageButtonMode()
	{

		if (DataManager.GetInstanse ().userData.level >= Constants.CAGES_BUTTON_LEVEL || Global.currentViewMode == Global.ViewMode.viewModeFriend) {
			EnableCagesButton ();
		} else {
			DisableCagesButton ();
		}
	}

	public void SetFriendButtonMode()
	{
		if (DataManager.GetInstanse ().userData.level >= Constants.FRIENDS_BUTTON_LEVEL) {
			EnableFriendButton ();
		} else {
			DisableFriendButton ();
		}
	}

	public void SetChatButtonMode()
	{
		if (DataManager.GetInstanse ().userData.level >= Constants.CHAT_BUTTON_LEVEL) {
			EnableChatButton ();
		} else {
			DisableChatButton ();
		}
	}

	public void DisableFriendButton()
	{
		friendsBtn.gameObject.SetActive (false);
	}

	public void EnableFriendButton()
	{
		friendsBtn.defaultColor = Color.white;
		friendsBtn.hover = Color.white;
		friendsBtn.pressed = pressedButtonsColor;
		friendsBtn.disabledColor = Color.white;
		friendsBtn.gameObject.SetActive (true);
	}

	public void DisableCagesButton()
	{
		cagesBtn.defaultColor = disabledButtonsColor;
		cagesBtn.hover = disabledButtonsColor;
		cagesBtn.pressed = disabledButtonsColor;
		cagesBtn.disabledColor = disabledButtonsColor;
	}

	public void EnableCagesButton()
	{
		cagesBtn.defaultColor = Color.white;
		cagesBtn.hover = Color.white;
		cagesBtn.pressed = pressedButtonsColor;
		cagesBtn.disabledColor = Color.white;
	}

	public void DisableChatButton()
	{
		if (chatScript.isOpen) {
			chatScript.Close ();
			settingsBtn.enabled = true;
			newsBtn.enabled = true;
		}
		chatButton.gameObject.SetActive (false);
		chatRoomButton.gameObject.SetActive (false);
	}

	public void EnableChatButton()
	{
		chatRoomButton.defaultColor = Color.white;
		chatRoomButton.hover = Color.white;
		chatRoomButton.pressed = pressedButtonsColor;
		chatRoomButton.disabledColor = Color.white;
		if (Global.currentViewMode != Global.ViewMode.viewModeFriend) {
			chatRoomButton.gameObject.SetActive (true);
		}
		chatButton.gameObject.SetActive (true);
	}

	public void EnableShopButton()
	{
		shopBtn.defaultColor = Color.white;
		shopBtn.hover = Color.white;
		shopBtn.pressed = pressedButtonsColor;
		shopBtn.disabledColor = Color.white;
	}

	public void EnableShopInfoButton()
	{
		shopInfoSprite.gameObject.SetActive(true);
	}
	public void DisableShopInfoButton()
	{
		shopInfoSprite.gameObject.SetActive(false);
	}

	private void CalculateTopBottomBounds() {
		bottomBarWH = new Vector2(6.4f, 0.3f);
		topBarWH = new Vector2(5.9f, 0.5f);
	}

  public void ClickSound()
  {
    if (this.clickSoundSource == null) {
		clickSoundSource = Camera.main.GetComponent<AudioSource>();
		}

	SoundManager.getInstance ().playSound ("Click", clickSoundSource);
  }

  public void btnCancelInit()
  {
  }
  public override void QuitApplication()
  {
	PreferenceManager.getInstance ().saveUserData (true, true, true);
	base.QuitApplication();
  }

  public void itemPositionUpdate()
  {
	if(Global.currentViewMode == Global.ViewMode.viewModeFriend) {
		return;
	}
	  IList itemsArray = new ArrayList();
	  IList<GameObject> itms = DataManager.GetInstanse().itemObjects;
	  for (int i = 0; i < itms.Count; i++) {
	        try{
		  ItemController ic = itms[i].GetComponent<ItemController>();
		  if (ic.isPositionChanged) {
			ic.isPositionChanged = false;
			IDictionary obj = new Hashtable();
			Vector2 v = new Vector2(ic.itemData.x, ic.itemData.y);
			int x = (int)(v.x / Screen.width * 800);
			int y = (int)(v.y / Screen.height * 480);
                    obj.Add("position", "dir:"+(ic.isFlipped ? 1 : 0) +",x:" + x + ",y:" + y + ",onOff:" + ic.itemData.onOff + ",flip:" + ic.itemData.isFlipped + ",zoom:" + ic.itemData.zoomValue);
			obj.Add("user_item_id", ic.itemData.userItemId);
			obj.Add("user_cage_id", ic.itemData.userCageId);
			itemsArray.Add(obj);
		  }
		}catch(NullReferenceException e){
                    UnityEngine.Debug.LogError(e.Message);
                }
	  }
	  if (itemsArray.Count != 0) {
	      HttpClientManager.getInstance().setItmesPosition(MiniJSON.Json.Serialize(itemsArray), new HttpClientManager.RequestObject());
	  }
  }

  public void callSyncCage() {
	itemPositionUpdate();
	const int NO_NEEDS_PARAMETER = 5;
	try{
			IList itemsList = null;

	IList<GameObject> itms = DataManager.GetInstanse().itemObjects;
	for (int i = 0; i < itms.Count; i++) {
		ItemController ic = itms[i].GetComponent<ItemController>();
		ItemData id = ic.itemData;
		IDictionary obj = new Hashtable();
		if (id.isFeed) {
				obj.Add("user_item_id", id.userItemId);
				obj.Add("value", id.currentFullness);
				if(itemsList == null) {
					itemsList = new ArrayList();
				}
		    itemsList.Add(obj);
		}
	  }
	  IList birdsList = null;
	    IList<BirdController> birds = DataManager.GetInstanse().birdObjects;
	    for (int i = 0; i < birds.Count; i++) {
	      BirdController bc = birds[i];
	      IDictionary obj = new Hashtable();
		BirdData bd = bc.birdData;
		  obj.Add("user_parrot_id", bd.userBirdId);
	      obj.Add("happiness", bd.happy);
	      obj.Add("hunger", bd.hunger);
		  obj.Add("stage", bd.getAgeAsString());
		  obj.Add("can_breed", bd.canBreed ? 1 : 0);
		  if(birdsList == null) {
			  birdsList = new ArrayList();
		  }
		  birdsList.Add(obj);
    }
    IList opennedIdsList = null;
    if(DataManager.GetInstanse().userData.giftsList != null) {
        Dictionary<int,IList<GiftData>> giftsDics = DataManager.GetInstanse().userData.giftsList;
        int[] giftsKeys = new int[giftsDics.Keys.Count];
        giftsDics.Keys.CopyTo(giftsKeys,0);
        for(int i = 0; i < giftsKeys.Length; i++) {
            IList<GiftData> giftsList = giftsDics[giftsKeys[i]];
            for(int j = 0; j < giftsList.Count; j++) {
                if(giftsList[j].ExpireTime == 0)
                {
                    if(opennedIdsList == null) {
                        opennedIdsList = new ArrayList();
                    }
                    opennedIdsList.Add(giftsList[j].Id);
                }
            }
        }
    }
    List<GoalData> claimedNotSynchedGoals = DbAdapter.GetInstance().getNotSynchedClaimedGoals();
    IList claimedGoalIdsList = null;
    if(claimedNotSynchedGoals != null
        && claimedNotSynchedGoals.Count > 0)
    {
        claimedGoalIdsList = new ArrayList();
        for(int i = 0; i < claimedNotSynchedGoals.Count; i++)
        {
            claimedGoalIdsList.Add(claimedNotSynchedGoals[i].Id);
        }
    }

    if ( itemsList != null
         || birdsList != null
         ||ActionManager.getInstanse().sendingMoney != 0
	     ||ActionManager.getInstanse().sendingFeather != 0
		 ||ActionManager.getInstanse().sendingExp != 0
         || opennedIdsList != null
        || claimedGoalIdsList != null
    ) {
            HttpClientManager.RequestObject req = new HttpClientManager.RequestObject();
            int sentMoney = ActionManager.getInstanse().sendingMoney, sentFeather = ActionManager.getInstanse().sendingFeather;
            long sentExp = ActionManager.getInstanse().sendingExp;
            req.onSuccess += delegate(object jsonObject)
            {
                RunOnMainThread(new Runnable(
                    ()=>{
						ActionManager.getInstanse().rouletteSpin = 0;
	                        ActionManager.getInstanse().sendingMoney -= sentMoney;
	                        ActionManager.getInstanse().sendingFeather -= sentFeather;
							ActionManager.getInstanse().sendingExp -= sentExp;
							ActionManager.getInstanse().instantGrowFeather = 0;
							ActionManager.getInstanse().breedSpeedUpFeather = 0;
							ActionManager.getInstanse().eggHatchFeather = 0;
	                        PreferenceManager.getInstance ().saveUserData (true, true, true);
					}));
                bool responseGoalSuccess = false;
                if(claimedNotSynchedGoals != null
                        && claimedNotSynchedGoals.Count > 0)
                {
                    responseGoalSuccess = Util.OptInt((IDictionary)jsonObject,"claimed_goals",0) == 1 ? true : false;
                    if(responseGoalSuccess)
                    {
                        for (int i = 0; i < claimedNotSynchedGoals.Count; i++)
                        {
                            GoalData goalData = claimedNotSynchedGoals[i];
                            goalData.Synced = 1;
                            DbAdapter.GetInstance().CreateOrUpdateGoal(goalData);
                        }
                    }
                }
            };
            logger.Logger.GetInstance().DebugLog("sending money = "+ActionManager.getInstanse().sendingMoney);
            logger.Logger.GetInstance().DebugLog("sending feather = "+ActionManager.getInstanse().sendingFeather);
	      HttpClientManager.getInstance().syncCage(ActionManager.getInstanse().instantGrowFeather,ActionManager.getInstanse().breedSpeedUpFeather,ActionManager.getInstanse().eggHatchFeather, ActionManager.getInstanse().rouletteSpin, ActionManager.getInstanse().sendingMoney, ActionManager.getInstanse().sendingExp,ActionManager.getInstanse().sendingFeather, itemsList, birdsList, opennedIdsList, claimedGoalIdsList, req);
	    }
		}catch(Exception e){
			HttpClientManager.getInstance().SendLog(e);
			Debug.Log(e.Message+" "+e.StackTrace);
		}
  }

	public void EnableShopBtn()
	{
		if (enableShopBtn) {
			shopBtn.enabled = true;
		}
	}

	public void DisableShopBtn()
	{
		if (enableShopBtn && !ShopDataManager.IsInitialized) {
			shopBtn.enabled = false;
		}
	}

  public void initUI()
  {
	  coinsLabel.text = coins.ToString();
	  feathersLabel.text = feathers.ToString();
	  birdCountLabel.text = birdCount.ToString();
	  cageNameLabel.text = cageName;
	  setExp (experience, expMaxVal, expMinVal, userLevel);
	  goalBtnPos = goalButton.transform.position;

	  if (GoalManager.getInstance().isDisabled) {
		  HideGoalBtn ();
	  }
  }

  public void SetCoins(int coins)
  {
	  this.coins = coins;
	  coinsLabel.text = coins.ToString ();
  }

  public void SetFeathers(int feathers)
  {
	  this.feathers = feathers;
	  feathersLabel.text = feathers.ToString ();
  }

  public void onBirdChange()
  {
	if(this.currentToggle == this.birdToggle) {
		return;
	}
	if(Global.currentViewMode == Global.ViewMode.viewModeFriend) {
		if(this.currentToggle == null) {
			this.handToggle.value = true;
		} else {
			this.currentToggle.value = true;
		}
		Util.ShowToastMassage(StringsConstants.cantSeeBirdsFriendsCage, Color.white, Constants.TOAST_TIME);
		return;
	}

	if(this.currentToggle == this.cleanToggle)
	{
		this.SetDirtsEnability(false);
		this.SetFishesEnability(true);
	}
	else if(this.currentToggle == this.itemToggle)
	{
			this.SetFishesEnability(true);
		}

    RemoveCleanParticles();
	this.currentToggle = this.birdToggle;
	this.currentToggle.value = true;
	this.ClickSound();
	gameMode = GameMode.game_mode_edit_bird;

		selectedToolImage.spriteName = fishImgName;
		CloseRightSelector ();
  }

  public void onCleanChange()
  {
	if(this.currentToggle == this.cleanToggle) {
		return;
	}
	this.SetFishesEnability(false);
	 this.SetDirtsEnability(true);

	this.currentToggle = this.cleanToggle;
	this.currentToggle.value = true;
	this.ClickSound();
	gameMode = GameMode.game_mode_clean_cage;

		selectedToolImage.spriteName = spongeImgName;
		CloseRightSelector ();
  }

  public void onHandChange()
  {
	if (this.currentToggle == this.handToggle) {
		return;
	}else if(this.currentToggle == this.cleanToggle)
	{
			this.SetDirtsEnability(false);
			this.SetFishesEnability(true);
	}
	else if(this.currentToggle == this.itemToggle)
		{
			this.SetFishesEnability(true);
		}

    RemoveCleanParticles();
	this.currentToggle = this.handToggle;
	this.currentToggle.value = true;
	this.ClickSound();

	gameMode = GameMode.game_mode_interaction;

		selectedToolImage.spriteName = fingerImgName;
		CloseRightSelector ();
  }

  public void onFeedChange()
  {
	 	if (this.currentToggle == this.feedToggle) {
			return;
		}
	 else if(this.currentToggle == this.cleanToggle)
	 {
			this.SetDirtsEnability(false);
			this.SetFishesEnability(true);
	 }
	 else if(this.currentToggle == this.itemToggle)
		{
			this.SetFishesEnability(true);
		}

     this.ClickSound();

	this.currentToggle	= this.feedToggle;
	this.currentToggle.value = true;
	gameMode = GameMode.game_mode_feeding;

		selectedToolImage.spriteName = feederImgName;
    RemoveCleanParticles();

		CloseRightSelector ();
  }

	private IList<ElixirData> ShuffleList(IList<ElixirData> inputList)
	{
		const int ShuffleCheck = 100;
		int li;
		for (int i = 0; i < ShuffleCheck; i++)
		{
			li = UnityEngine.Random.Range(0, inputList.Count);
			int ri = UnityEngine.Random.Range(0, inputList.Count);
			ElixirData tmp;
			tmp = inputList[li];
			inputList[li] = inputList[ri];
			inputList[ri] = tmp;
		}
		return inputList;
	}

	public int GetRandomElixir()
	{
		IList<ElixirData> elDataList = ShuffleList(DataManager.GetInstanse().userData.configData.elixirDataList);
		float rnd;
		float rand;
		float iSum = 0;
		int id = 0;
		for (int i = 0; i < elDataList.Count; i++)
		{
			if (elDataList[i].isCraft)
			{
				iSum += elDataList[i].chestProbability;
			}
		}
		rnd = 0;
		rand = UnityEngine.Random.Range(0f, 1f);
		for (int i = 0; i < elDataList.Count; i++)
		{
			if (elDataList[i].isCraft)
			{
				rnd += (elDataList[i].chestProbability / iSum);
				if (rnd >= rand)
				{
					id = elDataList[i].id;
					break;
				}
			}
		}
		return id;
	}

	public void AddElixirCrafted(int groupId, string usedElixirs, float progressBarVal)
	{
		string elixirPercent = string.Empty;
		if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
		{
			addedElixirList.Clear();
			int count = 1;
			string id = "[";
			string count1 = "[";
			HttpClientManager.RequestObject obj = new HttpClientManager.RequestObject();
			obj.onSuccess += new HttpClientManager.RequestOnSuccess(AddElixirSuccess);
			IList<ElixirData> elixirDataList = DataManager.GetInstanse().userData.configData.craftedElixirDataList;
			IList<ElixirData> craftedElDataList = new List<ElixirData>();
			for (int i = 0; i < elixirDataList.Count; i++)
			{
				if (elixirDataList[i].groupId == groupId)
				{
					craftedElDataList.Add(elixirDataList[i]);
				}
			}
			if (craftedElDataList.Count > 0)
			{
				ElixirData elixirData = craftedElDataList[UnityEngine.Random.Range(0, craftedElDataList.Count)];
				ElixirData ed = null;
				bool exists = false;
				for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++)
				{
					if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirData.id)
					{
						DataManager.GetInstanse().userData.elixirDataList[i].count += count;
						ed = DataManager.GetInstanse().userData.elixirDataList[i];
						ed.addedElixirCount = count;
						ed.name = elixirData.name;
						addedElixirList.Add(ed);
						exists = true;
						break;
					}
				}
				if (!exists)
				{
					elixirData.count += count;
					elixirData.addedElixirCount = count;
					DataManager.GetInstanse().userData.elixirDataList.Add(elixirData);
					addedElixirList.Add(elixirData);
				}
				// Elixir Obtaining Rate
				if (progressBarVal <= 20f)
				{
					elixirPercent = "0 - 20 ";
				}
				else if (progressBarVal > 20f && progressBarVal <= 40f)
				{
					elixirPercent = "20 - 40 ";
				}
				else if (progressBarVal > 40f && progressBarVal <= 60f)
				{
					elixirPercent = "40 - 60";
				}
				else if (progressBarVal > 60f && progressBarVal <= 80f)
				{
					elixirPercent = "60 - 80";
				}
				else if (progressBarVal > 80f && progressBarVal <= 100f)
				{
					elixirPercent = "80 - 100";
				}
				id += (elixirData.id + "]");
				count1 += (count + "]");
				elixirCraftDialog.FindElixirInGrid(elixirData);
				HttpClientManager.getInstance().UpdateUserElixir(id, count1, usedElixirs, obj);
			}
		}
	}

	public void AddElixirById(int elixirId, string fromAnalitica)
	{
		addedElixirList.Clear();
		IList<ElixirData> elixirDataList = DataManager.GetInstanse().userData.configData.elixirDataList;
		ElixirData elixirData = null;
		ElixirData ed = null;
		int cnt = 1;
		bool exists = false;
		HttpClientManager.RequestObject obj = new HttpClientManager.RequestObject();
		obj.onSuccess += new HttpClientManager.RequestOnSuccess(AddElixirSuccess);
		string id = "[";
		string count = "[";
		for (int i = 0; i < elixirDataList.Count; i++)
		{
			elixirData = elixirDataList[i];
			if (elixirData.id == elixirId)
			{
				for (int j = 0; j < DataManager.GetInstanse().userData.elixirDataList.Count; j++)
				{
					if (DataManager.GetInstanse().userData.elixirDataList[j].id == elixirData.id)
					{
						DataManager.GetInstanse().userData.elixirDataList[j].count += cnt;
						ed = DataManager.GetInstanse().userData.elixirDataList[j];
						ed.addedElixirCount = cnt;
						ed.name = elixirData.name;
						addedElixirList.Add(ed);
						exists = true;
						break;
					}
				}
				if (!exists)
				{
					elixirData.count += cnt;
					elixirData.addedElixirCount = cnt;
					DataManager.GetInstanse().userData.elixirDataList.Add(elixirData);
					addedElixirList.Add(elixirData);
				}
				if (cnt > 0)
				{
					id += (elixirData.id + "]");
					count += (cnt + "]");
				}
				break;
			}
		}
		if(claimedGiftDialogScript != null)
		{
			claimedGiftDialogScript.addedElixirCnt = cnt;
		}
		HttpClientManager.getInstance ().UpdateUserElixir (id, count, string.Empty, obj);
	}

	public void AddElixir()
	{
		if (DataManager.GetInstanse().userData.level >= DataManager.GetInstanse().userData.configData.elixirUnlockLevel)
		{
			addedElixirList.Clear();
			if (Global.currentViewMode == Global.ViewMode.viewModeFriend)
			{
				if (UnityEngine.Random.Range(0, 100) > DataManager.GetInstanse().userData.configData.friendChestElixirProb)
				{
					return;
				}
				AddElixirById(GetRandomElixir(), Global.currentViewMode.ToString());
			}
			else
			{
				int elixirProb;
				IList<ElixirData> elixirDataList = DataManager.GetInstanse().userData.configData.elixirDataList;
				ElixirData elixirData = null;
				ElixirData ed = null;
				bool exists = false;
				int cnt = 0;
				string id = "[";
				string count = "[";
				HttpClientManager.RequestObject obj = new HttpClientManager.RequestObject();
				obj.onSuccess += new HttpClientManager.RequestOnSuccess(AddElixirSuccess);
				for (int i = 0; i < elixirDataList.Count; i++)
				{
					elixirProb = UnityEngine.Random.Range(0, 100);
					exists = false;
					cnt = 0;
					if (elixirDataList[i].isCraft && (elixirDataList[i].chestProbability >= elixirProb))
					{
						elixirData = elixirDataList[i];
						for (int j = 0; j < DataManager.GetInstanse().userData.elixirDataList.Count; j++)
						{
							if (DataManager.GetInstanse().userData.elixirDataList[j].id == elixirData.id)
							{
								cnt = GetElixirCount(elixirData);
								DataManager.GetInstanse().userData.elixirDataList[j].count += cnt;
								ed = DataManager.GetInstanse().userData.elixirDataList[j];
								ed.addedElixirCount = cnt;
								ed.name = elixirData.name;
								addedElixirList.Add(ed);
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							cnt = GetElixirCount(elixirData);
							elixirData.count += cnt;
							elixirData.addedElixirCount = cnt;
							DataManager.GetInstanse().userData.elixirDataList.Add(elixirData);
							addedElixirList.Add(elixirData);
						}
						if (cnt > 0)
						{
							if ((i + 1) == DataManager.GetInstanse().userData.configData.elixirDataList.Count)
							{
								id += (elixirData.id + "]");
								count += (cnt + "]");
							}
							else
							{
								id += (elixirData.id + ",");
								count += (cnt + ",");
							}
						}
					}
				}
				// The lists close after the last elixir drawn, which need not be the config list's last.
				if (!id.EndsWith("]"))
				{
					id = id.TrimEnd(',') + "]";
					count = count.TrimEnd(',') + "]";
				}
				HttpClientManager.getInstance ().UpdateUserElixir (id, count, string.Empty, obj);
			}
		}
	}

	public int GetElixirCount(ElixirData elixirData)
	{
		int prob = UnityEngine.Random.Range(0, 100);
		int cnt = 0;

		for (int i = elixirData.countProbabilityList.Count - 1; i >= 0; i--)
		{
			if (elixirData.countProbabilityList[i].countProbability >= prob)
			{
				cnt = elixirData.countProbabilityList[i].count;
				break;
			}
		}

		return cnt;
	}

	public void AddElixirSuccess(object jsonObject)
	{
	}

	public void RemoveElixir(int elixirId, int count = 1)
	{
		for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++)
		{
			if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirId)
			{
				DataManager.GetInstanse().userData.elixirDataList[i].count -= count;
				break;
			}
		}
	}

  public void onItemChange()
  {
	if(this.currentToggle == this.itemToggle) {
		return;
	}
	if(Global.currentViewMode == Global.ViewMode.viewModeFriend) {
		if(this.currentToggle == null) {
			this.handToggle.value = true;
		} else {
			this.currentToggle.value = true;
		}
		Util.ShowToastMassage(StringsConstants.cantDragInFriendsCage, Color.white, Constants.TOAST_TIME);
		return;
	}
	else if(this.currentToggle == this.cleanToggle)
	{
		this.SetDirtsEnability(false);
	}

	this.ReleaseBirdsFromFishHouse();
	this.SetFishesEnability(false, false);
    this.RemoveCleanParticles();

	this.currentToggle = this.itemToggle;
	this.currentToggle.value = true;
	this.ClickSound();
	gameMode = GameMode.game_mode_edit_item;

		selectedToolImage.spriteName = decorImgName;
		CloseRightSelector ();
  }

	public void ReleaseBirdsFromFishHouse()
	{
		for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++) {
			ItemController itm = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
			if (itm.itemData.isBirdHouse) {
				((BirdHouseItem)itm).ReleaseBirds();
			}
		}
	}

  public void SetDirtsEnability(bool enabled)
  {
	IList<GameObject> itms;
	itms = DataManager.GetInstanse().dirts;
    if (itms != null && itms.Count != 0) {
      BoxCollider collider;
      for (int i = 0; i < itms.Count; i++) {
        collider = itms[i].GetComponent<BoxCollider>();
        if (collider != null) {
          collider.enabled = enabled;
        }
      }
    }
	itms = DataManager.GetInstanse().itemObjects;
    if (itms != null && itms.Count != 0) {
      BoxCollider collider;
      for (int i = 0; i < itms.Count; i++) {
        collider = itms[i].GetComponent<BoxCollider>();
        if (collider != null) {
          collider.enabled = !enabled;
        }
      }
    }
  }

	public void SetFishesEnability(bool enabled, bool visibility = true)
	{
		{
			var birds = DataManager.GetInstanse().birdObjects;
			if (birds != null && birds.Count != 0)
			{
				for (int i = 0; i < birds.Count; i++)
				{
					BoxCollider collider = birds[i].getGameObject().GetComponent<BoxCollider>();
					if (collider != null) 
					{
						collider.enabled = enabled;
					}

					FishAI fish = birds[i].getGameObject().GetComponent<FishAI>();
					if (fish != null)
					{
						if (fish.hungerBubble != null)
						{
							fish.hungerBubble.GetComponent<Renderer>().enabled = visibility;
							fish.bubbleParticles.gameObject.SetActive(visibility);
						}
						fish.GetComponent<Renderer>().enabled = visibility;
					}
				}
			}
		}
	}

  public void setExp(long curVal, int maxVal, int minVal, int userLevel)
  {
    expValueLabel.text = curVal + "/" + maxVal;
	if(minVal <= maxVal) {
    		expProgressBar.value = (float)(curVal - minVal) / (maxVal - minVal);
	}
    userLevelLabel.text = userLevel.ToString();
  }

  public void initCage(bool initBirds = true) {

	if(DataLoader.getInstance().textures.Count == 0) {
		DataLoader.getInstance().loadCageResourcesAsync(null, DataLoadingSuccess);
		return;
	}

	setBackground(DataManager.GetInstanse().backGroundId);
	InitItems();
	if(initBirds) {
	    InitBirds();
		if (Global.currentViewMode == Global.ViewMode.viewModeUser)
		{
			ScheduleEggHatchNotification();
		}
	    initHungerTimer();


	    if(DataManager.GetInstanse().userData.cageData.isDirty) {
	      AddDirts();
	    }
  	}
  }
		
	public void SkipBreeding()
	{
		BreedManager.GetInstanse ().Skip ();
	}

  public void GoogleAuthenticate()
  {
	try {
		DialogManager.GetInstance ().ShowLoadingScreen ();
		Social.localUser.Authenticate (delegate(bool success) {
			if (success) {
				DialogManager.GetInstance ().HideLoadingScreen ();
				friendsDialogScript.profileTabScript.ChangeToSignOutBtn();
				PreferenceManager.getInstance().SetGooglePlusConnectDialogViewed(true);
				Debug.Log ("Google auth success: " + Social.localUser.id);
				HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
				request.onSuccess += GooglePlusResponse;
				HttpClientManager.getInstance ().ConnectGooglePlus (Social.localUser.id, Social.localUser.userName, 0, request);
			} else {
				DialogManager.GetInstance ().HideLoadingScreen ();
				Debug.Log ("Google auth error");
			}
		});
	} catch (Exception e) {
		Debug.Log (e.Message + "\n" + e.StackTrace);
		DialogManager.GetInstance ().HideLoadingScreen ();
	}
  }

	public void GooglePlusResponse(object jsonObject)
	{
		RunOnMainThread (new Runnable (() => {
			GooglePlusAPIResponse (jsonObject);
		}));
	}

  public void GooglePlusAPIResponse(object jsonObject)
  {
	  IDictionary responseData = (IDictionary)jsonObject;
	    string state = responseData["status"].ToString();
	    PreferenceManager.getInstance().SetGooglePlusRestoreDialogViewed(true);
	    if (state.Equals("replace")) {
	      string restoringUserLvl = responseData["restoringUserLvl"].ToString();
	      string curUserLvl = DataManager.GetInstanse().userData.level.ToString();
		      DialogManager.GetInstance().ShowAlertDialog(StringsConstants.gameExists, StringsConstants.gameExistsDecs, "Level " + restoringUserLvl, "Level " + curUserLvl, false, delegate()
		      {
			      try {
				      for (int i = 0; i < InputController.GetInstance().dialogList.Length; i++) {
				  	      Dialog d = InputController.GetInstance().dialogList[i];
				  	      if (d.IsOpen) {
					  	      d.Hide();
				  	      }
				      }
				      DataManager.GetInstanse().clearUserData();
				      DataLoader.getInstance().Reset();
				      DialogManager.GetInstance().HideAlertDialog();
				      string restoringUserId = responseData["restoringUserId"].ToString();
				      DataManager.GetInstanse().userData.id = restoringUserId;
				      PreferenceManager.getInstance().SetTutorialPassed(true);
				      PreferenceManager.getInstance().SetSocialinUserId("-1");
				      PreferenceManager.SetUserId(restoringUserId);
				      PreferenceManager.getInstance().SetHasName(true);
				      RestartGame();
			      }
			      catch (System.Exception ex)
			      {
				      Debug.Log(ex.Message + "\n" + ex.StackTrace);
			      }
		      }, delegate()
		      {
			      try {
				      HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
				      request.onSuccess += GooglePlusMapHandle;
				      HttpClientManager.getInstance().UpdateGooglePlusOrFbMap(Social.Active.localUser.id, "gplus", request);
			      }
			      catch (System.Exception)
			      {
				      
			      }
		      }, null, false);
	    } else if (state.Equals("add") || state.Equals("done")) {

	    }
  }

	public void GooglePlusSignOut()
	{
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
		PreferenceManager.getInstance ().SetGooglePlusConnectDialogViewed (false);
		friendsDialogScript.profileTabScript.ChangeToSignInBtn();
	}

	public void GooglePlusMapHandle(object jsonObject)
	{
		RunOnMainThread(new Runnable(()=>
		{
			DialogManager.GetInstance ().HideAlertDialog ();
		}));
	}

	public void InitBreedCompletedDialog()
	{
		if (!breedCompletedScript.gameObject.activeSelf) {
		}
	}

	public void ScheduleEggHatchNotification()
	{
		IList <BirdData> dataList = DataManager.GetInstanse().userData.cageData.birdDataList;
		int min = DataManager.GetInstanse().userData.configData.minPeriodToSetNotification;
		int max = 0;
		BirdData hatchedBirdData = null;
		for(int i = 0; i < dataList.Count;i++) {
			if(dataList[i].age == BirdData.egg && dataList[i].ageChangeTimeSeconds >= min) {
				if(max == 0) {
					max = dataList[i].ageChangeTimeSeconds;
					hatchedBirdData = dataList[i];
				}
				if(dataList[i].ageChangeTimeSeconds < max) {
					max = dataList[i].ageChangeTimeSeconds;
					hatchedBirdData = dataList[i];
				}
			}
		}
		if(max > 0) {
			string text = string.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TEXT, DataManager.GetInstanse().userData.curCage + 1);
			string title = string.Format(StringsConstants.EGG_HATCHED_NOTIFICATION_TITLE, DataManager.GetInstanse().userData.configData.specie[int.Parse(hatchedBirdData.specie)].name);
			NotificationManager.getInstance ().ScheduleHatchNotification ((int)(max), title, text);
		}
	}

  private void InitBirdsSpine()
  {
	GameObject bird = null;
    BirdController birdComp;
    IList<BirdData> bDataList = DataManager.GetInstanse().userData.cageData.birdDataList;
    for (int i = 0;i < bDataList.Count;i++)
    {
      try {
        bird = new GameObject("BirdObject" + bDataList[i].birdId);
  	    birdComp = bird.AddComponent<SpineBird>();
          birdComp.birdData = bDataList[i];
        if(birdComp.birdData.age != BirdData.egg) {
          allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
          var path = DataManager.GetInstanse().birdPackPath + "/" + bDataList[i].specie;
          (birdComp as SpineBird).Init(path);
          if((birdComp as SpineBird).containsErrorsInFiles) {
            if(Directory.Exists(path)) {
              Directory.Delete(path, true);
            }
          	DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
          	{
          		QuitApplication();
          	}, RestartGame, null,
					false);
            break;
          }
        } else {
          allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
        }
  	    BirdFactory.GetInstance().AddTrueComponent(bird, birdComp.birdData);
        DataManager.GetInstanse().birdObjects.Add(birdComp);
        allObjects.Add(bird.GetComponent<BaseAnimation>());
        if(birdComp.birdData.age != BirdData.egg) {
        	birdComp.initSettings();
        }
      } catch (System.Exception e) {
		  Debug.LogException(e);
		  HttpClientManager.getInstance().SendLog(e);
      }
    }
  }

  private void InitBirds()
  {
	GameObject bird = null;
    BirdController birdComp;
    BirdXmlLoader xmlLoader = new BirdXmlLoader();
    IList<BirdData> bDataList = DataManager.GetInstanse().userData.cageData.birdDataList;
    TextureAtlas atlas = null;
    for (int i = 0;i < bDataList.Count;i++)
    {
      try {
  	  bird = new GameObject("BirdObject" + bDataList[i].birdId);
	    string path = DataManager.GetInstanse().birdPackPath + "/" + bDataList[i].specie + "/pack";
        if (bDataList[i].isSpine) {
          birdComp = bird.AddComponent<SpineBird>();
          path = DataManager.GetInstanse().birdPackPath + "/" + bDataList[i].specie;
        } else {
          birdComp = bird.AddComponent<AnimatedBird>();
        }
  	    birdComp.birdData = bDataList[i];

	    if(birdComp.birdData.age != BirdData.egg) {

	      if(bDataList[i].isSpine)
          {
            (birdComp as SpineBird).Init(path);
            if((birdComp as SpineBird).containsErrorsInFiles) {
              if(Directory.Exists(path)) {
                Directory.Delete(path, true);
              }
            	DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
            	{
						QuitApplication();
					}, RestartGame, null, false);
              break;
            }
          }
          else
          {
            if(DataManager.GetInstanse().birdsTextureList.ContainsKey(bDataList[i].birdId) == false) {
              atlas = new TextureAtlas(path);
              DataManager.GetInstanse().birdsTextureList.Add(bDataList[i].birdId, atlas);
            }else{
              atlas = DataManager.GetInstanse().birdsTextureList[bDataList[i].birdId];
            }
            birdComp.spriteRegions = atlas.findRegions(bDataList[i].birdId);
		        xmlLoader.loadXml(DataManager.GetInstanse().birdXmlPath + "/" + bDataList[i].birdId + ".xml", birdComp);
          }

	    }
	    BirdFactory.GetInstance().AddTrueComponent(bird, birdComp.birdData);
          DataManager.GetInstanse().birdObjects.Add(birdComp);
          allObjects.Add(bird.GetComponent<BaseAnimation>());
          if (birdComp.birdData.age != BirdData.egg) {
	          	allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
	          	birdComp.initSettings();
          } else {
          	allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
          }
      } catch (System.Exception e) {
	    HttpClientManager.getInstance().SendLog(e);
      }
    }
  }

  public ItemsData GetItemsData()
  {
	  ItemsData itemsData = new ItemsData ();
	  ItemXmlLoader itemsLoader = new ItemXmlLoader();
	  itemsLoader.LoadXml(DataManager.GetInstanse().itemXmlPath + "/" + "items_data.xml", itemsData);
	  return itemsData;
  }

  private void InitItems()
  {

	  if(DataManager.GetInstanse().itemsData == null) {
		  DataManager.GetInstanse().itemsData = GetItemsData ();
	  }

	GameObject it = null;
    CageData cageData = DataManager.GetInstanse().userData.cageData;
    IList<ItemData> iDataLst = cageData.itemDataList;
    for (int i = 0;i < iDataLst.Count;i++)
    {
      try {
        it = ItemFactory.getInstance().Create(iDataLst[i]);
	      DataManager.GetInstanse().itemObjects.Add(it);
        allObjects.Add(it.GetComponent<AnimationController>());
        allItemsCheckY.Add(it.GetComponent<AnimationController>());
      } catch (System.Exception e) {
	    Debug.LogException(e);
	    HttpClientManager.getInstance().SendLog(e);
      }
    }
    if(cageData.index == 0)
    { 
    	bool chestEmpty;
    	if(Global.currentViewMode == Global.ViewMode.viewModeUser) {
    		chestEmpty = DataManager.GetInstanse().userData.isChestEmpty;
    	} else {
    		chestEmpty = cageData.isChestEmpty;
    	}
    	it = ItemFactory.getInstance().CreateChestItem(chestEmpty);
        DataManager.GetInstanse().itemObjects.Add(it);
        allObjects.Add(it.GetComponent<AnimationController>());
        allItemsCheckY.Add(it.GetComponent<AnimationController>());
    }
  }
		
  public void setBackground(string backgroundId)
  {
	    	bool usesSpine = false;
	    	UnityEngine.Resources.UnloadUnusedAssets ();
	    	if(DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(backgroundId)) {
	    		usesSpine = DataManager.GetInstanse().userData.userThemeIdsDic[backgroundId];
	    	}
	    	if(newBackground != null) {
	    		Destroy(newBackground);
	    	}
			if (usesSpine) {
				setBackgroundSpine (backgroundId);
			} else {
				setBackgroundImage (backgroundId);
				
			}
			newBackground.SetActive (false);

	  		setBgSize = true;

	}

	public void setBackgroundImage(string backgroundId)
	{
		bgWidth = SpineAnimationController.BACKGROUND_WIDTH / 100f;
		bgHeight = SpineAnimationController.BACKGROUND_HEIGHT / 100f;
		GameObject bg = new GameObject("backGround");
		SpriteRenderer spriteRenderer = bg.AddComponent<SpriteRenderer>();
		spriteRenderer.sortingOrder = 0;
		string filePath = DataManager.GetInstanse().backgroundPath + "/"+ DataManager.GetInstanse().backGroundId +".png";
		try {
			Texture2D texture = DataLoader.getInstance().textures[filePath];
			spriteRenderer.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			newBackground = bg;

		} catch (KeyNotFoundException e) {
			Debug.LogError(e.Message);
		}
	}
	
	void SetBgSize() {		if (DataManager.GetInstanse().background != null) {
		    Destroy(DataManager.GetInstanse().background);
		}
		newBackground.SetActive (true);
		DataManager.GetInstanse().background = newBackground;

		float camHeight = Camera.main.orthographicSize * 2;
		float camWidth = camHeight / Screen.height * Screen.width;


		float wScroll = camWidth / bgWidth;
		float hScroll = camHeight / bgHeight;
		float scroll = wScroll > hScroll ? wScroll : hScroll;

		DataManager.GetInstanse().background.transform.localScale = new Vector2(scroll, scroll);
		
		SpineAnimationController animController = newBackground.GetComponent<SpineAnimationController>();
		
		Collider2D col = null;
		if(animController != null) {
			string slotName = "bounds";
			int slotIndex = animController.playerAnim.skeleton.FindSlotIndex(slotName);
			foreach (var skin in animController.playerAnim.skeleton.data.skins)
			{
				var attachmentNames = new List<string>();
				skin.FindNamesForSlot(slotIndex, attachmentNames);

				for (var j = 0; j < attachmentNames.Count; j++)
				{
					var attachmentName = attachmentNames[j];
					var attachment = skin.GetAttachment(slotIndex, attachmentName);
					if (attachment is Spine.BoundingBoxAttachment)
					{
						col = SkeletonUtility.AddBoundingBoxAsComponent((Spine.BoundingBoxAttachment)attachment, newBackground, true, camWidth/2);
					}
				}
			}
		}
		if (col != null)
		{
			PolygonCollider2D pol = (PolygonCollider2D)col;
			bottomColliderMaxY = pol.points[0].y;
			bottomColliderMinY = pol.points[0].y;
			for (int i = 1; i < pol.points.Length; i++)
			{
				if (pol.points[i].y > bottomColliderMaxY)
				{
					bottomColliderMaxY = pol.points[i].y;
				}
				else if (pol.points[i].y < bottomColliderMinY)
				{
					bottomColliderMinY = pol.points[i].y;
				}
			}
			bgBottomColliderPoints = new Vector2[pol.points.Length];
			for (int i = 0; i < pol.points.Length; i++)
			{
				bgBottomColliderPoints[i] = new Vector2(pol.points[i].x * DataManager.GetInstanse().background.transform.localScale.x, pol.points[i].y * DataManager.GetInstanse().background.transform.localScale.y);
			}
		} else {
			BoxCollider2D background_box = (BoxCollider2D)newBackground.AddComponent<BoxCollider2D>();
			Vector2 bg_size = new Vector2(camWidth / DataManager.GetInstanse().background.transform.localScale.x, camHeight / DataManager.GetInstanse().background.transform.localScale.y);
			background_box.size = new Vector2(bg_size.x, bg_size.y * 5 / 16);
			background_box.offset = new Vector2(0, -bg_size.y / 2 + background_box.size.y / 2);

			bgBottomColliderPoints = new Vector2[4];
			var ymax =	background_box.offset.y * DataManager.GetInstanse().background.transform.localScale.y + background_box.size.y * DataManager.GetInstanse().background.transform.localScale.y / 2;
			var ymin =	background_box.offset.y * DataManager.GetInstanse().background.transform.localScale.y - background_box.size.y * DataManager.GetInstanse().background.transform.localScale.y / 2;
			var xleft =	-background_box.size.x * DataManager.GetInstanse().background.transform.localScale.x / 2;
			var xright =	background_box.size.x * DataManager.GetInstanse().background.transform.localScale.x / 2;
			bgBottomColliderPoints[0] = new Vector2(xleft, ymin);
			bgBottomColliderPoints[1] = new Vector2(xleft, ymax);
			bgBottomColliderPoints[2] = new Vector2(xright, ymax);
			bgBottomColliderPoints[3] = new Vector2(xright, ymin);

			col = (Collider2D)background_box;
			bottomColliderMinY = background_box.offset.y - background_box.size.y / 2;
			bottomColliderMaxY = background_box.offset.y + background_box.size.y / 2;
		}
		bottomColliderMaxY *= DataManager.GetInstanse().background.transform.localScale.y;
		bottomColliderMinY *= DataManager.GetInstanse().background.transform.localScale.y;
		bgBottomCollider = col;

		// !!! need to update all objects position after background scale (and bgBottomCollider)
		for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
		{
			DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>().InitItemPosition();
		}
		for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
		{
			SpineEggBird eggBird = DataManager.GetInstanse().birdObjects[i].getGameObject().GetComponent<SpineEggBird>();
			if (eggBird != null) {
				eggBird.InitEggPosition();
			} else {
				FishAI fish = DataManager.GetInstanse().birdObjects[i].getGameObject().GetComponent<FishAI>();
				fish.InitAI();
				fish.ChangePosition();
			}
		}
		sceneBubbleMinMaxYPosition = new Vector2(Util.GetWorldPositionOnPlane(Vector2.zero, 0).y , bottomColliderMaxY - 0.15f);
		sceneBubbleMinMaxZPosition = new Vector2(GetBubbleZByY(sceneBubbleMinMaxYPosition.x, zMaxLimit, zMinLimit), GetBubbleZByY(sceneBubbleMinMaxYPosition.y, zMaxLimit, zMinLimit));
		ChangeSceneBubblesPosition();
		setBgSize = false;
	}

	public void setBackgroundSpine(string backgroundId) {
		bgWidth = SpineAnimationController.BACKGROUND_WIDTH;
		bgHeight = SpineAnimationController.BACKGROUND_HEIGHT;
		newBackground = new GameObject("background");
		SpineAnimationController spineAnimController = newBackground.AddComponent<SpineAnimationController>();
		try {
			spineAnimController.Init(DataManager.GetInstanse().backgroundPath);
		} catch (System.Exception) {
			if(Directory.Exists(DataManager.GetInstanse().backgroundPath)) {
				Directory.Delete(DataManager.GetInstanse().backgroundPath, true);
			}
		DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
				{
					QuitApplication();
				}, RestartGame, null, false);
			return;
		}
		spineAnimController.playerAnim.AnimationName = "animation";
		spineAnimController.GetComponent<Renderer>().sortingOrder = 0;

	}



  public ItemController GetGiftBoxItem()
  {
      for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
      {
        ItemController itemActor = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
        if (itemActor.itemData.itemId.Equals(StringsConstants.GIFT_BOX_ID))
            return itemActor;
      }
      return null;
  }

  public ItemController getRandomStick(ItemController excludeItemActor = null)
  {
    IList<ItemController> items = new List<ItemController>();
    ItemController itemActor = null;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
      items.Add(DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>());
    }
    IList<int> indices = new List<int>();
    for (int i = 0; i < items.Count; i++)
    {
      if (items[i].itemData.isStandable) {
        if (excludeItemActor == null || items[i] != excludeItemActor) {
          indices.Add(i);
        }
      }
    }
    if (indices.Count == 0) {
      return null;
    }
    int rnd = UnityEngine.Random.Range(0, indices.Count);
    itemActor = items[indices[rnd]];
    return itemActor;
  }

  public ItemController getRandomFeeder(ItemController excludeItemActor = null)
  {
    IList<ItemController> items = new List<ItemController>();
    ItemController itemActor = null;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
      items.Add(DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>());
    }
    IList<int> indices = new List<int>();
    for (int i = 0; i < items.Count; i++)
    {
      if (items[i].itemData.isFeed) {
        if (excludeItemActor == null || items[i] != excludeItemActor) {
			if(items[i].GetComponent<FeederItem>().itemData.currentFullness != 0)
            	indices.Add(i);
        }
      }
    }
    if (indices.Count == 0) {
      return null;
    }
    int rnd = UnityEngine.Random.Range(0, indices.Count);
    itemActor = items[indices[rnd]];
    return itemActor;
  }

  public ItemController GetRandomBirdHouseForFlyingBirds(ItemController excludeItem = null)
  {
    IList<ItemController> items = new List<ItemController>();
    ItemController itemActor = null;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
	    itemActor = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
      if (itemActor.itemData.isBirdHouse) {
        if (excludeItem == null || itemActor != excludeItem) {
		    items.Add(itemActor);
        }
      }
    }
    if (items.Count == 0) {
      return null;
    }
    int rnd = UnityEngine.Random.Range(0, items.Count);
    return items[rnd];
  }

  public override void Update()
  {
      try
      {
	      base.Update();
	      if (hideMainViewFlag) {
		      if (mainViewPanel.GetComponent<UIPanel>().alpha > 0) {
			      mainViewPanel.GetComponent<UIPanel>().alpha -= 4 * Time.deltaTime;
		      }
	      } else if (showMainViewFlag) {
		      if (mainViewPanel.GetComponent<UIPanel>().alpha < 1) {
			      mainViewPanel.GetComponent<UIPanel>().alpha += 4 * Time.deltaTime;
		      }
	      }
	      if (firstUpdate) {
		      firstUpdate = false;
		      if (!PreferenceManager.getInstance().IsTutorialPassed()) {
		      	if(!alertDialogScript.IsOpen) {
			      goalButton.AddComponent<GoalBtnScript>();
			      goalButton.SetActive (false);
			      tutorialDialogScript.Show(true);
			      PreferenceManager.getInstance ().SetTutorialPassed (true);
			      enableShopBtn = false;
		      	}
		      }
		      DisableShopBtn ();
			  GoalManager.getInstance().GetCurrentGoals(true);
	      }
	      if (setBgSize) {
		      RunOnMainThread(SetBgSize);
	      }
      }
	    catch (System.Exception e)
	    {
	    	if (!isLogSent)
	    	{
			    HttpClientManager.getInstance().SendLog(e);
				isLogSent = true;
			}
		    Debug.LogException(e);
	    }
  }

  public void flyFromItem(ItemController itemController)
  {
	  IList<BirdController> birdObjects = DataManager.GetInstanse().birdObjects;
	  for (int i = 0; i < birdObjects.Count; i++)
	  {
		  if (birdObjects[i].interactingItem == itemController) {
		  		var fishController = birdObjects[i].getGameObject().GetComponent<FishAI>();
			  	fishController.ChangePosition();
			}
	  }
  }

  public void FlyFromItem(ItemController itemController, GameObject excludeBird)
  {
	  IList<BirdController> birdObjects = DataManager.GetInstanse().birdObjects;
	  BirdController curBird = excludeBird.GetComponent<AnimatedBird>();
	  if(curBird == null)
		  curBird = excludeBird.GetComponent<SpineBird>();
	    BirdController birdObject = null;
    for (int i = 0; i < birdObjects.Count; i++)
    {
      birdObject = birdObjects[i];
      if (birdObject.interactingItem == itemController && birdObject.birdData.userBirdId != curBird.birdData.userBirdId) {
			var fishController = birdObjects[i].getGameObject().GetComponent<FishAI>();
		  	fishController.ChangePosition();
      }
    }
  }

	private void ClearTextures()
	{
		Dictionary<string, Texture2D> textures = DataLoader.getInstance().textures;
		Dictionary<string, Texture2D>.Enumerator textureEnumerator = textures.GetEnumerator();
		while(textureEnumerator.MoveNext())
		{
			Destroy(textureEnumerator.Current.Value);
		}
		textures.Clear();
	}

	private void ClearMaterials()
	{
		Dictionary<string, Material[]> allMaterials = DataLoader.getInstance().allMaterials;
		foreach(KeyValuePair<string, Material[]> mat in allMaterials)
		{
			Destroy(mat.Value[0]);
		}
		allMaterials.Clear();
	}

	public void clearScene()
  {
	IList<BirdController> birdObjects = DataManager.GetInstanse().birdObjects;
    for (int i = 0; i < birdObjects.Count; i++)
    {
        FishAI fi = birdObjects[i].getGameObject().GetComponent<FishAI>();
    	if(fi != null) {
			fi.Dispose();
        }
      Destroy(birdObjects[i].getGameObject());
    }

    IList<GameObject> itmObjects = DataManager.GetInstanse().itemObjects;
    for (int i = 0; i < itmObjects.Count; i++)
    {
        BirdHouseItem bhi = itmObjects[i].GetComponent<BirdHouseItem>();
        if(bhi != null) {
            for(int ei = 0; ei < bhi.birdHouseEyes.Count; ei++) {
                RemoveUpdateable(bhi.birdHouseEyes[ei].GetComponent<BirdHouseItemEyes>().timer);
                Destroy(bhi.birdHouseEyes[ei]);
            }
        }
    	Destroy(itmObjects[i]);
    }
	for (int i = 0; i < foodList.Count; i++)
    {
      Destroy(foodList[i]);
    }
	foodList.Clear();
	for (int i = 0; i < DataManager.GetInstanse().dirts.Count; i++)
    {
      Destroy(DataManager.GetInstanse().dirts[i]);
    }
	DataManager.GetInstanse().dirts.Clear();
    birdObjects.Clear();
    itmObjects.Clear();
    allObjects.Clear();
    allBirdsCheckY.Clear();
    allItemsCheckY.Clear();
    if (DataManager.GetInstanse().background != null) {
      Destroy(DataManager.GetInstanse().background);
      DataManager.GetInstanse().background = null;
    }
	ClearTextures();
	ClearMaterials();
	DataManager.GetInstanse().birdsTextureList.Clear();
	DataManager.GetInstanse().itemsTextureList.Clear();
    Resources.UnloadUnusedAssets();
    GC.Collect();
  }

  public void DisableUserElixirs()
  {
	  if (userElixirsList.Count > 0) {
		  for(int i = 0; i < userElixirsList.Count; i++)
			  Destroy(userElixirsList [i]);
	  }
  }

  public void EnableUserElixirs()
  {
	  if (userElixirsList.Count > 0) {
		  for(int i = 0; i < userElixirsList.Count; i++)
		  {
			  userElixirsList [i].GetComponent<Renderer>().enabled = true;
			  userElixirsList [i].GetComponent<BoxCollider>().enabled = true;
		  }
	  }
  }

  public void DestroyFriendElixirs()
  {
	  if (friendsElixirsList.Count > 0) {
		  for(int i = 0; i < friendsElixirsList.Count; i++)
			  Destroy(friendsElixirsList [i]);
	  }
  }

  public void EnableFriendElixirs()
  {
	  if (friendsElixirsList.Count > 0) {
		  for(int i = 0; i < friendsElixirsList.Count; i++)
		  {
			  friendsElixirsList [i].GetComponent<Renderer>().enabled = true;
			  friendsElixirsList [i].GetComponent<BoxCollider>().enabled = true;
		  }
	  }
  }

  public IList<GameObject> userElixirsList = new List<GameObject>();
  public IList<GameObject> friendsElixirsList = new List<GameObject>();
  public IList<ElixirData> addedElixirList = new List<ElixirData>();

  public void DataLoadingSuccess()
  {
	  DataManager.GetInstanse ().userData.cageData = cageSetRunnableCageData;
	  HttpClientManager.getInstance ().cageOwnerId = cageSetRunnableCageData.userId;
	  HttpClientManager.getInstance().syncUserCageId = cageSetRunnableCageData.userCageId;
	  initCage ();
	  DialogManager.GetInstance().HideLoadingBlackScreen();
	  OptimalSpineManager.GetInstance().UpdateObjects();
	  if(Global.currentViewMode == Global.ViewMode.viewModeFriend) {
	  	friendNameObject.SetActive(true);
	  	friendName.text = cageSetRunnableFriendData.FirstName;
	  	shopBtn.onClick.Clear();
		shopBtn.normalSprite = "homeBtn";
		shopBtn.pressedSprite = "homeBtnPressed";
	  	EventDelegate.Add(shopBtn.onClick, HomeBtnPressed);
	  	breedLabBtn.SetActive(false);
	  	birdButton.gameObject.SetActive(false);
		craftButton.gameObject.SetActive(false);
		clanDialogBtn.SetActive(false);
		specialOfferBtn.gameObject.SetActive(false);
		if (newsBtn != null)
		{
			newsBtn.gameObject.SetActive(false);
		}
		DestroyFriendElixirs ();
		DisableUserElixirs ();
	  } else {
		  BreedLabDialog.UpdateObjects();
		  birdListDialog.UpdateObjects ();
	  	friendNameObject.SetActive(false);
	  	shopBtn.onClick.Clear();
	  	shopBtn.normalSprite = "shopBtn";
	  	shopBtn.pressedSprite = "shopBtn";
	  	shopBtn.pressed = pressedButtonsColor;
	  	EventDelegate.Add(shopBtn.onClick, ShopDialogScript.Show);
	  	breedLabBtn.SetActive(true);
	  	birdButton.gameObject.SetActive(true);
		craftButton.gameObject.SetActive(true);
		clanDialogBtn.SetActive(true);
		if (newsBtn != null)
		{
			newsBtn.gameObject.SetActive(true);
		}
		if(SpecialOfferManager.GetInstance().OfferExists()){
			specialOfferBtn.gameObject.SetActive(true);
		}
		DestroyFriendElixirs ();
	  }
	  RunOnMainThread(new Runnable(setCageName));

	  BlockButtonsByLevel ();
		ShowElixirCraftButton ();
		int version = PreferenceManager.getInstance().GetShopItemsVersion();
		if (File.Exists(ShopDataManager.PATH_JSON_CACHE) && version == DataManager.GetInstanse().userData.configData.shopItemsVersion)
		{
			shopInfoSprite.gameObject.SetActive(false);
			ShopDialogScript.featuredIcon.gameObject.SetActive (false);
		}
		else if (Global.currentViewMode != Global.ViewMode.viewModeFriend && DataManager.GetInstanse().userData.level >= Constants.FEATURED_BUTTON_LEVEL)
		{
			shopInfoSprite.gameObject.SetActive(true);
			ShopDialogScript.featuredIcon.gameObject.SetActive (true);
		}
  }

  public void HomeBtnPressed() {
	  DialogManager.GetInstance().ShowLoadingBlackScreen();
	  DataManager.GetInstanse().userData.curCage = 0;
	  setCage(null, DataManager.GetInstanse ().userData.cages[0].userCageId);
  }

  public void userCageSetRunnable() {
	    clearScene();
	    Global.currentViewMode = Global.ViewMode.viewModeUser;
        DataManager.GetInstanse ().userData.setCurCageByCageId(cageSetRunnableCageData.userCageId);
    	DataManager.GetInstanse().userData.currentTheme = cageSetRunnableCageData.themeId;
		if(itemToggle.value) {
			onHandChange();
		}
        if(!cageSetRunnableCageData.isResLoaded) {
	  	    DataLoader.getInstance().scene = this;
	      DataLoader.getInstance().loadCageResourcesAsync(cageSetRunnableCageData, DataLoadingSuccess);
	    } else {
	      DataLoadingSuccess();
	    }

  }

  public void friendCagesSetRunnable() {
    clearScene();
		bool isFriend = false;
		for (int i = 0; i < DataManager.GetInstanse ().userData.friendsDataList.Count; i++) {
			if (DataManager.GetInstanse ().userData.friendsDataList [i].Id == cageSetRunnableFriendData.Id) {
				isFriend = true;
				break;
			}
		}
	    Global.currentViewMode = Global.ViewMode.viewModeFriend;
		HttpClientManager.getInstance().syncUserCageId = cageSetRunnableCageData.userCageId;
		  DataLoader.getInstance().scene = this;
		  DataLoader.getInstance().loadCageResourcesAsync (cageSetRunnableCageData, DataLoadingSuccess);
      if(itemToggle.value || birdToggle.value) {
        onHandChange();
      }
  }

  public void getCageInfoSuccess(object jsonObject)
  {
    cageSetRunnableCageData = DataManager.GetInstanse ().userData.getCageDataByUserCageId(cageSetUserCageId);
    cageSetRunnableCageData.init((IDictionary)jsonObject);
    RunOnMainThread(new Runnable(delegate() {
    	AddUpdateable(cageSetRunnableCageData.claimTimer);
    }));
    RunOnMainThread(new Runnable(userCageSetRunnable));
  }

  public void setCageName()
  {
    cageNameLabel.text = cageSetRunnableCageData.name;
    birdCountLabel.text = cageSetRunnableCageData.birdDataList.Count.ToString();
  }

	public void setCage(FriendData friendData, string userCageId)
  {
	    cageSetRunnableFriendData = friendData;
	    this.userCageId = userCageId;
	  if(!fillingCageFirstTime) {
        callSyncCage();
	  }
      if (friendData == null || friendData.Id.Equals(DataManager.GetInstanse ().userData.id)) {
        if(userCageId == null || userCageId.Equals(DataManager.GetInstanse ().GetUserCurCage().userCageId)) {
          cageSetRunnableCageData = DataManager.GetInstanse ().GetUserCurCage();
	      RunOnMainThread(new Runnable(userCageSetRunnable));
        }else{
          CageData curCageData = DataManager.GetInstanse ().userData.getCageDataByUserCageId(userCageId);
          DialogManager.GetInstance().ShowLoadingBlackScreen();
		  cageSetUserCageId = userCageId;
	      HttpClientManager.RequestObject temp = new HttpClientManager.RequestObject();
	    temp.onSuccess += this.getCageInfoSuccess;
		HttpClientManager.getInstance().syncUserCageId = userCageId;
		      HttpClientManager.getInstance().getCageInfo(temp);
        }
      } else {
      	DataManager.GetInstanse().userData.currentFriend = friendData;
	  	if(friendData.Cages == null) {
		      DialogManager.GetInstance().ShowLoadingBlackScreen();
	  		HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
	  		request.onSuccess += getFriendCagesSuccess;
			HttpClientManager.getInstance().cageOwnerId = friendData.Id;
	  		HttpClientManager.getInstance().syncUserCageId = userCageId;
	  		HttpClientManager.getInstance().getCageInfo(request);
	  	} else {
      		cageSetRunnableCageData = friendData.GetCageDataByUserCageId(userCageId);
		    if(cageSetRunnableCageData.isLoaded){
                DialogManager.GetInstance().ShowLoadingBlackScreen();
				HttpClientManager.getInstance().cageOwnerId = friendData.Id;
				HttpClientManager.getInstance().syncUserCageId = userCageId;
		      RunOnMainThread(new Runnable(friendCagesSetRunnable));
				cageNameLabel.text = cageSetRunnableCageData.name;
				birdCountLabel.text = cageSetRunnableCageData.birdDataList.Count.ToString();
			} else {
			    DialogManager.GetInstance().ShowLoadingBlackScreen();
			    HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
			    request.onSuccess += getFriendCageInfoSuccess;
				HttpClientManager.getInstance().cageOwnerId = friendData.Id;
				HttpClientManager.getInstance().syncUserCageId = userCageId;
	          	HttpClientManager.getInstance().getCageInfo(request);
			}
		}
      }
  }

  public void getFriendCagesSuccess(object jsonObject)
  {
    cageSetRunnableFriendData.SetCages((IDictionary)jsonObject);
      if(userCageId == null) {
  		cageSetRunnableCageData = cageSetRunnableFriendData.GetCageDataByUserCageId(cageSetRunnableFriendData.Cages[0].userCageId);
	  } else {
      	cageSetRunnableCageData = cageSetRunnableFriendData.GetCageDataByUserCageId(userCageId);
	  }
    RunOnMainThread(new Runnable(friendCagesSetRunnable));
  }

  public void getFriendCageInfoSuccess(object jsonObject)
  {
    cageSetRunnableCageData.init((IDictionary)jsonObject);
    RunOnMainThread(new Runnable(friendCagesSetRunnable));
  }

  public ItemController GetItemById(string userItemId)
  {
    ItemController itemActor = null;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
	    itemActor = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
      if (itemActor.itemData.userItemId.Equals(userItemId))
      {
        return itemActor;
      }
    }
    return null;
  }

  public int GetStandableItemCount()
  {
    int total = 0;
    ItemController itemActor = null;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
	    itemActor = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
      if (itemActor.itemData.isStandable) {
        total += 1;
      }
    }
    return total;
  }

  public void SetCurentTheme(ShopItemData itmData)
  {
	HttpClientManager.RequestObject request = new HttpClientManager.RequestObject();
	request.onSuccess += delegate(object response)
	{
		RunOnMainThread(new Runnable(() => {
			DataManager.GetInstanse().backgroundPath = Application.persistentDataPath + "/backgrounds/" + itmData.ItemId;
			if(Directory.Exists(DataManager.GetInstanse().backgroundPath) == false)
			{
				Directory.CreateDirectory(DataManager.GetInstanse().backgroundPath);
			}
			if(!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(itmData.ItemId)) {
				DataManager.GetInstanse().userData.userThemeIdsDic.Add(itmData.ItemId, itmData.isSpine);
			}

		    DataManager.GetInstanse().backGroundId = itmData.ItemId;

			if (itmData.isSpine) {
				
			IDictionary jsonObject = (IDictionary)response;
			IDictionary backgroundResourses = (IDictionary)jsonObject["background_resources"];
			string currentThemeURL = backgroundResourses["url"].ToString();
			Global.themeURL = currentThemeURL;
			
			IDictionary bundleData = (IDictionary)backgroundResourses["back"];
			string bundleName = bundleData["name"].ToString();
			DataManager.GetInstanse().backGroundId = bundleName;
			DataManager.GetInstanse().backgroundPath = Application.persistentDataPath + "/backgrounds/" + bundleName;
			string bgfolder = DataManager.GetInstanse().backgroundPath;
			if(!Directory.Exists(bgfolder))
			{
				Directory.CreateDirectory(bgfolder);
			}
			List<object> bundleAssets = (List<object>)bundleData["images"];
			string bundleUrl;
			for(int i = 0; i < bundleAssets.Count; i++)
			{
				bundleUrl = currentThemeURL + bundleAssets[i].ToString();
				DataLoader.getInstance().downloadDataURL.Add(bundleUrl);
				if(i != bundleAssets.Count - 1) {
					HttpClientManager.getInstance().Download(bundleUrl, bgfolder, true);
				} else {
					HttpClientManager.getInstance().Download(bundleUrl, bgfolder, true, 
						delegate(string id) {
							BgDownloadComplete(itmData.ItemId);
						});
				}
			}
			}
			else
			{
				string url = Global.themeURL + "backgrounds/"+itmData.ItemId+"/"+itmData.ItemId+".png";
				HttpClientManager.getInstance().Download(url, DataManager.GetInstanse().backgroundPath, true,
					delegate(string id) {
						BgDownloadComplete(itmData.ItemId);
					});
			
				DataLoader.getInstance().downloadDataURL.Add(url);
			}
			DataLoader.getInstance().downloadDataPath.Add(DataManager.GetInstanse().backgroundPath);
		
			
		    ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_BUY_THEME,itmData,false
		    );
		}));
		DataManager.GetInstanse().userData.currentTheme = itmData.ItemId;
		DataManager.GetInstanse ().GetUserCurCage ().themeId = DataManager.GetInstanse ().userData.currentTheme;

		GoalManager.getInstance().HandleGoal(24, itmData.SalePrice);
	};

	request.onError += delegate(string errorMessage){
		Debug.Log("ERRRRROR THEME: "+errorMessage);
		RunOnMainThread(new Runnable(() => {
			DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
			{
				QuitApplication();
			}, RestartGame, null,
				false);
		}));
	};

	HttpClientManager.getInstance().SetTheme (itmData.ItemId, request);

  }

  public void BgDownloadComplete(string backgroundId)
  {
	  DialogManager.GetInstance().HideLoadingScreen();
	  if(itemBuyDialogScript.IsOpen) {
			itemBuyDialogScript.Hide();
	  }
	  if(ShopDialogScript.IsOpen){
	  	ShopDialogScript.Hide();
	  }
	  setBackground(backgroundId);
  }

  public void RemoveBirdById(object userBirdId)
  {
	  DialogManager.GetInstance().HideLoadingScreen();
	  BirdController birdObject;
	  for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
	  {
		  birdObject = DataManager.GetInstanse().birdObjects[i];
		  if (birdObject.birdData.userBirdId.Equals(userBirdId))
		  {
			  breedLabScript.RemoveItem(birdObject);
			  RemoveBird(DataManager.GetInstanse().birdObjects[i]);

			  if (birdListDialog != null)
			  {
				  birdListDialog.SetGenderCount();
				  birdListDialog.SetNoBirdsLabel();
			  }
			  break;
		  }
	  }
  }

  public void removeItemById(object userItemId)
  {
	ItemController itemController;
    for (int i = 0; i < DataManager.GetInstanse().itemObjects.Count; i++)
    {
	    itemController = DataManager.GetInstanse().itemObjects[i].GetComponent<ItemController>();
      if (itemController.itemData.userItemId.Equals(userItemId))
      {
		RemoveItem(DataManager.GetInstanse().itemObjects[i]);
      }
    }
  }

  	public GameObject getBirdById(string userBirdId) {
	    BirdController birdObj;
	    for (int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
	    {
	      birdObj = DataManager.GetInstanse().birdObjects[i];
	      if (birdObj.birdData.userBirdId.Equals(userBirdId))
	      {
	      return DataManager.GetInstanse().birdObjects[i].getGameObject();
	      }
	    }
	    return null;
  	}

  	public void RemoveItem(GameObject pItemActor)
  	{
		ItemData id = pItemActor.GetComponent<ItemController>().itemData;
      	DataManager.GetInstanse().itemObjects.Remove(pItemActor);
		allObjects.Remove(pItemActor.GetComponent<AnimationController>());
		allItemsCheckY.Remove(pItemActor.GetComponent<AnimationController>());
		
    	Destroy(pItemActor);
      	if (id.isFeed) {
			// ! compare by position
	      	for (int j = 0; j < DataManager.GetInstanse().userData.cageData.itemDataList.Count; j++)
	      	{
	      		ItemData itmData = DataManager.GetInstanse().userData.cageData.itemDataList[j];
		        if (itmData.userItemId.Equals(id.userItemId))
	    	    {
		          DataManager.GetInstanse().userData.cageData.itemDataList.Remove(itmData);
		          break;
	    	    }
	      	}
      	}
  	}

  	public void RemoveBird(BirdController birdObject)
  	{
		birdListDialog.RemoveBirdListItem(birdObject);
    	DataManager.GetInstanse().birdObjects.Remove(birdObject);
		allObjects.Remove(birdObject.getGameObject().GetComponent<BaseAnimation>());
		allBirdsCheckY.Remove(birdObject.getGameObject().GetComponent<BaseAnimation>());
	    DataManager.GetInstanse ().GetUserCurCage ().birdDataList.Remove(birdObject.birdData);
		Destroy(birdObject.getGameObject());
		UpdateBirdCount();
  	}

  public void RemoveBirdFromListById(string userBirdId)
  {
	CageData curCageData = DataManager.GetInstanse ().GetUserCurCage ();
	for (int i = 0, n = curCageData.birdDataList.Count; i < n; i++)
	{
		if(curCageData.birdDataList[i].userBirdId.Equals(userBirdId)) {
			curCageData.birdDataList.RemoveAt(i);
			break;
		}
	}
  }

  public void ShowGoalProgress()
  {
	  RunOnMainThread(new Runnable(() => {
		  iTween.ShakePosition (goalButton, new Vector3 (0.03f, 0.03f), 0.7f);
	  })); 
 }

  public void UpdateBirdCount()
  {
    birdCountLabel.text = "" + DataManager.GetInstanse().birdObjects.Count;
  }

  public void AddBirdByData(object data)
  {
    BirdData bd = (BirdData)data;
    	GameObject bird = null;
      BirdController birdComp;
	    bird = new GameObject("BirdObject" + bd.birdId);
	    birdComp = bird.AddComponent<SpineBird>();
	    birdComp.birdData = bd;

		string path = DataManager.GetInstanse().birdPackPath + "/" + bd.specie;
		if(birdComp.birdData.age != BirdData.egg) {
			(birdComp as SpineBird).Init(path);
			if((birdComp as SpineBird).containsErrorsInFiles) {
				if(Directory.Exists(path)) {
					Directory.Delete(path, true);
				}
				DialogManager.GetInstance().ShowAlertDialog(null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false, delegate()
				{
					QuitApplication();
				}, RestartGame, null, false);
				return;
			}
		}
		BirdFactory.GetInstance().AddTrueComponent(bird, birdComp.birdData);
      DataManager.GetInstanse().birdObjects.Add(birdComp);
      allObjects.Add(bird.GetComponent<BaseAnimation>());
	  if (birdComp.birdData.age != BirdData.egg) {
	      allBirdsCheckY.Add(bird.GetComponent<BaseAnimation>());
	      birdComp.initSettings();
	      birdComp.birdObject.GetComponent<FishAI>().InitAI();
        if (birdComp.birdData.fromEgg == false) {
      	  birdComp.birdObject.GetComponent<FishAI>().ChangePosition();
        }
		  breedLabScript.AddItem(birdComp);
	  } else {
    	allItemsCheckY.Add(bird.GetComponent<BaseAnimation>());
      }
	birdListDialog.CreateBirdListItem(birdComp);
    AddBird(bd);
  }

  	public void AddBird(BirdData birdData)
  	{
		UpdateBirdCount();
	    DataManager.GetInstanse().GetUserCurCage().birdDataList.Add(birdData);
  	}

  public GameObject AddItem(ItemData itemData)
  {
    GameObject itemObject = ItemFactory.getInstance().Create(itemData);
    DataManager.GetInstanse().itemObjects.Add(itemObject);
    allObjects.Add(itemObject.GetComponent<AnimationController>());
    allItemsCheckY.Add(itemObject.GetComponent<AnimationController>());
    return itemObject;
  }

  public void UpdateStats() {
    CountAgeChangeTimeSeconds();
    if ((birdDialogScript != null && birdDialogScript.IsOpen)
        ||(friendsBirdDialogScript != null && friendsBirdDialogScript.IsOpen)
    ) {
      DialogManager.GetInstance().HideBirdDialog();
    }
  }

  private void CountAgeChangeTimeSeconds()
  {
    long curMillis = Util.GetUnixTimestamp(DateTime.Now);
    long elapsedMillis;
    IList<BirdController> itms = DataManager.GetInstanse().birdObjects;
    for (int i = 0; i < itms.Count; i++) {
      BirdController bc = itms[i];
      elapsedMillis = curMillis - bc.birdData.updatedAtMillis;
      if(bc.birdData.age != BirdData.adult) {
        bc.birdData.ageChangeTimeSeconds -= (int)(elapsedMillis / 1000);
        if(bc.birdData.ageChangeTimeSeconds <= 0) {
          bool changed = ChangeBirdAge(bc, bc.birdData.age == BirdData.egg ? BirdData.teenage : BirdData.adult);
          if(changed) {
          	BirdController newBirdController = getBirdById(bc.birdData.userBirdId).GetComponent<AnimatedBird>();
			if(newBirdController == null) {
				newBirdController = getBirdById(bc.birdData.userBirdId).GetComponent<SpineBird>();
			}
			bc.birdData = newBirdController.birdData;
          } else {
          	bc.birdData.ageChangeTimeSeconds = bc.birdData.teenPeriod / 1000;
          }
        }
      }
      bc.birdData.updatedAtMillis = curMillis;
    }
  }

  private void breedPeriodTimerCompliate()
  {
    long curMillis = Util.GetUnixTimestamp(DateTime.Now);
    long elapsedMillis;
    BirdController bc;
    for(int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
    {
      bc = DataManager.GetInstanse().birdObjects[i];
      elapsedMillis = curMillis - bc.birdData.breedTimerUpdatedAtMillis;
      if(!bc.birdData.canBreed && bc.birdData.age == BirdData.adult) {
        bc.birdData.updateBreedTimeMillis -= elapsedMillis;
	      if (!breedLabScript.IsOpen) {
		      for (int j = 0; j < DataManager.GetInstanse().birdObjects.Count; j++) {
			      BirdController mate = DataManager.GetInstanse().birdObjects[j];
			      if (mate.birdData.gender == BirdData.male && CheckCanShow(mate.birdData)) {
				      if (bc.birdData.gender == BirdData.female && CheckCanShow(bc.birdData)) {
						  ShowBreedNotification(bc.birdData, mate.birdData);
						  return;
				      }
			      } else if (mate.birdData.gender == BirdData.female && CheckCanShow(mate.birdData)) {
				      if (bc.birdData.gender == BirdData.male && CheckCanShow(bc.birdData)) {
						  ShowBreedNotification(bc.birdData, mate.birdData);
						  return;
				      }
			      }
		      }
	      }
        if(bc.birdData.updateBreedTimeMillis <= 0) {
          bc.birdData.canBreed = true;
        }
      }
      bc.birdData.breedTimerUpdatedAtMillis = curMillis;
    }
    if (breedLabScript.IsOpen) {
      breedLabScript.UpdateTimers();
    } else if (birdDialogScript.IsOpen) {
      birdDialogScript.UpdateTimer();
    } else if (birdListDialog.IsOpen)
    {
        birdListDialog.UpdateBirdListTimer();
    }
  }

    private void checkAddTimerComplete()
    {
        if (birdListDialog.IsOpen)
        {
            birdListDialog.CheckAddExists();
        }
    }

	private void ChangeSceneBubblesPosition()
	{
		sceneBubblePos = new Vector2(UnityEngine.Random.Range(sceneBubbleMinMaxXPosition.x, sceneBubbleMinMaxXPosition.y), UnityEngine.Random.Range(sceneBubbleMinMaxYPosition.x, sceneBubbleMinMaxYPosition.y));
		float z = GetBubbleZByY(sceneBubblePos.y, sceneBubbleMinMaxZPosition.y, sceneBubbleMinMaxZPosition.x);
		sceneBubblePos = Camera.main.WorldToScreenPoint(sceneBubblePos);
		sceneBubblePos = Util.GetWorldPositionOnPlane(sceneBubblePos, z);
		sceneBubblePos.z = z;
		sceneBubblePos.y = bottomItemsY + 0.15f;
		sceneBubbleParticles.transform.position = sceneBubblePos;
		nextBubblePosChangeTime = UnityEngine.Random.Range(1f, 2f);
		Invoke("ChangeSceneBubblesPosition", nextBubblePosChangeTime);
	}

	public float GetBubbleZByY(float y, float maxLimit, float minLimit)
	{
		float z = UnityEngine.Mathf.Abs(Camera.main.transform.position.z) * (y - (bottomItemsY + 0.15f)) / UnityEngine.Mathf.Abs(y);
		return (z > maxLimit) ? maxLimit : ((z < minLimit) ? minLimit : z);
	}

	private bool CheckCanShow(BirdData curData)
	{
		if (curData.updateBreedTimeMillis > 0 && Util.CalculateInstantGrowFeather(curData.updateBreedTimeMillis,false) == 0 && !curData.canShowNotification)
		{
			return true;
		}
		return false;
	}

	private void ShowBreedNotification(BirdData curData, BirdData newData)
	{
		breedInfoSprite.gameObject.SetActive(true);
		curData.canShowNotification = true;
		newData.canShowNotification = true;
	}

  private void eggTimerComplete()
  {
    CountAgeChangeTimeSeconds();
    if (eggDialogScript.IsOpen) {
      eggDialogScript.UpdateTimer();
    } else if (birdDialogScript.IsOpen)
    {
            birdDialogScript.UpdateGrow();
    }
    else if (birdListDialog.IsOpen)
    {
        birdListDialog.UpdateGrow();
    }
  }

  public void EggHatched(BirdController birdController)
  {
    GameObject ps = Instantiate(Resources.Load("Prefabs/EggParticleSystem") as GameObject, birdController.birdTransform.position, birdController.birdTransform.rotation);
    if(birdDialogScript != null) {
      	birdDialogScript.Hide();
    }
    BirdData bd = birdController.birdData.clone();
    bd.fromEgg = true;
    RemoveBird(birdController);
    AddBirdByData(bd);
      bd.ageChangeTimeSeconds = bd.teenPeriod / 1000;
      if (bd.ageChangeTimeSeconds <= 0)
      {
          bd.ageChangeTimeSeconds = 1;
      }
	  GameObject go = getBirdById(bd.userBirdId);
	  FishAI fa = go.GetComponent<FishAI>();
	  Vector3 pos = birdController.birdObject.transform.position;
	  pos.y = fa.GetYForHatch();
	  go.transform.position = pos;
	  fa.ChangePosition();

    BreedManager breedManager = BreedManager.GetInstanse();
    breedManager.CheckColoursGoals(int.Parse(bd.specie));
    if (eggDialogScript.IsOpen)
    {
        eggDialogScript.Hide();
    }
  }

  public bool ChangeBirdAge(BirdController birdController, int newAge)
  {
    if (birdController.birdData.age == BirdData.egg && newAge != BirdData.egg) {
      birdController.birdData.age = newAge;
      iTween.ShakePosition (birdController.getGameObject (), iTween.Hash ("x", 0.03f, "y", 0.03f, "time", 0.7f, "oncomplete", "EggHatch"));
    } else if (birdController.birdData.age == BirdData.teenage && newAge != BirdData.teenage) {
      birdController.birdData.age = newAge;
      birdController.birdData.canBreed = true;
      SpineBird spineBird = birdController.getGameObject().GetComponent<SpineBird>();
      spineBird.SetBonesToDefaultScale();
	    birdController.birdTransform.localScale = new Vector2(birdController.birdTransform.localScale.x / BirdData.BABY_SCALE, birdController.birdTransform.localScale.y / BirdData.BABY_SCALE);
		if(birdDialogScript != null && birdDialogScript.IsOpen)
		{
			birdDialogScript.UpdateData(birdController);
		}
		breedLabScript.ChangeItemAge (birdController);
		birdListDialog.ChangeItemAge (birdController);
      FishAI fa = birdController.getGameObject().GetComponent<FishAI>();
      if(fa != null) {
        fa.ChangeFishAge();
      }
    }
    return true;
  }

  public void AddDirts()
  {
    Texture2D[] dirtTextures = Resources.LoadAll<Texture2D>("dirt");
    GameObject go = new GameObject();
    DirtItem di = go.AddComponent<DirtItem>();
    di.InitDirt(dirtTextures[dirtTextures.Length - 1]);
    Vector2 pos = new Vector2(di.texture.width, Screen.height - di.texture.height - di.texture.height / 2);
    pos = Util.GetWorldPositionOnPlane(pos, 0);
    di.gameObject.transform.position = pos;

    DataManager.GetInstanse().dirts.Add(go);
    int dirtCount = 40;
    for (int i = 0; i < dirtCount; i++)
    {
      GameObject dirtItem = new GameObject();
      DirtItem d = dirtItem.AddComponent<DirtItem>();
      d.InitDirt((UnityEngine.Random.Range(0, 4) == 0) ? dirtTextures[0] : dirtTextures[4]);
      pos = new Vector2(UnityEngine.Random.Range(-3.3f, 3.3f), UnityEngine.Random.Range(-2f, 2f));
      d.transform.position = pos;
      DataManager.GetInstanse().dirts.Add(dirtItem);
    }

	if (gameMode != GameMode.game_mode_clean_cage) {
			SetDirtsEnability(false);
	}
  }

  public void RemoveDirt(UnityEngine.GameObject dirt)
  {
    DataManager.GetInstanse().dirts.Remove(dirt);
    DestroyImmediate(dirt);
    if (DataManager.GetInstanse().dirts.Count <= 5) {
      RemoveDirts();
      ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CAGE_CLEAN, null, true);
      DataManager.GetInstanse().dirts.Clear();
      DataManager.GetInstanse().userData.cageData.isDirty = false;
      HttpClientManager.RequestObject temp = new HttpClientManager.RequestObject();
      HttpClientManager.getInstance().cleanCage(DataManager.GetInstanse().GetUserCurCage().userCageId, temp);
      allCleanDialogScript.Show();
    }
  }

  public void RemoveDirts()
  {
    if (DataManager.GetInstanse().dirts.Count == 0) {
      return;
    }
    for (int i = 0; i < DataManager.GetInstanse().dirts.Count; i++)
    {
      Destroy(DataManager.GetInstanse().dirts[i]);
    }
  }

  public void HideGoalBtn() {
  	if (goalButton == null || goalButton.transform.position.x < goalBtnPos.x) {
  		return;
  	}
    goalButton.transform.position = new Vector2(-4, goalButton.transform.position.y);
  }

  public void ShowGoalBtn() {
	  if (goalButton == null || goalButton.transform.position.x > 0) {
  		return;
  	}
  }

  public void AnimateGoalBtn() {
    goalButton.SetActive(true);
    goalButton.GetComponent<UIButton>().enabled = false;
    goalButton.transform.position = Vector2.zero;
    goalBtnScale = goalButton.transform.localScale;
    goalButton.transform.localScale = Vector2.zero;
    iTween.ScaleTo(goalButton, iTween.Hash("scale", goalBtnScale * 1.75f, "time", 0.2f, "oncomplete", "OnFirstTweenComplete"));
  }

  public void GoalBtnTweenComplete() {
    iTween.ScaleTo(goalButton, iTween.Hash("scale", goalBtnScale, "time", 1, "oncomplete", "OnSecondTweenComplete"));
    iTween.MoveTo(goalButton, goalButtonPosition.transform.position, 1);
  }

  public void showGoalProgress() {
    Hashtable hashtable = new Hashtable();
    hashtable.Add("amout", new Vector3(2f, 0f, 0f));
    hashtable.Add("islocal", true);
    hashtable.Add("time", 1f);
    iTween.ShakePosition(goalButton, hashtable);
  }

  public void RenameCage()
  {
	if(Global.currentViewMode == Global.ViewMode.viewModeFriend) {
		return;
	}
    DialogManager.GetInstance().ShowCageRenameDialog();
  }

	public void ScreenShot()
	{
		if(Directory.Exists(Constants.SCREENSHOT_PATH) == false)
		{
			Directory.CreateDirectory(Constants.SCREENSHOT_PATH);
		}

		SoundManager.getInstance().playSound("chktz", clickSoundSource);
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
		this.GetComponent<Camera>().targetTexture = rt;
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		GetComponent<Camera>().Render();
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenShot.Apply();
		GetComponent<Camera>().targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);
		byte[] bytes = screenShot.EncodeToPNG();
		string filename = string.Format("{0}/screenshot.png", Constants.SCREENSHOT_PATH);
		FileStream fs = File.OpenWrite(filename);
		fs.Write(bytes, 0, bytes.Length);
		fs.Close();
		screenShotDialogScript.setSprite(screenShot);
		screenShotDialogScript.Show();
	}

  public void InitCageCells()
  {
    if (Global.currentViewMode != Global.ViewMode.viewModeFriend) {
      cagesDialogScript.Show();
      cagesDialogScript.InitView(DataManager.GetInstanse().userData.cages, true, DataManager.GetInstanse().userData.level, DataManager.GetInstanse().userData.curCage, DataManager.GetInstanse().userData.configData.cagesConfig.Count);
    } else {
      cagesSwitchDialogScript.Show();
      cagesSwitchDialogScript.InitSwitchCageView(DataManager.GetInstanse().userData.currentFriend.Cages, DataManager.GetInstanse().userData.cageData.index, null, DataManager.GetInstanse().userData.currentFriend.Cages.Count, false, true);
    }
  }

  public void InitFriendsDialog()
  {
    if (PreferenceManager.getInstance().HasName()) {
      friendsDialogScript.Show();
      friendsDialogScript.FriendTabSelected();
    } else {
      renameUserScript.Show();
    }
  }

	public void initClanDialog(string clanName = null)
	{
		if (DataManager.GetInstanse ().userData.level >=  Constants.CHAT_BUTTON_LEVEL) {
			clanDialog.Show ();
			clubInfoSprite.gameObject.SetActive (false);
			if (DataManager.GetInstanse ().userData.clanData == null) {
				clanDialog.JoinTabSelected (clanName != null && !(clanName.Equals(string.Empty)), clanName);
			} else {
				clanDialog.InitMyRoomView(clanName != null && !(clanName.Equals(string.Empty)), clanName);
			}
		} else {
			Util.ShowToastMassage (string.Format(StringsConstants.UNLOCKS_AT_LEVEL, Constants.CHAT_BUTTON_LEVEL), Color.white, Constants.TOAST_TIME);
		}
	}

	public void ShowElixirInfoDialog()
	{
		if (elixirInfoDialog != null) {
			elixirInfoDialog.Show ();
		}
	}

  public void initChat()
  {
		if(chatScript.isOpen)
  		{
  			chatScript.Close ();
				settingsBtn.enabled = true;
				newsBtn.enabled = true;
  		}
  		else{
			chatScript.Open();
			chatScript.InitChat();
			settingsBtn.enabled = false;
			newsBtn.enabled = false;
  		}
  }

	public void initRightSelector()
	{
		ClickSound ();
		ReleaseBirdsFromFishHouse ();
		if (isSelectorOpen) {
			CloseRightSelector ();
		} else {
			OpenRightSelector ();
		}
	}

	public void CloseRightSelector()
	{
		if (!isSelectorOpen || !allowSelectorTouch) {
			return;
		}
		allowSelectorTouch = false;
		iTween.MoveTo(rightSelectorBg.gameObject, 
			iTween.Hash("x", rightSelectorBgPositionsX.y, "time", selectorAnimSpeed, "oncomplete", "OnComplete", "onCompleteTarget", gameObject, "onstarttarget", gameObject));
		isSelectorOpen = false;
	}

	public void OpenRightSelector()
	{
		if (isSelectorOpen || !allowSelectorTouch) {
			return;
		}
		prevGameMode = gameMode;
		gameMode = GameMode.game_mode_feeding;
		allowSelectorTouch = false;
		iTween.MoveTo(rightSelectorBg.gameObject, 
			iTween.Hash("x", rightSelectorBgPositionsX.x, "time", selectorAnimSpeed, "oncomplete", "OnComplete", "onCompleteTarget", gameObject, "onstarttarget", gameObject));
		isSelectorOpen = true;
	}

	public void OnComplete()
	{
		allowSelectorTouch = true;
	}

  public void InitBreedLab()
  {
    breedLabScript.Show();
  }

		public void offerTimerComplete()
		{
			if (SpecialOfferManager.GetInstance ().currOfferData.EndDate < 0) {
				SpecialOfferManager.GetInstance().offerTimer.Dispose(this);
				specialOfferBtn.gameObject.SetActive (false);
				if (specialOfferDialog.IsOpen) {
					specialOfferDialog.Hide ();
				}
			}
			else
				specialOfferTimeLbl.text = Util.convertTimeInSecondsToString(SpecialOfferManager.GetInstance().currOfferData.EndDate);
		}

	public void offerBuyComplete()
	{
		try {
		} catch (System.Exception e) {
			Debug.Log (e.Message + "\n" + e.StackTrace);
		}
		SpecialOfferManager.GetInstance().offerTimer.Dispose(this);
		specialOfferBtn.gameObject.SetActive(false);
	}

	public Vector2[] bgBottomColliderPoints;

	private float secondsPast = 0;
	public float GetXByYInCollider(float y)
	{
		if (bgBottomColliderPoints == null || bgBottomColliderPoints.Length < 3) {
			return 0;
		}
		intersectionRanges.Clear();
		intersectionPoints.Clear();
		for (int current = 0; current < bgBottomColliderPoints.Length; current++)
		{
			Vector2 currVect = bgBottomColliderPoints[current];
			Vector2 nextVect = bgBottomColliderPoints[(current + 1) % bgBottomColliderPoints.Length];
			Vector2 afterNextVect = bgBottomColliderPoints[(current + 2) % bgBottomColliderPoints.Length];
			if (currVect.y == nextVect.y)
			{
				if (currVect.y == y)
				{
					InsertValueInList(intersectionRanges, currVect.x);
					InsertValueInList(intersectionRanges, nextVect.x);
				}
			}
			else if (currVect.y == y) {
				
			}
			else if (nextVect.y == y)
			{
				if (afterNextVect.y == y)
				{
					continue;
				}
				else if ((afterNextVect.y - nextVect.y) * (nextVect.y - currVect.y) < 0)
				{
					intersectionPoints.Add(nextVect.x);
				}
				else
				{
					InsertValueInList(intersectionRanges, nextVect.x);
				}
			}
			else
			{
				float x = ((nextVect.x - currVect.x) * y + (currVect.x * nextVect.y - nextVect.x * currVect.y)) / (nextVect.y - currVect.y);
				if ((nextVect.x - x) * (x - currVect.x) < 0)
				{
					continue;
				}
				else
				{
					InsertValueInList(intersectionRanges, x);
				}
			}
		}
		if ((intersectionRanges.Count == 0 && intersectionPoints.Count == 0) || intersectionRanges.Count % 2 == 1)
		{
			return 0;
		}
		else
		{
			float rnd = UnityEngine.Random.Range(0, (intersectionRanges.Count / 2 + intersectionPoints.Count));
			return (rnd < intersectionRanges.Count / 2) ? UnityEngine.Random.Range(intersectionRanges[(int)(2 * rnd)], intersectionRanges[(int)(2 * rnd + 1)]) : intersectionPoints[(int)(rnd - intersectionRanges.Count / 2)];
		}
	}

	private IList<float> intersectionPoints = new List<float>();
	private IList<float> intersectionRanges = new List<float>();

	public  void InsertValueInList(IList<float> list, float value)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (value < list[i])
			{
				list.Insert(i, value);
				return;
			}
		}
		list.Add(value);
	}

	private Vector2 linePosition;

	public void ShowTouchScreenParticles(Vector2 touchPosition)
	{
		Vector2 clickPosition = Util.GetWorldPositionOnPlane(touchPosition, 0);
		if(currentScreenTouchParticles == null)
		{
			currentScreenTouchParticles = (GameObject.Instantiate(screenTouchParticles.gameObject, new Vector3(clickPosition.x, clickPosition.y), screenTouchParticles.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
			if (currentScreenTouchParticles == null) {
				return;
			}
			currentScreenTouchParticles.loop = false;
			currentScreenTouchParticles.playOnAwake = false;
			currentScreenTouchParticles.Play();
			currentScreenTouchParticles.playbackSpeed = 2f;
		}
		else
		{
			currentScreenTouchParticles.transform.localPosition = new Vector3(clickPosition.x, clickPosition.y);
			currentScreenTouchParticles.Play();
		}
	}

	public void CreateCleanParticles(Vector2 touchPosition)
	{
		Vector3 clickPosition = Util.GetWorldPositionOnPlane(touchPosition, 0);
		clickPosition = new Vector3(clickPosition.x, clickPosition.y, 0);
		if(currentCleanParticle == null)
		{
			currentCleanParticle = (GameObject.Instantiate(cleanParticles.gameObject, clickPosition, cleanParticles.transform.rotation) as GameObject).GetComponent<ParticleSystem>();
		}
		else
		{
			currentCleanParticle.transform.localPosition = clickPosition;
			currentCleanParticle.Play();
		}
		ShowSponge(touchPosition);
	}

	public void UpdateCleanParticles(Vector2 touchPosition)
	{
		if (currentCleanParticle != null)
		{
			Vector3 clickPosition = Util.GetWorldPositionOnPlane(touchPosition, 0);
			clickPosition = new Vector3(clickPosition.x, clickPosition.y, 0);
			currentCleanParticle.transform.localPosition = clickPosition;
		}
		UpdateSpongePosition (touchPosition);
	}

	public void RemoveCleanParticles()
	{
		if(currentCleanParticle != null)
		{
			currentCleanParticle.Stop();
		}
		HideSponge ();
	}

	public GameObject claimBottle;
	public UIButton craftButton;
	public GameObject claimElixirPosition;
}
