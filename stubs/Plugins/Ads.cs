// Stand-in for the ad SDKs: AdColony's legacy Unity API and the UnityEngine.Advertisements namespace (imported, nothing used); no video is ready unless a test's own AdColony.MakeVideoReady() makes one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
	internal static class NamespaceMarker { }
}

public static class AdColony
{
	public static Action OnVideoStarted;
	public static Action<bool, string, int> OnV4VCResult;
	public static Action<bool, string> OnAdAvailabilityChange;

	static readonly Dictionary<string, bool> ready = new Dictionary<string, bool>();

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		foreach (string zone in zoneIds) ready[zone] = false;
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return ready.TryGetValue(zoneId, out bool r) && r;
	}

	// Plays the zone's ready video: it starts, is watched to the end and rewards; then the zone has none.
	public static bool ShowV4VC(bool popup, string zoneId)
	{
		if (!IsV4VCAvailable(zoneId)) return false;
		OnVideoStarted?.Invoke();
		ready[zoneId] = false;
		OnV4VCResult?.Invoke(true, "", 0);
		OnAdAvailabilityChange?.Invoke(false, zoneId);
		return true;
	}

	// Test hook: one video becomes ready on every configured zone (nothing in the game or the start calls this).
	public static void MakeVideoReady()
	{
		foreach (string zone in ready.Keys.ToList())
		{
			ready[zone] = true;
			OnAdAvailabilityChange?.Invoke(true, zone);
		}
	}
}
