using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using util;

/// <summary>
/// The cross-promotion ad: one of the ad server's ads, picked by its probability, shown as an icon in
/// the tank that opens the full-screen AdDialog; a while after the player opened the promoted app
/// the ad's reward is given.
/// </summary>
public class AdManager {

	/// <summary>
	/// PlayerPrefs key of the id of the ad whose app the player opened; that ad is not offered again.
	/// </summary>
	public static readonly string AD_APP_ID = "ad_app_id";

	/// <summary>
	/// Seconds of play after opening the promoted app until its reward is given.
	/// </summary>
	private static readonly float REWARD_DELAY_SECONDS = 60f;

	private static AdManager instance;

	public AdData adData { get; private set; }

	public AdIconScript adIcon { get; private set; }

	public static AdManager GetInstance () {
		if (instance == null) {
			instance = new AdManager ();
		}
		return instance;
	}

	public static void ClearInstance () {
		instance = null;
	}

	/// <summary>
	/// showAds: the config lets the ad be shown; showPackage: the ad opens its app's store page.
	/// </summary>
	public void InitData (bool showAds, bool showPackage) {
		if (!showAds)
			return;
		Camera.main.GetComponent<GameScene> ().StartCoroutine (LoadAd (showPackage));
	}

	/// <summary>
	/// The ad server answers a list of ads (AdData keys).
	/// </summary>
	private IEnumerator LoadAd (bool showPackage) {
		WWW www = new WWW (AdConstants.AD_ROTATOR_SERVER_URL + "app_name=" + AdConstants.appName
			+ "&config_version=" + AdConstants.GAMEROOM_CONFIG_VERSION);
		yield return www;
		if (www.error != null) {
			Debug.Log ("ads: " + www.error);
			yield break;
		}
		IList list = Json.Deserialize (www.text) as IList;
		if (list == null)
			yield break;

		string openedId = PlayerPrefs.GetString (AD_APP_ID, string.Empty);
		IList<AdData> ads = new List<AdData> ();
		int probabilitySum = 0;
		foreach (object entry in list) {
			AdData ad = new AdData (entry);
			if (!ad.id.ToString ().Equals (openedId)) {
				ads.Add (ad);
				probabilitySum += ad.probability;
			}
		}
		int roll = Random.Range (0, probabilitySum);
		foreach (AdData ad in ads) {
			roll -= ad.probability;
			if (roll < 0) {
				adData = ad;
				break;
			}
		}
		if (adData == null)
			yield break;
		if (showPackage)
			adData.setActionUrl ();

		APIManager.GetInstance ().Download (adData.iconUrl, AdConstants.SHOP_BACKGROUND_PATH, path => {
			ShowAdIcon (APIManager.GetInstance ().textures [path]);
		});
	}

	private void ShowAdIcon (Texture2D texture) {
		adData.setIcon (texture);
		GameObject icon = Object.Instantiate (Resources.Load ("Prefabs/AdIcon")) as GameObject;
		icon.GetComponent<SpriteRenderer> ().sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		adIcon = icon.GetComponent<AdIconScript> ();
		adIcon.adTexture = texture;
		adIcon.ready = true;
	}

	public void DestroyAdIcon () {
		if (adIcon != null) {
			Object.Destroy (adIcon.gameObject);
			adIcon = null;
		}
	}

	/// <summary>
	/// Started when the player opens the promoted app; seastar rewards are the ones the game gives.
	/// </summary>
	public void SetRewardTimer () {
		AdData rewarded = adData;
		if (rewarded == null || !rewarded.rewardType.Equals (AdData.REWARD_TYPE_FEATHER))
			return;
		GameScene scene = Camera.main.GetComponent<GameScene> ();
		Timer rewardTimer = new Timer (REWARD_DELAY_SECONDS, false, true);
		rewardTimer.completeTimerHandler += () => {
			rewardTimer.Dispose (scene);
			ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_ADD_FEATHER, rewarded.rewardValue, false);
			Util.AnimateMoney (rewarded.rewardValue, scene, false, Vector2.zero, false, 2, 0);
		};
		scene.AddUpdateable (rewardTimer);
	}
}
