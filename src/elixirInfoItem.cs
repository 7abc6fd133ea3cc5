/*
 * Shows one elixir group with a main sprite, a colored frame and label, and a grid holding one
 * InfoElixirItem per crafted elixir in that group. Init stores the data, and the grid is cleared
 * and rebuilt on each call before the colors are applied. The grid's children and infoElixirsList
 * are kept in step by clearing both together.
 */
using UnityEngine;
using System.Collections.Generic;
using data;
using manager;
using System;

public class ElixirInfoItem : MonoBehaviour {
	static readonly string bgName = "questionElixir";
	public UISprite mainElixirImage;
	public GameObject elixirsGrid;
	public GameObject infoElixirItemPrefab;
	public UISprite whiteStrokeImage;
	private ElixirData data;
	/// <summary>
	/// Ordered Epic, Rare, Common, so indexes do not follow group ids.
	/// </summary>
	public static string[] ELIXIR_NAMES = new string[] {"Epic","Rare", "Common"};
	public Color commonColor;
	public Color rareColor;
	public Color epicColor;
	public UILabel name;

	public IList<InfoElixirItem> infoElixirsList = new List<InfoElixirItem> ();

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// The main sprite name is bgName plus the group id, for example "questionElixir1" for group 1.
	/// </summary>
	public void Init (ElixirData data) {
		this.data = data;
		mainElixirImage.spriteName = bgName + data.groupId;
		InitElixirInfoView ();
		SetStrokeBgColor (data.groupId);

	}
	public void SetStrokeBgColor (int groupId) {
		// Group 1 gets rare color with ELIXIR_NAMES[1], group 2 epic color with ELIXIR_NAMES[0];
		// any other group falls back to common.
		if (groupId == 1) {
			whiteStrokeImage.color = rareColor;
			name.color = rareColor;
			name.text = ELIXIR_NAMES[1];
		} else if (groupId == 2) {
			whiteStrokeImage.color = epicColor;
			name.color = epicColor;
			name.text = ELIXIR_NAMES[0];
		} else {
			whiteStrokeImage.color = commonColor;
			name.color = commonColor;
			name.text = ELIXIR_NAMES[2];
		}
	}

	/// <summary>
	/// Errors from creating or initializing the row are logged and then rethrown, so the grid is
	/// not repositioned on failure.
	/// </summary>
	public void CreateElixirInfoItem(data.ElixirData data)
	{
		try
		{
			InfoElixirItem elixirItem;
			elixirItem = NGUITools.AddChildOriginalPosition(elixirsGrid, infoElixirItemPrefab).GetComponent<InfoElixirItem>();
			elixirItem.Init(data.id);
			infoElixirsList.Add(elixirItem);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			throw e;
		}
		elixirsGrid.GetComponent<UIGrid>().Reposition();
	}

	public void InitElixirInfoView()
	{
		ClearElixirInfoView();
		CreateSelectedElixirList();
		elixirsGrid.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Builds a row only for crafted elixirs whose groupId equals the stored data's groupId,
	/// keeping their config order.
	/// </summary>
	public void CreateSelectedElixirList()
	{
		for (int i = 0; i < DataManager.GetInstanse().userData.configData.craftedElixirDataList.Count; i++)
		{
			if (DataManager.GetInstanse().userData.configData.craftedElixirDataList[i].groupId == this.data.groupId) {
				CreateElixirInfoItem(DataManager.GetInstanse().userData.configData.craftedElixirDataList[i]);
			}
		}
	}

	/// <summary>
	/// Relies on NGUITools.Destroy detaching each child at once, otherwise childCount would not
	/// drop and the loop would not end.
	/// </summary>
	public void ClearElixirInfoView()
	{
		infoElixirsList.Clear();
		while (elixirsGrid.transform.childCount > 0) {
			NGUITools.Destroy(elixirsGrid.transform.GetChild(0).gameObject);
		}
	}

	
	// Update is called once per frame
	void Update () {
		
	}
}
