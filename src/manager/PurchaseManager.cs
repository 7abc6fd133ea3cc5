namespace manager {
	/// <summary>
	/// Starts the store listener (Purchaser) for the game scene. Purchaser lives on an object kept across
	/// scenes, where Unity runs its Start and Update (Update initialises the store once the offers are
	/// read); the store keeps that one listener, so a restart hands the new scene to the same Purchaser,
	/// which runs the purchase replies on the scene's main thread.
	/// </summary>
	public class PurchaseManager {

		private static PurchaseManager instance;

		public static PurchaseManager GetInstance () {
			if (instance == null) {
				instance = new PurchaseManager ();
			}
			return instance;
		}

		public static void ClearInstance () {
			instance = null;
		}

		public void Init (GameScene scene) {
			Purchaser.GetInstance ().gameScene = scene;
		}
	}
}
