/// <summary>
/// The seastar packs (the config's feather_skus).
/// </summary>
public class BuyFeathersDialog : BuyPacksDialog
{
	protected override string[] Skus ()
	{
		return DataManager.GetInstanse ().userData.configData.feather_skus;
	}

	protected override ActionManager.Actions PackAction ()
	{
		return ActionManager.Actions.ACTION_GET_PURCHASAED_FEATHER;
	}

	protected override string RewardKey ()
	{
		return "feather";
	}
}
