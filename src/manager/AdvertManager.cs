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
				advert.onCached += OnAdvertCached;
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

		/// <summary>
		/// The tank's free-seastar button is shown while a video is ready (the tank hides it at its start when none is).
		/// </summary>
		private void OnAdvertCached (bool available) {
			GameScene scene = Camera.main.GetComponent<GameScene> ();
			if (scene != null) {
				scene.RunOnMainThread (() => {
					if (AdExists ()) scene.ShowGetFreeSeastarBtn (); else scene.HideGetFreeSeastarBtn ();
				});
			}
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
