using System.Collections;
using data;
using util;

namespace manager {
	/// <summary>
	/// The player's current special offer: the first of get_user_info's "offers" whose time has not run
	/// out, its store SKU and the timer that counts its remaining seconds down.
	/// </summary>
	public class SpecialOfferManager {

		private static SpecialOfferManager instance;

		public SpecialOfferData currOfferData { get; private set; }

		/// <summary>
		/// Fires once a second and takes a second off currOfferData.EndDate; the scenes add it to their
		/// updateables and listen to it for the offer button's label.
		/// </summary>
		public Timer offerTimer { get; private set; }

		/// <summary>
		/// True once the player's offers are read, so Purchaser can register the offer SKU with the store.
		/// </summary>
		public bool inited { get; private set; }

		public static SpecialOfferManager GetInstance () {
			if (instance == null) {
				instance = new SpecialOfferManager ();
			}
			return instance;
		}

		/// <summary>
		/// The offer is sold under its reward data's SKU (SpecialOfferDialog buys rewardData.Sku), so this
		/// is that SKU.
		/// </summary>
		public string currOfferSku {
			get { return currOfferData == null ? null : currOfferData.rewardData.Sku; }
		}

		/// <summary>
		/// An offer is on while its time lasts and its timer runs (the scene stops the timer once the
		/// offer is bought).
		/// </summary>
		public bool OfferExists () {
			return currOfferData != null && currOfferData.EndDate > 0 && offerTimer.isRuning ();
		}

		/// <summary>
		/// Takes the player's offers (get_user_info "offers"). The timer is a new one each time, so
		/// the listeners of a scene left behind by a restart hear no more of it.
		/// </summary>
		public void Init (IList offers) {
			currOfferData = null;
			foreach (object offer in offers) {
				SpecialOfferData data = new SpecialOfferData ((IDictionary)offer);
				if (data.EndDate > 0) {
					currOfferData = data;
					break;
				}
			}
			SpecialOfferData timed = currOfferData;
			offerTimer = new Timer (1, true, true);
			offerTimer.completeTimerHandler += () => {
				if (timed != null) {
					timed.EndDate--;
				}
			};
			inited = true;
		}
	}

	/// <summary>
	/// One offer of the player (offer_id, user_offer_id, title, description, remaining_seconds and the
	/// RewardData keys).
	/// </summary>
	public class SpecialOfferData {
		public string OfferId { get; set; }
		public string UserOfferId { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Seconds left; below 0 the offer is over.
		/// </summary>
		public long EndDate { get; set; }
		public RewardData rewardData { get; set; }

		public SpecialOfferData (IDictionary json) {
			OfferId = Util.OptString (json, "offer_id", string.Empty);
			UserOfferId = Util.OptString (json, "user_offer_id", string.Empty);
			Name = Util.OptString (json, "title", string.Empty);
			Description = Util.OptString (json, "description", string.Empty);
			EndDate = Util.OptLong (json, "remaining_seconds", 0);
			rewardData = new RewardData (json);
		}
	}
}
