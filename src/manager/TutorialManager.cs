namespace manager
{
	/// <summary>
	/// The game's managers are dropped on a restart (GlobalScene.ClearManagers). The tutorial keeps
	/// no state of its own while the game runs: whether it was seen is a preference
	/// (PreferenceManager.IsTutorialPassed), and the tutorial dialogs show it.
	/// </summary>
	public class TutorialManager
	{
		private static TutorialManager instance;

		public static void ClearInstance ()
		{
			instance = null;
		}
	}
}
