using UnityEngine;

public static class AdScript {

	// true when an interstitial is ready and shown
	public static bool Begin() {
		if ((GameScript.AdStatus != 2) || (GameController.DataOption.Par7 != 0) || (GooglePlayDownloader.CheckNetworkAvailable() == false)) return false;
		GooglePlayDownloader.showInterstitial();
		GameScript.AdStatus = 0;// the next one gets preloaded
		return true;
	}

	public static void End() {
	}

	// true once the ad has closed
	public static bool Run() {
		return (GooglePlayDownloader.getActivityState() != 1);
	}
}
