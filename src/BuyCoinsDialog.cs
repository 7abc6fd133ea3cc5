/// <summary>
/// The coin packs (the config's coin_skus).
/// </summary>
public class BuyCoinsDialog : BuyPacksDialog
{
	protected override string[] Skus ()
	{
		return DataManager.GetInstanse ().userData.configData.coin_skus;
	}

	protected override ActionManager.Actions PackAction ()
	{
		return ActionManager.Actions.ACTION_GET_PURCHASED_COIN;
	}

	protected override string RewardKey ()
	{
		return "coin";
	}
}
