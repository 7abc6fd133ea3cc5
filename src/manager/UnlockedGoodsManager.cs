/*
 * Keeps, for each good type, the ids of goods unlocked early. Init rebuilds the map from the
 * server's list, Unlock adds one good at a time, and IsUnlocked answers from the map.
 */
using System.Collections;
using System.Collections.Generic;
using util;

namespace manager {
	/// <summary>
	/// Goods the player unlocked early for seastars, before reaching their shop level, by type
	/// (get_user_info "unlocked_goods": unlock_id, good_id, good_type).
	/// </summary>
	public class UnlockedGoodsManager {

		public static readonly string TYPE_THEME = "theme";
		public static readonly string TYPE_ITEM = "item";
		public static readonly string TYPE_FISH = "fish";

		private static UnlockedGoodsManager instance;

		/// <summary>
		/// A type's list is made on the first Unlock of that type. Duplicate ids are kept, which
		/// Contains in IsUnlocked does not mind.
		/// </summary>
		private IDictionary<string, IList<string>> goodIdsByType = new Dictionary<string, IList<string>> ();

		public static UnlockedGoodsManager GetInstance () {
			if (instance == null) {
				instance = new UnlockedGoodsManager ();
			}
			return instance;
		}

		public static void ClearInstance () {
			instance = null;
		}

		public void Init (IList unlockedGoods) {
			// Clearing first means a repeated Init replaces the old set instead of adding to it.
			goodIdsByType.Clear ();
			foreach (object good in unlockedGoods) {
				IDictionary json = (IDictionary)good;
				Unlock (Util.OptString (json, "good_type", string.Empty), Util.OptString (json, "good_id", string.Empty));
			}
		}

		public void Unlock (string type, string goodId) {
			if (!goodIdsByType.ContainsKey (type)) {
				goodIdsByType.Add (type, new List<string> ());
			}
			goodIdsByType [type].Add (goodId);
		}

		public bool IsUnlocked (string type, string goodId) {
			return goodIdsByType.ContainsKey (type) && goodIdsByType [type].Contains (goodId);
		}
	}
}
