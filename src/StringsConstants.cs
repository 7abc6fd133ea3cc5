/*
 * Holds the game's user-facing texts as public static readonly string fields, grouped by the
 * screen or feature that shows them: restoring a save, selling, tanks, breeding, support, clubs
 * and chat, inventory, elixirs, gifts and loading messages. The fields are static, so code reads
 * them through the class name and needs no component instance or scene object. Entries that
 * contain {0} or {1} are composite-format templates and read correctly only after values are
 * substituted; the rest are complete as written. None of these values is reassigned in this class,
 * so the only state it holds is this fixed text.
 */
using UnityEngine;

/// <summary>
/// Inheriting from MonoBehaviour adds nothing the fields use, because static members belong to the
/// type and an attached component has no copy of its own. As static readonly fields rather than
/// const, they are read at run time and cannot appear in switch case labels or attribute arguments.
/// </summary>
public class StringsConstants : MonoBehaviour {


	public static readonly string restore = "Restore";
	public static readonly string newGame ="New Game";
	public static readonly string restoringMessage ="Restore Game";
	/// <summary>
	/// This description has no placeholder, so the game name inside it is fixed text and can only
	/// be changed by editing this value.
	/// </summary>
	public static readonly string restoreDesc ="Fish Adventure Seasons had been played on this device. Would you like to restore old progress?";
	public static readonly string changeCageSuccess ="Change tank success.";
	/// <summary>
	/// This is string.Empty, a zero-length string rather than null, so a check for null will not
	/// treat it as missing.
	/// </summary>
	public static readonly string empty = string.Empty;

	public static readonly string ok = "Ok";
	public static readonly string quit = "Quit";
	public static readonly string restart = "Restart";
	public static readonly string cancel = "Cancel";

	public static readonly string exitGameMessage = "Are you sure you want to exit?";
	/// <summary>
	/// The two placeholders are filled in argument order: string.Format(sellBirdMessage,
	/// "Goldfish", 50) yields "Are you sure You want to sell Goldfish for 50 coins?". If fewer
	/// arguments are passed than the highest index plus one, string.Format throws a
	/// FormatException.
	/// </summary>
	public static readonly string sellBirdMessage = "Are you sure You want to sell {0} for {1} coins?";
	public static readonly string sellItemMessage = "Are you sure You want to sell this item for {0} coins?";
	public static readonly string skipGoalMessage = "Are you sure You want to skip goal for {0} seastars?";

	public static readonly string support_dialog_title_str = "Customer Support";
	public static readonly string support_hint_str = "In a trouble? let we know and deal with it togather.";
	public static readonly string support_title_str = "Title";
	/// <summary>
	/// The limit quoted here is only displayed text, and nothing in this class enforces a length on
	/// the title.
	/// </summary>
	public static readonly string support_title_description_str = "(Max 48 char.)";
	public static readonly string support_email_str = "Your E-mail";
	public static readonly string support_email_description_str = "(In a format of aaa@bbb.com)";
	public static readonly string support_detail_str = "Detail";
	public static readonly string support_detail_description_str = "please specified date and time when issues happen, if haves pictures please upload to image hosting site and copy direct link to place with your massage.";
	public static readonly string support_submit_str = "Submit";

	public static readonly string buyCage = "Buy";
	public static readonly string notNow = "No, thanks";

	/// <summary>
	/// Each of these takes a single {0}. cantBuy expects a level and the others an amount, so
	/// needCoins with 200 reads "You need 200 coins.".
	/// </summary>
	public static readonly string newCageMessage = "Are you sure you want to buy tank with {0} coins?";
	public static readonly string cantBuy = "You can buy this tank when you're on level {0}.";
	public static readonly string needCoins = "You need {0} coins.";
	public static readonly string needFeathers = "You need {0} seastars";

	public static readonly string payFeather = "Are you sure to finish now for {0} seastars?";
	public static readonly string payCoin = "Are you sure you want to pay {0} coins?";


	public static readonly string friendsLimit = "You have reached friends limit";

	/// <summary>
	/// The "\n" inside these messages forces a line break at that point, and the spaces on either
	/// side of it stay in the output.
	/// </summary>
	public static readonly string breedCountLilitMore ="You have more then {0} fish in one tank, \n sell or switch to another tank some fish and try again.";
	public static readonly string birdCountLimitEqual ="You can't have more then {0} fish in one tank, \n sell or switch to another tank some fish and try again.";
	public static readonly string breeded = "Fish can't breed so often. Try later.";
	/// <summary>
	/// Two values fill this template, and their order sets the word order:
	/// string.Format(thereIsNoGenderBird, "male", "clownfish") gives "There is no adult male
	/// clownfish.".
	/// </summary>
	public static readonly string thereIsNoGenderBird ="There is no adult {0} {1}.";

