/*
 * Keeps one lazily created GoalManager that loads goal definitions, picks the goals that apply to
 * the player's level, tracks their progress and shows a completion dialog. The constructor reads
 * goals from the local database, or requests them over HTTP when the saved goal version differs
 * from the config or the database has none. The HTTP reply is merged on the main thread before the
 * manager marks itself initialized. Game events reach goals through HandleGoal (increments or
 * recounts) and UpdateGoal (absolute counts), both through pooled runnables that walk curGoals.
 * Every change goes through UpdateCountableGoal, which caps, completes, saves and queues a dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using data;
using manager;
using UnityEngine;
using util;

namespace manager
{
	public class GoalManager
	{
		public delegate void GoalLoadCompleteListener ();

		/// <summary>
		/// Raised by Init once goals are ready, both on the database path and after the HTTP reply
		/// is merged.
		/// </summary>
		public event GoalLoadCompleteListener goalLoadCompleteListener;

		[SerializeField]
		private
		static
		GoalManager instance;

		[SerializeField]
		public
		bool isInitialized;

		[SerializeField]
		public
		bool isDisabled;

		[SerializeField]
		private
		IList<GoalData> allGoals;

		private const int SIZE = 26;
		/// <summary>
		/// One timer is reused for every completion dialog; its data field carries the goal that
		/// the dialog will show.
		/// </summary>
		private util.Timer completeDialogDelayTime;
		public bool isMissionsDialogOpened = false;
		[SerializeField]
		public
		GameScene gameScene;

        private System.Threading.Thread goalsThread = null;

		/// <summary>
		/// Goals that apply to the player's level, rebuilt by UpdateCurrentGoals; both runnables
		/// iterate this list.
		/// </summary>
		private IList<GoalData> curGoals = new List<GoalData> ();
		/// <summary>
		/// Completed goals waiting for their dialog; OnDismiss takes the first entry when a dialog
		/// closes.
		/// </summary>
		private IList<GoalData> completeGoals = new List<GoalData> ();
		/// <summary>
		/// Guards only the two pools; the runnables themselves run inline on the calling thread.
		/// </summary>
		private object lockObject = new object ();

		private util.Pool<GoalHandleRunnable> goalHandleRunnablePool = new util.Pool<GoalHandleRunnable> ();
		private util.Pool<GoalUpdateRunnable> goalUpdateRunnablePool = new util.Pool<GoalUpdateRunnable> ();

		/// <summary>
		/// Captured once in the constructor, so Init(object) can still read it after the preference
		/// has been reset.
		/// </summary>
		private bool isJustConnected = false;

		[SerializeField]
		public GoalData curentGoal;

	    public static readonly int SHOW_REWARD_DEF_DELAY_SECONDS = 2;
	    public static readonly int SHOW_REWARD_BREED_DELAY_SECONDS = 10;
		public static
		GoalManager getInstance ()
		{//always return instance!!
			// ClearInstance drops the manager, so the next call runs the constructor, and its
			// loading, again.
			if (instance == null)
				instance = new GoalManager ();
			return instance;
		}

		private GoalManager ()
		{
			// The main camera must carry a GameScene; the HTTP callback runs its work through that
			// scene's main-thread queue.
			gameScene = Camera.main.GetComponent<GameScene> ();
			isJustConnected = PreferenceManager.getInstance ().IsJustConnected ();
			isDisabled = !DataManager.GetInstanse().userData.configData.showGoals;
			// With goals turned off in config, nothing is loaded and isInitialized stays false, so
			// every update method returns early.
			if(isDisabled) {
				isInitialized = false;
				return;
			}
			
			int prefrVersion = PreferenceManager.getInstance ().GetGoalVersion ();
			int dataVersion = DataManager.GetInstanse().userData.configData.goalVersion;
			DbAdapter.GetInstance();
			allGoals = DbAdapter.GetInstance().getAllActiveGoals();

			// Refetch when the saved version differs from the config version or when the database
			// has no active goals; otherwise the cached goals are used as they are.
			if (prefrVersion != dataVersion || (allGoals == null || allGoals.Count == 0)) { 
				HttpClientManager.RequestObject obj = new HttpClientManager.RequestObject();
			
				// GoalAPIOnSuccess finishes loading; until it runs, isInitialized stays false and
				// events are ignored.
				obj.onSuccess += GoalAPIOnSuccess;
				HttpClientManager.getInstance().getGoals(obj);
				logger.Logger.GetInstance().DebugLog("my log !!!!   " + obj.requestString);
			}
			else {
				Init();
			}
		}

		public bool GetIsDisabled() {
			// Goals count as off while the config turns them off or no goal is current yet;
			// isDisabled keeps the config's value, so the goals can still be filled later.
			return isDisabled || (curGoals == null) || curGoals.Count == 0;
		}

		public static
		void ClearInstance ()
		{
			instance = null;
		}

		public IList<GoalData> GetCurrentGoals (bool isUpdate)
		{
			// An empty list is rebuilt on every call, not only when isUpdate is set.
			if (curGoals.Count == 0 || isUpdate) {
				UpdateCurrentGoals ();
			}
			return curGoals;
		}

		public void UpdateCurrentGoals (CageData cageData)
		{
			if (isDisabled || !isInitialized)
				return;
			// Goals are taken in database order, skipping claimed ones, up to the config's
			// goalLimit.
			int curLevel = DataManager.GetInstanse ().userData.level;
			int goalLimit = DataManager.GetInstanse ().userData.configData.goalLimit;
			curGoals.Clear ();
			if (allGoals != null && allGoals.Count > 0) {
				for (int i = 0; i < allGoals.Count; i++) {
					GoalData goalData = allGoals [i];
					int min = goalData.MinLevel;
					int max = goalData.MaxLevel;

					// MinLevel is inclusive and MaxLevel exclusive: a goal with MinLevel 3 and
					// MaxLevel 6 is current for levels 3, 4 and 5.
					if (curLevel >= min && curLevel < max && goalData.Status != GoalData.STATUS_CLAIMED) {
						// Undetermined goals become current when first picked; completed goals
						// keep their status.
						if (goalData.Status == GoalData.STATUS_UNDETERMINED) {
							goalData.Status = GoalData.STATUS_CURRENT;
						}
						curGoals.Add (goalData);
						// Because the check comes after the add, a goalLimit of 0 or less still
						// admits one goal.
						if (curGoals.Count >= goalLimit) {
							break;
						}
					}
				}
			}
			// Counts are then refreshed against the given cage, else the player's current cage,
			// else only for goals without a cage.
			if (cageData != null)
				UpdateCurrentCageGoals (cageData);
			else if (DataManager.GetInstanse () != null && DataManager.GetInstanse ().GetUserCurCage () != null)
				UpdateCurrentCageGoals (DataManager.GetInstanse ().GetUserCurCage ());
			else
				UpdateCurrentCageGoals (null);
		}

		public void UpdateCurrentGoals ()
		{
			UpdateCurrentGoals (null);
		}

		public void UpdateCurrentCageGoals (CageData cageData)
		{
			try {
				// The GameScene is reread from the main camera on every call; if that throws, the
				// exception is logged and the earlier reference is kept.
				this.gameScene = Camera.main.GetComponent<GameScene> ();
			} catch (Exception e) {
				Debug.Log (e.StackTrace);
			}
			if (isDisabled || !isInitialized)
				return;
			// With no current goals the goal button is hidden; with no scene, the manager disables
			// itself, which also makes every later update return early.
			if (curGoals == null || curGoals.Count == 0) {
				if (gameScene != null) {
					gameScene.HideGoalBtn ();
				} else
					isDisabled = true;
			} else if (gameScene != null && gameScene.goalButton.GetComponent<GoalBtnScript> () == null) {
				// The button is shown only while it has no GoalBtnScript component.
				gameScene.ShowGoalBtn ();
			}

			for (int i = 0; i < curGoals.Count; i++) {
				GoalData goalData = curGoals [i];
				int goalType = goalData.Type;
				// With a cage, goal types 29 and 30 enter this branch whatever their cage. A goal's
				// Cage is 1-based against the 0-based cage index, and 0 means the goal is not tied
				// to a cage.
				if (cageData != null && (goalData.Cage != 0 && goalData.Cage == cageData.index + 1
				    || goalData.Type == 29 || goalData.Type == 30)) {
					int val;
					int count;
					switch (goalType) {
					// Each case computes an absolute count from the cage and passes it to
					// UpdateCountableGoal, which ignores counts that have not changed.
					case 10:
						val = goalData.Value;
						count = cageData.getBirdCount (val);
						UpdateCountableGoal (goalData, count);
						break;
					//if bird, count birds of same kind
					case 1://specye
						val = goalData.Value;
						count = cageData.getBirdCountById (val.ToString ());
						UpdateCountableGoal (goalData, count);
						break;
					case 29://bred
						if (goalData.goalParams != null) {
							val = goalData.Value;
							count = cageData.GetBirdCountByColorCntAndSpecie (val.ToString (),
								goalData.goalParams.coloursCount);
							UpdateCountableGoal (goalData, count);
						}
						break;
					case 30://bred
						// Type 30 is skipped while viewing a friend's cage and when the goal has
						// no base colour names.
						if (goalData.goalParams != null &&
							goalData.goalParams.baseColoursNames != null &&
							util.Global.currentViewMode != util.Global.ViewMode.viewModeFriend
							) {
							val = goalData.Value;
							count = cageData.GetBirdWithExactColorCnt (val.ToString (), goalData.goalParams.baseColoursNames);
							UpdateCountableGoal (goalData, count);
						}
						break;

					case 2:
						val = goalData.Value;
						count = cageData.getItemCount (val);
						UpdateCountableGoal (goalData, count);
						break;
					case 12:
						count = cageData.getItemCount ();
						UpdateCountableGoal (goalData, count);
						break;
					}
				} else if (cageData == null || goalData.Cage == 0) {
					// Goals without a cage, or every goal when no cage is known, take only these
					// account-wide counts.
					switch (goalType) {
					case 5:
						int cageCount = DataManager.GetInstanse ().userData.cages.Count;
						UpdateCountableGoal (goalData, cageCount);
						break;

					case 26:
						if (DataManager.GetInstanse ().userData.clanData != null) {
							// Type 26 completes as soon as the user has clan data.
							instance.HandleJoinChat (goalData);
						}
						break;
					case 25:
						// One entry of the friends list is left out of the count.
						int friendCount = DataManager.GetInstanse ().userData.friendsDataList.Count - 1;
						UpdateCountableGoal (goalData, friendCount);
						break;
					}
				}
			}
		}

		private void Init ()
		{
			// isInitialized must be set before UpdateCurrentGoals can do anything, since that
			// method returns early until then.
			isInitialized = true;
            OnGoalLoadCompleteListener();
		}

		public void OnGoalLoadCompleteListener()
		{
			if (goalLoadCompleteListener != null)
				goalLoadCompleteListener();
		}

		private void Init (object goalDataJson)
		{
			// The response must be a List<object> of dictionaries; a different shape makes the
			// casts throw.
			allGoals = new List<GoalData> ();
			IList<object> goalsJsonList = (List<object>)goalDataJson;
			int curLevel = DataManager.GetInstanse ().userData.level;

			IList<GoalData> dbGoalsList = DbAdapter.GetInstance ().GetAllGoals ();
			for (int i = 0; i < goalsJsonList.Count; i++) {
				GoalData goalData = new GoalData ((IDictionary)goalsJsonList [i]);
				bool known = false;
				if (dbGoalsList != null && dbGoalsList.Count > 0) {
					for (int j = 0; j < dbGoalsList.Count; j++) {
						GoalData curGoal = dbGoalsList [j];
					
						if (curGoal.Id == goalData.Id) {
							curGoal.Update (goalData);
							DbAdapter.GetInstance ().CreateOrUpdateGoal (curGoal);
							// A known, unclaimed goal is kept when the live preference reports not
							// just connected, or when the flag captured in the constructor reports
							// that it was.
							if (curGoal.Status != GoalData.STATUS_CLAIMED && !PreferenceManager.getInstance ().IsJustConnected ()) {
								allGoals.Add (curGoal);
							} else if (isJustConnected && curGoal.Status != GoalData.STATUS_CLAIMED) {
								allGoals.Add (curGoal);
							}
							known = true;
							break;
						}
					}
				}
				// Only unknown goals face this level check: a new goal with MaxLevel 10 is neither
				// stored nor kept at level 10.
				if (goalData.MaxLevel > curLevel && !known) {
					DbAdapter.GetInstance ().CreateOrUpdateGoal (goalData);
					allGoals.Add (goalData);
				}
			}

			// Claimed ids from user data override the stored status; the inner loop breaks right
			// after Remove, so each id removes at most one goal and the loop never indexes past
			// the shortened list.
			long[] claimedIds = DataManager.GetInstanse ().userData.claimedGoalsIds;
			logger.Logger.GetInstance ().DebugLog ("is just connected: ");
			if (claimedIds != null && claimedIds.Length != 0) {
				for (int k = 0; k < claimedIds.Length; k++) {
					for (int i = 0; i < allGoals.Count; i++) {
						GoalData goal = allGoals [i];
						if (goal.Id == claimedIds [k]) {
							goal.Status = GoalData.STATUS_CLAIMED;
							DbAdapter.GetInstance ().CreateOrUpdateGoal (goal);
							allGoals.Remove (goal);
							break;
						}
					}
				}
			}
			if (isJustConnected) {
				// Reset after the merge so later reads of the preference report false.
				PreferenceManager.getInstance ().SetJustConnected (false);
			}
			// Init comes first because UpdateCurrentGoals returns early until isInitialized is
			// set.
			Init ();
			UpdateCurrentGoals (null);
		}

		private void CompleteDialog (GoalData goal)
		{ 
			// A goal is queued only if it is unclaimed and the goals list dialog is closed; the
			// timer shows it later.
			if (goal.Status != GoalData.STATUS_CLAIMED && !gameScene.goalsDialogScript.IsOpen) {
				completeGoals.Add (goal);

				try {
					gameScene.RunOnMainThread (delegate {
					});
				} catch (Exception e) {
					Debug.Log ("google analytics " + e.Message);
				}
				InitTimer (goal);
			}
		}


		private void InitTimer (GoalData goal)
		{
			if (goal.Status != GoalData.STATUS_CLAIMED && !gameScene.goalsDialogScript.IsOpen) {
				// The first completion creates the timer and registers it with the scene. Later
				// completions reset and restart it, so a new completion postpones the pending
				// dialog and replaces its goal.
				if (completeDialogDelayTime == null) {
					completeDialogDelayTime = new util.Timer (1, false, true);
					completeDialogDelayTime.completeTimerHandler += TimerCompleteHandler; 
					gameScene.AddUpdateable (completeDialogDelayTime);
				} else {
					completeDialogDelayTime.reset ();
					completeDialogDelayTime.start ();
				}
				completeDialogDelayTime.data = goal;
			} else
				completeGoals.Remove (goal);
		}

		private void TimerCompleteHandler ()
		{
			// Shows whichever goal was set on the timer last.
			ShowGoalCompleteDialog ((GoalData)completeDialogDelayTime.data);
		}

		private void ShowGoalCompleteDialog (GoalData goal)
		{
			if (goal.Status != GoalData.STATUS_CLAIMED && !gameScene.goalsDialogScript.IsOpen) {
				curentGoal = goal;
				 
				// The shared timer is paused and reset while the dialog is visible.
				completeDialogDelayTime.pause ();
				completeDialogDelayTime.reset ();
				 
				completeGoals.Remove (goal);
				// OnDismiss moves on to the next queued goal; the claim button calls ClaimGoal,
				// which acts on curentGoal.
				gameScene.goalCompleteDialogScript.onHide += OnDismiss;
				gameScene.goalCompleteDialogScript.Show (goal);
				EventDelegate.Add (gameScene.goalCompleteDialogScript.ClaimBtn.onClick, ClaimGoal);
			} else
				completeGoals.Remove (goal);
		}

		private void OnDismiss ()
		{ 
			// After a dialog closes, the oldest queued goal restarts the timer; if none is left,
			// the timer is stopped.
			if (completeGoals.Count > 0) {
				GoalData gd = completeGoals [0];
				if (gd.Status != GoalData.STATUS_CLAIMED) {
					completeDialogDelayTime.reset ();
					InitTimer (gd);
				}
			} else {
				completeDialogDelayTime.pause ();
				completeDialogDelayTime.reset ();
			}
		}

		public void ClaimGoal ()
		{
			// Marks the goal claimed, reports the claim action and saves it. Rebuilding the
			// current goals then drops it from curGoals before the goals list is refreshed.
			curentGoal.Status = GoalData.STATUS_CLAIMED;
            ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_CLAIM_GOAL, curentGoal, false);
			DbAdapter.GetInstance().CreateOrUpdateGoal(curentGoal);

			gameScene.goalCompleteDialogScript.Hide ();
			UpdateCurrentGoals();
			if (gameScene.goalsDialogScript != null) {
				gameScene.goalsDialogScript.UpdateGoalView (getInstance ().GetCurrentGoals (true));
			}
		}

		private void HandleJoinChat (GoalData cur)
		{
			// Completion happens once; claimed or already completed goals are left alone, so their
			// dialog is not queued twice.
			if (cur.Status == GoalData.STATUS_CLAIMED || cur.Status == GoalData.STATUS_COMPLETED) {
				return;
			}
			cur.Status = GoalData.STATUS_COMPLETED;
			CompleteDialog (cur);
			DbAdapter.GetInstance ().CreateOrUpdateGoal (cur);
		}

		private void HandleLevelUp (GoalData cur)
		{
			if (cur.Status == GoalData.STATUS_CLAIMED || cur.Status == GoalData.STATUS_COMPLETED) {
				return;
			}
			int curLevel = DataManager.GetInstanse ().userData.level;
			// Completes only when the level equals Value exactly, e.g. Value 7 completes at level
			// 7 but not at level 8.
			if (curLevel == cur.Value) {
				cur.Status = GoalData.STATUS_COMPLETED;
				CompleteDialog (cur);
				DbAdapter.GetInstance ().CreateOrUpdateGoal (cur);
			}
		}

		public void HandleGoal (int goalType, int coin, int goalValue)
		{
			logger.Logger.GetInstance ()
				.DebugLog ("handleGoal cur type : " + goalType + 
				" isInitialized: " + isInitialized + " iddesabled: " + isDisabled);
			// Events that arrive before initialization or while disabled are dropped, not queued.
			if (!isInitialized || isDisabled) {
				return;
			}

			GoalHandleRunnable goalHandleRunnable;
			lock (lockObject) {
				goalHandleRunnable = goalHandleRunnablePool.Obtain ();
			}
			// If the pool yields no runnable, the event is skipped.
			if (goalHandleRunnable == null) {
				return;
			}
			goalHandleRunnable.coin = coin;
			goalHandleRunnable.goalType = goalType;
			goalHandleRunnable.goalValue = goalValue;
			// Runs inline on the caller's thread; the runnable returns itself to the pool at the
			// end of Run.
			goalHandleRunnable.Run ();
		}

		public void HandleGoal (int type)
		{
			HandleGoal (type, 0, 0);
		}

		public void HandleGoal (int type, int coin)
		{
			HandleGoal (type, coin, 0);
		}

		public void GoalAPIOnSuccess(System.Object response) {
			// Merges on the main thread, then saves the config's goal version so that the next
			// construction can use the database instead of refetching.
			gameScene.RunOnMainThread(() => {
				Init(response);
				PreferenceManager.getInstance().SetGoalVersion(DataManager.GetInstanse().userData.configData.goalVersion);
			});
		}

		public void SpendCoin (int coin)
		{
				for (int i = 0; i < instance.curGoals.Count; i++) {
					GoalData curGoal = instance.curGoals [i];
					if (curGoal.Type == 18) {
						// Adds the absolute value of coin, so spending passed as -50 or as 50 both
						// add 50 to each type 18 goal.
						instance.UpdateCountableGoal (curGoal, curGoal.CurCount + Math.Abs (coin));
					}
				}
		}

		private bool UpdateCountableGoal (GoalData goalData, int newCount)
		{
			bool isUpdated = false;
			// The goal changes only when the count differs and the goal is neither claimed nor
			// completed. The count is capped at Count, and reaching it completes the goal.
			// Example: Count 5, CurCount 4, newCount 7 stores 5 and completes. The goal is saved
			// in both cases, and the return value tells whether anything changed.
			if (newCount != goalData.CurCount && goalData.Status != GoalData.STATUS_CLAIMED &&
			    goalData.Status != GoalData.STATUS_COMPLETED) {
				goalData.CurCount = newCount;
				if (goalData.CurCount > goalData.Count) {
					goalData.CurCount = goalData.Count;
				}
				if (goalData.CurCount >= goalData.Count) {
					goalData.Status = GoalData.STATUS_COMPLETED;
					if (ShopDataManager.IsInitialized)
						CompleteDialog (goalData);
					else { //ждем когда залоадится шоп
                        ShopDataManager.GetInstance().onShopDataLoadComplete += () => CompleteDialog(goalData);
					}
				}
				DbAdapter.GetInstance ().CreateOrUpdateGoal (goalData);
				isUpdated = true;
			}
			return isUpdated;
		}

		public void UpdateGoal (int type, int arg1, int arg2, int arg3, object arg4)
		{
			if (isDisabled || !isInitialized) {
				return;
			}
			GoalUpdateRunnable goalUpdateRunnable;
			lock (lockObject) {
				goalUpdateRunnable = goalUpdateRunnablePool.Obtain ();
			}
			if (goalUpdateRunnable == null) {
				return;
			}
			goalUpdateRunnable.goalType = type;
			goalUpdateRunnable.arg1 = arg1;
			goalUpdateRunnable.arg2 = arg2;
			goalUpdateRunnable.arg3 = arg3;
			goalUpdateRunnable.arg4 = arg4;
			goalUpdateRunnable.Run ();
		}

		public class GoalHandleRunnable
		{
			public int goalType;
			public int coin;
			public int goalValue;

			public GoalHandleRunnable ()
			{
			}

			public void Run ()
			{
				bool hasUpdate = false;
				// Applies one event to each current goal of the same type. Counters add one; types
				// 29 and 30 recount the current cage; value types add one only on a matching
				// Value; types 9 and 26 use their own completion checks.
				for (int i = 0; i < instance.curGoals.Count; i++) {
					GoalData curGoal = instance.curGoals [i];
					// Only goals for the current cage (Cage is index + 1) or goals with no cage
					// (Cage 0) react to the event; with no current cage, only the latter.
					CageData curCage = DataManager.GetInstanse ().GetUserCurCage ();
					if ((curGoal.Cage != 0 && curCage != null && curGoal.Cage == curCage.index + 1) || curGoal.Cage == 0) {
						if (goalType == curGoal.Type) {
							switch (goalType) {
								//just count
								case 5:
								case 12:
								case 14:
								case 15:
								case 16:
								case 21:
								case 22:
								case 24:
								case 25:
									hasUpdate = instance.UpdateCountableGoal (curGoal, curGoal.CurCount + 1);
									break;
								case 29:
									if (curGoal.goalParams != null && curCage != null) {
										int specyId = curGoal.Value;
										int birdCount = DataManager.GetInstanse ().GetUserCurCage ().
										                          GetBirdCountByColorCntAndSpecie (specyId.ToString (),
											                          curGoal.goalParams.coloursCount);
										hasUpdate = instance.UpdateCountableGoal (curGoal, birdCount);
									}
									break;
								case 30:
									if (curGoal.goalParams != null && curGoal.goalParams.baseColoursNames != null && curCage != null &&
									    util.Global.currentViewMode != util.Global.ViewMode.viewModeFriend) {
										int speciesId = curGoal.Value;
										int count = DataManager.GetInstanse ().GetUserCurCage ().
										                        GetBirdWithExactColorCnt (speciesId.ToString (),
											                        curGoal.goalParams.baseColoursNames);
										hasUpdate = instance.UpdateCountableGoal (curGoal, count);
									}
									break;
								case 1:
								case 2:
								case 4:
								case 6:
								case 10:
									// Counted only when the event's goalValue equals the goal's
									// Value, e.g. goalValue 3 advances only goals with Value 3.
									if (curGoal.Value == goalValue) {
										hasUpdate = instance.UpdateCountableGoal (curGoal, curGoal.CurCount + 1);
									}
									break;
								case 13:
									break;
								case 9:
									instance.HandleLevelUp (curGoal);
									break;
								case 26:
									instance.HandleJoinChat (curGoal);
									break;
								case 27:
									hasUpdate = instance.UpdateCountableGoal (curGoal, curGoal.CurCount + 1);
									break;
							case 28:
								hasUpdate = instance.UpdateCountableGoal(curGoal, curGoal.CurCount + 1);
								break;
							case 31:
								hasUpdate = instance.UpdateCountableGoal(curGoal, curGoal.CurCount + 1);
								break;
							}
						}
					}
				}
				if (hasUpdate) {
					instance.gameScene.ShowGoalProgress ();
				}
				// The runnable returns to the pool only after the loop, so its fields stay set
				// while it runs.
				lock (instance.lockObject) {
					instance.goalHandleRunnablePool.Free (this);
				}
			}
		}

		private class GoalUpdateRunnable
		{
			public int goalType;
			public int arg1;
			public int arg2;
			public int arg3;
			public object arg4;

			public GoalUpdateRunnable ()
			{
			}

			public void Run ()
			{
				// Sets absolute counts: arg1 is the new count, arg2 the goal's Value (or the cage
				// for type 12), and arg3 the cage for types 1, 2 and 10. Unlike
				// GoalHandleRunnable, this does not filter by the current cage.
				for (int i = 0; i < instance.curGoals.Count; i++) {
					GoalData curGoal = instance.curGoals [i];
					if (goalType == curGoal.Type) {
						switch (goalType) {
						case 15:break;
						case 6:
						case 22:break;
						case 5:break;
						case 24:break;
						case 16:break;
						case 21:break;
						case 1://specye
						case 2:
						case 10:
							// Example: UpdateGoal(1, 4, 7, 2, null) sets to 4 every type 1 goal
							// with Value 7 and Cage 2.
							if (curGoal.Value == arg2 && curGoal.Cage == arg3) {
								instance.UpdateCountableGoal (curGoal, arg1);
							}
							break;
						case 12://cage
							if (curGoal.Cage == arg2) {
								instance.UpdateCountableGoal (curGoal, arg1);
							}
							break;
						case 25://count friends
							instance.UpdateCountableGoal (curGoal, arg1);
							break;
						case 13:break;
						case 14:break;
						case 29:
							if (curGoal.goalParams != null) {
								int specyId = curGoal.Value;
								// Recounts from the player's current cage rather than from the
								// arguments.
								int birdCount = DataManager.GetInstanse ().GetUserCurCage ().
								                          GetBirdCountByColorCntAndSpecie (specyId.ToString (), curGoal.goalParams.coloursCount);
								instance.UpdateCountableGoal (curGoal, birdCount);
							}
							break;
						case 30:
							if (curGoal.goalParams != null && curGoal.goalParams.baseColoursNames != null &&
							    util.Global.currentViewMode != util.Global.ViewMode.viewModeFriend) {
								int speciesId = curGoal.Value;
								int count = DataManager.GetInstanse ().GetUserCurCage ().
								                        GetBirdWithExactColorCnt (speciesId.ToString (), curGoal.goalParams.baseColoursNames);
								instance.UpdateCountableGoal (curGoal, count);
							}
							break;
						case 9:
							instance.HandleLevelUp (curGoal);
							break;
						case 26:
							instance.HandleJoinChat (curGoal);
							break;
						case 27:
							instance.UpdateCountableGoal (curGoal, arg1);
							break;
						case 28:
							instance.UpdateCountableGoal (curGoal, arg1);
							break;
						case 31:
							instance.UpdateCountableGoal (curGoal, arg1);
							break;
						}
					}
				}
				lock (instance.lockObject) {
					instance.goalUpdateRunnablePool.Free (this);
				}
			}
		}

		public void UpdateGoalsFromDb ()
		{
			if (isDisabled || !isInitialized) {
				return;
			}
			// Reloads active goals from the database and reselects the current ones; does nothing
			// until initialized.
			allGoals = DbAdapter.GetInstance().getAllActiveGoals();
			UpdateCurrentGoals(null);
		}

		public void ClearCache() {
			if (isDisabled || !isInitialized) {
				return;
			}
			// Clears stored goals and saves version -1; the constructor refetches whenever the
			// saved version and the config version differ.
			DbAdapter.GetInstance().ClearGoals();
			PreferenceManager.getInstance().SetGoalVersion(-1);
		}
	}
}
