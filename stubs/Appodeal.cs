// Stand-in for the Appodeal plug-in: prints what is initialised, shown or hidden, and calls the listeners' callbacks.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common {
	public interface IBannerAdListener { void onBannerLoaded(); void onBannerFailedToLoad(); void onBannerShown(); }
	public interface IInterstitialAdListener { void onInterstitialLoaded(); void onInterstitialFailedToLoad(); void onInterstitialShown(); }
	public interface ISkippableVideoAdListener { void onSkippableVideoLoaded(); void onSkippableVideoFailedToLoad(); void onSkippableVideoShown(); }
	public interface INonSkippableVideoAdListener {}
}

namespace AppodealAds.Unity.Api {

public static class Appodeal {
	static string appKey = string.Empty;
	static IBannerAdListener banner;
	static IInterstitialAdListener interstitial;
	static ISkippableVideoAdListener video;
	//----------------------------------------
	public static void initialize(string key, int adTypes) { Debug.Log("Appodeal initialize: "+key+" "+adTypes); appKey = key; }
	public static void setLogging(bool flag) { Debug.Log("Appodeal logging: "+flag); }
	public static void hide(int adTypes) { Debug.Log("Appodeal hide: "+adTypes); }
	//----------------------------------------
	public static void setBannerCallbacks(IBannerAdListener listener) {
		banner = listener;
		// Fires a load callback at once, and only reports loaded if initialize already stored a
		// non-empty key; the Appodeal plug-in only registers the listener here and reports loading
		// later.
		if (appKey != string.Empty) banner.onBannerLoaded(); else banner.onBannerFailedToLoad();
	}
	public static void setInterstitialCallbacks(IInterstitialAdListener listener) {
		interstitial = listener;
		if (appKey != string.Empty) interstitial.onInterstitialLoaded(); else interstitial.onInterstitialFailedToLoad();
	}
	public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) {
		video = listener;
		if (appKey != string.Empty) video.onSkippableVideoLoaded(); else video.onSkippableVideoFailedToLoad();
	}
	//----------------------------------------
	public static bool show(int adTypes) {
		Debug.Log("Appodeal show: "+adTypes);
		if (adTypes == 8) banner?.onBannerShown();
		if (adTypes == 1) interstitial?.onInterstitialShown();
		if (adTypes == 128) video?.onSkippableVideoShown();
		return appKey != string.Empty;
	}
}

}
