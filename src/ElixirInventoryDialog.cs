/*
 * Shows the player's elixir inventory in a grid in one of two modes, chosen by setting isInfo
 * before Show. The info mode hides the breed button and turns off the item colliders. The
 * selection mode lets items be tapped, and its breed button calls the breed lab. Show turns on a
 * "no elixirs" label when the list is empty and otherwise rebuilds the grid from user data. The
 * first build sorts the user's elixir list in place by groupOrder, then weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using data;
using system.datacontract;

public class ElixirInventoryDialog : Dialog
{
    public GameObject gridView;
    UIGrid uiGrid;
    public UIPanel elixirScrollView;
    public GameObject elixirPrefab;
	public List<ElixirData> userElixirs;
	IList<GameObject> elixirItems = new List<GameObject> ();
	private ElixirPrefabScript curItem;
	public UIButton breedBtn;
	private GameScene gameScene;
	/// <summary>
	/// Set by the caller before Show to choose between the read-only list and selection mode.
	/// </summary>
	public bool isInfo = false;
	public UILabel title;
	public UILabel infoLabel;
	private static readonly string myElixirsText = "MY ELIXIRS";
	private static readonly string selectElixirsText = "Select Elixir to apply";

	public UILabel noElxiirs;

	/// <summary>
	/// Makes the sort happen only on the first build of this dialog instance; because Sort reorders
	/// the shared list itself, later builds keep that order.
	/// </summary>
	private bool flagSort = true;

	void Start()
	{
	}

	void Update()
	{
	}
	ElixirComparator elixirComparator = new ElixirComparator();

	public void CreateElixitItems(){
		// This is a reference to the user data list, not a copy, so the sort below reorders the
		// player's data itself.
		userElixirs = DataManager.GetInstanse().userData.elixirDataList;
		if (flagSort) {
			flagSort = false;
			userElixirs.Sort (elixirComparator);
		}
		uiGrid = gridView.GetComponent<UIGrid>();
		while (gridView.transform.childCount > 0) {
			NGUITools.Destroy(gridView.transform.GetChild(0).gameObject);
		}
		elixirItems.Clear ();
		// elixirItems and userElixirs share indices, so item i shows elixir i.
		for (int i = 0; i < userElixirs.Count; i++) {
			elixirItems.Add (NGUITools.AddChild(gridView, elixirPrefab));
			curItem = elixirItems[i].GetComponent<ElixirPrefabScript> ();
			curItem.Init (userElixirs[i]);
		}
		uiGrid.Reposition ();
	}

	public override void Show(){
		base.Show ();

		gameScene = Camera.main.GetComponent<GameScene>();

		// With no elixirs, only the empty-state label is shown and the grid is not rebuilt.
		if(DataManager.GetInstanse().userData.elixirDataList.Count == 0) {
			noElxiirs.gameObject.SetActive (true);
		}else{
			noElxiirs.gameObject.SetActive (false);

			CreateElixitItems();
		}

		// The handler checks the gameScene captured in Show before asking the breed lab to breed.
		EventDelegate.Add (breedBtn.GetComponent<UIButton> ().onClick, () => {

			if (gameScene != null) {
				gameScene.breedLabScript.Breed ();
			}

		});

		infoLabel.gameObject.SetActive (false);

		if (isInfo) {
			breedBtn.gameObject.SetActive (false);
			DisableGridItemsColliders ();
			title.text = myElixirsText;
		} else {
			breedBtn.gameObject.SetActive (true);
			EnableGridItemsColliders ();
			title.text = selectElixirsText;
		
			// The hint label shows only from level 4 through the config's craft unlock level,
			// inclusive; if that level is 6, it shows on levels 4, 5 and 6.
			if (DataManager.GetInstanse ().userData.level >= 4
			    && DataManager.GetInstanse ().userData.level <= DataManager.GetInstanse ().userData.configData.elixirCraftUnlockLevel) {
				infoLabel.gameObject.SetActive (true);
			} else {
				infoLabel.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Every grid item must carry an ElixirPrefabScript and a Collider for this and
	/// EnableGridItemsColliders to work.
	/// </summary>
	public void DisableGridItemsColliders(){
		for(int i=0; i<elixirItems.Count; i++){
			elixirItems [i].GetComponent<ElixirPrefabScript> ().GetComponent<Collider> ().enabled = false;
		}
	}

	public void EnableGridItemsColliders(){
		for(int i=0; i<elixirItems.Count; i++){
			elixirItems [i].GetComponent<ElixirPrefabScript> ().GetComponent<Collider> ().enabled = true;
		}
	}

	public override void Hide(){
		base.Hide();
	}

	/// <summary>
	/// Orders by groupOrder, then by weight; equal ones compare as equal.
	/// </summary>
	public class ElixirComparator : IComparer<ElixirData>
	{
		public int Compare(ElixirData obj1, ElixirData obj2)
		{
			if (obj1.groupOrder > obj2.groupOrder)
				return 1;
			else if (obj1.groupOrder < obj2.groupOrder)
				return -1;
			else if (obj1.weight > obj2.weight)
				return 1;
			else if (obj1.weight < obj2.weight)
				return -1;
			return 0;
		}
	}
}