	/// <summary>
	/// These three texts differ only in the action they name. Each states the minimum as fixed text
	/// with no placeholder, so formatting cannot change the count shown.
	/// </summary>
	public static readonly string stickCount = "Can't sell. There must be at least 1 sticks.";
	public static readonly string stickCountForSwitch = "Can't switch tank. There must be at least 1 sticks.";
	public static readonly string stickCountForInventory = "Can't move to inventory. There must be at least 1 sticks.";

	public static readonly string levelUpTitle = "Level Up!";
	public static readonly string levelUpDesc = "You reached a higher Level.";

	public static readonly string screenShot = "Nice Photo";

	public static readonly string hint = "Hint:";
	public static readonly string update = "Update";

	public static readonly string failure = "Failure";
	public static readonly string success = "Success";

	public static readonly string gameExists = "Another game exists";
	public static readonly string gameExistsDecs = "Another game already exists for this account. Choose which game you want to keep.";

	/// <summary>
	/// gameRestartBtnText, CLAN_LEVEL and FRIEND_LEVEL hold the same "Level {0}" template in
	/// separate fields, so editing one leaves the other two unchanged.
	/// </summary>
	public static readonly string gameRestartBtnText = "Level {0}";


	public static readonly string cleanCageDesc = "Good Job! This tank is shiny and clean now! The fish will enjoy this.";
	public static readonly string allCleanTitle = "ALL CLEAN";

	public static readonly string set = "SET";

	/// <summary>
	/// breedTitle and breedNote end with a trailing space, and that space carries into any text
	/// built from them.
	/// </summary>
	public static readonly string breedTitle = "Expecting Baby Egg! "; 
	public static readonly string breedNote = "Your fish: {0} and {1} are now expecting a new baby fish! "; 

	public static readonly string rewardNote = "You just completed {0} goal!";

	public static readonly string userRenameFailed="Name exists.Try another name.";
	public static readonly string userRenameSuccess="Rename success.";


	public static readonly string removeFriend = "Are you sure? Remove friend {0}?";

	public static readonly string cantDragInFriendsCage = "Now you are in friend's tank, can't\ndrag friend' items.";
	public static readonly string cantSeeBirdsFriendsCage = "Fish do not want to share their info with you.";



	/// <summary>
	/// Field names mix upper and lower case, but only the casing of the value shows on screen: FREE
	/// holds "Free" while USE holds "USE".
	/// </summary>
	public static readonly string CURRENT = "CURRENT";
	public static readonly string FREE = "Free";
	/// <summary>
	/// UNLOCKS_AT has no number and breaks the line before "Level", so the level has to be shown
	/// separately. UNLOCKS_AT_LEVEL puts it on one line through {0}, so 12 gives "Unlocks at Level
	/// 12".
	/// </summary>
	public static readonly string UNLOCKS_AT = "Unlocks at \n Level";
	public static readonly string UNLOCKS_AT_LEVEL = "Unlocks at Level {0}";
	public static readonly string UNLOCK = "UNLOCK";
	public static readonly string USE = "USE";
	public static readonly string CLUB_EXP = "Club Exp {0}";
	public static readonly string ADDED_CLUB_EXPS = "just added {0} club exps";

	public static readonly string NEW = "New";

	/// <summary>
	/// The field named BIRDS holds "FISH", so search by value rather than by name when tracing
	/// where an on-screen label comes from.
	/// </summary>
	public static readonly string BIRDS = "FISH";
	public static readonly string DECORATIONS = "Decorations";
	public static readonly string ACCESSORIES = "Accessories";
	public static readonly string THEME = "Themes";

	public static readonly string INVENTORY = "Inventory";
	public static readonly string JSON_ERROR = "Something went wrong. Please restart the game.";
	public static readonly string UNLOCK_GOOD = "Do you want to \nunlock by {0} seastars?";
	public static readonly string INSTANT_GROW = "Successfully grown";
	public static readonly string HATCH_SUCCESSFUL = "Successfully hatched";

