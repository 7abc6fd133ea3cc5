/*
 * Lists one info row per elixir group. Start caches the config's craftedElixirByGroupId map. Each
 * Show clears the grid, creates an ElixirInfoItem for every group in ascending group-id order, and
 * repositions the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using data;
using UnityEngine;

public class ElixirInfoDialog : Dialog
{
	public GameObject elixirInfoPrefab;
	public GameObject elixirInfoGridView;
	private GameScene gameScene;
	public IList<ElixirInfoItem> elixirInfoList = new List<ElixirInfoItem>();
	ElixirComparator elixirComparator = new ElixirComparator();

	Dictionary<int, ElixirData> groupsList;

	private void Start()
	{
		// Show reads this map, so Show relies on Start having run first.
		groupsList = DataManager.GetInstanse().userData.configData.craftedElixirByGroupId;
	}

	public void CreateElixirInfoItem(ElixirData data)
	{
		try {
			GameObject itemGO = NGUITools.AddChildOriginalPosition(elixirInfoGridView, elixirInfoPrefab);
			ElixirInfoItem itemInfo = itemGO.GetComponent<ElixirInfoItem>();
			itemInfo.Init(data);
			elixirInfoList.Add(itemInfo);
		}catch(Exception e){
			Debug.Log(e.Message);
			Debug.Log(e.StackTrace);
			throw e;
		}
		elixirInfoGridView.GetComponent<UIGrid>().Reposition();
	}

	public void InitElixirInfoView(){
		ClearElixirInfoView();
		gameScene = Camera.main.GetComponent<GameScene>();
		CreateSelectedElixirList();
		elixirInfoGridView.GetComponent<UIGrid>().Reposition();
	}

	public void CreateSelectedElixirList(){
		// Dictionary key order is not guaranteed, so the keys are copied and sorted; keys {3, 1,
		// 2} yield items for groups 1, 2, 3.
		List<int> sortedGroups = groupsList.Keys.ToList ();
		sortedGroups.Sort ();

		// The loop runs from 1 through Count and indexes with i − 1, so it visits every key once.
		for (int i = 1; i <= sortedGroups.Count; i++) {
			ElixirData elixir = groupsList [sortedGroups [i - 1]];
			CreateElixirInfoItem (elixir);
		}
	}
		
	public override void Show(){
		base.Show ();
		InitElixirInfoView();		
	}

	public override void Hide(){
		base.Hide();
	}

	public void ClearElixirInfoView(){
		elixirInfoList.Clear ();
		// Removes children from the front one at a time until the grid is empty.
		while (elixirInfoGridView.transform.childCount > 0) {
			NGUITools.Destroy(elixirInfoGridView.transform.GetChild(0).gameObject);
		}
	}

	void Update () {
	}

	public class ElixirComparator : IComparer<ElixirData>
	{
		/// <summary>
		/// Orders elixirs by groupOrder, ascending.
		/// </summary>
		public int Compare(ElixirData obj1, ElixirData obj2)
		{
			if (obj1.groupOrder < obj2.groupOrder)
				return -1;
			else if (obj1.groupOrder > obj2.groupOrder)
				return 1;
			return 0;
		}
	}

}
