namespace util {
	/// <summary>
	/// State shared by the whole game while it runs.
	/// </summary>
	public class Global {
		/// <summary>
		/// Whose tank is shown: the player's own, a friend's, or a stranger's while scouting.
		/// </summary>
		public enum ViewMode {
			viewModeUser,
			viewModeFriend,
			viewModeScout
		}

		public static ViewMode currentViewMode = ViewMode.viewModeUser;

		/// <summary>
		/// Screen diagonal in inches and the matching resource size ("small", "medium" or "large"),
		/// set by Util.ComputeSize.
		/// </summary>
		public static float SCREEN_DIAGONAL;
		public static string sizeString = "small";
		public static string animQualityString = "high";

		public static float pixelsToUnits = AdConstants.PIXEL_TO_UNIT;

		/// <summary>
		/// Base address of the current theme's downloads.
		/// </summary>
		public static string themeURL;

		/// <summary>
		/// Milliseconds since the Unix epoch when this play session began.
		/// </summary>
		public static long playStartTime;

		public static string deviceModel;
		public static string osVersion;
	}
}
