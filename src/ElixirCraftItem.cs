/*
 * Drives one elixir slot in the crafting dialog. Init reads the player's owned count for the
 * elixir, paints its layered sprites with a hue from config, and shows that count. The up and down
 * buttons move selectedElixirCount between 0 and the lesser of the owned count and
 * ElixirCraftDialog.maxCountPerElixir, but only after the dialog's own CountUp or CountDown
 * accepts the change, so the dialog and the slot keep matching totals. The label shows owned minus
 * selected. Start finds the dialog through the main camera's GameScene, so the button handlers
 * depend on Start having run.
 */
using data;
using UnityEngine;
using util;

public class ElixirCraftItem : MonoBehaviour
{
	public UISprite bg;
	public UISprite bgMiddle;
	public UISprite bgOverlay;
	public UILabel count;
	public UIButton upCounterBtn;
	public UIButton downCounterBtn;

	public ElixirData elixirData { get; set; }
	private GameScene gameScene;
	private ElixirCraftDialog elixirCraftDialog;
	private int index;
	/// <summary>
	/// Number of this elixir currently chosen for crafting; CountUp and CountDown keep it between 0
	/// and elixirData.count.
	/// </summary>
	public int selectedElixirCount = 0;

	public GameObject centerPos;

	private void Start()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
		elixirCraftDialog = gameScene.elixirCraftDialog;

		// The down button starts disabled because nothing is selected yet.
		DisableDownCounterBtn ();
	}
	public void Init(ElixirData elixirData, int index) {
		this.index = index;
		this.elixirData = elixirData;
		// Writes the owned count from user data back into the passed ElixirData, so the limit
		// checks in CountUp compare against the player's stock.
		elixirData.count = GetElixirCount(this.elixirData.id);
		count.text = this.elixirData.count.ToString();
		ShowElixirLogImage (elixirData);
		// With none owned, both buttons are greyed out and the slot cannot be changed.
		if (this.elixirData.count == 0) {
			DisableDownCounterBtn ();
			DisableUpCounterBtn ();
		}
	}

	// Show Elixirs with log
	public void ShowElixirLogImage(ElixirData elixirData) {
		bg.gameObject.SetActive (true);
		bg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
		bgMiddle.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
		bgOverlay.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
		// The config hue is in degrees; dividing by 360 maps it into the 0–1 range that HSBColor
		// uses, so 120 becomes about 0.333, at full saturation and brightness.
		HSBColor color = new HSBColor(GetElixirHue(elixirData.id) / 360.0f, 1f, 1f, 1f);
		bgMiddle.color = color.ToColor();
	}
	/// <summary>
	/// Linear search of the config elixir list by id; it returns -1 when no entry matches.
	/// </summary>
	public int GetElixirHue(int elixirId) {
		for (int i = 0; i < DataManager.GetInstanse ().userData.configData.elixirDataList.Count; i++) {
			if (DataManager.GetInstanse ().userData.configData.elixirDataList[i].id == elixirId) {
				return DataManager.GetInstanse ().userData.configData.elixirDataList[i].hue;
			}
		}
		return -1;
	}

	/// <summary>
	/// Linear search of the player's elixir list; it returns 0 when the player has no entry for
	/// this id.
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

	public void CountUp(){
		if (selectedElixirCount < elixirData.count && selectedElixirCount < ElixirCraftDialog.maxCountPerElixir) {
			// The dialog decides first; if it refuses, neither the count, the buttons nor the
			// label on this slot change.
			if (elixirCraftDialog.CountUp (this)) {
				EnableDownCounterBtn ();
				selectedElixirCount++;
				// For example, with 3 owned and a cap of 5, the third press leaves 3 − 3 = 0 and
				// greys out the up button.
				if (selectedElixirCount == ElixirCraftDialog.maxCountPerElixir || (elixirData.count - selectedElixirCount) == 0) {
					DisableUpCounterBtn ();
				}
				count.text = (elixirData.count - selectedElixirCount).ToString ();
			}
		}
		// This check sits outside the guard, so the toast appears on the press that reaches the
		// cap and on every further press while the cap holds.
		if (selectedElixirCount == ElixirCraftDialog.maxCountPerElixir){
			Util.ShowToastMassage (string.Format (StringsConstants.current_selected_max_elixir, elixirData.name), Color.white, Constants.TOAST_TIME_LONG);
		}
	}

	public void CountDown(){
		if (selectedElixirCount > 0) {
			if (elixirCraftDialog.CountDown (this)) {
				EnableUpCounterBtn ();
				selectedElixirCount--;
				if (selectedElixirCount == 0) {
					DisableDownCounterBtn ();
				}
				count.text = (elixirData.count - selectedElixirCount).ToString ();
			}
		}
	}

	/// <summary>
	/// Disabling clears enabled before greying, and enabling sets white before re-enabling, so each
	/// button's colour and state change together.
	/// </summary>
	public void DisableDownCounterBtn(){
		downCounterBtn.enabled = false;
		downCounterBtn.defaultColor = Color.gray;
	}

	public void EnableDownCounterBtn(){
		downCounterBtn.defaultColor = Color.white;
		downCounterBtn.enabled = true;
	}

	public void DisableUpCounterBtn(){
		upCounterBtn.enabled = false;
		upCounterBtn.defaultColor = Color.gray;
	}

	public void EnableUpCounterBtn(){
		upCounterBtn.defaultColor = Color.white;
		upCounterBtn.enabled = true;
	}

	void Update () {
	}
}
