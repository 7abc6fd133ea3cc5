/*
 * Picks, for a dialog name, the component on the size variant of that dialog that fits the current
 * screen. GetLayoutByName finds the dialog's root object by name. It then chooses among the root's
 * children named Small, Medium and Large by comparing Global.SCREEN_DIAGONAL with the tablet and
 * mini-tablet thresholds, and returns the T component on the chosen child. One shared instance is
 * made through GetInstance and dropped by ClearInstance.
 */
using UnityEngine;
using util;

namespace manager
{
	public class LayoutManager
	{
		/// <summary>
		/// Plain name strings, one per dialog or panel, in the form GetLayoutByName takes as
		/// layoutName.
		/// </summary>
		public static readonly string BIRD_DIALOG = "Bird Dialog";
		public static readonly string FRIENDS_BIRD_DIALOG = "Friend Bird Dialog";
		public static readonly string CAGES_DIALOG = "Cages Dialog";
		public static readonly string GOALS_DIALOG = "Goals Dialog";
		public static readonly string CAGES_SWITCH_PANEL = "Cages Switch Panel";
		public static readonly string ITEM_PROPERTIES = "Item Properties";
		public static readonly string RENAME_CONTAINER = "RenameContainer";
		public static readonly string CAGE_RENAME_CONTAINER = "CageRenameContainer";
		public static readonly string PROFILE_RENAME_CONTAINER = "ProfileRenameContainer";		
		public static readonly string ALL_CLEAN_DIALOG = "AllClean Dialog";
		public static readonly string BREED_COMPLETED_DIALOG = "BreedCompleted Dialog";
		public static readonly string SHOP_DIALOG = "Shop Dialog";
		public static readonly string GOAL_COMPLETE = "Reward Dialog";
		public static readonly string SCREEN_SHOT = "ScreenShot Dialog";
		public static readonly string ALERT_DIALOG = "Alert Dialog";
		public static readonly string LEVEL_UP_DIALOG = "LevelUp Dialog";
		public static readonly string TUTORIAL_DIALOG = "Tutorial Dialog";
		public static readonly string TUTORIAL_DIALOG_DYNAMIC = "Tutorial Dialog Dynamic";
		public static readonly string FRIENDS_DIALOG = "Friends Dialog";		
		public static readonly string BIRD_BUY_DIALOG = "Bird Buy Dialog";
		public static readonly string ITEM_BUY_DIALOG = "Item Buy Dialog";		
		public static readonly string GIFTS_LIST_DIALOG = "Gifts List Dialog";	
		public static readonly string GIFT_DIALOG = "Gift Dialog";
		public static readonly string CLAIMED_GIFT_DIALOG = "Claimed Gift Dialog";
		public static readonly string GIFT_CONTENT_DIALOG = "Gift Content Dialog";	
		public static readonly string EGG_DIALOG = "Egg Dialog";	
		public static readonly string BUY_COINS_DIALOG = "Coin Buy Dialog";
		public static readonly string BUY_FEATHERS_DIALOG = "Feather Buy Dialog";	
		public static readonly string PRODUCER_ITEM_DIALOG = "Producer Item Dialog";		
		public static readonly string SETTINGS_DIALOG = "Settings Dialog";
		public static readonly string HELP_DIALOG = "Help Dialog";
		public static readonly string BREED_LAB_DIALOG = "Breed Lab Dialog";
		public static readonly string ELIXIR_DIALOG = "Elixir Dialog";   
		public static readonly string CLAN_DIALOG = "Clan Dialog";
		public static readonly string CHAT_DIALOG = "Chat Dialog";
		public static readonly string CRAFT_INTRO_DIALOG = "Craft Intro Dialog";
		public static readonly string GIFT_CLAIM_DIALOG = "Gift Claim Dialog";
		public static readonly string EGG_TYPES_DIALOG = "Egg Types Dialog";
		public static readonly string ROULETTE_EGG_DIALOG = "Roulette Egg Dialog";
		public static readonly string BOOST_INFO_DIALOG = "Boost Info Dialog";
		public static readonly string SPECIAL_OFFER_DIALOG = "Special Offer Dialog";
		public static readonly string BIRD_LIST_DIALOG = "Bird List Dialog";
		public static readonly string ELIXIR_CRAFT_DIALOG = "Elixir Craft Dialog";
		public static readonly string ELIXIR_INVENTORY_DIALOG = "Elixir Inventory Dialog";
		public static readonly string ELIXIR_CLAIM_DIALOG = "Elixir Claim Dialog";
		public static readonly string NEWS_DIALOG = "News Dialog";
		public static readonly string ELIXIR_INFO_DIALOG = "Elixir Info Dialog";
		public static readonly string SUPPORT_DIALOG = "Support Dialog";
		public static readonly string RATE_DIALOG = "Rate Dialog";

		private static LayoutManager instance;
		private static GameScene gameScene;

		private LayoutManager ()
		{

		}

		/// <summary>
		/// The GameScene on the main camera is looked up until one is found, and is then kept.
		/// While none is found, each call builds a new instance in place of the old one, so callers
		/// get the same instance across calls only once the scene is present.
		/// </summary>
		public static LayoutManager GetInstance()
		{
			if (gameScene == null) {
				gameScene = Camera.main.GetComponent <GameScene>();
			}

			if (instance == null || gameScene == null) {
				instance = new LayoutManager ();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			instance = null;
		}

		/// <summary>
		/// Returns null when no object named layoutName is found; GameObject.Find only sees active
		/// objects, so an inactive dialog root also gives null. Every path that ends on Small needs
		/// that child to exist: without it Find returns null and reading .gameObject throws.
		/// </summary>
		public T GetLayoutByName<T>(string layoutName) where T : Component
		{
			GameObject layoutRoot = GameObject.Find(layoutName);
			if (layoutRoot == null) {
				return null;
			}

			// On the largest screens, Medium wins when both Medium and Small exist, else Large if
			// present, else Small. For example, a root with only Large and Small returns Large,
			// while one with Medium and Small returns Medium even if Large also exists.
			if (Global.SCREEN_DIAGONAL > Constants.TABLET_DIAGONAL) {
				if (layoutRoot.transform.Find("Medium") != null && layoutRoot.transform.Find("Small") != null) {
					return layoutRoot.transform.Find("Medium").gameObject.GetComponent<T>();
				}
				if (layoutRoot.transform.Find("Large") != null) {
					return layoutRoot.transform.Find("Large").gameObject.GetComponent<T>();
				}
				return layoutRoot.transform.Find("Small").gameObject.GetComponent<T>();
			} else if (Global.SCREEN_DIAGONAL > Constants.MINI_TABLET_DIAGONAL && Global.SCREEN_DIAGONAL < Constants.TABLET_DIAGONAL) {
				// Screens strictly between the two thresholds prefer Medium; Large is taken only
				// when Small also exists, otherwise Small.
				if (layoutRoot.transform.Find("Medium") != null) {
					return layoutRoot.transform.Find("Medium").gameObject.GetComponent<T>();
				}
				if (layoutRoot.transform.Find("Large") != null && layoutRoot.transform.Find("Small") != null) {
					return layoutRoot.transform.Find("Large").gameObject.GetComponent<T>();
				}
				return layoutRoot.transform.Find("Small").gameObject.GetComponent<T>();
			}
			// Smaller screens get Small, and so does a diagonal exactly equal to TABLET_DIAGONAL,
			// since both comparisons are strict.
			return layoutRoot.transform.Find("Small").gameObject.GetComponent<T>();
		}
	}
}
