/*
 * Shows a dialog for a claimed gift. InitClaimedGiftDialog picks a picture by the gift's Type
 * string: a downloaded shop-item image, a bird drawn into picTex by OptimalSpineManager, the coin
 * or seastar texture, or elixir bottle sprites. It also writes the description and stores a type
 * code. Hide uses that code to animate the reward into the scene and skips the animation for
 * items, whose code is -1. picTex and the elixir sprites are exclusive: each image path turns one
 * on and the other off.
 */
using System;
using System.IO;
using data;
using loader;
using manager;
using UnityEngine;
using util;

public class ClaimedGiftDialog : Dialog
{
    GameScene gameScene;

    public UITexture picTex; 
	public Texture coinTex;
	public Texture feathTex;
	public UILabel inventoryDescription;
	public UILabel description;  

	public GameObject coinPrefab;
	public GameObject toastPrefab;

    GiftData giftData;
    bool isCoin;

	static readonly string coin = "coin";
	static readonly string feather ="feather";
    static readonly string elixir = "elixir_gift";

    float speed= 0.85f;
    float toastTime = 0.5f;

    int type = 0;
    public UISprite elixirBg;
    public UISprite elixirMiddleBg;
    public UISprite elixirFg;

    /// <summary>
    /// Read in Hide through the scene's claimed-gift dialog script when the gift is an elixir.
    /// </summary>
    public int addedElixirCnt { get; set; }

    void Start () 
    {

	}

    /// <summary>
    /// Download callback that takes the texture DataLoader stores under the downloaded path. It
    /// falls back to this object's own UITexture when picTex is unset, and does nothing if there is
    /// none.
    /// </summary>
    public void ImgDownloadComplete(string path) {
        if (picTex == null) {
            picTex = GetComponent<UITexture>();
            if (picTex == null) {
                return;
            }
        }
        picTex.mainTexture = loader.DataLoader.getInstance().textures[path];
        picTex.gameObject.SetActive(true);
        elixirBg.gameObject.SetActive(false);
    }

   

    /// <summary>
    /// Only shop items are downloaded; a null argument fails the type test, so no image is
    /// requested. The target folder is created first if needed.
    /// </summary>
    void LoadImage(data.FlingerItemData flingerItemData)
    {
        try
        {
            if (flingerItemData is ShopItemData)
            {
                if (!Directory.Exists(Constants.SHOP_ITEM_PATH))
                {
                    Directory.CreateDirectory(Constants.SHOP_ITEM_PATH);
                }
                HttpClientManager.getInstance().Download(flingerItemData.Url, Constants.SHOP_ITEM_PATH, false, ImgDownloadComplete);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.StackTrace);
            throw ex;
        }
    }

    public void SetTexture(Texture texture, string name)
    {
      
        // A null texture is loaded from resources by name, so "coin" becomes
        // Graphic/Mainview/coin.
        if (texture == null)
        {
            texture = Resources.Load("Graphic/Mainview/" + name) as Texture;
        }
        picTex.mainTexture = texture;
        picTex.gameObject.SetActive(true);
        elixirBg.gameObject.SetActive(false);
    }

