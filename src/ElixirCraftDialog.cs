/*
 * Runs an elixir crafting dialog: the player picks basic elixirs by weight, and the picks reshape
 * a fixed grid of fifteen reward cells in which a timer keeps highlighting a random cell. Each
 * pick adds the elixir's weight to a running sum and moves the progress bar by weight/limit. The
 * progress bar then rebuilds the reward grid, giving more cells to groups whose chance rises with
 * progress. Crafting is allowed once the picked weight reaches minWeight. It takes the picked
 * elixirs from the scene, reports them as JSON with the highlighted cell's group and the progress,
 * and then Reset clears the shared selection state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using data;
using UnityEngine;
using MiniJSON;
using UnityEngine.UI;
using DG.Tweening;
using reward;
using util;
using manager;
using scene.quest;
using scene.task.view.element.reward;
using scene;

public class ElixirCraftDialog : Dialog
{
    /// <summary>
    /// Smallest total weight of the picked elixirs that allows crafting; below it the craft button
    /// stays gray and the info label is shown.
    /// </summary>
    public static readonly int minWeight = 3;
    /// <summary>
    /// Multiplies each craftable elixir's weight when computing limit, the weight sum that maps to
    /// a full progress bar.
    /// </summary>
    public static readonly int maxCountPerElixir = 10;
    private static readonly string sliderFgGreen = "craftSliderFb";
    private static readonly string sliderFgRed = "craftSliderFgRed";
    private static readonly string craftNormalBtn = "spinBtn";
    private static readonly string craftPressedBtn = "spinBtnPressed";
    private static readonly string inventoryNormal = "elixirInventoryBtn";
    private static readonly string inventoryPressed = "elixirInventoryBtnPressed";
    private static readonly string activateInfoText = "Add more Elixirs to activate the button";
    private static readonly string defaultInfoText = "Add basic Elixirs to win RARE ones";

    public GameObject elixirGridView;
    public GameObject dynamicGridView;
    public GameObject addedElxirsGridView;

    public GameObject elxirPrefab;
    public GameObject craftingElixirPrefab;
    public GameObject selectedElixirPrefab;
    private UIGrid elixirUiGrid;
    private GameScene gameScene;
    public int limit;
    public int selectedElixirCount = 0;

    public UISlider elixirProgressBar;
    public UILabel curCount;
    public int currentCountSum;
    public UIButton craftButton;
    public UIButton inventoryBtn;
    public UIButton infoBtn;
    public UIButton closeBtn;

    public UISprite sliderFg;

    public IList<ElixirCraftItem> elixirItemList = new List<ElixirCraftItem>();
    public IList<AddedElixirPrefabScript> selectedElixirItemList = new List<AddedElixirPrefabScript>();
    private List<ElixirPriorty> elixirsPriorsList = new List<ElixirPriorty>();
    private IList<ElixirNewPrefab> dynamicElixirItemsList = new List<ElixirNewPrefab>();

    private List<ElixirData> elixirList = new List<ElixirData>();
    public IList<ElixirData> curCraftElixirDataList = new List<ElixirData>();
    public Dictionary<int, int> selectedElixirs = new Dictionary<int, int>();
    public IList<int> dynamicElixirsGroupIds = new List<int>();
    public IList<int> dynamicElixirsIds = new List<int>();
    /// <summary>
    /// Number of cells in the reward grid; InitCraftedExlixirView always fills exactly this many
    /// when at least one crafted group exists.
    /// </summary>
    private readonly int gridCount = 15;
    public ElixirPriorityComparator elixirPriorityComparator = new ElixirPriorityComparator();
    private ElixirNewPrefab selectedElixir;
    private util.Timer elixirSelectorTimer;

    /// <summary>
    /// AddElixir compares its craft counter against this value before incrementing it, so the
    /// selector timer is removed on the call where ten crafts have already been counted.
    /// </summary>
    private readonly int SELECT_ELIXIR_COUNT = 10;
    private int selectElixirCount = 0;

    public Color disabledCraftColor;
    public Color activeCraftColor;

    public UILabel infoLabel;

    public UISprite infoBg;
    public UISprite craftbtnBg;

    public GameObject infoLabelPosition;

    public UISprite leftContainerHighlight;
    public UISprite buttonContainerHighlight;

    /// <summary>
    /// Progress bar value scaled to 0–100, computed in AddElixir and passed to the scene with the
    /// craft.
    /// </summary>
    private float progressBarVal;

    /// <summary>
    /// Orders elixirs by ascending weight; equal weights compare as 0, and List.Sort is unstable,
    /// so their relative order is not kept.
    /// </summary>
    public class ElixirPriorityComparator : IComparer<ElixirData>
    {
        public int Compare(ElixirData obj1, ElixirData obj2)
        {
            if (obj1.weight < obj2.weight)
                return -1;

            if (obj1.weight > obj2.weight)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// One group's share of the prize grid: count is a fractional number of cells, groupId is the
    /// group key and ElixirId is the elixir it shows.
    /// </summary>
    public class ElixirPriorty
    {
        public float count;
        public int groupId;
        public int ElixirId;

        public ElixirPriorty(float count, int groupId, int ElixirId)
        {
            this.count = count;
            this.groupId = groupId;
            this.ElixirId = ElixirId;
        }
    }

    private void Start()
    {
    }

    private bool isInfoLabelMode = true;

    /// <summary>
    /// Rebuilds every view from the config list, wires the button handlers and starts the highlight
    /// timer; each call adds another handler to the same onClick lists.
    /// </summary>
    public override void Show()
    {
        base.Show();

        selectedElixirItemList.Clear();
        selectedElixirs.Clear();

        // Builds the counter grid first, because this call sorts the shared config list in place
        // and the selected-elixir grid below then uses that same order.
        InitElixirView(DataManager.GetInstanse().userData.configData.elixirDataList);
        InitSelectedElixirView(DataManager.GetInstanse().userData.configData.elixirDataList);
        craftButton.defaultColor = Color.gray;
        craftButton.enabled = false;
        // With true, every crafted group starts at its minimum probability before the grid is laid
        // out.
        InitCraftedExlixirView(true);
        EventDelegate.Add(craftButton.onClick, () =>
        {

            // Crafts only when the picked weight reaches the minimum; otherwise a toast is shown
            // and the selection is left as it is.
            if (GetCurElixirWeight() >= minWeight)
            {
                // AddElixir must run before Reset, since Reset clears selectedElixirs and
                // curCraftElixirDataList, which AddElixir removes and serializes; AddElixir
                // re-enables the buttons and DisableButtonsClick then turns them off again.
                AddElixir();
                Reset();
                DisableButtonsClick();

                if (!PreferenceManager.getInstance().IsCraftBetTutorialPassed())
                {
                    DeAnimateButtonContainerHighlight();
                    PreferenceManager.getInstance().SetCraftBetTutorialPassed(true);
                }
            }
            else
            {
                Util.ShowToastMassage(StringsConstants.HAVE_NOT_ENOUGH_WEIGHT, Color.white, Constants.TOAST_TIME);
            }
        });

        // Opens the inventory in info mode; the inventory dialog is reached through the cached
        // gameScene set during InitElixirView.
        EventDelegate.Add(inventoryBtn.onClick, () =>
        {
            gameScene.elixirInventoryDialog.isInfo = true;
            gameScene.ShowElixirInventory();
        });
        sliderFg.spriteName = sliderFgRed;

        infoBg.gameObject.SetActive(true);
        craftButton.gameObject.SetActive(false);
        // The craft button starts hidden with its scale tween rewound; it only appears after the
        // info panel tween finishes in InitInfoLabelView mode off.
        craftbtnBg.GetComponent<TweenScale>().ResetToBeginning();

        // Puts the info panel back at its anchor, undoing any earlier TweenPosition move.
        infoBg.transform.position = infoLabelPosition.transform.position;

        // Must follow InitCraftedExlixirView, because each timer tick picks a random entry from
        // the reward grid it fills.
        InitElixirByProbability();
        infoLabel.text = defaultInfoText;

        EnableButtonsClick();

        if (!PreferenceManager.getInstance().IsCraftCounterTutorialPassed())
        {
            AnimateLeftContainerHighlight();
        }
        else
        {
            DeAnimateLeftContainerHighlight();
        }

        buttonContainerHighlight.gameObject.SetActive(false);
        progressBarVal = 0;
    }

    public void AnimateLeftContainerHighlight()
    {
        leftContainerHighlight.gameObject.SetActive(true);
        leftContainerHighlight.GetComponent<TweenScale>().enabled = true;
    }

    public void DeAnimateLeftContainerHighlight()
    {
        leftContainerHighlight.GetComponent<TweenScale>().enabled = false;
        leftContainerHighlight.gameObject.SetActive(false);
    }

    public void AnimateButtonContainerHighlight()
    {
        buttonContainerHighlight.gameObject.SetActive(true);
        buttonContainerHighlight.GetComponent<TweenScale>().enabled = true;
    }

    public void DeAnimateButtonContainerHighlight()
    {
        buttonContainerHighlight.GetComponent<TweenScale>().enabled = false;
        buttonContainerHighlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears every selection collection, the counters and the progress bar, and stops the
    /// highlight timer; Hide and a successful craft both call it.
    /// </summary>
    public void Reset()
    {
        curCraftElixirDataList.Clear();
        selectedElixirs.Clear();
        dynamicElixirsGroupIds.Clear();
        dynamicElixirsIds.Clear();
        curCount.text = "0";
        currentCountSum = 0;
        selectedElixirCount = 0;
        elixirProgressBar.value = 0;
        if (elixirSelectorTimer != null)
            gameScene.RemoveUpdateable(elixirSelectorTimer);
    }

    /// <summary>
    /// Recomputes the picked weight from curCraftElixirDataList, for example weights 1, 1 and 2 sum
    /// to 4, which passes minWeight.
    /// </summary>
    public int GetCurElixirWeight()
    {
        int curWeight = 0;

        for (int i = 0; i < curCraftElixirDataList.Count; i++)
        {
            curWeight += curCraftElixirDataList[i].weight;
        }
        return curWeight;
    }


    /// <summary>
    /// Instantiates one counter row under the elixir grid; index is the position in the sorted
    /// config list, counting non-craft entries too.
    /// </summary>
    public void CreateElixirCraftItem(ElixirData data, int index)
    {
        try
        {
            ElixirCraftItem item = NGUITools.AddChildOriginalPosition(elixirGridView, elxirPrefab).GetComponent<ElixirCraftItem>();
            item.Init(data, index);
            elixirItemList.Add(item);
        }
        catch
        (Exception ex)
        {
            Debug.Log(ex.Message);
            Debug.Log(ex.StackTrace);
            throw ex;
        }

        elixirUiGrid.Reposition();
    }

    /// <summary>
    /// Sets up the counter grid and computes limit; for craftable weights 1, 2 and 3 the limit is
    /// (1+2+3)*10 = 60.
    /// </summary>
    public void InitElixirView(IList<ElixirData> listData)
    {
        ClearElixirView();

        gameScene = Camera.main.GetComponent<GameScene>();
        elixirUiGrid = elixirGridView.GetComponent<UIGrid>();

        // The cast keeps the same list object, so the Sort below reorders the config data itself.
        elixirList = (List<ElixirData>)listData;
        elixirList.Sort(elixirPriorityComparator);
        CreateElixirList();

        // limit is built from the rows actually created, so only craftable elixirs count toward
        // the full bar.
        limit = 0;

        for (int i = 0; i < elixirItemList.Count; i++)
        {
            limit += elixirItemList[i].elixirData.weight * maxCountPerElixir;
        }

        elixirUiGrid.Reposition();
    }

    public void CreateElixirList()
    {
        for (int i = 0; i < elixirList.Count; i++)
        {
            if (elixirList[i].isCraft)
                CreateElixirCraftItem(elixirList[i], i);
        }
    }

    /// <summary>
    /// Instantiates one row in the picked-elixirs panel; these rows later serve as targets for the
    /// popup flight animations.
    /// </summary>
    public void CreateSelectedElixirCraftItem(ElixirData data, int index)
    {
        try
        {
            AddedElixirPrefabScript item = NGUITools.AddChildOriginalPosition(addedElxirsGridView, selectedElixirPrefab).GetComponent<AddedElixirPrefabScript>();
            item.Init(data, false);
            selectedElixirItemList.Add(item);
        }
        catch
        (Exception ex)
        {
            Debug.Log(ex.Message);
            Debug.Log(ex.StackTrace);
            throw ex;
        }

        addedElxirsGridView.GetComponent<UIGrid>().Reposition();
    }

    public void InitSelectedElixirView(IList<ElixirData> listData)
    {
        ClearSelectedElixirView();

        gameScene = Camera.main.GetComponent<GameScene>();

        // Reassigns the same config list, which InitElixirView has already sorted, so rows line up
        // with the counter grid.
        elixirList = (List<ElixirData>)listData;
        CreateSelectedElixirList();

        addedElxirsGridView.GetComponent<UIGrid>().Reposition();
    }

    public void CreateSelectedElixirList()
    {
        for (int i = 0; i < elixirList.Count; i++)
        {
            if (elixirList[i].isCraft)
                CreateSelectedElixirCraftItem(elixirList[i], i);
        }
    }

    /// <summary>
    /// Pushes the current per-id counts into each matching row; ids never picked are left
    /// untouched.
    /// </summary>
    public void UpdateSelectedElxiirView(bool isCountUp)
    {
        for (int i = 0; i < selectedElixirItemList.Count; i++)
        {
            if (selectedElixirs.ContainsKey(selectedElixirItemList[i].elixirData.id))
                selectedElixirItemList[i].UpdateCount(isCountUp, selectedElixirs[selectedElixirItemList[i].elixirData.id]);
        }
    }

    /// <summary>
    /// Destroys grid children one at a time from index 0 until none are left; the selection
    /// dictionary is cleared as well.
    /// </summary>
    public void ClearElixirView()
    {
        elixirItemList.Clear();
        selectedElixirs.Clear();

        while (elixirGridView.transform.childCount > 0)
        {
            NGUITools.Destroy(elixirGridView.transform.GetChild(0).gameObject);
        }
    }

    public void ClearSelectedElixirView()
    {
        selectedElixirs.Clear();
        selectedElixirItemList.Clear();

        while (addedElxirsGridView.transform.childCount > 0)
        {
            NGUITools.Destroy(addedElxirsGridView.transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Looks up the main camera's AudioSource on first use and reuses it afterwards.
    /// </summary>
    public void ClickSnd()
    {
        if (clickSoundSource == null)
        {
            clickSoundSource = Camera.main.GetComponent<AudioSource>();
        }

        SoundManager.getInstance().playSound("Click", clickSoundSource);
    }

    public void CraftSound()
    {
        if (clickSoundSource == null)
        {
            clickSoundSource = Camera.main.GetComponent<AudioSource>();
        }

        SoundManager.getInstance().playSound("countUp", clickSoundSource);
    }

    /// <summary>
    /// Resetting on hide also removes the highlight timer, so it stops ticking while the dialog is
    /// closed.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        Reset();
    }

    /// <summary>
    /// Adds one unit of the item's elixir and returns whether it was accepted; it is refused once
    /// the weight sum reaches limit.
    /// </summary>
    public bool CountUp(ElixirCraftItem craftItem)
    {
        ClickSnd();
        if (currentCountSum >= 0 && currentCountSum < limit)
        {
            curCraftElixirDataList.Add(craftItem.elixirData);

            // Crossing the minimum switches to craft mode: white active button, green slider and
            // the info panel tween that later reveals the craft button.
            if (GetCurElixirWeight() >= minWeight)
            {
                isInfoLabelMode = false;
                craftButton.defaultColor = Color.white;
                craftbtnBg.GetComponent<TweenScale>().enabled = true;
                craftButton.enabled = true;
                sliderFg.spriteName = sliderFgGreen;
                EnableCraftButton();

                // Tutorial step: the counter hint ends and the craft-button hint starts; the next
                // check also re-shows that hint while the craft tutorial is unfinished.
                if (!PreferenceManager.getInstance().IsCraftCounterTutorialPassed())
                {
                    DeAnimateLeftContainerHighlight();
                    PreferenceManager.getInstance().SetCraftCounterTutorialPassed(true);
                    AnimateButtonContainerHighlight();
                }

                if (PreferenceManager.getInstance().IsCraftCounterTutorialPassed() && !PreferenceManager.getInstance().IsCraftBetTutorialPassed())
                {
                    AnimateButtonContainerHighlight();
                }
            }

            // Counts picks per elixir id; this dictionary is what AddElixir removes from the scene
            // and serializes.
            if (selectedElixirs.ContainsKey(craftItem.elixirData.id))
                selectedElixirs[craftItem.elixirData.id]++;
            else
                selectedElixirs.Add(craftItem.elixirData.id, 1);

            currentCountSum += craftItem.elixirData.weight;
            // Moves the bar by weight/limit, for example weight 3 with limit 60 adds 0.05, and
            // then rebuilds the reward grid.
            SetProgress(true, craftItem.elixirData.weight);

            curCount.text = currentCountSum.ToString();
            UpdateSelectedElxiirView(true);

            InitInfoLabelView();

            // The popup starts from the counter row's centerPos and flies to the matching picked
            // row.
            CountUpAnimation(craftItem.elixirData, GetElixirCraftItemObj(craftItem.elixirData));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the activation hint only while the sum is between 1 and minWeight−1, for example 2; at
    /// 0, or at 3 and above, the default text returns.
    /// </summary>
    public void InitInfoLabelView()
    {
        if (currentCountSum < minWeight && currentCountSum > 0)
        {
            infoLabel.text = activateInfoText;
        }
        else
        {
            infoLabel.text = defaultInfoText;
        }
    }

    /// <summary>
    /// Returns the centerPos of the last row whose elixir id matches, or null when no row has that
    /// id.
    /// </summary>
    public GameObject GetElixirCraftItemObj(ElixirData data)
    {
        GameObject destPositionObj = null;
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            if (elixirItemList[i].elixirData.id == data.id)
            {
                destPositionObj = elixirItemList[i].centerPos;
            }
        }

        return destPositionObj;
    }

    /// <summary>
    /// Plays the info panel move forward; InfoLabelAnimOnFinish then reveals the craft button when
    /// the dialog is not in info mode.
    /// </summary>
    public void EnableCraftButton()
    {
        infoBg.GetComponent<TweenPosition>().PlayForward();
    }

    public void InfoLabelAnimOnFinish()
    {
        if (!isInfoLabelMode)
        {
            craftButton.gameObject.SetActive(true);
            craftbtnBg.GetComponent<TweenScale>().PlayForward();
        }
    }

    /// <summary>
    /// Reverses both tweens, scaling the craft button background down and moving the info panel
    /// back after a 0.1 delay.
    /// </summary>
    public void EnableInfoLabelButton()
    {
        craftbtnBg.GetComponent<TweenScale>().PlayReverse();
        infoBg.GetComponent<TweenPosition>().delay = 0.1f;
        infoBg.GetComponent<TweenPosition>().PlayReverse();
    }

    public void craftBtnBgAnimOnFinish()
    {
    }

    public void ResetAnim()
    {
    }

    /// <summary>
    /// Removes one unit of the item's elixir and returns whether it was removed; it is refused when
    /// nothing has been picked.
    /// </summary>
    public bool CountDown(ElixirCraftItem craftItem)
    {
        ClickSnd();
        if (currentCountSum > 0 && selectedElixirCount <= limit)
        {
            // List.Remove drops the first entry equal to this ElixirData, so one unit of that
            // elixir is taken out.
            curCraftElixirDataList.Remove(craftItem.elixirData);

            // Falling below the minimum restores info mode: disabled gray button, red slider, info
            // panel back and the craft hint hidden.
            if (GetCurElixirWeight() < minWeight)
            {
                isInfoLabelMode = true;
                craftButton.enabled = false;
                craftButton.defaultColor = Color.gray;
                sliderFg.spriteName = sliderFgRed;
                EnableInfoLabelButton();

                buttonContainerHighlight.gameObject.SetActive(false);
            }

            // The count is decremented but the key is kept, so an elixir taken back to zero stays
            // in the dictionary with value 0 until Reset.
            if (selectedElixirs.ContainsKey(craftItem.elixirData.id))
                selectedElixirs[craftItem.elixirData.id]--;

            currentCountSum -= craftItem.elixirData.weight;
            SetProgress(false, craftItem.elixirData.weight);

            curCount.text = currentCountSum.ToString();

            UpdateSelectedElxiirView(false);

            CountDownAnimation(craftItem.elixirData, GetElixirCraftItemObj(craftItem.elixirData));

            InitInfoLabelView();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shifts the bar by the weight's share of limit; the reward grid is recomputed on every change
    /// in either direction.
    /// </summary>
    public void SetProgress(bool isAdd, int weight)
    {
        if (isAdd)
            elixirProgressBar.value += (float)weight / limit;
        else
            elixirProgressBar.value -= (float)weight / limit;

        InitCraftedExlixirView(false);
    }

    /// <summary>
    /// Recomputes each crafted group's probability from the bar and lays out gridCount cells in
    /// proportion, animating the cells whose group changed since the last layout.
    /// </summary>
    public void InitCraftedExlixirView(bool firstShow)
    {
        while (dynamicGridView.transform.childCount > 0)
        {
            NGUITools.Destroy(dynamicGridView.transform.GetChild(0).gameObject);
        }

        dynamicElixirItemsList.Clear();
        // Keeps a copy of the previous layout's group ids so that changed positions can be found
        // after the rebuild.
        List<int> lastIdsList = new List<int>(dynamicElixirsGroupIds);
        List<int> changeElementList = new List<int>();
        dynamicElixirsGroupIds.Clear();

        dynamicElixirsIds.Clear();
        elixirsPriorsList.Clear();

        Dictionary<int, ElixirData> craftedElixirByGroupId = DataManager.GetInstanse().userData.configData.craftedElixirByGroupId;

        ElixirData elixirData;

        foreach (KeyValuePair<int, ElixirData> craftedElixir in craftedElixirByGroupId)
        {
            elixirData = craftedElixir.Value;
            // probabilityGroup is written on the shared config ElixirData, so when the bar is
            // exactly 0 it keeps whatever value it had before.
            if (firstShow)
                elixirData.probabilityGroup = elixirData.probabilityMin;

            if (elixirProgressBar.value != 0)
            {
                // Two-segment interpolation: with min 10, middle 30 and max 60, bar 0.25 gives
                // Lerp(10,30,0.5) = 20 and bar 0.75 gives Lerp(30,60,0.5) = 45; the int cast
                // truncates.
                if (elixirProgressBar.value >= 0.5)
                    elixirData.probabilityGroup = (int)Mathf.Lerp(elixirData.probabilityMiddle, elixirData.probabilityMax, (elixirProgressBar.value - 0.5f) * 2);
                else
                {
                    elixirData.probabilityGroup = (int)Mathf.Lerp(elixirData.probabilityMin, elixirData.probabilityMiddle, (elixirProgressBar.value) * 2);
                }
            }

            // Turns the percentage into a fractional cell count, for example 20% of 15 is 3.0 and
            // 45% is 6.75.
            elixirsPriorsList.Add(new ElixirPriorty(gridCount * elixirData.probabilityGroup / 100f, craftedElixir.Key, elixirData.id));
        }
        if (elixirsPriorsList.Count != 0)
        {
            int totalCount = 0, count = 0;
            ElixirNewPrefab itemObj;
            // Every group except the one enumerated last gets its truncated share; the last one
            // takes the remainder below.
            for (int i = 0; i < elixirsPriorsList.Count - 1; i++)
            {
                // A nonzero share under one cell still gets one cell, for example 5% gives 0.75,
                // which becomes 1.
                if (elixirsPriorsList[i].count != 0 && elixirsPriorsList[i].count < 1)
                {
                    count = 1;
                }
                else
                {
                    count = (int)elixirsPriorsList[i].count;
                }
                // Stops adding groups once the next one would reach gridCount, which keeps
                // totalCount under 15 so the last group always gets at least one cell.
                if (totalCount + count >= gridCount)
                    break;
                totalCount = totalCount + count;
                for (int j = 0; j < count; j++)
                {
                    dynamicElixirsGroupIds.Add(elixirsPriorsList[i].groupId);
                }
                for (int k = 0; k < count; k++)
                {
                    dynamicElixirsIds.Add(elixirsPriorsList[i].ElixirId);
                }
            }
            // The remainder goes to the last group, for example shares of 3 and 6 leave 15−9 = 6
            // cells.
            count = gridCount - totalCount;

            for (int j = 0; j < count; j++)
            {
                dynamicElixirsGroupIds.Add(elixirsPriorsList[elixirsPriorsList.Count - 1].groupId);
            }
            for (int k = 0; k < count; k++)
            {
                dynamicElixirsIds.Add(elixirsPriorsList[elixirsPriorsList.Count - 1].ElixirId);
            }

            // Compares positions one by one; on the first layout the old list is empty, so no cell
            // animates.
            for (int w = 0; w < lastIdsList.Count; w++)
            {
                if (lastIdsList[w] != dynamicElixirsGroupIds[w])
                {
                    changeElementList.Add(w);
                }
            }

            // Cells whose group changed start at zero scale and grow back through
            // AnimateElixirItem.
            for (int i = 0; i < dynamicElixirsGroupIds.Count; i++)
            {
                itemObj = NGUITools.AddChild(dynamicGridView, craftingElixirPrefab).GetComponent<ElixirNewPrefab>();
                itemObj.SetSprite(dynamicElixirsGroupIds[i], dynamicElixirsIds[i]);

                for (int j = 0; j < changeElementList.Count; j++)
                {
                    if (i == changeElementList[j])
                    {
                        itemObj.transform.localScale = Vector3.zero;
                        AnimateElixirItem(itemObj.gameObject);
                    }
                }

                dynamicElixirItemsList.Add(itemObj);
            }
        }
        dynamicGridView.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// iTween scales the cell to full size over 1.4 seconds.
    /// </summary>
    public void AnimateElixirItem(GameObject curItem)
    {
        iTween.ScaleTo(curItem, iTween.Hash("scale", Vector3.one, "time", 1.4f));
    }

    /// <summary>
    /// Each completion of the timer calls CraftElixir; registering it with the scene lets the
    /// scene's update loop drive it, and Reset or AddElixir removes it again.
    /// </summary>
    public void InitElixirByProbability()
    {
        elixirSelectorTimer = new util.Timer(0.3f, true, true);
        elixirSelectorTimer.completeTimerHandler += CraftElixir;
        gameScene.AddUpdateable(elixirSelectorTimer);
    }

    /// <summary>
    /// Moves the highlight: hides the previous cell's selector and shows the selector on a random
    /// cell (Random.Range excludes the upper bound), so the grid must not be empty.
    /// </summary>
    public void CraftElixir()
    {
        if (selectedElixir != null)
            selectedElixir.selector.gameObject.SetActive(false);

        ClickSnd();

        selectedElixir = dynamicElixirItemsList[UnityEngine.Random.Range(0, dynamicElixirItemsList.Count)];
        selectedElixir.selector.gameObject.SetActive(true);
    }

    /// <summary>
    /// Commits a craft: takes the picked elixirs out of the scene, then reports the picks, the
    /// highlighted cell's group and the progress percentage.
    /// </summary>
    public void AddElixir()
    {
        // Post-increment: the comparison uses the count before this craft, so the timer is removed
        // once ten crafts have already been counted.
        if (selectedElixirCount++ >= SELECT_ELIXIR_COUNT)
            gameScene.RemoveUpdateable(elixirSelectorTimer);

        foreach (KeyValuePair<int, int> elixirs in selectedElixirs)
        {
            gameScene.RemoveElixir(elixirs.Key, elixirs.Value);
        }

        // Serializes the id-to-count dictionary, including ids whose count dropped to zero.
        string elixirListJSON = Json.Serialize(selectedElixirs);
        // A bar at 0.4 is reported as 40.
        progressBarVal = elixirProgressBar.value * 100;
        gameScene.AddElixirCrafted(selectedElixir.groupId, elixirListJSON, progressBarVal);

        EnableButtonsClick();
    }

    /// <summary>
    /// Hides the grid cell that is currently highlighted and launches the claim bottle animation
    /// from it for the given elixir.
    /// </summary>
    public void FindElixirInGrid(ElixirData data)
    {
        for (int i = 0; i < dynamicElixirItemsList.Count; i++)
        {
            if (dynamicElixirItemsList[i].Equals(selectedElixir))
            {
                dynamicElixirItemsList[i].gameObject.SetActive(false);
                AnimateElixir(data.id, dynamicElixirItemsList[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Returns the last grid cell whose id matches, or null when none does.
    /// </summary>
    public GameObject GetObjInElixirGrid(int elixirId)
    {
        GameObject gridGameObj = null;
        for (int i = 0; i < dynamicElixirItemsList.Count; i++)
        {
            if (dynamicElixirItemsList[i].id == elixirId)
            {
                gridGameObj = dynamicElixirItemsList[i].gameObject;
            }

        }
        return gridGameObj;
    }

    /// <summary>
    /// Spawns a claim bottle at the grid cell and flies it toward the claim dialog; the animation
    /// runs only when that dialog exists.
    /// </summary>
    public void AnimateElixir(int elixirId, GameObject gridGameObj)
    {
        gameScene = Camera.main.GetComponent<GameScene>();

        Vector3 scale;
        GameObject claimBottleGameObj = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, Resources.Load("Prefabs/ClaimBottle") as GameObject);
        ClaimBottle claimBottleObj = claimBottleGameObj.GetComponent<ClaimBottle>();

        if (gameScene.elixirClaimDialog != null)
        {
            gameScene.elixirClaimDialog.curClaimBottle = claimBottleObj;

            claimBottleObj.Init(elixirId);
            // The dialog's x is divided by 10 before projecting through the UI camera and back
            // onto a plane to get the target point.
            float WorldPosX = gameScene.elixirClaimDialog.gameObject.transform.position.x / 10;
            float WorldPosY = gameScene.elixirClaimDialog.gameObject.transform.position.y;
            float WorldPosZ = gameScene.elixirClaimDialog.gameObject.transform.position.z;

            Vector2 MessageCenterPos = InputController.GetInstance().uiCamera.WorldToScreenPoint(new Vector3(WorldPosX, WorldPosY, WorldPosZ));
            MessageCenterPos = Util.GetWorldPositionOnPlane(MessageCenterPos, 0f);
            claimBottleGameObj.transform.position = gridGameObj.transform.position;

            scale = claimBottleGameObj.transform.localScale;
            // The bottle starts at half size; the scale tween later restores the size saved just
            // above.
            claimBottleGameObj.transform.localScale /= 2;
            Vector3 center = new Vector2(MessageCenterPos.x, MessageCenterPos.y + 1);
            Vector3 center1 = new Vector2(MessageCenterPos.x, MessageCenterPos.y);
            Hashtable h = new Hashtable();
            h.Add("oncomplete", "OnElixirComplete");
            h.Add("easetype", iTween.EaseType.easeOutSine);
            h.Add("onCompleteTarget", claimBottleGameObj);
            h.Add("time", 2f);
            h.Add("delay", .8f);
            // The move path drops from one unit above the target down onto it, starting after 0.8
            // seconds, which overlaps the end of the 0.7-second shake.
            h.Add("path", new Vector3[] { center, center1 });
            iTween.ShakePosition(claimBottleGameObj, new Vector3(.03f, .03f), 0.7f);
            iTween.ScaleTo(claimBottleGameObj, iTween.Hash("scale", scale, "time", 1, "delay", .7f, "oncomplete", "OnFirstTweenComplete"));
            iTween.MoveTo(claimBottleGameObj, h);

        }

    }



    /// <summary>
    /// Flies a popup copy of the elixir from the counter row (destPosObj) to the matching picked
    /// row over 0.5 seconds.
    /// </summary>
    public void CountUpAnimation(ElixirData data, GameObject destPosObj)
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        GameObject curElixirObj = null;

        GameObject curAddItem = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, Resources.Load("Prefabs/Popup Added Elixir Prefab") as GameObject);
        AddedElixirPrefabScript addedElixirPrefabScript = curAddItem.GetComponent<AddedElixirPrefabScript>();
        addedElixirPrefabScript.Init(data, true);

        for (int i = 0; i < selectedElixirItemList.Count; i++)
        {
            if (selectedElixirItemList[i].elixirData.id == data.id)
            {
                curElixirObj = selectedElixirItemList[i].gameObject;
            }
        }
        curAddItem.transform.position = destPosObj.transform.position;

        Hashtable h = new Hashtable();
        h.Add("oncomplete", "OnElixirComplete");
        h.Add("easetype", iTween.EaseType.easeOutSine);
        h.Add("onCompleteTarget", curAddItem);
        h.Add("time", 0.5f);
        h.Add("x", curElixirObj.transform.position.x);
        h.Add("y", curElixirObj.transform.position.y);
        iTween.MoveTo(curAddItem, h);
    }

    /// <summary>
    /// The reverse flight: the popup starts at the picked row's background and lands on the counter
    /// row (destPosObj).
    /// </summary>
    public void CountDownAnimation(ElixirData data, GameObject destPosObj)
    {
        gameScene = Camera.main.GetComponent<GameScene>();
        GameObject curElixirObj = null;

        GameObject curAddItem = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, Resources.Load("Prefabs/Popup Added Elixir Prefab") as GameObject);
        AddedElixirPrefabScript addedElixirPrefabScript = curAddItem.GetComponent<AddedElixirPrefabScript>();
        addedElixirPrefabScript.Init(data, true);

        for (int i = 0; i < selectedElixirItemList.Count; i++)
        {
            if (selectedElixirItemList[i].elixirData.id == data.id)
            {
                curElixirObj = selectedElixirItemList[i].elixirBg.gameObject;
            }
        }
        curAddItem.transform.position = curElixirObj.transform.position;

        Hashtable h = new Hashtable();
        h.Add("oncomplete", "OnElixirComplete");
        h.Add("easetype", iTween.EaseType.easeOutSine);
        h.Add("onCompleteTarget", curAddItem);
        h.Add("time", 0.5f);
        h.Add("x", destPosObj.transform.position.x);
        h.Add("y", destPosObj.transform.position.y);
        iTween.MoveTo(curAddItem, h);
    }

    /// <summary>
    /// Blocks clicks by turning off the BoxColliders that NGUI hit-tests, and shows pressed sprites
    /// on the craft and inventory buttons.
    /// </summary>
    public void DisableButtonsClick()
    {
        //craft button
        craftButton.GetComponent<BoxCollider>().enabled = false;
        craftButton.normalSprite = craftPressedBtn;

        //inventory button
        inventoryBtn.normalSprite = inventoryPressed;
        inventoryBtn.GetComponent<BoxCollider>().enabled = false;

        //more info button
        infoBtn.GetComponent<BoxCollider>().enabled = false;
        //close button
        closeBtn.GetComponent<BoxCollider>().enabled = false;
        //up and down counter buttons
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].upCounterBtn.GetComponent<BoxCollider>().enabled = false;
            elixirItemList[i].downCounterBtn.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Undoes DisableButtonsClick; Show calls it so a new session starts with every button
    /// clickable.
    /// </summary>
    public void EnableButtonsClick()
    {
        //craft button
        craftButton.GetComponent<BoxCollider>().enabled = true;
        craftButton.normalSprite = craftNormalBtn;

        //inventory button
        inventoryBtn.normalSprite = inventoryNormal;
        inventoryBtn.GetComponent<BoxCollider>().enabled = true;

        //more info button
        infoBtn.GetComponent<BoxCollider>().enabled = true;
        //close button
        closeBtn.GetComponent<BoxCollider>().enabled = true;
        //up and down counter buttons
        for (int i = 0; i < elixirItemList.Count; i++)
        {
            elixirItemList[i].upCounterBtn.GetComponent<BoxCollider>().enabled = true;
            elixirItemList[i].downCounterBtn.GetComponent<BoxCollider>().enabled = true;
        }
    }
}
