/*
 * Logs the player in to Facebook, reads their profile from the Graph API and registers the
 * Facebook id, name and email with the game backend. FacebookLogin hands off to FBLoginCallBack,
 * which requests the profile for SignInToFbInBackend, which posts it to the backend.
 * SignInToFbInBackendHandle then deals with the reply on the main thread. A "replace" reply offers
 * to restore the saved game or keep current progress. Restoring clears the scene and restarts as
 * the saved player; keeping maps the account on the backend, and UpdateGooglePlusOrFbMapHandle
 * restarts on the reply.
 */
using util ;
using UnityEngine ;
using Facebook.Unity ;
using dialog ;
using creature ;

namespace manager {
    public class FacebookManager {		

		private bool rewardFeatherForPageLike = false ;
		private bool hasUserTakenAction = false ;

		/// <summary>
		/// Looked up only once in the constructor; ClearInstance lets the next GetInstance look it
		/// up again.
		/// </summary>
		private GameScene gameScene ;
		private static FacebookManager instance ;


		FacebookManager ()
		{
			gameScene = Camera.main.GetComponent<GameScene> () ;
		}

		public static FacebookManager GetInstance ()
		{
			if (instance == null) {
				instance = new FacebookManager () ;
			}
			return instance ;
		}

		public static void ClearInstance ()
		{
			instance = null ;
		}

		public void FacebookLogin ()
		{
			var perms = new System.Collections.Generic.List<string> () {
			"public_profile",
			"email",
			"user_friends"
			} ;

			// Asks for profile, email and friends read permissions, with FBLoginCallBack handling
			// the result.
			FB.LogInWithReadPermissions (perms, FBLoginCallBack) ;
		}


		public void FBLoginCallBack (ILoginResult response)
		{
			// Checks FB.IsLoggedIn rather than the response, so a cancelled or failed login does
			// nothing.
			if (FB.IsLoggedIn) {	
				AccessToken aToken = AccessToken.CurrentAccessToken ;
				DataManager.GetInstanse ().userData.fbId = aToken.UserId ;
				logger.Logger.GetInstance ().DebugLog ("fblogincallback ") ;
				FB.ActivateApp () ;
				// The reply carries id, name and email, if any, for the backend call.
				FB.API ("/me?fields=email,name,picture.type(large)", HttpMethod.GET, SignInToFbInBackend) ;
			
				if (gameScene != null) {
					gameScene.friendsDialogScript.profileTabScript.loginTxt.text = StringsConstants.GAME_SAVED ;
					gameScene.friendsDialogScript.profileTabScript.loginTxt.color = gameScene.friendsDialogScript.profileTabScript.greenColor ;
				}

			}
		}

        public void SignInToFbInBackend(IGraphResult response)
		{			
			System.Collections.IDictionary d = response.ResultDictionary as System.Collections.IDictionary;
			// A failed Graph request (no network, for one) has no result.
			if (d == null) {
				Util.ShowToastMassage (StringsConstants.failure, Color.white, Constants.TOAST_TIME) ;
				return ;
			}
			// Overwrites the id taken from the access token with the Graph reply's id.
			DataManager.GetInstanse().userData.fbId = d["id"].ToString();

			HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject();

			requestObj.onSuccess += SignInToFbInBackendHandle;
			string email = string.Empty;
			// A reply without email sends an empty string instead.
			if (d["email"] != null)
			{
				email = d["email"].ToString();
			}

			HttpClientManager.getInstance().ConnectToFb(DataManager.GetInstanse().userData.fbId, d["name"].ToString(), email, requestObj);
			logger.Logger.GetInstance().DebugLog("sign in to fb in backend");
		}

