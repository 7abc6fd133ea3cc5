/*
 * One reward entry. Init branches on the reward type. Coins and feathers show a built-in sprite
 * with the amount. Creatures and themes hide the sprite, download an image from the shop URLs into
 * the matching local folder, and show the creature or theme name. ImgDownloadComplete applies the
 * texture DataLoader holds under the finished path, but only when that path's file name matches
 * the requested URL's file name.
 */
using UnityEngine;
using System;
using data;
using loader;
using util;
using System.IO;
using manager;

public class SpecialRewardIIem : MonoBehaviour {

    /// <summary>
    /// Sprite names used for coin and feather rewards.
    /// </summary>
    private static readonly String COIN="coin";
    private static readonly String FEATHER = "feather";

    public UISprite rewardImage;
    public UISprite plusImage;
    public UITexture rewardTexture;
    public UILabel name;
    public RewardData rewardData;
    String url;
    String path;
    public RewardData.RewardType rewardType;
	// Use this for initialization
    public void Init(RewardData rewardData,RewardData.RewardType type)
    {
        this.rewardData = rewardData;
        this.rewardType = type;
        if (type == RewardData.RewardType.type_coin)
        {
            rewardImage.gameObject.SetActive(true);
            rewardTexture.gameObject.SetActive(false);
            rewardImage.spriteName = COIN;
            name.text = string.Format("{0}", rewardData.CoinAmount);
        }
        else if (type == RewardData.RewardType.type_feather)
        {
            rewardImage.gameObject.SetActive(true);
            rewardTexture.gameObject.SetActive(false);
            rewardImage.spriteName = FEATHER;
            name.text = string.Format("{0}", rewardData.FeatherAmount);
        }
        else if (type == RewardData.RewardType.type_creature)
        {
            rewardImage.gameObject.SetActive(false);
            rewardTexture.gameObject.SetActive(true);
            // Creatures use .png and themes use .jpg. Example: creature id 7 fetches
            // SHOP_BIRDS_URL + "7.png".
            url = Constants.SHOP_BIRDS_URL + rewardData.CreatureId + ".png";
            path = Constants.SHOP_BIRD_PATH;
            LoadImage();
            name.text = rewardData.CreatureName;
        }
        else if (type == RewardData.RewardType.type_theme)
        {
            rewardImage.gameObject.SetActive(false);
            rewardTexture.gameObject.SetActive(true);
            url = Constants.SHOP_BACKGROUNDS_URL + rewardData.ThemeId + ".jpg";
            path = Constants.SHOP_BACKGROUND_PATH;
            LoadImage();
            name.text = rewardData.ThemeName;
        }
    }

    public void HidePlus()
    {
        plusImage.gameObject.SetActive(false);
    }

    public void LoadImage()
    {
        try
        {
            // The target folder is created first so the download has somewhere to write.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            HttpClientManager.getInstance().Download(url, path, false, ImgDownloadComplete);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message + "\n" + e.StackTrace);
        }
    }

    public void ImgDownloadComplete(String ImagePath)
    {

        // A null url, as for coin and feather rewards, or a null path leaves both values null, and
        // the method returns without changing the texture.
        string urlLastPath = null;
        string LastPath = null;
        if (url != null && ImagePath != null)
        {
            // Both substrings keep the leading slash. Example: a URL ending "/7.png" and a path
            // ending "/7.png" match. A callback for another file leaves this item's texture alone.
            urlLastPath = url.Substring(url.LastIndexOf("/"));
            LastPath = ImagePath.Substring(ImagePath.LastIndexOf("/"));
        }

        if (urlLastPath == null || LastPath == null || !urlLastPath.Equals(LastPath))
        {
            return;
        }

        rewardTexture.mainTexture = DataLoader.getInstance().textures[ImagePath];
    }

}
