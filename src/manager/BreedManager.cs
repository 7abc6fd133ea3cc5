using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using creature;
using data;
using loader;
using util;

namespace manager
{
	/// <summary>
	/// Breeding of two fish of the player's tank (BreedLabDialog): sends breeding_new, puts the egg
	/// the server made into the tank, records the breed in the log and hands the club its experience.
	/// Also skips the breed wait for seastars (GameScene.SkipBreeding) and checks the colour goals of
	/// a hatched fish.
	/// </summary>
	public class BreedManager
	{
		/// <summary>
		/// The egg the roulette gave (BreedLabDialog.RotateRoulette), sent as breed_type: the colours
		/// of one parent, or mixed colours (COLORED2 at the lowest levels, COLORED3 by the roll,
		/// COLORED4 and COLORED6 the rarer ones, COLORED5 with an elixir).
		/// </summary>
		public static readonly int BREED_TYPE_PARENTS = 1;
		public static readonly int BREED_TYPE_COLORED2 = 2;
		public static readonly int BREED_TYPE_COLORED3 = 3;
		public static readonly int BREED_TYPE_COLORED4 = 4;
		public static readonly int BREED_TYPE_COLORED5 = 5;
		public static readonly int BREED_TYPE_COLORED6 = 6;

		/// <summary>
		/// Goal types of owning fish of a species with a number of colours (29) or with given base
		/// colours (30); GoalManager counts them again from the tank.
		/// </summary>
		private const int GOAL_TYPE_COLOURS_COUNT = 29;
		private const int GOAL_TYPE_BASE_COLOURS = 30;

		private static BreedManager instance;

		/// <summary>
		/// The log entry of the breed being sent; BreedLabDialog fills the parents' species and the
		/// elixir, the reply the rest.
		/// </summary>
		public BreedLogData newCrossBasketData;

		/// <summary>
		/// The club experience of the breed being sent (the male's sell experience).
		/// </summary>
		private int birdClubExp;

		public static BreedManager GetInstanse ()
		{
			if (instance == null) {
				instance = new BreedManager ();
			}
			return instance;
		}

		public static void ClearInstance ()
		{
			instance = null;
		}

		public void setBirdClubExp (int exp)
		{
			birdClubExp = exp;
		}

		/// <summary>
		/// Breeds the two fish: the egg gets a random gender and a name that goes with it. breedExp is
		/// the tank experience of the breed, loftLevel the tank level it reaches (-1: none).
		/// </summary>
		public void CheckBreed (BirdController female, BirdController male, int breedType, int breedExp, int loftLevel, int elixirId)
		{
			BreedLogData log = newCrossBasketData;
			BirdData mother = female.birdData;
			BirdData father = male.birdData;
			int clubExp = birdClubExp;
			int gender = Random.Range (0, 2) == 0 ? BirdData.female : BirdData.male;
			string name = gender == BirdData.male ? Util.GetRandomMaleName () : Util.GetRandomFemaleName ();

			HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
			request.onSuccess += (object response) => {
				GameScene gameScene = (GameScene)DataManager.GetInstanse ().scene;
				gameScene.RunOnMainThread (() => {
					IDictionary reply = (IDictionary)response;
					if (!reply.Contains ("parrot")) {
						DialogManager.GetInstance ().HideLoadingScreen ();
						Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
						return;
					}
					BirdData egg = new BirdData ((IDictionary)reply ["parrot"]);
					CageData cage = DataManager.GetInstanse ().GetUserCurCage ();
					cage.exp += breedExp;
					if (loftLevel != -1) {
						cage.level = loftLevel;
					}
					RecordLog (log, mother, father, egg, cage);
					AddClubExp (clubExp, gameScene);
					// The egg's species is that of its parents: its files are fetched only when
					// they are not on the device yet.
					if (reply.Contains ("resources") && !Directory.Exists (DataManager.GetInstanse ().birdPackPath + "/" + egg.specie)) {
						DataLoader.getInstance ().DownloadBirdResources ((IDictionary)reply ["resources"], () => AddEgg (gameScene, egg, mother, father));
					} else {
						AddEgg (gameScene, egg, mother, father);
					}
				});
			};
			request.onError += (string errorMessage) => {
				((GameScene)DataManager.GetInstanse ().scene).RunOnMainThread (() => {
					DialogManager.GetInstance ().HideLoadingScreen ();
					Util.ShowToastMassage (StringsConstants.JSON_ERROR, Color.white, Constants.TOAST_TIME);
				});
			};
			HttpClientManager.getInstance ().BreedBirds (father.userBirdId, mother.userBirdId, name, gender.ToString (), Global.sizeString, Global.animQualityString,
				breedType, breedExp, loftLevel, elixirId, request);
		}