	public static readonly string INSTANT_GROW_CONFIRM ="Are you sure you want to grow this fish for {0} seastars?";
	/// <summary>
	/// This text ends with "in " and has no placeholder, so any time shown after it has to be
	/// appended by concatenation rather than by formatting.
	/// </summary>
	public static readonly string cantPutGift = "You can put a gift\nagain in ";
	public static readonly string haveNoGifts = "Your friends have not yet put mystery gifts in your Gifts Area";
	public static readonly string friendsCageWarning = "Shop is not available in friend's tank";
	public static readonly string instantClaimGift = "Are you sure to pay {0} seastars to early claim your mystery gift ?";
	public static readonly string giftMessage = "Message from {0}";
	public static readonly string scoutMode = "You are now in scout mode";

	public static readonly string NO_NETWORK = "No network connection. Please connect to the internet and try again.";
	/// <summary>
	/// Unlike the entries around it, this value is a numeric identifier stored as a string rather
	/// than a sentence, so comparing it with a number needs a conversion first.
	/// </summary>
	public static readonly string GIFT_BOX_ID = "419";
	public static readonly string claimGift ="Congratulations!! You got {0} from your mystery gift.";
	public static readonly string claimGiftInventory = "You got {0} from your mystery gift.You don't have enough space in this tank. It has been placed in Inventory";

	public static readonly string HAVE_NOT_MONEY = "You have not enough money";

	public static readonly string HAVE_NOT_ENOUGH_WEIGHT= "Not enough elixir weight";
	public static readonly string HAVE_NOT_MONEY_FEEDER = "You don't have enough money to fill feeder";
	public static readonly string RATING_NOTE = "If you like Fish Adventure Seasons, please rate us";

	public static readonly string breed_elixir ="You have selected elixir. It will cost you {0} {1} to apply.";
	public static readonly string selectBirdsToBreed = "Please select fish to breed!";
	public static readonly string elixir_description = "Select elixir to add crazy effect.";
	public static readonly string current_selected_max_elixir = "Reached maximum number of {0} elixir";

	/// <summary>
	/// These four values are name prefixes that end in a hyphen and have no placeholder, so a full
	/// name exists only once a suffix is appended after the hyphen.
	/// </summary>
	public static readonly string elixir_bg_name = "dynamicElixirBg-";
	public static readonly string elixir_color_name = "elixir-middle-bg-";
	public static readonly string elixir_fg_name = "dynamicElixirFg-";
	public static readonly string elixir_shadow_name = "elixir-shadow-";


	public static readonly string MY_CLAN = "My Club";
	public static readonly string CLAN_TYPE="Club Type";
	public static readonly string CREATED_CLAN = "Club was successfully created";
	public static readonly string EDITED_CLAN = "Club successfully edited";
	public static readonly string CLAN = "Club";
	public static readonly string CHAT = "Chat";
	public static readonly string PLZ_INPUT_TXT = "Please type first letters of the Club you want to search";
	public static readonly string PLZ_INPIT_TXTY_SMALL_DEVICE = "Please type first letters of  the Club you want to search";
	public static readonly string EMPTY_CLAN_MESSAGE = "Join or create \n a Club \n and communicate\n with players  \n all over the world";
	public static readonly string CLAN_CHAT = "Chat";

	/// <summary>
	/// CL_NAME is a bare "{0}", so formatting it returns the argument's text unchanged: "Reef"
	/// stays "Reef".
	/// </summary>
	public static readonly string CL_NAME = "{0}";
	public static readonly string CLAN_LEVEL = "Level {0}";
	/// <summary>
	/// CLAN_IS_FULL and CLAN_BUILDING_IS_FULL hold identical text, as do CHAT and CLAN_CHAT, and
	/// JOIN and JOIN_CLAN. They remain independent fields that can be reworded separately.
	/// </summary>
	public static readonly string CLAN_IS_FULL = "Club is full";
	public static readonly string CLAN_BUILDING_IS_FULL = "Club is full";
	public static readonly string LOW_LEVEL = "You need to reach level {0} to join this Club"; 
	public static readonly string REQUIRED_INVITE_LEVEL = "To accept this invitation you need at least {0} level"; 
	public static readonly string DISPLAY_RESLTS = "Displaying search results for {0}";
	public static readonly string NO_RESULT = "No results for {0}";
	public static readonly string CANT_LEAVE_MESSAGE = "You can`t leave from your Club while there are other members";
	public static readonly string LEAVE_CLAN_TITLE = "Are you sure you want to leave your Club?";
	public static readonly string NO_CLAN_MESSAGE = "Club doesn't exist anymore";

