/*
 * A claimable elixir reward popup. Start paints its three layered sprites from the elixir's group
 * id and tints the middle one with the elixir's color. ClaimElixir works once: it removes the
 * popup from GameScene's friend or user elixir list according to the view mode, starts the reward
 * count animation, then destroys the object.
 */
using system.datacontract;
using UnityEngine;
using data;
using system;
using util;

public class ElixirPopupPrefab : MonoBehaviour {
	public ElixirData elixirData;
    private GameScene gameScene;

    public bool isReady = false;
	public UISprite elixirColor;
	public UISprite elixirFg;
	public UISprite elixirBg;
	public UILabel label;

	private bool wasClaimed = false;

	void Start()
	{
		gameScene = Camera.main.GetComponent<GameScene>();
		elixirBg.spriteName = StringsConstants.elixir_bg_name + elixirData.groupId;
		elixirFg.spriteName = StringsConstants.elixir_fg_name + elixirData.groupId;
		elixirColor.spriteName = StringsConstants.elixir_color_name + elixirData.groupId;
		elixirColor.color = Util.GetElixirColor (elixirData.id);

    }
	public void ClaimElixir()
	{
		// Guards against a second claim before Destroy takes effect.
		if (wasClaimed) {
			return;
		}
		wasClaimed = true;
		if (Global.currentViewMode == Global.ViewMode.viewModeFriend) {
			gameScene.friendsElixirsList.Remove (gameObject);
		} else {
			gameScene.userElixirsList.Remove (gameObject);
		}
		AnimateCount ();
		Destroy(gameObject);
	}
	public void OnElixirComplete()
	{
		isReady = true;
	}
	public void AnimateCount(){
		// The reward animation starts at the popup's position and counts up
		// elixirData.addedElixirCount for this elixir id.
		Util.AnimateMoney(elixirData.addedElixirCount, gameScene, false, gameObject.transform.position, false, RewardType.ELIXIR_CLAIM_POPUP, elixirData.id);
	}
}
