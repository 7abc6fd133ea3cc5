using System.Collections;
using UnityEngine;
using util;

/// <summary>
/// A store page of packs (BuyCoinsDialog, BuyFeathersDialog): one row for each of the config's SKUs,
/// telling what the pack gives (the config's reward for the pack's index). A row's buy goes to the
/// store through Purchaser, which grants the pack once the server has confirmed the payment.
/// </summary>
public abstract class BuyPacksDialog : Dialog
{
	public UIGrid packGrid;
	/// <summary>
	/// A row: its own button buys the pack, its "Amount" label tells what it gives.
	/// </summary>
	public GameObject packPrefab;
	public UIButton closeBtn;

	protected abstract string[] Skus ();

	/// <summary>
	/// The action that grants a bought pack; the config's reward for it is a list by pack index.
	/// </summary>
	protected abstract ActionManager.Actions PackAction ();

	/// <summary>
	/// The reward's key that the row shows ("coin" or "feather").
	/// </summary>
	protected abstract string RewardKey ();

	public override void Show ()
	{
		closeBtn.onClick.Clear ();
		EventDelegate.Add (closeBtn.onClick, Hide);
		CreatePacks ();
		base.Show ();
	}

	private void CreatePacks ()
	{
		while (packGrid.transform.childCount > 0) {
			NGUITools.Destroy (packGrid.transform.GetChild (0).gameObject);
		}
		string[] skus = Skus ();
		IDictionary rewards = DataManager.GetInstanse ().userData.configData.actionRewards;
		IList packRewards = rewards != null ? rewards [PackAction ().ToString ()] as IList : null;
		for (int i = 0; i < skus.Length; i++) {
			GameObject row = NGUITools.AddChild (packGrid.gameObject, packPrefab);
			if (packRewards != null && i < packRewards.Count) {
				row.transform.Find ("Amount").GetComponent<UILabel> ().text = Util.OptInt ((IDictionary)packRewards [i], RewardKey ()).ToString ();
			}
			int index = i;
			UIButton buy = row.GetComponent<UIButton> ();
			buy.onClick.Clear ();
			EventDelegate.Add (buy.onClick, () => BuyPack (index));
		}
		packGrid.Reposition ();
	}

	/// <summary>
	/// Starts the store's purchase of the pack; nothing is granted unless the store is paid.
	/// </summary>
	public void BuyPack (int index)
	{
		Purchaser.kProductIDNonConsumable = Skus () [index];
		Purchaser.GetInstance ().BuyNonConsumable ();
	}

	/// <summary>
	/// The shop turns its touches off while a pack page is open over it.
	/// </summary>
	public override void Hide ()
	{
		GameScene gameScene = Camera.main.GetComponent<GameScene> ();
		if (gameScene != null && gameScene.ShopDialogScript != null && gameScene.ShopDialogScript.IsOpen) {
			gameScene.ShopDialogScript.EnableShopTouches ();
		}
		base.Hide ();
	}
}
