namespace manager {
	/// <summary>
	/// Singleton cleared with the other managers when the game restarts; nothing in the game asks it for
	/// anything else.
	/// </summary>
	public class AvailableFundsSpendingManager {

		private static AvailableFundsSpendingManager instance;

		public static AvailableFundsSpendingManager GetInstance () {
			if (instance == null) {
				instance = new AvailableFundsSpendingManager ();
			}
			return instance;
		}

		public static void ClearInstance () {
			instance = null;
		}
	}
}
