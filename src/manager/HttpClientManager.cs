/*
 * Sends the game's commands to its server and downloads asset files. Each command method fills a
 * RequestObject with a command name, an HTTP method and a form-style parameter string, then passes
 * it to SendRequestAsync. SendRequestAsync builds the URL with the shared userId, syncUserCageId
 * and cageOwnerId values, signs it with an MD5 of a random mark, the secret and userId, and queues
 * it for a worker thread that the constructor starts. The worker issues HttpWebRequest calls whose
 * callbacks write POST bodies, parse the JSON reply and raise the request's own string, success
 * and error handlers, and they show quit or restart dialogs on the main thread when an exception
 * occurs. Download queues url and path pairs, which the Download coroutine fetches one per pass,
 * caching image textures in DataLoader.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net;
using System.IO;
using MiniJSON;
using System.Collections;
using util;
using loader;
using data;
using System.Collections.Generic;
using System.Runtime;
using System.Security.Cryptography;
using System.Threading;
using logger;

namespace manager {
	/// <summary>
	/// Shared through getInstance. The command methods below differ only in the command name, the
	/// method and the parameter string they build. Errors, network and parsing results all arrive
	/// on worker or network threads, so anything that touches Unity objects goes through
	/// globalScene.RunOnMainThread.
	/// </summary>
	public class HttpClientManager
	{
		/// <summary>
		/// Created lazily by getInstance. ClearInstance sets it back to null, so the next
		/// getInstance call builds a new manager with its own worker thread and with null userId,
		/// syncUserCageId and cageOwnerId.
		/// </summary>
		private static HttpClientManager instance;
		
		/// <summary>
		/// Command names are sent as the t= value, which SendRequestAsync places directly after
		/// Constants.SERVER_URL using whatever string is in requestObject.command.
		/// </summary>
		public static readonly string RENAME_USER = "rename_user_name";
		public static readonly string GET_RANDOM_USERS = "get_random_users";
		public static readonly string ADD_NEIGHBOR = "add_neighbor";
		public static readonly string REMOVE_NEIGHBOR = "remove_neighbor";
		public static readonly string SEARCH_NEIGHBOR_BY_NAME = "search_user_by_name";

		public static readonly string GET_USER_INFO = "get_user_info";
		public static readonly string GET_RESOURCES = "get_resources";
		/// <summary>
		/// getResources sends this command rather than GET_RESOURCES.
		/// </summary>
		public static readonly string GET_RESOURCES_SPINE = "get_resources_spine1";
		public static readonly string GET_SHOP_ITEMS = "get_shop_items";
		public static readonly string SET_ITEMS_POSITION = "set_items_position";
		public static readonly string SYNC_CAGE = "sync_cage";
		public static readonly string SYNC = "sync";
		public static readonly string ADD_CAGE = "add_cage";
		public static readonly string SET_OPEN_CHEST = "set_open_chest";
		public static readonly string SELL_BIRD = "sell_parrot";
		public static readonly string GET_CAGE_INFO = "get_cage_info";
		public static readonly string CHANGE_PARROT_CAGE = "change_parrot_cage";
		public static readonly string CHANGE_ITEM_CAGE = "change_item_cage";
		public static readonly string BREED = "breeding_new";
		public static readonly string SELL_ITEM = "sell_item";
		public static readonly string CLEAN_CAGE = "clean_cage";
		/// <summary>
		/// This value is never sent as it stands. Only MD5(mark + this string + userId) goes out as
		/// the sig parameter, together with the mark as r.
		/// </summary>
		public static readonly string secret = "YOUR_REQUEST_SECRET";
		
		public static readonly string SET_BIRD_NAME = "set_parrot_name";
		public static readonly string GET_GOALS = "get_goals";
		public static readonly string SET_CAGE_NAME = "set_cage_name";
		
		public static readonly string CONNECT_FB = "connect_fb";
		public static readonly string UPDATE_GOOGLE_PLUS_OR_FB_MAP = "update_google_plus_or_fb_map";

		public static readonly string CONNECT_GOOGLE_PLUS = "connect_google_plus";
		//buy request
		public static readonly string BUY_BIRD = "buy_parrot";
		public static readonly string BUY_ITEM = "buy_item";
		public static readonly string BUY_THEME = "buy_theme";
		public static readonly string SET_THEME = "set_theme";
		public static readonly string SET_OFFER_END_DATE = "set_offer_end_date";
		
		//easter events
		public static readonly string OPEN_EASTER_GIFT = "open_easter_gift";
		public static readonly string ADD_GIFT_FOR_FRIEND = "add_gift_for_friend";
		public static readonly string CHANGE_BASKET_TO_GIFTBOX = "change_basket_to_giftbox";
		
		//for Unlock Good
		public static readonly string UNLOCK_GOOD = "unlock_good";
		
		public static readonly string PURCHASE_CHECKOUT_CALLBACK = "windows_checkout_callback";
		
		//special offers
		public static readonly string OFFER_PURCHASE = "offer_purchase";
		
		//Easter game
		public static readonly string CLAIM_PEARL = "claim_pearl";
		public static readonly string CROSS_BREEDED_PETS = "get_cross_breeded_parrots";
		
		//GET CLAN DATA 
		public static readonly string GET_CLAN_DATA = "get_clan_list";
		public static readonly string SEARCH_CLANS_BY_NAME = "search_clan";
		public static readonly string ADD_CLAN = "add_clan";
		public static readonly string ADD_CLAN_EXP = "add_clan_exp";
		public static readonly string EDIT_CLAN = "edit_clan";
		public static readonly string JOIN_CLAN = "join_clan";
		public static readonly string LEAVE_CLAN = "leave_clan";
		public static readonly string SET_ROLE_IN_CLAN = "set_role_in_clan";
		public static readonly string SEND_MESSAGE = "send_message";
		public static readonly string PULL_MESSAGE = "pull_message";
		public static readonly string SEND_INBOX_MESSAGE = "send_inbox_message";
		public static readonly string REMOVE_INBOX_MESSAGE = "delete_inbox_message";
		public static readonly string SET_INVENTORY_FLAG = "set_inventory_flag";
		public static readonly string GET_INVENTORY_ITEMS = "get_inventory_items";
		public static readonly string GET_BIRD_RESOURCESS = "get_bird_resources";
		public static readonly string SELL_GIFT = "sell_gift";
		public static readonly string SAVE_GCM_REGISTRATION = "save_gcm_registration";
		public static readonly string GET_ACHIEVEMENTS = "get_achievements";
		public static readonly string REORDER_CAGES = "change_cage_order";
		public static readonly string UPDATE_USER_ELIXIR = "update_user_elixir";
		public static readonly string GET_USER_NEWS = "get_news";
		public static readonly string GET_MESSAGES_LOG = "get_messages_log";
		
		//rate app
		public static readonly string CHECK_REVIEW_STATE = "check_app_review_state";
		public static readonly string SEND_MAIL = "send_mail";
		
		public static readonly string CHECK_NEW_USER = "check_new_user";
		public static readonly string CHECK_GOOGLE_CONNECT = "check_google_connect";
		
		/// <summary>
		/// One pending download. Download(url, path, ...) creates it and the Download coroutine
		/// consumes it. Because this is a struct, the coroutine works on a copy taken from the
		/// list.
		/// </summary>
		private struct DownloadData
		{
			public string url;
			public string path;
			/// <summary>
			/// When true, a failed or empty download deletes the target file and shows the
			/// no-network dialog with a quit button.
			/// </summary>
			public bool isImportant;
			/// <summary>
			/// Receives the final file path, which is the queued folder plus "/" plus the file name
			/// cut from the URL.
			/// </summary>
			public DownloadCompleted downloadCompleted;
		}
		
		public delegate void DownloadCompleted(string path);
		/// <summary>
		/// The argument is either an IDictionary or an IList, depending on whether the reply parsed
		/// to a JSON object or to something else.
		/// </summary>
		public delegate void RequestOnSuccess (object jsonObject);
		public delegate void RequestOnError (string errorMessage);
		/// <summary>
		/// Receives the raw reply text, before any JSON parsing happens.
		/// </summary>
		public delegate void GetStringResponse (string response);
		 
		/// <summary>
		/// The WWW for the file in progress. The coroutine reassigns it for each file and disposes
		/// and nulls it at the end of each pass that used it.
		/// </summary>
		public WWW www { get; set;}
		/// <summary>
		/// Sent as user_id on requests built by SendRequestAsync when it is not empty, and also
		/// hashed into the signature. getUserInfo sets it, and checkForNewUser and
		/// checkForGoogleConnectedAccount set it to "-1".
		/// </summary>
		public string userId { get; set; }
		/// <summary>
		/// Appended to the URL as sync_user_cage_id whenever it is non-null and non-empty. Callers
		/// must clear it to stop sending it.
		/// </summary>
		public string syncUserCageId { get; set; }
		/// <summary>
		/// Appended as cage_owner_id under the same non-empty rule as syncUserCageId.
		/// </summary>
		public string cageOwnerId { get; set; }
		
		/// <summary>
		/// The error paths use it to run dialogs on the main thread. It must be assigned before the
		/// first request can fail, or those callbacks throw a NullReferenceException inside their
		/// own catch blocks.
		/// </summary>
		public GlobalScene globalScene { get; set; }
		
		public event RequestOnSuccess OnRequestOnSuccess;
		public event RequestOnError OnRequestOnError;
		public event GetStringResponse OnGetStringResponse;
		public event DownloadCompleted OnDownloadCompleted;
		
		/// <summary>
		/// Owns the request queue and the loop of the worker thread started in the constructor.
		/// SendRequestAsync and sendRequest only enqueue into it.
		/// </summary>
		private RequestRunnable requestRunnable;
		
		/// <summary>
		/// Pending downloads in arrival order. The coroutine takes index 0 each pass, so files are
		/// fetched first in, first out.
		/// </summary>
		private IList<DownloadData> downloadDataList = new List<DownloadData>();
		
		/// <summary>
		/// Each construction starts one thread that runs RequestRunnable.run and sleeps on the
		/// queue's monitor whenever nothing is queued.
		/// </summary>
		private HttpClientManager()
		{
			requestRunnable = new RequestRunnable();
			Thread requestRunnableThread = new Thread(requestRunnable.run);
			requestRunnableThread.Start();
		}
		
		/// <summary>
		/// Lazily creates the single manager on the first call. Later calls return the same object
		/// until ClearInstance runs.
		/// </summary>
		public static HttpClientManager getInstance()
		{
			if (instance == null)
			{
				instance = new HttpClientManager();
			}
			
			return instance;
		}
		
		public static void ClearInstance()
		{
			HttpClientManager.instance = null;
		}
		
		/// <summary>
		/// Bypasses SendRequestAsync and hands a fixed requestString straight to the worker. No
		/// command, user parameters, signature or default error handler are added, and the method
		/// stays GET.
		/// </summary>
		public void sendTestRequest () {
			RequestObject requestObject = new RequestObject ();
			requestObject.requestString = "http://echo.jsontest.com/key/value/otherkey/othervalue";
			sendRequest (requestObject);
		}
		
		/// <summary>
		/// Enqueues without building or signing anything. The caller must already have set
		/// requestString.
		/// </summary>
		private void sendRequest (RequestObject requestObject) {
			requestRunnable.addRequest (requestObject);
		}
		
		//Add Cage//
		
		public void addCage (int cageIndex, RequestObject requestObject) {
			// Because this is a POST, SendRequestAsync moves the parameter string into the body.
			// This body has no leading ampersand, so cageIndex 3 gives the body "cage_index=3".
			requestObject.command = ADD_CAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "cage_index=" + cageIndex);
		}
		
		/// <summary>
		/// Starts a session. It sets the shared userId, then builds a GET query with money, exp,
		/// feather, screen size, language, the device id under armando, and optional flags. size is
		/// read as height at index 0 and width at index 1, so {1080, 1920} sends
		/// width=1920&amp;height=1080. The array needs at least two entries.
		/// </summary>
		public void getUserInfo (string userId, string belvorixId, string updateBelvorixId, int coins, int feather, long exp, int[] size, string referrerId, string lang, bool updateUserId, RequestObject requestObject) {
			// belvorixId becomes the shared userId before the URL is built. The branch below
			// replaces it when a userId argument is given.
			this.userId = belvorixId;
			string deviceId = util.Util.getDeviceId();
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("money")
					.Append ("=")
					.Append (coins.ToString ())
					.Append ("&")
					.Append ("exp")
					.Append ("=")
					.Append (exp.ToString ())
					.Append ("&")
					.Append ("feather")
					.Append ("=")
					.Append (feather.ToString ())
					.Append ("&")
					.Append ("width")
					.Append ("=")			
					.Append (size [1].ToString ())
					.Append ("&")
					.Append ("height")
					.Append ("=")
					.Append (size [0].ToString ())
					.Append ("&")
					.Append ("lang")
					.Append ("=")
					.Append (lang)
					.Append ("&")
					.Append ("armando")
					.Append ("=")
					.Append (deviceId);
			// The referrer is added only for a non-null, non-empty id.
			if (referrerId != null && !referrerId.Equals (string.Empty)) {
				paramsBuilder.Append ("&")
						.Append ("referrer")
						.Append ("=")
						.Append (referrerId);
			}
			// A non-null userId argument becomes the shared userId and suppresses belvorix_id.
			// Otherwise belvorix_id is sent unless it is null or the literal text "null".
			if (userId != null) {
				this.userId = userId;
			} else if (belvorixId != null && !belvorixId.Equals ("null")) {				
				paramsBuilder.Append ("&")
						.Append ("belvorix_id")
						.Append ("=")
						.Append(belvorixId);
			}
			// The same null and "null" rule as belvorix_id applies here.
			if (updateBelvorixId != null && !updateBelvorixId.Equals ("null")) {
				paramsBuilder.Append ("&")
						.Append ("update_belvorix_id")
						.Append ("=")
						.Append (updateBelvorixId);	
			}
			if (updateUserId) {
				paramsBuilder.Append( "&" )
					.Append( "update_user_id" )
					.Append( "=" )
					.Append( "1" );
			}
			
			// Asks the server to include unlocked goods in this reply until PreferenceManager
			// reports them as synched.
			if (!PreferenceManager.getInstance().isUnlockedGoodSynched())
			{
				paramsBuilder.Append( "&" )
					.Append( "get_unlocked_goods" )
					.Append( "=" )
					.Append( "1" );
			}
			
			// Likewise requests roulette goods until PreferenceManager marks them as synched.
			if (!PreferenceManager.getInstance().isRouletteGoodsSynched())
			{
				paramsBuilder.Append( "&" )
					.Append( "get_roulette_goods" )
					.Append( "=" )
					.Append( "1" );
			}			
						
			// requestMethod keeps its default of GET, so the whole parameter string is appended to
			// the URL.
			requestObject.command = GET_USER_INFO;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// Sent as a GET query in the order anim_quality then size. Both values are appended as
		/// given.
		/// </summary>
		public void getResources (string size, string animQuality, RequestObject requestObject) {
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("anim_quality")
					.Append ("=")
					.Append (animQuality)
					.Append ("&")						
					.Append ("size")
					.Append ("=")
					.Append (size);
			requestObject.command = GET_RESOURCES_SPINE;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// A GET with no extra parameters, so the URL carries only t, the shared ids and the
		/// signature fields.
		/// </summary>
		public void getShopItems (RequestObject requestObject) {
			requestObject.command = GET_SHOP_ITEMS;
			SendRequestAsync (requestObject);
		}
		
		//sell_bird
		public void SellBird(string userBirdId, RequestObject requestObject, bool isFromInventory = false) {
			// The inventory flag is "1" when selling from inventory and "0" otherwise.
			// SellBird("42", req, true) posts "&user_parrot_id=42&inventory=1".
			StringBuilder paramBuilder = new StringBuilder()
				.Append("&")
				.Append("user_parrot_id")
				.Append("=")
				.Append(userBirdId)
				.Append("&")
				.Append("inventory")
				.Append("=")
				.Append(isFromInventory ? "1" : "0");
			requestObject.command = SELL_BIRD;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, paramBuilder.ToString());
		}
		
		/// <summary>
		/// A plain GET with no parameters beyond the shared ones.
		/// </summary>
		public void GetCrossBreededPets (RequestObject requestObject) {
			requestObject.command = CROSS_BREEDED_PETS;
			SendRequestAsync (requestObject);
		}
		
		//send_email
		public void SendMail (string email, string title, string message, int rateStars, RequestObject requestObject)
		{
			// The free-text fields are URL-encoded because they go into a form body. rating is
			// appended as the raw integer.
			StringBuilder paramBuilder = new StringBuilder()
				.Append("&")
				.Append("email")
				.Append("=")
				.Append(Util.UrlEncode(email))
				.Append("&")
				.Append("title")
				.Append("=")
				.Append(Util.UrlEncode(title))
				.Append("&")
				.Append("message")
				.Append("=")
				.Append(Util.UrlEncode(message))
				.Append("&")
				.Append("rating")
				.Append("=")
				.Append(rateStars);
			
			
			requestObject.command = SEND_MAIL;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramBuilder.ToString());
		}
		
		//rate_app
		public void CheckReviewState (int state, RequestObject requestObject)
		{
			// A GET, so "&state=N" lands in the query string. For example, 2 gives "&state=2".
			requestObject.command = CHECK_REVIEW_STATE;
			SendRequestAsync (requestObject, "&state=" + state);
		}	
		
		/// <summary>
		/// Reports a store purchase by POST. purchaseTime is written as its decimal long.
		/// purchaseData and purchaseSignature are added only when not empty, and a null for either
		/// throws from Equals before anything is queued.
		/// </summary>
		public void GoogleCheckoutCallback (string txnId, string goodType, string goodSku, long purchaseTime,
				string purchaseData, string purchaseSignature, RequestObject requestObject) {
			
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("txnid")
					.Append ("=")
					.Append (txnId)
					.Append ("&")
					.Append ("good_type")
					.Append ("=")
					.Append (goodType)
					.Append ("&")
					.Append ("good_sku")
					.Append ("=")
					.Append (goodSku)
					.Append ("&")
					.Append ("purchase_time")
					.Append ("=")
					.Append (purchaseTime.ToString());
			// The api_key field is filled from Constants.CONFIG_VERSION. OfferPurchase sends the
			// same constant under the name market.
			paramsBuilder.Append("&")
					.Append("api_key")
					.Append("=")
					.Append(Constants.CONFIG_VERSION);
				//put checkout additional params
			if (!purchaseData.Equals (string.Empty)) {
				paramsBuilder.Append ("&")
					.Append ("purchase_data")
					.Append ("=")
					.Append (Util.UrlEncode(purchaseData));
			}
			if (!purchaseSignature.Equals (string.Empty)) {
				paramsBuilder.Append ("&")
					.Append ("purchase_signature")
					.Append ("=")
					.Append (Util.UrlEncode(purchaseSignature));
			}
			
			// The whole body, including any encoded purchase data and signature, goes to the debug
			// log before the request is queued.
			logger.Logger.GetInstance().DebugLog("payment request = " + paramsBuilder.ToString());
			requestObject.command = PURCHASE_CHECKOUT_CALLBACK;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// Sends an offer purchase by POST with the transaction id, offer id and sku exactly as
		/// given.
		/// </summary>
		public void OfferPurchase(string txnId, string offerId, string sku, RequestObject requestObject) {
			
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("transaction_id")
					.Append ("=")
					.Append (txnId)
					.Append ("&")
					.Append ("offer_id")
					.Append ("=")
					.Append (offerId)
					.Append ("&")
					.Append ("sku")
					.Append ("=")
					.Append (sku);
			//put checkout additional params
			paramsBuilder.Append("&")
					.Append("market")
					.Append("=")
					.Append(Constants.CONFIG_VERSION);
			logger.Logger.GetInstance().DebugLog("payment request = " + paramsBuilder.ToString());
			requestObject.command = OFFER_PURCHASE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void BuyBirdAsync (string userId, string birdId, string name, int gender, int age, string size, string animQuality, int inventory, RequestObject requestObject) {
			// Maps age to the stage text. An age that matches none of BirdData.adult, egg or
			// teenage leaves stage null, and StringBuilder.Append(null) adds nothing, so the body
			// then has "stage=" with no value.
			string stage = null;
			if (age == BirdData.adult) {
				stage = "adult";
			} else if (age == BirdData.egg) {
				stage = "egg";
			} else if (age == BirdData.teenage) {
				stage = "teenage";
			}
			// The userId argument goes into the body as user_id, while the shared userId field
			// separately goes into the URL. Only the name is URL-encoded.
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")
					.Append ("user_id")
					.Append ("=")
					.Append (userId)
					.Append ("&")
					.Append ("parrot_id")
					.Append ("=")
					.Append (birdId)
					.Append ("&")
					.Append ("name")
					.Append ("=")
					.Append (Util.UrlEncode(name))
					.Append ("&")
					.Append ("gender")
					.Append ("=")
					.Append (gender.ToString ())
					.Append ("&")
					.Append ("stage")
					.Append ("=")
					.Append (stage)
					.Append ("&")
					.Append ("size")
					.Append ("=")
					.Append (size)
					.Append ("&")
					.Append ("anim_quality")
					.Append ("=")
					.Append (animQuality)
					.Append ("&")
					.Append ("inventory")
					.Append("=")
					.Append (inventory);
			requestObject.command = BUY_BIRD;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}
	
		/// <summary>
		/// isFree becomes "1" or "0". position and size are sent as given.
		/// </summary>
		public void BuyItem (string itemId, string position, bool isFree, string size, RequestObject requestObject) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")
					.Append ("item_id")
					.Append ("=")
					.Append (itemId)
					.Append ("&")
					.Append ("position")
					.Append ("=")
					.Append (position)
					.Append ("&")
					.Append ("free")
					.Append ("=")
					.Append ((isFree ? 1 : 0).ToString ())
					.Append ("&")
					.Append ("size")
					.Append("=")
					.Append(size);
			requestObject.command = BUY_ITEM;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}
		
		/// <summary>
		/// Sent by POST in the order item_type, item_id, size, free, with free as "1" or "0".
		/// </summary>
		public void BuyTheme (string itemId, string itemType, string size, bool isFree, RequestObject requestObject) {
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("item_type")
					.Append ("=")
					.Append (itemType)
					.Append ("&")
					.Append ("item_id")
					.Append ("=")
					.Append (itemId)
					.Append ("&")
					.Append("size")
					.Append("=")
					.Append(size)
					.Append("&")
					.Append("free")
					.Append("=")
					.Append(isFree ? "1" : "0");
			requestObject.command = BUY_THEME;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// The offer id is posted as the single body field user_offer_id.
		/// </summary>
		public void SetOfferEndDate(string userOfferId, RequestObject requestObject) {
			requestObject.command = SET_OFFER_END_DATE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&user_offer_id=" + userOfferId);
		}
		
		/// <summary>
		/// Posts the good id and type as given.
		/// </summary>
		public void UnlockGood(string goodId, string goodType, RequestObject requestObject) {
			StringBuilder paramBuilder = new StringBuilder()
				.Append("&")
				.Append("good_id")
				.Append("=")
				.Append(goodId)
				.Append("&")
				.Append("good_type")
				.Append("=")
				.Append(goodType);
			requestObject.command = UNLOCK_GOOD;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, paramBuilder.ToString());
		}
		
		/// <summary>
		/// Posts the chosen theme under the name theme_id.
		/// </summary>
		public void SetTheme(string itemId, RequestObject requestObject)
		{
			requestObject.command = SET_THEME;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&theme_id=" + itemId);
		}
		
		
		/// <summary>
		/// Only the bird name is URL-encoded, since it may hold spaces or symbols that would break
		/// the form body.
		/// </summary>
		public void SetBirdName (string userBirdId, string birdName, RequestObject requestObject) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")
					.Append ("user_parrot_id")
					.Append ("=")
					.Append (userBirdId)
					.Append ("&")
					.Append ("name")
					.Append ("=")
					.Append (Util.UrlEncode (birdName));
			requestObject.command = SET_BIRD_NAME;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}
		
		/// <summary>
		/// Posts a single user_item_id field.
		/// </summary>
		public void ClaimPearl(string userItemId, RequestObject requestObject)
		{
			requestObject.command = CLAIM_PEARL;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, "&user_item_id=" + userItemId);
		}
		
		/// <summary>
		/// Posts the cage id before the parrot id. The order does not matter for a form body, but
		/// both are sent unencoded.
		/// </summary>
		public void ChangeParrotCage (string user_parrot_id, string user_cage_id, RequestObject requestObject) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")		
					.Append ("user_cage_id")
					.Append ("=")
					.Append (user_cage_id)
					.Append ("&")
					.Append ("user_parrot_id")
					.Append ("=")
					.Append (user_parrot_id);
			requestObject.command = CHANGE_PARROT_CAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}
		
		/// <summary>
		/// Mirrors ChangeParrotCage but moves an item instead of a parrot.
		/// </summary>
		public void ChangeItemCage (string user_item_id, string user_cage_id, RequestObject requestObject) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")		
					.Append ("user_cage_id")
					.Append ("=")
					.Append (user_cage_id)
					.Append ("&")
					.Append ("user_item_id")
					.Append ("=")
					.Append (user_item_id);
			requestObject.command = CHANGE_ITEM_CAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}
		
		/// <summary>
		/// A GET, so user_cage_id goes into the URL rather than a body.
		/// </summary>
		public void cleanCage (string userCageId, RequestObject requestObject) {
			requestObject.command = CLEAN_CAGE;
			SendRequestAsync (requestObject, "&user_cage_id=" + userCageId);
		}

		/// <summary>
		/// The cage name is URL-encoded and the cage id is sent as given.
		/// </summary>
		public void SetCageName (string user_cage_id, string cageName, RequestObject requestObject) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")
					.Append ("name")
					.Append ("=")
					.Append (Util.UrlEncode (cageName))
					.Append ("&")	
					.Append ("user_cage_id")
					.Append ("=")
					.Append (user_cage_id);
			requestObject.command = SET_CAGE_NAME;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}		
		
		/// <summary>
		/// The new name is URL-encoded into the single update_name body field.
		/// </summary>
		public void RenameUser (string updateName, RequestObject requestObject) {
			requestObject.command = RENAME_USER;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&update_name=" + Util.UrlEncode (updateName));
		}
		
		//Neighbors
		
		public void GetRandomUsers (RequestObject requestObject) {
			// A GET with no parameters of its own.
			requestObject.command = GET_RANDOM_USERS;
			SendRequestAsync (requestObject);
		}
		
		/// <summary>
		/// The search text is posted as given under search_text.
		/// </summary>
		public void SearchNeighborByName (string name, RequestObject requestObject) {
			requestObject.command = SEARCH_NEIGHBOR_BY_NAME;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&search_text=" + name);
		}
		
		/// <summary>
		/// Posts neighbor_id. RemoveNeighbor below uses the same field name with its own command.
		/// </summary>
		public void AddNeighbor (string neighborId, RequestObject requestObject) {
			requestObject.command = ADD_NEIGHBOR;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&neighbor_id=" + neighborId);
		}
		
		public void RemoveNeighbor (string neighborId, RequestObject requestObject) {
			requestObject.command = REMOVE_NEIGHBOR;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&neighbor_id=" + neighborId);
		}
		
		
		/// <summary>
		/// Same inventory flag rule as SellBird: "1" when isFromInventory is true, "0" otherwise.
		/// </summary>
		public void SellItem(string userItemId, RequestObject requestObject, bool isFromInventory = false) {
			StringBuilder params_string = new StringBuilder ()
					.Append ("&")
					.Append ("user_item_id")
					.Append ("=")
					.Append (userItemId)
					.Append ("&")
					.Append ("inventory")
					.Append ("=")
					.Append (isFromInventory ? "1" : "0");
			requestObject.command = SELL_ITEM;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, params_string.ToString ());
		}

		//open_easter_gift
		public void OpenEasterGift(string giftId, string goodId, string type, string position, bool isFree, string size, 
				string animQuality, int instantClaimFeather, int inventory, RequestObject requestObject)
		{
			// Logs the feather amount before the request is built.
			logger.Logger.GetInstance().DebugLog("instantClaimFeather:  " + instantClaimFeather);
			StringBuilder params_string = new StringBuilder();
			
			// isFree is turned into "1" or "0" by string concatenation. inventory and
			// instantClaimFeather are appended as integers.
			params_string.Append("&").Append("size").Append("=").Append(size)
				.Append("&").Append("free").Append("=").Append("" + (isFree ? 1 : 0))
				.Append("&").Append("position").Append("=").Append(position)
				.Append("&").Append("anim_quality").Append("=").Append(animQuality)
				.Append("&").Append("type").Append("=").Append(type)
				.Append("&").Append("good_id").Append("=").Append(goodId)
				.Append("&").Append("gift_id").Append("=").Append(giftId)
				.Append("&").Append("inventory").Append("=").Append(inventory)
				.Append("&").Append("instant_claim_feather").Append("=").Append(instantClaimFeather);
			
			requestObject.command = OPEN_EASTER_GIFT;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, params_string.ToString());
		}
		
		//UPDATE USER ELIXIR
		public void UpdateUserElixir(string elixirIds, string counts, string usedElixirs, RequestObject requestObject)
		{
			// elixirIds and counts are passed through as already-joined strings, so the caller
			// decides their format.
			StringBuilder params_string = new StringBuilder();
			
			params_string.Append("&").Append("elixir_id").Append("=").Append(elixirIds)
				.Append("&").Append("count").Append("=").Append(counts);
			
			// used_elixirs is left out only for an empty string. A null is not equal to
			// string.Empty and appends nothing, which sends "used_elixirs=".
			if(usedElixirs != string.Empty)
			{
				params_string.Append("&").Append("used_elixirs").Append("=").Append(usedElixirs);
			}
			
			requestObject.command = UPDATE_USER_ELIXIR;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, params_string.ToString());
		}
		
		/// <summary>
		/// A GET, so bird_id and specie go into the URL.
		/// </summary>
		public void getBirdResources (string id, string specie, RequestObject requestObject) {
			requestObject.command = GET_BIRD_RESOURCESS;
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
				.Append ("bird_id")
				.Append ("=")
				.Append (id)
				.Append ("&")
				.Append ("specie")
				.Append ("=")
				.Append (specie);
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}

		/// <summary>
		/// claim_early=1 is put first only when claim_early is exactly 1. SellGift("7", 1, r) sends
		/// "&amp;claim_early=1&amp;gift_id=7", and any other value sends just "&amp;gift_id=7",
		/// both as GET.
		/// </summary>
		public void SellGift (string giftId, int claim_early, RequestObject request) {
			StringBuilder paramsBuilder = new StringBuilder();
			if (claim_early == 1) {
				paramsBuilder.Append ("&")
					.Append ("claim_early")
					.Append ("=")
					.Append ("" + 1);
			}
			paramsBuilder
				.Append ("&")				
				.Append ("gift_id")
				.Append ("=")
				.Append (giftId);
			request.command = SELL_GIFT;
			
			SendRequestAsync (request, paramsBuilder.ToString ());
		}
		
		public void AddGiftForFriend(int goodId, string type, string receiverId, string referencedItemId, string message, RequestObject requestObject)
		{
			// The message is trimmed before encoding, so leading and trailing spaces never reach
			// the server. A null message throws here before anything is queued.
			message = Util.UrlEncode(message.Trim());
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")					
				.Append ("message")
					.Append ("=")
					.Append (message)
					.Append ("&")	
					.Append ("referenced_item_id")
					.Append ("=")
					.Append (referencedItemId)
					.Append ("&")	
					.Append ("receiver_id")
					.Append ("=")
					.Append (receiverId)
					.Append ("&")
					.Append("good_type")
					.Append("=")
					.Append(type)
					.Append("&")
					.Append ("good_id")
					.Append ("=")
					.Append (goodId.ToString ());
			requestObject.command = ADD_GIFT_FOR_FRIEND;
			requestObject.requestMethod = "POST";
			SendRequestAsync(requestObject, paramsBuilder.ToString());
			
		}

		//check_new_user.
		public void checkForNewUser (RequestObject requestObject) {
			string deviceId = util.Util.getDeviceId();
			// Sets the shared userId to "-1". This request and later ones built by
			// SendRequestAsync carry user_id=-1 and hash "-1" into the signature until getUserInfo
			// replaces it.
			userId = "-1";
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("jexp")
					.Append ("=")
					.Append (deviceId)
					.Append ("&" + "&belvorix_id")
					.Append ("=")
					.Append ("-1");			
			requestObject.command = CHECK_NEW_USER;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void checkForGoogleConnectedAccount (string googleConnectId, RequestObject requestObject) {
			// Like checkForNewUser, this resets the shared userId to "-1" before the URL is built.
			userId = "-1";
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("google_connect_id")
					.Append ("=")
					.Append (googleConnectId)
					.Append ("&" + "&belvorix_id")
					.Append ("=")
					.Append ("-1");			
			requestObject.command = CHECK_GOOGLE_CONNECT;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}

		/// <summary>
		/// A GET that carries only user_cage_id.
		/// </summary>
		public void setOpenChest (string userCageId, RequestObject requestObject) {
			requestObject.command = SET_OPEN_CHEST;
			SendRequestAsync (requestObject, "&user_cage_id=" + userCageId);
		}

		public void BreedBirds(string maleParrotId, string femaleParrotId, string name, string gender, string size, string animQiality,
				int breedType, int breedExp, int cageLevel, int elixirId, RequestObject requestObject) {
			// Any exception while building or queuing is logged with Debug.LogException and the
			// request is dropped, so none of the request's handlers are called.
			try {
				// femaleParrotId is sent as mother_id and maleParrotId as father_id. The name is
				// appended without URL encoding.
				StringBuilder params_string = new StringBuilder ()
							.Append ("&")
							.Append ("mother_id")
							.Append ("=")
							.Append (femaleParrotId)
							.Append ("&")
							.Append ("father_id")
							.Append ("=")
							.Append (maleParrotId)
							.Append ("&")
							.Append ("name")
							.Append ("=")
							.Append (name)
							.Append ("&")
							.Append ("gender")
							.Append ("=")
							.Append (gender)
							.Append ("&")
							.Append ("size")
							.Append ("=")
							.Append (size)
							.Append ("&")
							.Append("anim_quality")
							.Append("=")
							.Append(animQiality)
							.Append("&")
							.Append("breed_type")
							.Append("=")
							.Append(breedType.ToString())
							.Append("&")
							.Append("breed_exp")
							.Append("=")
							.Append(breedExp.ToString())
							.Append("&")
							.Append("elixir_id")
							.Append("=")
							.Append(elixirId.ToString());
				// -1 marks "no cage level". BreedBirds with cageLevel -1 omits the field, and 3
				// adds "&cage_level=3".
				if (cageLevel != -1) {
							params_string.Append ("&")
							.Append ("cage_level")
							.Append ("=")
							.Append (cageLevel.ToString());
				}
				requestObject.command = BREED;
				requestObject.requestMethod = "POST";
				SendRequestAsync (requestObject, params_string.ToString());
			} catch (Exception unhandled) {
				Debug.LogException (unhandled);
			}
		}

		public void ConnectToFb (string fbId, string fbName, string fbEmail, RequestObject requestObject) {
			// Links a social account by posting its id, name and email as given.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("fbId")
					.Append ("=")
					.Append (fbId)
					.Append ("&")
					.Append ("fbName")
					.Append ("=")
					.Append (fbName)
					.Append ("&")
					.Append ("email")
					.Append ("=")
					.Append (fbEmail);
			requestObject.command = CONNECT_FB;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}

		public void UpdateGooglePlusOrFbMap (string googlePlusOrFbId, string connectParam, RequestObject requestObject) {
			// Posts the external account id together with connectParam, passed through unchanged.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("google_plus_or_fb_id")
					.Append ("=")
					.Append (googlePlusOrFbId)
					.Append ("&")
					.Append ("connect_param")
					.Append ("=")
					.Append (connectParam);
			requestObject.command = UPDATE_GOOGLE_PLUS_OR_FB_MAP;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		public void setItmesPosition (string itemsJsonStr, RequestObject requestObject) {
			// The whole item-positions JSON is URL-encoded into one json field, so its quotes and
			// braces survive the form body.
			requestObject.command = SET_ITEMS_POSITION;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&json=" + Util.UrlEncode (itemsJsonStr));
		}
		
		//syncCage
		public void syncCage(int instantGrowFeather, int breedSpeedUpFeather, int eggHatchFeather, int rouletteSpin, int money, 
			long exp, int feather, IList items, IList birds, IList expiredGifts, IList claimedJsonArray, RequestObject requestObject) 
		{
		
			// Camera.main is a Unity API, so this method has to be called on the main thread. It
			// throws if the main camera has no GameScene.
			GameScene gameScene = Camera.main.GetComponent<GameScene>();
			StringBuilder paramsBuilder = new StringBuilder();
			
			// Only non-zero amounts and non-empty lists are sent. If all are zero or empty, the
			// body is an empty string, which still counts as a POST body for the worker.
			if (money != 0) {
				paramsBuilder.Append ("&").Append ("sending_money").Append ("=").Append (money.ToString ());
			}
			if (exp != 0) {
				paramsBuilder.Append ("&").Append ("sending_exp").Append ("=").Append (exp.ToString ());
			}
			if (feather != 0) {
				paramsBuilder.Append ("&").Append ("sending_feather").Append ("=").Append (feather.ToString ());
			}
			if (items != null && items.Count > 0) {
				// Lists are serialized with MiniJSON, then URL-encoded so each array stays a
				// single form value.
				paramsBuilder.Append ("&").Append ("items").Append ("=").Append (Util.UrlEncode (Json.Serialize (items)));
			}
			if (birds != null && birds.Count > 0) {
				paramsBuilder.Append ("&").Append ("parrots").Append ("=").Append (Util.UrlEncode (Json.Serialize (birds)));
			}
			if (expiredGifts != null && expiredGifts.Count > 0) {
				paramsBuilder.Append ("&").Append ("expired_gifts").Append ("=").Append (Util.UrlEncode (Json.Serialize (expiredGifts)));
			}
			if (rouletteSpin != 0) {
				paramsBuilder.Append ("&").Append ("rouletteSpin").Append ("=").Append (rouletteSpin.ToString ());				
			}
			if (instantGrowFeather != 0) {
				paramsBuilder.Append ("&").Append ("instantGrow").Append ("=").Append(instantGrowFeather.ToString());
				
			}
			if (breedSpeedUpFeather != 0) {
				paramsBuilder.Append ("&").Append ("breedSpeedUp").Append ("=").Append(breedSpeedUpFeather.ToString());
				
			}
			if (eggHatchFeather != 0) {
				paramsBuilder.Append ("&").Append ("eggHatch").Append ("=").Append(eggHatchFeather.ToString());
				
			}
			if (claimedJsonArray != null && claimedJsonArray.Count > 0) {
				paramsBuilder.Append ("&").Append ("claimed_goals").Append ("=").Append (Util.UrlEncode (Json.Serialize (claimedJsonArray)));
			}
			requestObject.command = SYNC_CAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
			
			// The counter is cleared once the request is queued, not when the server confirms it,
			// because SendRequestAsync only enqueues.
			gameScene.instantGrowCount = 0;
		}
	
		/// <summary>
		/// The caller supplies a complete JSON document, which is encoded into the single sync
		/// field.
		/// </summary>
		public void sync(string requestJsonStr, RequestObject requestObject) {
			requestObject.command = SYNC;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, "&sync=" + Util.UrlEncode (requestJsonStr));
		}
		
		/// <summary>
		/// A GET with no parameters beyond the shared user and cage ids.
		/// </summary>
		public void getCageInfo (RequestObject requestObject) {
			requestObject.command = GET_CAGE_INFO;
			SendRequestAsync (requestObject);
		}
		
		/// <summary>
		/// Both cage ids are appended as integers to the POST body.
		/// </summary>
		public void ChangeCagesOrder(int oldCageID, int newCageID, RequestObject requestObject) {
			
			requestObject.command = REORDER_CAGES;
			requestObject.requestMethod = "POST";
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
				.Append ("old_first_cage_id")
				.Append ("=")
				.Append (oldCageID)
				.Append ("&")
				.Append ("new_first_cage_id")
				.Append ("=")
				.Append (newCageID);
			SendRequestAsync(requestObject, paramsBuilder.ToString());
		}

		/// <summary>
		/// A parameterless GET, like GetAchievements below.
		/// </summary>
		public void getGoals (RequestObject requestObject) {
			requestObject.command = GET_GOALS;
			SendRequestAsync (requestObject);
		}
		
		public void GetAchievements (RequestObject requestObject) {
			requestObject.command = GET_ACHIEVEMENTS;
			SendRequestAsync (requestObject);
		}
		
		public void ConnectGooglePlus (string googlePlusId, string displayName, int gender, RequestObject requestObject) {
			// Sent as GET, so the id, display name and numeric gender go into the URL as given.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("google_plus_id")
					.Append ("=")
					.Append (googlePlusId)
					.Append ("&")
					.Append ("display_name")
					.Append ("=")
					.Append (displayName)
					.Append ("&")
					.Append ("gender")
					.Append ("=")
					.Append (gender.ToString ());
			requestObject.command = CONNECT_GOOGLE_PLUS;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// A parameterless GET listing clans.
		/// </summary>
		public void GetClandataAsync(RequestObject requestObject)
		{
			requestObject.command = GET_CLAN_DATA;
			SendRequestAsync(requestObject);
		}
		
		public void SearchClansByName(string name, RequestObject requestObject)
		{
			// A GET, so search_text is appended to the URL as given.
			requestObject.command = SEARCH_CLANS_BY_NAME;
			SendRequestAsync(requestObject, "&search_text=" + name);
		}
		
		public void AddClanData(string clanName, string clanSymbolId, string clanDescription, string clanTypeId,
				string requiredTrophies, RequestObject requestObject)
		{
			// The icon is "flag-" plus the symbol id, so "5" gives icon=flag-5. owner_id comes
			// from DataManager's current user data, not from the userId field.
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("name")
					.Append ("=")
					.Append (clanName)
					.Append ("&")
					.Append ("icon")
					.Append ("=")			
					.Append ("flag-" + clanSymbolId)
					.Append ("&")
					.Append ("description")
					.Append ("=")
					.Append (clanDescription)
					.Append ("&")
					.Append("clan_type_id")
					.Append ("=")
					.Append (clanTypeId)
					.Append ("&")
					.Append("required_rating")
					.Append("=")
					.Append(requiredTrophies)
					.Append ("&")
					.Append("owner_id")
					.Append ("=")
					.Append (DataManager.GetInstanse ().userData.id);						
			requestObject.command = ADD_CLAN;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void AddClanExp(string clanId, string exp, RequestObject requestObject)
		{
			// The experience value goes out under the name club_exp.
			StringBuilder paramsBuilder = new StringBuilder ()
				.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("club_exp")
					.Append ("=")
					.Append (exp);					
			requestObject.command = ADD_CLAN_EXP;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		
		public void EditClanData(string clanId, string clanSymbolName, string clanDescription, int clanTypeId, string requiredTrophies,
				RequestObject requestObject)
		{
			// Unlike AddClanData, the icon is passed through without the flag- prefix, and the
			// clan type is an int turned into text.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("icon")
					.Append ("=")
					.Append (clanSymbolName)
					.Append ("&")
					.Append ("description")
					.Append ("=")
					.Append (clanDescription)
					.Append ("&")
					.Append("clan_type_id")
					.Append ("=")
					.Append (clanTypeId.ToString ())
					.Append ("&")
					.Append("required_rating")
					.Append("=")
					.Append(requiredTrophies)
					.Append ("&")
					.Append("owner_id")
					.Append ("=")
					.Append (DataManager.GetInstanse ().userData.id);						
			requestObject.command = EDIT_CLAN;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void JoinClan(string clanId, string userId, string userName, int userLevel, string getAllClanData, RequestObject requestObject)
		{
			// The userId argument is not written into the body. The server sees only the shared
			// userId field in the URL. userLevel goes out as user_rating.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("user_name")
					.Append ("=")		
					.Append (Util.UrlEncode (userName))
					.Append ("&")
					.Append ("user_rating")
					.Append ("=")	
					.Append (userLevel)
					.Append ("&")
					.Append ("get_all_clan_data")	
					.Append ("=")
					.Append (getAllClanData);
			requestObject.command = JOIN_CLAN;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void LeaveClan(string clanId, string userId, string userName, string senderRole,
				RequestObject requestObject)
		{
			
			// As in JoinClan, the userId argument is not sent. Only the user name is URL-encoded.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("sender_role")
					.Append ("=")
					.Append (senderRole)
					.Append ("&")
					.Append ("user_name")
					.Append ("=")
					.Append (Util.UrlEncode (userName));
			requestObject.command = LEAVE_CLAN;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void SendInboxMessage(string receiverID, string senderName, string type, string extra, string actions, RequestObject requestObject)
		{
			// Only senderName is URL-encoded. type, extra and actions are appended as the caller
			// supplies them.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("receiver_id")
					.Append ("=")
					.Append (receiverID)
					.Append ("&")
					.Append ("sender_name")
					.Append ("=")
					.Append (Util.UrlEncode (senderName))
					.Append ("&")
					.Append ("type")
					.Append ("=")
					.Append (type)
					.Append ("&")
					.Append ("extra")
					.Append ("=")
					.Append (extra)
					.Append ("&")
					.Append ("actions")
					.Append ("=")
					.Append (actions);
			requestObject.command = SEND_INBOX_MESSAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void RemoveInboxMessage(string messageID, RequestObject requestObject)
		{
			// requestMethod stays GET, so message_id goes into the URL.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("message_id")
					.Append ("=")
					.Append (messageID);
					
			requestObject.command = REMOVE_INBOX_MESSAGE;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		
		
		
		public void SetRoleInClan(
				string ownerUserId,
				string choosenUserId,
				string ownerUserName,
				string choosenUserName,
				string role,
				string messageType,
				string clanId,
				string senderRole,
				string lastTimestamp,
				RequestObject requestObject)
		{
			// Both user names are URL-encoded. The ids, role, message type and timestamp are sent
			// as given.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("owner_user_id")
					.Append ("=")
					.Append (ownerUserId)
					.Append ("&")
					.Append ("choosen_user_id")
					.Append ("=")
					.Append (choosenUserId)
					.Append ("&")
					.Append ("owner_user_name")
					.Append ("=")
					.Append (Util.UrlEncode (ownerUserName))
					.Append ("&")
					.Append ("choosen_user_name")
					.Append ("=")
					.Append (Util.UrlEncode (choosenUserName))
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("role")
					.Append ("=")
					.Append (role)
					.Append ("&")
					.Append ("message_type")
					.Append ("=")
					.Append (messageType)
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clanId)
					.Append ("&")
					.Append ("sender_role")
					.Append ("=")
					.Append (senderRole)
					.Append ("&")
					.Append ("last_timestamp")
					.Append ("=")
					.Append (lastTimestamp);
					
			requestObject.command = SET_ROLE_IN_CLAN;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void SendChatMessage(string message_type, string message, string clan_id, string name,
				string userId, string senderRole, string lastTimestamp, string extra, RequestObject requestObject)
		{
			// owner_id here comes from the userId argument, whereas PullMessage takes it from
			// DataManager. The message and name are URL-encoded.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("message_type")
					.Append ("=")
					.Append (message_type)
					.Append ("&")
					.Append ("message")
					.Append ("=")
					.Append (Util.UrlEncode(message))
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clan_id)
					.Append ("&")
					.Append ("name")
					.Append ("=")
					.Append (Util.UrlEncode (name))
					.Append ("&")
					.Append ("owner_id")
					.Append ("=")
					.Append (userId)
					.Append ("&")
					.Append("sender_role")
					.Append ("=")
					.Append (senderRole)
					.Append ("&")
					.Append("last_timestamp")
					.Append("=")
					.Append(lastTimestamp)
					.Append ("&")
					.Append("extra")
					.Append("=")
					.Append(extra);						
			requestObject.command = SEND_MESSAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void PullMessage(string timestamp, string clan_id, RequestObject requestObject)
		{
			// The caller passes the last-seen timestamp, and the owner id comes from DataManager's
			// current user.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("timestamp")
					.Append ("=")
					.Append (timestamp)
					.Append ("&")
					.Append ("clan_id")
					.Append ("=")
					.Append (clan_id)
					.Append ("&")
					.Append ("owner_id")
					.Append ("=")
					.Append (DataManager.GetInstanse ().userData.id);						
			requestObject.command = PULL_MESSAGE;
			requestObject.requestMethod = "POST";
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void SetInventoryFlag(string type, string id, int flagValue, string cageId, RequestObject requestObject)
		{
			// A GET, so all four fields, including the integer flag value, go into the URL.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("type")
					.Append ("=")
					.Append (type)
					.Append ("&")
					.Append ("id")
					.Append ("=")
					.Append (id)
					.Append ("&")
					.Append ("flag_value")
					.Append ("=")
					.Append (flagValue)
					.Append ("&")
					.Append ("inventory_cage_id")
					.Append ("=")
					.Append (cageId);				
			requestObject.command = SET_INVENTORY_FLAG;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		public void GetInventoryItems(RequestObject requestObject)
		{
			// A parameterless GET.
			requestObject.command = GET_INVENTORY_ITEMS;
			SendRequestAsync(requestObject);
		}
		
		public void GetUserNews(RequestObject requestObjet)
		{
			// A parameterless GET for the user's news.
			requestObjet.command = GET_USER_NEWS;
			SendRequestAsync(requestObjet);
		}
		
		public void GetUserMessages(RequestObject requestObjet)
		{
			// A parameterless GET for the message log.
			requestObjet.command = GET_MESSAGES_LOG;
			SendRequestAsync(requestObjet);
		}
		
		public void SaveGCMRegistrationId (string providerName, string registrationId, RequestObject requestObject) {
			// A GET carrying the provider name and registration id as given.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append ("&")
					.Append ("provider_name")
					.Append ("=")
					.Append (providerName)
					.Append ("&")
					.Append ("registration_id")
					.Append ("=")
					.Append (registrationId);
			requestObject.command = SAVE_GCM_REGISTRATION;
			SendRequestAsync (requestObject, paramsBuilder.ToString ());
		}
		
		/// <summary>
		/// The common path for every command method. It adds the default error dialog, builds the
		/// URL, routes the parameters to the body or the query, signs the request and enqueues it.
		/// Nothing is sent on this thread.
		/// </summary>
		private void SendRequestAsync (RequestObject requestObject, string requestParams = null) {
			// The default dialog handler is attached only when the caller registered no onError. A
			// RequestObject reused across calls therefore does not pile up duplicate dialog
			// handlers.
			if(!requestObject.CheckOnError())
			{
				requestObject.onError += new HttpClientManager.RequestOnError(OnErrorHandle);
			}
			// Constants.SERVER_URL is followed directly by "t=" and the command, with no separator
			// added here.
			StringBuilder paramsBuilder = new StringBuilder ()
					.Append (Constants.SERVER_URL)
					.Append ("t=")
					.Append (requestObject.command)
			        ;
			
			// Shared ids are added only when non-null and non-empty, so a cleared field simply
			// drops out of later URLs.
			if (userId != null && !userId.Equals (string.Empty)) {
				paramsBuilder.Append ("&user_id=").Append (userId);
			}
			if (syncUserCageId != null && !syncUserCageId.Equals (string.Empty)) {
				paramsBuilder.Append ("&sync_user_cage_id=").Append (syncUserCageId);
			}
			if (cageOwnerId != null && !cageOwnerId.Equals (string.Empty)) {
				paramsBuilder.Append ("&cage_owner_id=").Append (cageOwnerId);
			}
			
			// For POST the parameters become the body via requestParams. For any other method they
			// are appended to the URL. With no parameters, requestParams is not touched, and a
			// null value later tells the worker not to write a body.
			if (requestParams != null) {
				if (requestObject.requestMethod.Equals ("POST")) {
					requestObject.requestParams = requestParams;
				} else {
					paramsBuilder.Append (requestParams);
				}
			}
			
			// Four random bytes read as a uint, taken modulo 999999 and plus 1, give a mark from 1
			// to 999999. A uint of 2000000 gives 2000000 % 999999 = 2, so the mark is "3".
			byte[] randBytes = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create ()) {
				rng.GetBytes (randBytes);
			}
			string md5RandMark = Convert.ToString (1 + (int)(BitConverter.ToUInt32 (randBytes, 0) % 999999));
			// The hash covers the mark, the secret and the shared userId as they are at queue
			// time. With mark "3" and userId "-1", the hashed text is "3", then the secret, then
			// "-1".
			requestObject.secret = util.Util.Md5(md5RandMark + secret + userId);
			// The signature, mark, app version and config version always come last, after any GET
			// parameters. The finished URL is stored on the request before it is enqueued.
			requestObject.requestString = paramsBuilder
					.Append ("&sig=").Append (requestObject.secret)
					.Append ("&r=").Append (md5RandMark)
					.Append ("&v=").Append (util.Util.getAppVersion ())
					.Append("&configVersion=").Append (util.Util.getConfigVersion()).ToString ();
			requestRunnable.addRequest (requestObject);
		}

		/// <summary>
		/// It takes object although RequestOnError passes a string. The delegate binding above
		/// works through parameter contravariance. The hop to the main thread is needed because
		/// onError fires on a network callback thread.
		/// </summary>
		private void OnErrorHandle (System.Object errorMessage) {
			globalScene.RunOnMainThread (delegate() {
				ShowErrorDialog(errorMessage);
			});
			
		}
		
		/// <summary>
		/// Calls CheckForInternetConnection on the main thread, which blocks until the probe ends.
		/// With a connection it offers quit or restart, and without one it shows a single quit
		/// button.
		/// </summary>
		private void ShowErrorDialog(System.Object errorMessage) {
			GameScene gameScene = Camera.main.GetComponent<GameScene> ();

			if (CheckForInternetConnection ()) {
				DialogManager.GetInstance().ShowAlertDialog(
						null,
						StringsConstants.JSON_ERROR,
						StringsConstants.quit,
						StringsConstants.restart,
						false,
						delegate() {
							gameScene.QuitApplication();
						},
						GlobalScene.RestartGame,
						null,
						false);
			} else {
				DialogManager.GetInstance ().ShowOkDialog (
						null,
						StringsConstants.NO_NETWORK,
						StringsConstants.quit,
						delegate {
							gameScene.QuitApplication ();
							},
						null
						);
			}
		}
				
		/// <summary>
		/// The second step for requests that have a body. Once the request stream is ready, it
		/// writes the UTF-8 form body and starts the response read that GetResponseCallback
		/// finishes. Failures here show dialogs directly and do not go through onError.
		/// </summary>
		private static void GetRequestStreamCallback (IAsyncResult asynchronousResult) {
			try {
				RequestObject requestObject = (RequestObject)asynchronousResult.AsyncState;
				HttpWebRequest request = requestObject.request;
				// Encoding comes first, so a null requestParams throws here and goes to the catch.
				byte[] params_bytes = System.Text.Encoding.UTF8.GetBytes (requestObject.requestParams);
				request.ContentType = "application/x-www-form-urlencoded";
				Stream postData = request.EndGetRequestStream (asynchronousResult);
				postData.Write (params_bytes, 0, params_bytes.Length);
				postData.Close ();
				request.BeginGetResponse (new AsyncCallback (GetResponseCallback), requestObject);
			} catch (Exception e) {
				// The connectivity probe runs on this callback thread before the work moves to the
				// main thread.
				if (CheckForInternetConnection ()) {
					getInstance ().globalScene.RunOnMainThread (delegate {
						GameScene gameScene = Camera.main.GetComponent<GameScene>();
						if (gameScene.lastDialog != null) {
							gameScene.lastDialog.Hide();
						}	
						DialogManager.GetInstance().ShowAlertDialog(
								null,
								StringsConstants.JSON_ERROR,
								StringsConstants.quit,
								StringsConstants.restart,
								false,
								delegate() {
									gameScene.QuitApplication();
								},
								GlobalScene.RestartGame,
								null,
								false);
					});
				} else {
					getInstance ().globalScene.RunOnMainThread (delegate {
						GameScene gameScene = Camera.main.GetComponent<GameScene>();
						// Without a connection, only a non-modal last dialog is hidden. The
						// connected branch above hides the last dialog whatever its kind.
						if (gameScene.lastDialog != null && gameScene.lastDialog.modalDialog == false) {
							gameScene.lastDialog.Hide();
						}	
						DialogManager.GetInstance ().ShowOkDialog (
								null,
								StringsConstants.NO_NETWORK,
								StringsConstants.quit,
								delegate {
									gameScene.QuitApplication ();
								},
								null
								);
					});					
				}
				Debug.Log(e.Message);
			}
		}
		
		/// <summary>
		/// Tries to open a stream to a fixed public site and returns true if that works. Any
		/// exception returns false. The calling thread is blocked for the whole attempt.
		/// </summary>
		public static bool CheckForInternetConnection()
		{
		    try
		    {
		        using (var client = new WebClient())
		        using (client.OpenRead("http://www.google.com"))
		            return true;
		    }
		    catch (Exception e)
		    {
		        
		        Debug.Log (e.Message);
		        return false;
		    }
		}

		/// <summary>
		/// The final step for every request sent by the worker. It reads the reply and dispatches
		/// it to the request's handlers. Anything thrown here, including exceptions from those
		/// handlers, ends in a quit or restart dialog.
		/// </summary>
		private static void GetResponseCallback (IAsyncResult asynchronousResult) {
			RequestObject requestObject = (RequestObject)asynchronousResult.AsyncState;
			try {
				
				
				HttpWebRequest request = requestObject.request;
				
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse (asynchronousResult);
				// Status codes 200, 301 and 302 count as success. Any other status raises onError
				// with a fixed message, which is dropped while the game is paused.
				if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Redirect) {
					Stream dataStream = response.GetResponseStream();
					StreamReader reader = new StreamReader (dataStream);
					string responseString =  reader.ReadToEnd();
					// The raw text is handed out before parsing, so onGetStringResponse still sees
					// it even if parsing below fails.
					requestObject.OnGetStringResponse(responseString);
					logger.Logger.GetInstance ().DebugLog ("response: " +responseString);
					
					
					object obj = Json.Deserialize (responseString);
					// If Deserialize returns null, this ToString call throws and the catch shows
					// the error dialog.
					logger.Logger.GetInstance ().DebugLog ("response "+obj.ToString ());
					if (obj is IDictionary) {
						logger.Logger.GetInstance ().DebugLog ("response status: "+requestObject.requestString);
						logger.Logger.GetInstance().DebugLog("responseString : " + responseString);
  
						IDictionary jsonObject = (IDictionary)obj;						
						// onSuccess receives the whole reply object. An "events" entry is passed
						// to DataManager only after the success handlers return.
						requestObject.OnRequestOnSuccess(jsonObject);
						
						if(jsonObject.Contains("events"))
						{
							DataManager.GetInstanse().HandleEvents((IDictionary)jsonObject["events"]);
						}
						
						
					} else {
						// Any reply that is not a dictionary is cast to IList. A JSON scalar fails
						// the cast and lands in the catch.
						IList jsonArray = (IList)obj;
						requestObject.OnRequestOnSuccess(jsonArray);
					}
				} else {					
					requestObject.OnRequestOnError ("Bad response from server..");
					logger.Logger.GetInstance ().DebugLog ("Bad response from web server...");
				}
			} catch (Exception e) {
				// The connectivity probe decides which dialog to show. Only the connected case
				// also reports the exception through SendLog.
				if(CheckForInternetConnection())
				{
					getInstance().globalScene.RunOnMainThread(delegate {
						
						// Prefers a LoadingScene on the main camera and falls back to GameScene.
						// Only a GameScene has a lastDialog to hide.
						GlobalScene scene = Camera.main.GetComponent<LoadingScene>();
						if(scene == null)
						{
							scene = Camera.main.GetComponent<GameScene>();
						}
						
						if(scene is GameScene && ((GameScene)scene).lastDialog != null)
						{
							((GameScene)scene).lastDialog.Hide();
						}	
						DialogManager.GetInstance().ShowAlertDialog(		
									null,
									StringsConstants.JSON_ERROR,
									StringsConstants.quit,
									StringsConstants.restart,
									false,
									delegate() {
										scene.QuitApplication();
									},
									GlobalScene.RestartGame,
									null,
									false);
						Debug.LogError ("Different exception " + e.Message + e.StackTrace);
						// Runs on the main thread after the dialog is shown and posts the message
						// and stack trace to the log endpoint.
						getInstance().SendLog (e);
					});
				}
				else
				{
					getInstance().globalScene.RunOnMainThread(delegate {
						
						GlobalScene scene = Camera.main.GetComponent<LoadingScene>();
						if(scene == null)
						{
							scene = Camera.main.GetComponent<GameScene>();
						}
						
						if(scene is GameScene && ((GameScene)scene).lastDialog != null)
						{
							((GameScene)scene).lastDialog.Hide();
						}	
						
						DialogManager.GetInstance().ShowOkDialog(
									null,
									StringsConstants.NO_NETWORK,
									StringsConstants.quit,
									delegate() {
										scene.QuitApplication();
									},
									null);
					});
					Debug.LogError("No internet connection " + e.Message + e.StackTrace);
				}
			}
		}		
		
		/// <summary>
		/// The tag is prefixed with "::" before the message and stack trace, then passed to the
		/// string overload.
		/// </summary>
		public void SendLog(string tag, Exception ex)
		{
			SendLog (tag + ":: " + ex.Message + "\n" + ex.StackTrace);
		}
		
		public void SendLog(Exception ex)
		{
			SendLog (ex.Message + "\n" + ex.StackTrace);
		}
		
		/// <summary>
		/// Posts to Constants.EXCEPTION_HANDLING_URL outside the request queue, using its own two
		/// async callbacks with LogData as the state. Nothing here waits for the result.
		/// </summary>
		public void SendLog(string logStr)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create (Constants.EXCEPTION_HANDLING_URL);
			request.Method = "POST";
			LogData logData = new LogData();
			logData.request = request;
			logData.logStr = logStr;
			request.BeginGetRequestStream (new AsyncCallback (SendLogGetRequestStream), logData);
			
			
		}

		private static void SendLogGetRequestStream (IAsyncResult asynchronousResult) {
			try {
				logger.Logger.GetInstance().DebugLog("IN SENDLOG: ");
				// The time since Global.playStartTime is divided by 60000.0 and labelled
				// play_time_minutes. A difference of 150000 is sent as 2.5.
				long timeInplay = Util.GetUnixTimestamp (DateTime.Now) - Global.playStartTime;
				LogData logData = (LogData)asynchronousResult.AsyncState;
				HttpWebRequest request = logData.request;
				StringBuilder params_string = new StringBuilder ();
				// Only the stack-trace text is URL-encoded. Version, device model, OS version and
				// the shared userId are appended as they are.
				params_string.Append ("SECURITY_TOKEN=YOUR_SECURITY_TOKEN&")
					.Append ("APPLICATION_VERSION=").Append (Constants.APP_VERSION).Append ("&")
					.Append ("APPLICATION_PACKAGE=fishadventureseasons&")
					.Append ("PHONE_MODEL=").Append (Global.deviceModel).Append ("&")
					.Append ("ANDROID_VERSION=").Append (Global.osVersion).Append ("&")
					.Append ("APPLICATION_STACKTRACE=").Append (Util.UrlEncode(logData.logStr)).Append ("&")
					.Append ("ADDITIONAL_DATA=")
					.Append ("belvorix_id:").Append (getInstance().userId).Append (", ")
					.Append ("play_time_minutes:").Append (timeInplay / 60000.0f).Append ("&")
					.Append ("handled=1");
				logger.Logger.GetInstance().DebugLog("======SENDLOG: " + logData.logStr);
				byte[] params_bytes = System.Text.Encoding.UTF8.GetBytes (params_string.ToString ());
				request.ContentType = "application/x-www-form-urlencoded";
	
				Stream postData = request.EndGetRequestStream (asynchronousResult);
				postData.Write (params_bytes, 0, params_bytes.Length);
				postData.Close ();
				request.BeginGetResponse (new AsyncCallback (SendLogResponse), request);
			} catch (Exception generic) {
				logger.Logger.GetInstance ().DebugLog (generic.Message + generic.StackTrace);
			}
		}
	
		/// <summary>
		/// Reads and discards a successful reply. Other statuses and exceptions are only written to
		/// the debug log, so a failed log post raises nothing further.
		/// </summary>
		private static void SendLogResponse (IAsyncResult asynchronousResult) {
			try {
				HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
				HttpWebResponse response = (HttpWebResponse)request.EndGetResponse (asynchronousResult);
				if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Moved || response.StatusCode == HttpStatusCode.Redirect) {
					Stream dataStream = response.GetResponseStream ();
					StreamReader reader = new StreamReader (dataStream);
					string responseString = reader.ReadToEnd ();
				} else {
					logger.Logger.GetInstance ().DebugLog ("Bad response from web server...");
				}
			} catch (Exception e) {
				logger.Logger.GetInstance ().DebugLog (e.Message + e.StackTrace);
			}
		}
		
		/// <summary>
		/// Carries one call from start to finish. The command methods set command, method and
		/// params, SendRequestAsync adds requestString and secret, and the worker adds the
		/// HttpWebRequest that the callbacks read back.
		/// </summary>
		public class RequestObject {
			public HttpWebRequest request;
			public string requestString;
			/// <summary>
			/// Defaults to GET. Only methods that set "POST" get their parameters sent as a body.
			/// </summary>
			public string requestMethod = "GET";
			public string command;
			public string secret;
			/// <summary>
			/// When non-null, the worker takes the body path through GetRequestStreamCallback. An
			/// empty string still counts as a body.
			/// </summary>
			public string requestParams;
			public bool silent;
			
			public event RequestOnSuccess onSuccess; 
			public event RequestOnError onError;
			public event GetStringResponse onGetStringResponse;

			
			public RequestObject () {
			}
			
			public void OnRequestOnSuccess(object jsonObject)
			{
				if(onSuccess != null)
				{
					onSuccess.Invoke(jsonObject);
				}
			}
			
			/// <summary>
			/// Errors are swallowed while InputController.gamePaused is true, so a failure during a
			/// pause raises no handler at all.
			/// </summary>
			public void OnRequestOnError(string errorMessage)
			{
				if(!InputController.gamePaused && onError != null)
				{
					onError.Invoke(errorMessage);
				}
			}
			
			/// <summary>
			/// Reports whether any error handler is registered. SendRequestAsync uses it to decide
			/// whether to add the default dialog.
			/// </summary>
			public bool CheckOnError()
			{
				if (onError == null)
				{
					return false;
				}
				return true;
			}
			
			public void OnGetStringResponse(string response)
			{
				if(onGetStringResponse != null)
				{
					onGetStringResponse.Invoke(response);
				}
					
				
			}
			
			/// <summary>
			/// Clears only the success handlers. The error and raw-string handlers stay attached
			/// for the next use of this object.
			/// </summary>
			public void Reset()
			{
				onSuccess = null;
			}
			
		}
		
		
		
		
		 
		/// <summary>
		/// The state for SendLog's async callbacks: the pending HttpWebRequest and the text to
		/// post.
		/// </summary>
		public class LogData {
			public LogData () {
			}
			
			public HttpWebRequest request {get; set;}
			public string logStr {get; set;}
		}
		
		/// <summary>
		/// The worker loop. It drains the queue and sleeps on the queue's own monitor until
		/// addRequest pulses it.
		/// </summary>
		private class RequestRunnable
		{
			/// <summary>
			/// Also used as the lock object, which pairs the enqueue in addRequest with the wait
			/// check in run.
			/// </summary>
			private ConcurrentQueue<RequestObject> requestQueue = new ConcurrentQueue<RequestObject> ();
			private bool threadStarted = true;
			
			public RequestRunnable () {
			}
			
			public void run ()
			{
				while (threadStarted) {
					// Each dequeued request is only started. The Begin calls return at once, so
					// several requests can be in flight and replies may finish in any order.
					while (requestQueue.Count > 0) {
						try {
							RequestObject requestObject = requestQueue.Dequeue ();
							logger.Logger.GetInstance().DebugLog ("Sending Request: " + requestObject.requestString);
							HttpWebRequest request = (HttpWebRequest)WebRequest.Create (requestObject.requestString);
							request.Method = requestObject.requestMethod;
							requestObject.request = request;
							
							// A request with a body first waits for its stream, while a body-less
							// one goes straight to reading the response.
							if (requestObject.requestParams != null) {
								logger.Logger.GetInstance().DebugLog ("requestParams : "+requestObject.requestParams);
								request.BeginGetRequestStream (new AsyncCallback (GetRequestStreamCallback), requestObject);
							} else {
								logger.Logger.GetInstance().DebugLog ("RequestRunnable");
								request.BeginGetResponse (new AsyncCallback (GetResponseCallback), requestObject);
							}
							
						} catch (Exception unhandled) {
							// A request that fails to start is reported through SendLog and
							// skipped. Its onError is not called, and the loop carries on with the
							// next one.
							getInstance ().SendLog (unhandled);
							Debug.LogException (unhandled);
						}
					}

					 
					// Count is checked again under the lock before waiting. Since addRequest
					// enqueues and pulses under the same lock, a request added after the inner
					// loop ends is not missed.
					lock (requestQueue) {
						if (requestQueue.Count == 0)
							Monitor.Wait (requestQueue);
					}
				}
			}
			
			public void addRequest (RequestObject requestObject) {
				lock (requestQueue) {
					requestQueue.Enqueue (requestObject);
					Monitor.PulseAll (requestQueue);
				}
			}
		}

		/// <summary>
		/// Spaces in both the URL and the folder path become %20 before queuing, so a folder "my
		/// dir" is written as "my%20dir". The file is fetched later by the coroutine.
		/// </summary>
		public void Download(string url, string path, bool isImportant , DownloadCompleted downloadCompleted = null)
		{
			path = path.Replace (" ", "%20");
			url = url.Replace (" ", "%20");
			DownloadData data = new DownloadData ();
			data.url = url;
			data.path = path;
			data.isImportant = isImportant;
			data.downloadCompleted = downloadCompleted;
			downloadDataList.Add (data);
		}
		
		/// <summary>
		/// Meant to run as a Unity coroutine that never finishes. Each pass handles one queued
		/// file, and when the queue is empty it just waits a frame.
		/// </summary>
		public IEnumerator Download()
		{
			while (true) 
			{			
				if (downloadDataList.Count == 0)
				{
					yield return null;
				}
				else
				{
					DownloadData data = downloadDataList[0];
					downloadDataList.Remove(data);
				
					// The file name is the text after the last '/', so ".../img/a.png" gives
					// "a.png" saved at path + "/a.png".
					string fileName = data.url.Substring (data.url.LastIndexOf ('/') + 1);
					string path = data.path + "/" + fileName;

					// A zero-byte file already on disk is deleted, so the existence check below
					// downloads it again.
					if (System.IO.File.Exists (path)) 
					{
						byte[] byteArr = System.IO.File.ReadAllBytes(path);
						if ( byteArr.Length == 0)
						{
							System.IO.File.Delete(path);
						}
					}
					
					if (!System.IO.File.Exists (path)) 
					{
						logger.Logger.GetInstance ().DebugLog ("Downloading file: " + data.url);
						logger.Logger.GetInstance ().DebugLog ("Download location: " + path);
						www = new WWW (data.url);
						yield return www;
						
						byte[] bytes = new byte[0];
						logger.Logger.GetInstance().DebugLog("Bytes length " + www.bytes.Length);
						// A transport error or an empty reply counts as failure. Only important
						// downloads delete the file and show the no-network dialog.
						if (www.error != null || www.bytes.Length == 0) 
						{
							if (data.isImportant) 
							{
								System.IO.File.Delete (path);
								LoadingScene scene = Camera.main.GetComponent<LoadingScene> ();
								
								if(scene != null)
								{
									DialogManager.GetInstance().ShowOkDialog(null,
											StringsConstants.NO_NETWORK,
											StringsConstants.quit,
											delegate() {
												scene.QuitApplication();
											},
											null);
									
								}
								else
								{
									DialogManager.GetInstance ().HideLoadingScreen ();										
									DialogManager.GetInstance ().HideLoadingBlackScreen ();
									GameScene gameScene = Camera.main.GetComponent<GameScene>();
									// Marks the GameScene loading dialog open before showing the
									// quit dialog, after both loading screens are hidden.
									gameScene.loadingDialog.isOpen = true;
									DialogManager.GetInstance().ShowOkDialog(null,
											StringsConstants.NO_NETWORK,
											StringsConstants.quit,
											delegate() {
												gameScene.QuitApplication();
											},
											null);
									
								}
									
								yield return false;
							}
						}
						if (www.error == null)
							bytes = www.bytes;

						FileStream stream = System.IO.File.OpenWrite (path);
						stream.Write (bytes, 0, bytes.Length);
						stream.Close ();
						
						// For jpg, jpeg and png names, matched case-sensitively, the texture is
						// cached in DataLoader.textures under the full path. An empty download
						// stores null.
						if(fileName.EndsWith("jpg") || fileName.EndsWith("jpeg") || fileName.EndsWith("png"))
						{
							Texture2D temp = bytes.Length == 0 ? null : www.textureNonReadable;
							if(loader.DataLoader.getInstance().textures.ContainsKey(path))
							{
								loader.DataLoader.getInstance().textures[path] = temp;
							}
							else
							{
								loader.DataLoader.getInstance().textures.Add(path, temp);
							}
						}
					}
					else if(!DataLoader.getInstance().textures.ContainsKey(path))
					{
						if(fileName.EndsWith("jpg") || fileName.EndsWith("jpeg") || fileName.EndsWith("png"))
						{
							www = new WWW("file://" + path);
							yield return www;
							DataLoader.getInstance().textures.Add(path, www.textureNonReadable);
						}
					}
					
					
					// The callback gets the full local path. Exceptions it throws are logged, and
					// the coroutine moves on to the next file.
					if(data.downloadCompleted != null)
					{
						try
						{
							data.downloadCompleted(path);
							data.downloadCompleted = null;
						}
						catch(Exception ex)
						{
							data.downloadCompleted = null;
							Debug.LogException(ex);
						}
					}
					// Frees the WWW used in this pass, whether it was a download or a local
					// texture load, so the next pass starts with a fresh one.
					if(www != null)
					{
						www.Dispose();
						www = null;
					}	
				}
			}
		}
	}
}
