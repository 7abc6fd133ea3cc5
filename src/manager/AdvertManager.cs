using System;
using System.Collections.Generic;
using UnityEngine;

namespace manager {
	/// <summary>
	/// The rewarded videos behind the "free seastars" button: shows one from a network that has a video
	/// ready and reports the reward once it was watched to the end.
	/// </summary>
	public class AdvertManager {

		private static AdvertManager instance;

		private IList<Advert> adverts = new List<Advert> ();

		private Action pendingReward;

		private AdvertManager () {
			adverts.Add (new AdColonyAdvert (new VideoAdData (), 0));
			foreach (Advert advert in adverts) {
				advert.onCompleted += OnAdvertCompleted;
				advert.Init ();
			}
		}

		public static AdvertManager GetInstance () {
			if (instance == null) {
				instance = new AdvertManager ();
			}
			return instance;
		}

		public bool AdExists () {
			return ReadyAdvert () != null;
		}

		/// <summary>
		/// Shows a ready video; onReward runs on the scene's main thread once it was watched to the end.
		/// Nothing happens when no video is ready.
		/// </summary>
		public void ShowAd (Action onReward) {
			Advert advert = ReadyAdvert ();
			if (advert == null)
				return;
			pendingReward = onReward;
			advert.Show ();
		}

		private Advert ReadyAdvert () {
			foreach (Advert advert in adverts) {
				if (advert.IsReady ())
					return advert;
			}
			return null;
		}

		private void OnAdvertCompleted () {
			Action reward = pendingReward;
			pendingReward = null;
			if (reward != null) {
				Camera.main.GetComponent<GameScene> ().RunOnMainThread (() => reward ());
			}
		}
	}
}