	public static readonly string JOIN_CLAN_TITLE = "Are you sure you want to join this Club?";
	public static readonly string SEARCH_ROOM = "Search Club by name";
	public static readonly string CREATE_CLAN = "Create";
	public static readonly string JOIN_CLAN = "Join";
	public static readonly string LEAVE_CLAN = "Leave";
	public static readonly string SEARCH_CLAN = "Search";
	/// <summary>
	/// This value is a single asterisk with no words, so it only makes sense as a marker placed
	/// next to another label.
	/// </summary>
	public static readonly string REQUIRED_FIELD = "*";
	public static readonly string JOIN = "Join";
	public static readonly string EDIT = "Edit";
	public static readonly string LEAVE = "Leave";

	// Chat param
	public static readonly string PROMOTE_TO_ELDER = "Make Co-Owner";
	public static readonly string DEMOTE_TO_MEMBER = "Demote To Member";
	public static readonly string KICK_OUT = "Kick Out";
	public static readonly string CLAN_NAME="Club Name";
	public static readonly string CLAN_SYMBOL="Club Symbol";
	public static readonly string BROWSE = "Browse";
	public static readonly string CLAN_DESCRIPTION="Description";
	public static readonly string SEND_MESSAGE = "Send";
	public static readonly string AGO = "ago";
	public static readonly string CO_OWNER = "co-owner";
	public static readonly string JUST_NOW = "Just now ";
	/// <summary>
	/// The _BY variants start with a lowercase verb and leave out who acted, while the plain
	/// variants put the name first: WAS_PROMOTED with "Player1" gives "Player1 was promoted".
	/// </summary>
	public static readonly string WAS_PROMOTED_BY = "promoted {0}";
	public static readonly string WAS_PROMOTED = "{0} was promoted";
	public static readonly string WAS_DEMOTED_BY = "demoted {0}";
	public static readonly string WAS_DEMOTED = "{0} was demoted";
	public static readonly string WAS_KICKED_OUY_BY = "kicked out {0}";
	public static readonly string WAS_KICKED_OUT = "{0} was kicked out";
	public static readonly string JOINED_CLAN = "joined the Club";
	public static readonly string HAS_LEFT_CLAN = "has left the Club";
	/// <summary>
	/// The amount 100 is fixed text, and only the name in {0} is substituted.
	/// </summary>
	public static readonly string HAS_DONATED_CONS = "{0} has donated 100 coins";

	public static readonly string SURE_TO_PROMOTE = "Are you sure you want to promote {0} ?";
	public static readonly string SURE_TO_DEMOTE = "Are you sure you want to demote {0} ?";
	public static readonly string SURE_TO_KICK_OUT = "Are you sure you want to kick out {0} ?";
	public static readonly string STICKER_PURCHASE_MESSAGE = "The stickers pack was successfully purchased";
	public static readonly string UNLOCK_STICKER_PACK = "Do you want to unlock this pack for {0} diamonds?";


	public static readonly string CLAN_NAME_RUQUIRED = "Club name and description are required";
	public static readonly string SEARCH_HINT  = "Please type first of the Club you want to search";
	public static readonly string NO_CHAT_ROOM_RESULT  = "No Clubs were found";
	public static readonly string CLAN_NAME_HINT  = "You can type here";
	public static readonly string SURE_TO_BAN  = "Are you sure you want to bann {0} ?";
	public static readonly string WAS_BANNED_BY = "banned {0}";
	public static readonly string WAS_BANNED = "{0} was banned";
	public static readonly string HAVE_BEEN_BANNED = "You have been banned by the club";
	public static readonly string SURE_TO_INVITE  = "Are you sure you want to invite {0} to your Club?";
	public static readonly string SURE_TO_CONFIRM  = "Are you sure you want to accept this invitation?";
	public static readonly string SURE_TO_REJECT  = "Are you sure you want to reject this invitation?";
	public static readonly string ALREADY_MEMBER  = "Leave your Club to accept this invitation";

	public static readonly string SUCCESSFULLY_MOVED   = "Successfully moved";
	public static readonly string SUCCESSFULLY_MOVED_TO   = "Successfully moved to Inventory";
	public static readonly string SUCCESSFULLY_SOLD   = "Successfully sold";

	public static readonly string MOVE_TO_CAGE_BUTTON   = "Move";
	public static readonly string SELL_BUTTON   = "Sell";

	public static readonly string NO_SPACE_CAGE_AND_INVENTORY   = "There is no space in Your tank and Inventory.Please free some space or sell this fish";
	public static readonly string INVENTORY_LIMITATION   = "Your Inventory is full.Please sell or switch to another tank";
	public static readonly string CAGE_LIMITATION   = "You can't have more then {0} fish in this tank";

