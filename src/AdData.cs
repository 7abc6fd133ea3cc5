/*
 * Holds one ad record built from a parsed dictionary, plus the icon and full image textures that
 * other code attaches after download. The dictionary constructor turns every value into a string
 * first. A missing key or a null value throws, and a non-integer id, probability, reward_value or
 * fullscreen_count throws FormatException.
 */
using UnityEngine;
using System;
using System.Collections;

using util;

public class AdData {
	public static readonly string REWARD_TYPE_NONE = "none";
	public static readonly string REWARD_TYPE_FEATHER = "feather";
	public static readonly string REWARD_TYPE_CREATURE = "creature";
	public static readonly string REWARD_TYPE_ITEM = "item";

	private static readonly string INTERSTATIAL_REFERRER = "referrer=" + Util.UrlEncode ("utm_source=fishadventureseasons&utm_medium=x&utm_content=interstatial");

	public int id;
	public int probability;
	public string iconUrl;
	public string imageUrl;
	public string actionUrl;
	public string title;
	public string description;
	public string packageName;
	public string rewardType;
	public int rewardValue;
	/// <summary>
	/// Number of times AdIconScript may open this ad's dialog on its own; see the count check in
	/// its Update.
	/// </summary>
	public int fullscreenCount;

	private Texture2D icon;
	private Texture2D image;

	public AdData() {}
	public AdData (System.Object data) {
		IDictionary dic = data as IDictionary;
		id = int.Parse(dic ["ad_id"].ToString ());
		probability = int.Parse (dic ["probability"].ToString ());
		iconUrl = dic ["icon_url"].ToString ();
		imageUrl = dic ["image_url"].ToString ();
		actionUrl = dic ["action_url"].ToString ();
		title = dic ["title"].ToString ();
		description = dic ["description"].ToString ();
		packageName = dic ["package_name"].ToString ();
		rewardType = dic ["reward_type"].ToString ();
		rewardValue = int.Parse(dic ["reward_value"].ToString ());
		fullscreenCount = int.Parse(dic ["fullscreen_count"].ToString ());
	}

	public void setImage (Texture2D image) {
		this.image = image;
	}

	public void setIcon (Texture2D icon) {
		this.icon = icon;
	}

	public Texture2D getImage () {
		return this.image;
	}

	public Texture2D getIcon () {
		return this.icon;
	}

	/// <summary>
	/// Rebuilds actionUrl as store URL + packageName + "&amp;" + the encoded referrer, picking the
	/// store by comparing CONFIG_VERSION with a platform number. When neither comparison matches,
	/// the parsed actionUrl stays as it is.
	/// </summary>
	public void setActionUrl () {
		if (AdConstants.CONFIG_VERSION.Equals (AdConstants.GOOGLE_VERSION)) {
			actionUrl = AdConstants.GOOGLE_PLAY_MARKET_URL + packageName + "&" + INTERSTATIAL_REFERRER;
		} else if (AdConstants.CONFIG_VERSION.Equals (AdConstants.AMAZON_VERSION)) {
			actionUrl = AdConstants.AMAZON_APP_STORE_URL + packageName + "&" + INTERSTATIAL_REFERRER;
		}
	}
}
