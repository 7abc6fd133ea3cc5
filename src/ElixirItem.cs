/*
 * Displays one elixir in a toggle-based picker. Init names the sprites after the elixir id and,
 * based on the player's owned count, shows either the normal art with a count badge or a disabled
 * version. OnElixirChange records the selected id from the UIToggle state. SelectElixir flips a
 * checked mark and reports that id and the elixir's color to the breed lab, sending -1 for
 * disabled items.
 */
using DG.Tweening;
using UnityEngine;
using data;
using util;

public class ElixirItem : MonoBehaviour
{
	public ElixirData elixirData { get; set; }

	public UISprite bg;
	public UISprite bgDisabled;
	public UISprite bgChecked;
	public UISprite bgCount;
	public UISprite bgLock;
	public UILabel count;

	private GameScene gameScene;

	private bool isChecked = false;
	private bool isDisabled = false;
	public ElixirData elixirLockedData { get; set; }
	public GameObject container;
	public GameObject defaultElixirPosition;
	public GameObject upElixirPosition;
	private int index;

	/// <summary>
	/// -1 means nothing is selected; OnElixirChange sets the elixir id here only while the toggle
	/// is on and the item is enabled.
	/// </summary>
	private int selectedElixirId = -1;
	private float delay = 0.03f;
	private float speed = 0.5f;

	void Start()
	{
		if (gameScene == null)
			gameScene = Camera.main.GetComponent<GameScene>();
	}

	void Update()
	{
	}

	public void Init(ElixirData elixirData, int index) {
		this.index = index;
		bgChecked.gameObject.SetActive (false);
		this.elixirData = elixirData;
		// Sprite names are "elixir" plus the id, so id 7 gives "elixir7"; the disabled art adds a
		// "disabled_" prefix.
		bg.spriteName = "elixir" + elixirData.id;
		GetComponent<UIButton> ().normalSprite = "elixir" + elixirData.id;
		// Negative and zero counts both disable the item; a negative count is shown as "0".
		if (GetElixirCount(elixirData.id) < 0) {
			isDisabled = true;
			bgDisabled.spriteName = "disabled_elixir" + elixirData.id;
			bgDisabled.gameObject.SetActive (true);
			bg.gameObject.SetActive (false);
			bgLock.gameObject.SetActive (false);
			count.text = "0";
		} else if (GetElixirCount(elixirData.id) == 0) {
			isDisabled = true;
			bgDisabled.spriteName = "disabled_elixir" + elixirData.id;
			bgDisabled.gameObject.SetActive (true);
			bg.gameObject.SetActive (false);
			bgLock.gameObject.SetActive (false);
			count.text = GetElixirCount(elixirData.id).ToString ();
		} else {
			isDisabled = false;
			count.text = GetElixirCount(elixirData.id).ToString();
			bgDisabled.gameObject.SetActive (false);
			bgLock.gameObject.SetActive (false);
			bg.gameObject.SetActive (true);
			bgCount.gameObject.SetActive (true);
		}
	}

	public void OnAnimFinished(){
		// Plays the container's position tween backwards to return it to its start.
		container.GetComponent<TweenPosition> ().PlayReverse ();
	}

	/// <summary>
	/// Returns the count of the first matching entry, or 0 when the player owns none of this
	/// elixir.
	/// </summary>
	public int GetElixirCount(int elixirId) {
		int count = 0;
		for (int i = 0; i < DataManager.GetInstanse().userData.elixirDataList.Count; i++) {
			if (DataManager.GetInstanse().userData.elixirDataList[i].id == elixirId) {
				count = DataManager.GetInstanse().userData.elixirDataList[i].count;
				break;
			}
		}
		return count;
	}

	public void SelectElixir(){
		if (!isDisabled) {
			if (!isChecked) {
				isChecked = true;
				bgChecked.gameObject.SetActive (true);
				// The color sent comes from the elixir id, whether the item is being checked or
				// unchecked.
				gameScene.breedLabScript.CheckElixirColor(selectedElixirId, util.Util.GetElixirColor (elixirData.id));
			} else {
				isChecked = false;
				bgChecked.gameObject.SetActive (false);
				gameScene.breedLabScript.CheckElixirColor(selectedElixirId, util.Util.GetElixirColor (elixirData.id));
			}
		} else if(isDisabled) {
			// A disabled item clears the selection and reports -1.
			selectedElixirId = -1;
			gameScene.breedLabScript.CheckElixirColor(selectedElixirId, util.Util.GetElixirColor (elixirData.id));
			return;
		}
	}

	public void OnElixirChange(){
		if (this.GetComponent<UIToggle> ().value == true) {
			if (isDisabled) {
				selectedElixirId = -1;
			} else {
				selectedElixirId = elixirData.id;
			}
		} else {
			selectedElixirId = -1;
		}
	}
}
