/*
 * Drives one elixir slot in the elixir crafting view. Init skins its sprites from the elixir's
 * group and colour and decides whether the count badge shows. UpdateCount then recolours the badge
 * and label as the selected amount changes. GetElixirCount reads the owned amount from the shared
 * user data. OnElixirComplete removes the slot.
 */
using UnityEngine;
using DG.Tweening;
using data;
using manager;
using util;

public class AddedElixirPrefabScript : MonoBehaviour
{
    public UISprite bgCount;
    public UILabel count;
    private GameScene gameScene;
    public GameObject container;
    public UISprite elixirBg;
    public UISprite elixirBgMiddle;
    public UISprite elixirBF;
    public UISprite shadow;
    private int cnt;

    public Color bgRedColor;
    public Color bgWhiteColor;
    public Color bgBrownColor;



    public ElixirData elixirData { get; set; }

    private void Start()
    {
    }

    /// <summary>
    /// Sprite names are a shared prefix constant plus groupId, so every elixir in one group shares
    /// artwork, and only the middle layer's colour varies per elixir id. The badge stays hidden
    /// while the slot is animated in.
    /// </summary>
    public void Init (ElixirData elixirData,bool isAnimated)
    {
        this.elixirData = elixirData;

        elixirBg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
        elixirBF.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
        elixirBgMiddle.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
        elixirBgMiddle.color = Util.GetElixirColor(elixirData.id);
        shadow.spriteName = StringsConstants.elixir_shadow_name + elixirData.groupId;

        if (isAnimated) {
            bgCount.gameObject.SetActive(false);
        } else {
            bgCount.gameObject.SetActive(true);
        }
    }

    public void SetBgToRed ()
    {

    }

    /// <summary>
    /// Scans the user's elixir list in order and returns the count of the first entry whose id
    /// matches, or 0 when the id is absent or the list is empty.
    /// </summary>
    public int GetElixirCount (int elixirId)
    {
        int elixirCount = 0;
        for (int i=0; i<DataManager.GetInstanse().userData.elixirDataList.Count; i++) {
            
            if (DataManager.GetInstanse ().userData.elixirDataList [i].id == elixirId) {
                elixirCount = DataManager.GetInstanse ().userData.elixirDataList [i].count;
                break;
            }
        }
        return elixirCount;
    }

    public void OnElixirComplete()
    {
        Destroy(gameObject);
    }


    /// <summary>
    /// Reaching exactly the per-elixir maximum switches to a red badge with white text; any other
    /// amount restores a white badge with brown text.
    /// </summary>
    public void UpdateCount(bool isCountUp, int selectedCount)
    {
        if (this.cnt < ElixirCraftDialog.maxCountPerElixir) {
            count.text = selectedCount.ToString ();
        }
        if (selectedCount == ElixirCraftDialog.maxCountPerElixir) {
            bgCount.color = bgRedColor;
            count.color = bgWhiteColor;
        } else {
            bgCount.color = bgWhiteColor;
            count.color = bgBrownColor;
        }
    }

    private void Update()
    {
    }

}
