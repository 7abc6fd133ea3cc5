using System.Collections;
using UnityEngine;
using MiniJSON;
using data;
using item;
using manager;
using util;

/// <summary>
/// Singleton through which every player action changes coins, seastars (feathers) and experience,
/// raising the level by the config's leveling table. What changes here is counted for the next
/// sync_cage, which sends it to the server and then zeroes the counters.
/// </summary>
public class ActionManager
{
	public enum Actions
	{
		ACTION_ADD_COIN,
		ACTION_ADD_FEATHER,
		ACTION_FEED,
		ACTION_LOVE,
		ACTION_CAGE_CLEAN,
		ACTION_CHEST,
		ACTION_CLAIM_PEARL,
		ACTION_SELL_ITEM,
		ACTION_SELL_BIRD,
		ACTION_BUY_THEME,
		ACTION_BUY_OFFER,
		ACTION_INSTANT_GROW,
		ACTION_CLAIM_GOAL,
		ACTION_GET_PURCHASED_COIN,
		ACTION_GET_PURCHASAED_FEATHER,
		ACTION_GET_PURCHASED_OFFER_COIN,
		ACTION_GET_PURCHASED_OFFER_FEATHER
	}

	/// <summary>
	/// Goal type of reaching a level (GoalManager checks the level against the goal's Value).
	/// </summary>
	private const int GOAL_TYPE_LEVEL_UP = 9;

	private static ActionManager instance;

	// Counted since the last sync_cage: the changes of money, experience and seastars, and the
	// seastars spent on roulette spins, instant growing, breed speed-ups and egg hatching.
	public int sendingMoney;
	public long sendingExp;
	public int sendingFeather;
	public int rouletteSpin;
	public int instantGrowFeather;
	public int breedSpeedUpFeather;
	public int eggHatchFeather;

	public static ActionManager getInstanse ()
	{
		if (instance == null) {
			instance = new ActionManager ();
		}
		return instance;
	}

	/// <summary>
	/// Does the action with its data: an amount for the ADD, INSTANT_GROW and BUY_OFFER actions, the
	/// index of the bought pack for the purchases, the goal, the sold pet or item (or the object it
	/// stands for), the feeder refilled. The config's action_rewards may give an action a reward
	/// ({coin, feather, experience, goal}; a list by pack index for the purchases), with the goal type
	/// it advances. animate: the action was done on an object in the tank; the top bar shows the
	/// result at once.
	/// </summary>
	public void DoAction (Actions action, object data, bool animate = false)
	{
		IDictionary rewards = DataManager.GetInstanse ().userData.configData.actionRewards;
		object reward = rewards != null && rewards.Contains (action.ToString ()) ? rewards [action.ToString ()] : null;
		if (reward is IList) {
			reward = ((IList)reward) [(int)data];
		}
		if (reward != null) {
			AddReward ((IDictionary)reward, true);
			if (((IDictionary)reward).Contains ("goal")) {
				GoalManager.getInstance ().HandleGoal (Util.OptInt ((IDictionary)reward, "goal"));
			}
		}

		switch (action) {
		case Actions.ACTION_ADD_COIN:
			Add ((int)data, 0, 0, true);
			break;
		case Actions.ACTION_ADD_FEATHER:
			Add (0, (int)data, 0, true);
			break;
		case Actions.ACTION_INSTANT_GROW:
		case Actions.ACTION_BUY_OFFER:
			Add (0, -(int)data, 0, true);
			break;
		case Actions.ACTION_FEED:
			FeederItem feeder = data == null ? null : ((GameObject)data).GetComponent<FeederItem> ();
			if (feeder != null) {
				Add (-feeder.interactionMoney, 0, feeder.interactionExp, true);
			}
			break;
		case Actions.ACTION_SELL_ITEM:
			ItemData itemData = data is GameObject ? ((GameObject)data).GetComponent<ItemController> ().itemData : (ItemData)data;
			Add (itemData.sellPriceCoins, 0, 0, true);
			break;
		case Actions.ACTION_SELL_BIRD:
			Add (((BirdData)data).sellPriceCoins, ((BirdData)data).sellPriceFeather, 0, true);
			break;
		case Actions.ACTION_CLAIM_GOAL:
			AddReward ((IDictionary)Json.Deserialize (((GoalData)data).Reward), true);
			break;
		case Actions.ACTION_GET_PURCHASED_OFFER_COIN:
			Add (int.Parse (SpecialOfferManager.GetInstance ().currOfferData.rewardData.CoinAmount), 0, 0, true);
			break;
		case Actions.ACTION_GET_PURCHASED_OFFER_FEATHER:
			Add (0, int.Parse (SpecialOfferManager.GetInstance ().currOfferData.rewardData.FeatherAmount), 0, true);
			break;
		}
	}

	/// <summary>
	/// Adds a reward {coin, feather, experience}; send counts it for the next sync.
	/// </summary>
	public void AddReward (IDictionary reward, bool send)
	{
		Add (Util.OptInt (reward, "coin"), Util.OptInt (reward, "feather"), Util.OptLong (reward, "experience", 0), send);
	}

	private void Add (int coin, int feather, long exp, bool send)
	{
		UserData user = DataManager.GetInstanse ().userData;
		user.coin += coin;
		user.feather += feather;
		user.experience += exp;
		if (send) {
			sendingMoney += coin;
			sendingFeather += feather;
			sendingExp += exp;
		}

		int oldLevel = user.level;
		while (user.level < user.configData.leveling.Count - 1 && user.experience >= user.configData.leveling [user.level]) {
			user.level++;
		}

		GameScene gameScene = Camera.main == null ? null : Camera.main.GetComponent<GameScene> ();
		if (gameScene == null) {
			return;
		}
		gameScene.SetCoins (user.coin);
		gameScene.SetFeathers (user.feather);
		gameScene.setExp (user.experience, user.configData.leveling [user.level], user.configData.leveling [user.level - 1], user.level);
		if (user.level > oldLevel) {
			GoalManager.getInstance ().UpdateCurrentGoals ();
			GoalManager.getInstance ().HandleGoal (GOAL_TYPE_LEVEL_UP);
			gameScene.BlockButtonsByLevel ();
			gameScene.ShowElixirCraftButton ();
			DialogManager.GetInstance ().ShowLevelUpDialog (StringsConstants.levelUpTitle, StringsConstants.levelUpDesc,
				user.level.ToString (), StringsConstants.ok, DialogManager.GetInstance ().HideLevelUp);
		}
	}
}
