using System;
using System.Collections;
using UnityEngine;
using manager;
using data;
using loader;
using util;

/// <summary>
/// Buys a fish from the shop: the player picks its gender and name (a random name of that gender to
/// begin with) and pays its price in coins or seastars; buy_parrot puts it in the current tank, where
/// it swims in once its resources are downloaded.
/// </summary>
public class BirdBuyDialog : Dialog
{
	public UILabel title;
	public UITexture birdImage;
	public UILabel priceLabel;
	public UISprite coinSprite;
	public UISprite featherSprite;
	public UIInput nameInput;
	public UIToggle maleToggle;
	public UIToggle femaleToggle;
	public UIButton buyBtn;
	public UIButton cancelBtn;

	private ShopBirdData shopBirdData;
	private GameScene gameScene;
	private int gender;

	public override void Show ()
	{
		cancelBtn.onClick.Clear ();
		EventDelegate.Add (cancelBtn.onClick, Hide);
		buyBtn.onClick.Clear ();
		EventDelegate.Add (buyBtn.onClick, BirdBuy);
		base.Show ();
	}

	/// <summary>
	/// Must run before Show: BirdBuy and Hide rely on the fish and the scene set here.
	/// </summary>
	public void InitBirdBuy (ShopBirdData shopBirdData, Texture image)
	{
		this.shopBirdData = shopBirdData;
		gameScene = Camera.main.GetComponent<GameScene> ();

		title.text = shopBirdData.Title;
		birdImage.mainTexture = image;

		bool inFeathers = shopBirdData.BuyPriceFeather > 0;
		priceLabel.text = (inFeathers ? shopBirdData.BuyPriceFeather : shopBirdData.Price).ToString ();
		featherSprite.gameObject.SetActive (inFeathers);
		coinSprite.gameObject.SetActive (!inFeathers);

		maleToggle.onChange.Clear ();
		femaleToggle.onChange.Clear ();
		SetGender (UnityEngine.Random.Range (0, 2));
		EventDelegate.Add (maleToggle.onChange, () => {
			if (maleToggle.value)
				SetGender (BirdData.male);
		});
		EventDelegate.Add (femaleToggle.onChange, () => {
			if (femaleToggle.value)
				SetGender (BirdData.female);
		});
	}

	/// <summary>
	/// A new gender brings a random name of that gender.
	/// </summary>
	private void SetGender (int gender)
	{
		this.gender = gender;
		maleToggle.value = gender == BirdData.male;
		femaleToggle.value = gender == BirdData.female;
		SetRandomName ();
	}

	private void SetRandomName ()
	{
		nameInput.value = gender == BirdData.male ? Util.GetRandomMaleName () : Util.GetRandomFemaleName ();
	}

	public void BirdBuy ()
	{
		ShopBirdData shopData = shopBirdData;
		string birdName = nameInput.value.Trim ();
		if (birdName.Length == 0) {
			SetRandomName ();
			birdName = nameInput.value;
		}

		Hide ();
		DialogManager.GetInstance ().ShowLoadingScreen ();

		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
		requestObject.onSuccess += (object response) => {
			gameScene.RunOnMainThread (() => {
				IDictionary jsonObject = (IDictionary)response;
				BirdData birdData = new BirdData ((IDictionary)jsonObject ["parrot"]);
				if (DataManager.GetInstanse ().GetUserCurCage ().themeId.Equals (Constants.VALENTINE_THEME_ID) && birdData.isSwimmingBirdSpecie ()) {
					birdData.swimFlag = true;
				}

				GoalManager.getInstance ().HandleGoal (10, shopData.Price, int.Parse (birdData.specie));
				GoalManager.getInstance ().HandleGoal (1, shopData.Price, int.Parse (birdData.birdId));
				GoalManager.getInstance ().SpendCoin (shopData.Price);

				gameScene.ShopDialogScript.Hide ();
				if (DataManager.GetInstanse ().birdsTextureList.ContainsKey (birdData.birdId)) {
					AddBird (birdData);
				} else {
					DataLoader.getInstance ().DownloadBirdResources ((IDictionary)jsonObject ["resources"], () => AddBird (birdData));
				}
			});
		};

		requestObject.onError += (string errorMessage) => {
			gameScene.RunOnMainThread (() => {
				DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit, StringsConstants.restart, false,
				                                              () => {
					gameScene.QuitApplication ();
				}, GlobalScene.RestartGame, null, false);
			});
		};

		HttpClientManager.getInstance ().BuyBirdAsync (DataManager.GetInstanse ().userData.id, shopData.BirdId, birdName, gender, BirdData.adult,
		                                               Global.sizeString, Global.animQualityString, 0, requestObject);
	}

	private void AddBird (BirdData birdData)
	{
		gameScene.AddBirdByData (birdData);
		DialogManager.GetInstance ().HideLoadingScreen ();
	}

	/// <summary>
	/// The shop turned its touches off while this dialog was open.
	/// </summary>
	public override void Hide ()
	{
		if (gameScene != null) {
			gameScene.ShopDialogScript.EnableShopTouches ();
		}
		base.Hide ();
	}
}
