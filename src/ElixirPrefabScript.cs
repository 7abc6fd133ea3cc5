/*
 * Renders one elixir card in the inventory grid. Init builds sprite names from the group id, tints
 * the middle layer with the elixir's color, and shows the count. It marks cards with zero or
 * negative counts as disabled and hooks the button click to OnElixirChange. Each frame, cards of
 * group 1 swing their tint's hue back and forth around its starting value. Selection state lives
 * in the card's UIToggle; OnElixirChange mirrors it into the checked sprite and writes the chosen
 * id, or -1, to the breed lab's selectedElixirID.
 */
using system.datacontract;
using System;
using DG.Tweening;
using UnityEngine;
using data;
using util;

public class ElixirPrefabScript : MonoBehaviour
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
	public UISprite elixirColor;
	public UISprite elixirColorDisabled;
	public UISprite elixirFg;
	public UIButton elixirBtn;
	public UILabel elixirName;
	public UISprite specialElixirImage;
	public UISprite shadow;
	/// <summary>
	/// Working color whose hue is animated; Init seeds it from the elixir's color.
	/// </summary>
	public HSBColor color;
	/// <summary>
	/// Hue step applied per frame; Init sets it to glowDif.
	/// </summary>
	public float dif;
	public static readonly float glowDif = 0.005f;
	/// <summary>
	/// Total width of the hue swing; the hue moves up to half of it above and below baseHue.
	/// </summary>
	public static readonly float glowRange = 0.1f;
	public float baseHue;
	/// <summary>
	/// Tracks the hue without wrapping, so the turn-around checks still work after color.h wraps
	/// past 0 or 1.
	/// </summary>
	private float curHue;
	private bool up;


	private int selectedElixirId = -1;
	private float delay = 0.03f;
	private float speed = 0.5f;

	/// <summary>
	/// These ids are the ones SetSpecialElixirImage swaps to a dedicated sprite instead of the
	/// background.
	/// </summary>
	private int lightningId = 20;
	private int fireId = 10;
	private int frozenId = 9;

	private static readonly string specialElixirName = "specialElixir-";

	void Start()
	{
		if (gameScene == null)
			gameScene = Camera.main.GetComponent<GameScene>();
	}

	void Update()
	{
		try {
			// Only group 1 cards glow; any exception is logged with Debug.LogException.
			if (elixirData.groupId == 1) {
					GlowMiddleSprite ();
			}
		} catch(Exception e) {
			Debug.LogException (e);
		}
	}

	public void Init(ElixirData elixirData) {
		elixirBtn = gameObject.GetComponent<UIButton> ();
		bgChecked.gameObject.SetActive (false);
		this.elixirData = elixirData;
		elixirName.text = Util.GetElixirNameById (elixirData.id);
		elixirBtn.normalSprite = StringsConstants.elixir_bg_name + elixirData.groupId;
		elixirColor.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
		shadow.spriteName = StringsConstants.elixir_shadow_name + elixirData.groupId;
		elixirFg.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
		Color elixirTint = Util.GetElixirColor (elixirData.id);
		elixirColor.color = elixirTint;
		elixirColorDisabled.color = elixirTint;
		// Negative and zero counts both disable the card; a negative count is shown as "0".
		if (GetElixirCount(elixirData.id) < 0) {
			isDisabled = true;
			bg.gameObject.SetActive (true);
			bgLock.gameObject.SetActive (false);
			count.text = "0";
		} else if (GetElixirCount(elixirData.id) == 0) {
			isDisabled = true;
			bg.gameObject.SetActive (true);
			bgLock.gameObject.SetActive (false);
			count.text = GetElixirCount(elixirData.id).ToString ();
		} else {
			isDisabled = false;
			count.text = GetElixirCount(elixirData.id).ToString();
			bgLock.gameObject.SetActive (false);
			bg.gameObject.SetActive (true);
			bgCount.gameObject.SetActive (true);
		}
		// Clicks go to OnElixirChange, which reads the toggle state.
		EventDelegate.Add (elixirBtn.onClick, ()=> {
            OnElixirChange();
		});

		// Replaces the tint set above with the same color passed through HSBColor, and starts the
		// glow from its hue, moving up.
		color = new HSBColor (Util.GetElixirColor (elixirData.id));
		elixirColor.color = color.ToColor ();
		baseHue = curHue = color.h;
		dif = glowDif;
		up = true;	
	}

	public void SetSpecialElixirImage(ElixirData elixirData){
		if (elixirData.id == frozenId || elixirData.id == lightningId || elixirData.id == fireId) {
			bg.gameObject.SetActive (false);
			specialElixirImage.gameObject.SetActive (true);
			// The sprite name is "specialElixir-" followed by the id.
			specialElixirImage.spriteName = specialElixirName + elixirData.id.ToString ();
		} else {
			bg.gameObject.SetActive (true);
			specialElixirImage.gameObject.SetActive (false);
		}
	}

	public void OnAnimFinished(){
		container.GetComponent<TweenPosition> ().PlayReverse ();
	}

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

	/// <summary>
	/// With baseHue 0.30, dif 0.005 and a range of 0.1, curHue climbs to about 0.35, turns, falls
	/// to about 0.25 and climbs again. With baseHue 0.98, color.h wraps from just above 1 to near 0
	/// while curHue keeps rising to about 1.03.
	/// </summary>
	public void AddHue() {
		if (up) {
			color.h += dif;
			curHue += dif;
			if (curHue >= baseHue + glowRange / 2) {
				up = false;
			}
			// Wrapping keeps color.h within 0–1.
			if (color.h > 1f)
				color.h -= 1;
		} else {
			color.h -= dif;
			curHue -= dif;
			if (curHue <= baseHue - glowRange / 2) {
				up = true;
			}
			if (color.h < 0f)
				color.h += 1;
		}
	}

	public void GlowMiddleSprite(){
		AddHue ();
		elixirColor.color = color.ToColor ();
	}

	public void SelectElixir(){
		if (!isDisabled) {
            // Unchecking only clears isChecked; OnElixirChange otherwise drives the visibility of
            // bgChecked.
            if (!isChecked) {
                isChecked = true;
                bgChecked.gameObject.SetActive (true);
            } else {
                isChecked = false;
            }
			gameScene.breedLabScript.CheckElixirColor(selectedElixirId, Util.GetElixirColor (elixirData.id));
		} else if(isDisabled) {
			selectedElixirId = -1;
			gameScene.breedLabScript.CheckElixirColor(selectedElixirId, Util.GetElixirColor (elixirData.id));
			return;
		}
    }


	public void OnElixirChange(){
		if (this.GetComponent<UIToggle> ().value == true) {
			if (isDisabled) {
				bgChecked.gameObject.SetActive (false);
				selectedElixirId = -1;
			} else {
				bgChecked.gameObject.SetActive (true);
				selectedElixirId = elixirData.id; 
			}
		} else {
			bgChecked.gameObject.SetActive (false);
			selectedElixirId = -1;
		}
		// Every toggle change overwrites the breed lab's selected id, so the most recently changed
		// card sets it, and -1 clears it.
		gameScene.breedLabScript.selectedElixirID = selectedElixirId;
	}
}