    public void InitClaimedGiftDialog(data.GiftData giftData, data.ItemData giftItemData, data.BirdData giftBirdData, bool addToInventory)
    {
        this.giftData = giftData;
        DialogManager.GetInstance().HideLoadingScreen();
        // Clears the previous image and any child objects under picTex, so a reused dialog does
        // not show the last gift.
        picTex.mainTexture = null;
        while (picTex.transform.childCount > 0)
            NGUITools.Destroy(picTex.transform.GetChild(0).gameObject);

        gameScene = Camera.main.GetComponent<GameScene>();
        if (gameScene == null)
            Hide();

        string goodDesc = string.Empty;

        ShopItemData shopItemData = null;
        ShopBirdData shopBirdData = null;
        bool found = false;

        // The item check ignores case, while the coin, feather and elixir checks below compare
        // case-sensitively.
        if (string.Compare(giftData.Type, "item", StringComparison.OrdinalIgnoreCase) == 0)
        {
            goodDesc = giftItemData.name;
            // Accessories are searched first, then decorations, by ItemId.
            for (int i = 0; i < ShopDataManager.GetInstance().accessories.Count; i++)
            {
                shopItemData = (ShopItemData)ShopDataManager.GetInstance().accessories[i];                
                if (string.Compare(giftItemData.itemId, shopItemData.ItemId) == 0)
                {
                    found = true;
                    break;
                }
            }
            // Without a match the loop variable would still hold the last entry scanned, so it is
            // reset to null.
            if (!found)
            {
                shopItemData = null;
            }
            if (shopItemData == null)
            {
                for (int i = 0; i < ShopDataManager.GetInstance().decorations.Count; i++)
                {
                    shopItemData = (ShopItemData)ShopDataManager.GetInstance().decorations[i];                    
                    if (string.Compare(giftItemData.itemId, shopItemData.ItemId) == 0)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                shopItemData = null;
            }

            // -1 tells Hide to skip the money animation.
            type = -1;
			LoadImage(shopItemData);
        }

        else if (string.Compare(giftData.Type, "bird", StringComparison.OrdinalIgnoreCase) == 0)
        {
			
            for (int i = 0; i < ShopDataManager.GetInstance().birds.Count; i++)
            {
                // Only the first bird with a matching BirdId is drawn.
                shopBirdData = (ShopBirdData)ShopDataManager.GetInstance().birds[i];
                // goodDesc takes the matching bird's title; with no match it stays empty.
                if (string.Compare(giftBirdData.birdId, shopBirdData.BirdId) == 0)
                {
                    goodDesc = shopBirdData.Title;
                    OptimalSpineManager.GetInstance().LoadOptimal(giftBirdData.specie, 
						new BirdProperties(giftBirdData.colours, null, 0), picTex, false, 1f);
                    break;
                }
            }
            type = 1;
        }
        else if (string.Compare(giftData.Type, "coin") == 0)
        {            
            // For coins and seastars, Good_id is the amount: 250 gives "250 coins".
            goodDesc = giftData.Good_id + " coins";
            SetTexture(coinTex, coin);
           type = 1; 
        }
        else if (string.Compare(giftData.Type, "feather") == 0)
        {
            goodDesc = giftData.Good_id + " seastars";
            SetTexture(feathTex, feather);
            type = 2;
        }
        else if (string.Compare(giftData.Type, "elixir") == 0)
        {
            // For elixirs, Good_id is the elixir id.
            goodDesc = Util.GetElixirNameById(giftData.Good_id) + " Elixir";
            SetElixirImage(giftData);
            type = 4;
        }

        

        description.text = string.Format(StringsConstants.claimGift, goodDesc);
        // The inventory note is shown in red only when the gift also went to the inventory.
        if (addToInventory)
        {
            inventoryDescription.gameObject.SetActive(true);
            inventoryDescription.color = Color.red;
        }
        else
            inventoryDescription.gameObject.SetActive(false);

	}

    public void SetElixirImage(GiftData giftData) {
        elixirBg.gameObject.SetActive(true);
        picTex.gameObject.SetActive(false);
        ElixirData myElixir = Util.GetElixirDataById(giftData.Good_id);
        // All three bottle sprite names are built from the elixir's group id.
        elixirBg.spriteName = StringsConstants.elixir_bg_name + myElixir.groupId;
        elixirMiddleBg.spriteName = StringsConstants.elixir_color_name + myElixir.groupId;
        elixirFg.spriteName = StringsConstants.elixir_fg_name + myElixir.groupId;
        elixirMiddleBg.color = Util.GetElixirColor(myElixir.id);
    }
    public override void Hide() 
    {
        base.Hide();
        if (type != -1)
        {
            // Elixir gifts (type 4) animate addedElixirCnt; other gifts animate Good_id. Good_id
            // is also passed as the final argument.
            int amount = type == 4 ? gameScene.claimedGiftDialogScript.addedElixirCnt : giftData.Good_id;
            Util.AnimateMoney(
                amount,
                gameScene, false, Vector2.zero, false, type, giftData.Good_id);
        }
    }
}