		private void AddEgg (GameScene gameScene, BirdData egg, BirdData mother, BirdData father)
		{
			gameScene.AddBirdByData (egg);
			DialogManager.GetInstance ().HideLoadingScreen ();
			gameScene.breedCompletedScript.Show (mother.name, father.name, egg);
		}

		/// <summary>
		/// The breed goes into the player's log, and into the lab's log list once that has been
		/// fetched (before, the next fetch brings it from the server).
		/// </summary>
		private void RecordLog (BreedLogData log, BirdData mother, BirdData father, BirdData egg, CageData cage)
		{
			if (log == null) {
				log = new BreedLogData ();
			}
			log.userPetId = int.Parse (egg.userBirdId);
			log.parrotId = egg.birdId;
			log.petCurCageId = int.Parse (cage.userCageId);
			log.name = egg.name;
			log.birdsSpecie = egg.specie;
			log.motherName = mother.name;
			log.fatherName = father.name;
			log.motherProp = new BirdProperties (mother.colours, mother.coloursPlpl, mother.eggType);
			log.fatherProp = new BirdProperties (father.colours, father.coloursPlpl, father.eggType);
			log.childProp = new BirdProperties (egg.colours, egg.coloursPlpl, egg.eggType);
			DataManager.GetInstanse ().userData.logDataList.Add (log);
			if (BreedLabDialog.isRequestSentFlag && BreedLabDialog.instance != null) {
				BreedLabDialog.instance.logsDataList.Add (log);
			}
		}

		/// <summary>
		/// A player in a club gives it the breed's club experience (raised by the club's boost).
		/// </summary>
		private void AddClubExp (int exp, GameScene gameScene)
		{
			UserData user = DataManager.GetInstanse ().userData;
			if (user.clanData == null || !user.configData.canShowClubExp || exp <= 0) {
				return;
			}
			HttpClientManager.RequestObject request = new HttpClientManager.RequestObject ();
			request.onSuccess += (object response) => {
				gameScene.RunOnMainThread (() => {
					IDictionary reply = (IDictionary)response;
					if (user.clanData != null && reply.Contains ("clan")) {
						IDictionary clan = (IDictionary)reply ["clan"];
						user.clanData.clanExp = Util.OptInt (clan, "exp", user.clanData.clanExp);
						user.clanData.clanLevel = Util.OptInt (clan, "level", user.clanData.clanLevel);
						gameScene.InitClubButtonExpBar ();
					}
				});
			};
			HttpClientManager.getInstance ().AddClanExp (user.clanData.clanId, Util.getClubExp (exp).ToString (), request);
		}

		/// <summary>
		/// Ends the breed wait of the fish the breed notice told of (GameScene.ShowBreedNotification),
		/// for the seastars of the time left; with too few seastars the seastar shop opens (or, where
		/// payment is off, a toast tells so). The seastars are sent with the next sync_cage.
		/// </summary>
		public void Skip ()
		{
			GameScene gameScene = (GameScene)DataManager.GetInstanse ().scene;
			IList<BirdData> waiting = new List<BirdData> ();
			int price = 0;
			foreach (BirdController bc in DataManager.GetInstanse ().birdObjects) {
				BirdData bd = bc.birdData;
				if (bd.canShowNotification && !bd.canBreed && bd.age == BirdData.adult) {
					waiting.Add (bd);
					price += Util.CalculateInstantGrowFeather (bd.updateBreedTimeMillis, false);
				}
			}
			if (DataManager.GetInstanse ().userData.feather < price) {
				if (DataManager.GetInstanse ().userData.configData.disablePayment) {
					Util.ShowToastMassage (StringsConstants.HAVE_NOT_MONEY, Color.white, Constants.TOAST_TIME);
				} else {
					gameScene.buyFeathersDialog.Show ();
				}
				return;
			}
			foreach (BirdData bd in waiting) {
				bd.updateBreedTimeMillis = 0;
				bd.canBreed = true;
			}
			gameScene.breedInfoSprite.gameObject.SetActive (false);
			if (price > 0) {
				ActionManager.getInstanse ().breedSpeedUpFeather += price;
				ActionManager.getInstanse ().DoAction (ActionManager.Actions.ACTION_ADD_FEATHER, -price);
				Util.SendSpeedupEvent (gameScene, "Breed", price);
			}
			gameScene.callSyncCage ();
		}

		/// <summary>
		/// A fish of the species has hatched: the goals on the colours of that species' fish are
		/// counted again.
		/// </summary>
		public void CheckColoursGoals (int specie)
		{
			GoalManager.getInstance ().HandleGoal (GOAL_TYPE_COLOURS_COUNT, 0, specie);
			GoalManager.getInstance ().HandleGoal (GOAL_TYPE_BASE_COLOURS, 0, specie);
		}
	}
}