		private void SignInToFbInBackendHandle (object jsonObject)
		{
			// The whole reply is handled on the main thread, since it changes dialogs and scenes.
			gameScene.RunOnMainThread (() => {
				System.Collections.IDictionary dict = jsonObject as System.Collections.IDictionary ;


				string message = dict ["status"].ToString () ;
				logger.Logger.GetInstance ().DebugLog ("sign in to fb in backend handle") ;

				if (message.Equals ("replace")) {
					// Both buttons use the same label template: with a saved level of 12 and a
					// current level of 5, OK reads with 12 (restore) and cancel with 5 (keep).
					string restoringUserLvl = dict ["restoringUserLvl"].ToString () ;
					string currentUserLvl = DataManager.GetInstanse ().userData.level.ToString () ;
					string restoreBtnText = string.Format (StringsConstants.gameRestartBtnText, restoringUserLvl) ;
					string keepBtnText = string.Format (StringsConstants.gameRestartBtnText, currentUserLvl) ;

					logger.Logger.GetInstance ().DebugLog ("show alert in fbmanager") ;

					DialogManager.GetInstance ().ShowAlertDialog (StringsConstants.gameExists, StringsConstants.gameExistsDecs, restoreBtnText, keepBtnText, false,
					delegate {
						var mp = jsonObject as System.Collections.IDictionary ;
						// Open dialogs are closed, the scene, loader and local user data are
						// cleared, then the player id and preferences are set to the restoring
						// user, with the tutorial and naming marked done, before the restart.
						try {
							Dialog[] dialogArray = InputController.GetInstance ().dialogList ;
							foreach (Dialog dialog in dialogArray) {
								if (dialog.IsOpen) {
									dialog.Hide () ;
								}
							}
							Camera.main.GetComponent<GameScene> ().clearScene () ;

							loader.DataLoader.getInstance ().Reset () ;
							DialogManager.GetInstance ().HideAlertDialog ();
							DataManager.GetInstanse ().clearUserData () ;

							string restoringUserId = mp ["restoringUserId"].ToString () ;
							logger.Logger.GetInstance ().DebugLog ("restoring user id = " + restoringUserId) ;
							DataManager.GetInstanse ().userData.id = restoringUserId ;

							PreferenceManager.getInstance ().SetTutorialPassed (true) ;
							PreferenceManager.getInstance ().SetSocialinUserId ("-1") ;
							PreferenceManager.SetUserId (restoringUserId) ;

							PreferenceManager.getInstance ().SetHasName (true) ;

							GlobalScene.RestartGame () ;
						
							return ;
						} catch (System.Exception ex) {
							// The scene is already cleared: the game starts again as the player it had.
							Debug.Log (ex.Message + "\n" + ex.StackTrace) ;
							GlobalScene.RestartGame () ;
						}
					},
					delegate {
						var mp = jsonObject as System.Collections.IDictionary ;
						// If starting the map request throws, the exception is dropped and the
						// game doesn't restart.
						try {
							HttpClientManager.RequestObject requestObj = new HttpClientManager.RequestObject () ;
							requestObj.onSuccess += UpdateGooglePlusOrFbMapHandle ;
							// Keeping current progress maps the Facebook account to this player;
							// the game restarts on the reply.
							HttpClientManager.getInstance ().UpdateGooglePlusOrFbMap (DataManager.GetInstanse ().userData.fbId, "fb", requestObj) ;
							return ;
						} catch (System.Exception) {
						}
					},
					null) ;
					// Runs as soon as the alert is shown, before the player chooses either button;
					// the player's data is cleared only when the saved game is restored.
					PreferenceManager.getInstance ().SetJustConnected (true) ;
				} else if (message.Equals ("add") || message.Equals ("done")) {
					Util.ShowToastMassage (StringsConstants.success, Color.white, Constants.TOAST_TIME) ;
				} else {
					// Any other status counts as failure and also hides the alert.
					Util.ShowToastMassage (StringsConstants.failure, Color.white, Constants.TOAST_TIME) ;
					DialogManager.GetInstance ().HideAlertDialog () ;
				}
			}) ;
		}

		/// <summary>
		/// The reply's contents are ignored; its arrival alone triggers the restart.
		/// </summary>
		public void UpdateGooglePlusOrFbMapHandle (object jsonObject)
		{
			// The HTTP reply may arrive off the main thread, where no scene can be loaded.
			gameScene.RunOnMainThread (() => GlobalScene.RestartGame ()) ;
		}
	}
}