	public static readonly string NO_ITEMS_SHOP   = "There are no items in this category";
	public static readonly string CANT_BREED_OFTEN   = "You can't breed this fish so often";
	public static readonly string CANT_BREED_HUNGER   = "Fish is hungry to breed";
	public static readonly string CANT_BREED_BABY   = "Baby fish can`t breed";
	public static readonly string SUCCESSFULLY_BOUGHT   = "Successfully bought";

	public static readonly string FRIEND_LEVEL   = "Level {0}";
	public static readonly string OTHER_CAGE   = "Other tank";
	public static readonly string MOVE_BIRD   = "Do you want to move the fish to inventory or to other tank?";
	public static readonly string MOVE_ITEM   = "Do you want to move this item to inventory or to other tank?";

	public static readonly string INVENTORY_SELL_OR_MOVE_DESC   = "Do you want to sell {0} for {1} coins or move to tank?";
	public static readonly string INVENTORY_SELL_OR_MOVE_TITLE   = "Sell or Move to tank";
	public static readonly string INSTANT_BREED_TITLE   = "Get next breed";
	public static readonly string INSTANT_BREED   = "Do you want to get the next breed now?";
	public static readonly string CANT_SELL_TEEN   = "Sorry you can't sell teen fish";
	public static readonly string CANT_SELL_EGG   = "Sorry you can't sell egg fish";
	public static readonly string CANT_MOVE_TEEN   = "Sorry you can't move teen fish";
	/// <summary>
	/// The _DIALOG_TEXT forms combine the label, a line break and the {0} value in one string.
	/// NEXT_BREED_TEXT and GROWS_TEXT hold the label alone, for places that show the value
	/// separately.
	/// </summary>
	public static readonly string NEXT_BREED_DIALOG_TEXT   = "Next Breed in:\n {0}";
	public static readonly string GROWS_DIALOG_TEXT   = "Grows in:\n {0}";
	public static readonly string NEXT_BREED_TEXT   = "Next Breed in:";
	public static readonly string GROWS_TEXT   = "Grows in:";


	public static readonly string FEATURED   = "Featured";
	/// <summary>
	/// Wraps the value in [u] and [/u] tags, so "Shop" becomes "[u]Shop[/u]". The tags appear as
	/// literal text unless the label showing them interprets them.
	/// </summary>
	public static readonly string UNDERLINED_TEXT   = "[u]{0}[/u]";
	/// <summary>
	/// The two placeholders take the current and maximum counts, so 3 and 10 give "Capacity 3/10".
	/// </summary>
	public static readonly string CAPACITY   = "Capacity {0}/{1}";

	public static readonly string orderCageSuccess   = "First tank set successfully";
	public static readonly string orderCageDialogTitle   = "Set as the first tank";
	public static readonly string orderCageDialogDesc   = "Do you want to set the selected tank as your first tank?";

	public static readonly string AVAILABLE_IN   = "Available in: {0}";

	public static readonly string CONGRATS_ELXIR   = "Congratulations! You have got  {0} Elixir! The Elixir has been added to your inventory!";
	public static readonly string EGG_HATCHED_NOTIFICATION_TITLE = "A baby {0} just hatched!";
	/// <summary>
	/// The hash sign stays literal, so 2 gives "Check tank #2 to take care of it.".
	/// </summary>
	public static readonly string EGG_HATCHED_NOTIFICATION_TEXT = "Check tank #{0} to take care of it.";


	public static readonly string LOGIN_PROGRESS = "Login to save your game progress";
	public static readonly string GAME_SAVED = "Game successfully saved";

	public static readonly string NO_VIDEO_AVAILABLE = "There are no available videos. Try later.";

	/// <summary>
	/// These loading lines have no placeholders, and each is a complete text that does not depend
	/// on any other.
	/// </summary>
	public static readonly string loading_text_fishaerewakingup = "Fish are waking up";
	public static readonly string loading_text_swimmingthere = "Swimming there";
	public static readonly string loading_text_gettingready = "Getting ready";
	public static readonly string loading_text_cleantheoxean = "Cleaning the ocean";
	public static readonly string loading_text_gettingbackfromafriend = "Getting back from a friend";
	public static readonly string loading_text_attendingfishybusiness = "Attending fishy business";
	public static readonly string loading_text_gettingdressed = "Getting dressed";
	public static readonly string loading_text_shopping = "Shopping";
}
