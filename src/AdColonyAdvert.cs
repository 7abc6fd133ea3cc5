/*
 * Adapts the AdColony plugin to the Advert base class for one rewarded-video zone. Init runs only
 * once: it routes the plugin's callbacks to the base class's events and then configures the
 * plugin. IsReady and Show act on the same zone.
 */
using UnityEngine;


public class AdColonyAdvert : Advert {

	private readonly string APP_ID = "YOUR_ADCOLONY_APP_ID";
	private readonly string ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";

	public AdColonyAdvert (VideoAdData data, int count) {
		adData = data;
		curCount = count;
	}

	public override void Init () {
		if (initStarted)
			return;
		initStarted = true;

		AdColony.OnVideoStarted = FireStartedEvent;
		// Only a successful reward result fires the complete event; a failed one fires nothing.
		AdColony.OnV4VCResult = (success, name, amount) =>  {
				if (success) {
					FireCompleteEvent();
				}
		};
		AdColony.OnAdAvailabilityChange = (available, zoneID) => {
			if (available) {
				FireCachedEvent(true);
			} else {
				FireCachedEvent(false);
			}
		};
		AdColony.Configure ("version:1.0,store:google", APP_ID, new string[] { ZONE_ID });
	}

	public override bool IsReady () {
		return AdColony.IsV4VCAvailable (ZONE_ID);
	}

	public override void Show () {
		AdColony.ShowV4VC(false, ZONE_ID);
	}
}
