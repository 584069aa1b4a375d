/*
 * Sets up and shows ads from AdMob (Google Mobile Ads) and Appodeal. Init reads ad IDs and keys
 * from the bundled Config. It then fetches a remote JSON config in a coroutine, and ParseAnswer
 * uses that config to switch networks on. A network is switched on only when both its public
 * enable_* switch and the matching server flag are true, so until the server answer arrives every
 * enabled_* flag stays false. After that, showBanner and showInterstitial act on each enabled
 * network independently. Full-screen ads are spaced out by a counter kept in PlayerPrefs and taken
 * modulo adDelitel.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

/// <summary>
/// The class implements the Appodeal listener interfaces so that ParseAnswer can pass this object
/// to Appodeal's set*Callbacks methods.
/// </summary>
public class AdsManager : MonoBehaviour, IBannerAdListener, IInterstitialAdListener,  INonSkippableVideoAdListener,  ISkippableVideoAdListener {	
	/// <summary>
	/// Stays null until RequestBanner runs, which is why showBanner checks it before use.
	/// </summary>
	public BannerView bannerView;
	private InterstitialAd interstitial;
	/// <summary>
	/// These load and failure flags are written only by the network callbacks and event handlers
	/// further down in the class.
	/// </summary>
	private bool loaded_admob_banner=false;
	private bool loaded_admob_interstitial=false;
	private bool fail_banner=false;
	private bool fail_interstitial=false;
	private bool fail_video=false;
	/// <summary>
	/// Divisor for the stored ad counter: a full-screen ad is due only when the counter divides
	/// evenly by it. It defaults to 2 and is replaced by the server's "adCounter" value when that
	/// value is positive. For example, with a divisor of 3, counters 1 and 2 show nothing and 3
	/// shows an ad.
	/// </summary>
	private int adDelitel = 2;
	private int adCounter = 0;
	/// <summary>
	/// Set by showInterstitial. While it is true, HandleInterstitialLoaded shows the AdMob
	/// interstitial as soon as it finishes loading.
	/// </summary>
	private bool showAdmobInterstitialOnLoad = false;
    /// <summary>
    /// These are local switches, such as ones set in the Inspector. The server config can turn on a
    /// network only when its switch here is true.
    /// </summary>
    public bool enable_admob_banner = true;
    public bool enable_admob_interstitial = true;
	public bool enable_appodeal_banner = true;
	public bool enable_appodeal_interstitial = true;
	public bool enable_appodeal_video = true;
	//---------------------------------------------------------------
	private string adMobID1 = string.Empty;
	private string adMobID2 = string.Empty;
	private string appKey = string.Empty;
	private string testDeviceID = string.Empty;
	/// <summary>
	/// The effective on/off state of each network, filled in only by ParseAnswer.
	/// </summary>
	private bool enabled_admob_banner = false;
	private bool enabled_admob_interstitial = false;

	private bool enabled_appodeal_banner = false;
	private bool enabled_appodeal_interstitial = false;
	private bool enabled_appodeal_video = false;
	/// <summary>
	/// When true, each due showInterstitial call shows only one of the Appodeal interstitial or the
	/// video, picked at random, instead of both.
	/// </summary>
	private bool mixAppodealFullAds = false;
	//============================================================================================================
	public AdsManager() {
	Debug.Log("call AdsManager");
	}
	//-------------------------------------------------------------
	public void Init() {
		Debug.Log("call Init");
		// Config.load has to run before the Config.get calls below, because the bundled config is
		// null until it is loaded.
		Config.load();
		adMobID1 = Config.get("adMobID1");
		adMobID2 = Config.get("adMobID2");
		appKey = Config.get("AppodealAppKey");
		testDeviceID = Config.get("testDeviceID");
		// Only starts an asynchronous request, so no network is enabled by the time Init returns.
		LoadExtConfig();
	}
	//-------------------------------------------------------------
	public void showBanner(bool flag) {
		Debug.Log("call showBanner: "+flag);
		if (enabled_admob_banner && bannerView != null) {
		   if (flag) {
			   bannerView.Show();
		   }
		   else {
			   bannerView.Hide();
		   }
		}
		
		if (enabled_appodeal_banner) {
			if (flag) {
				// 8 is the same value ParseAnswer passes to Appodeal.initialize in its banner
				// branch.
				Appodeal.show(8);
			}
			else {
				Appodeal.hide(8);
			}
		}
	}
	//-------------------------------------------------------------
	public void showInterstitial() {
		Debug.Log("call showInterstitial");
		// Set on every call, even when no ad is due this time.
		showAdmobInterstitialOnLoad = true;
		// Reads 1 when nothing is stored yet. Splash also writes 1 on each start.
		adCounter = PlayerPrefs.GetInt("adCounter", 1);
		Debug.Log("adCounter: "+ adCounter);
		// Example with adDelitel 2: a stored value of 1 gives flag2 = 1, so nothing is shown and 2
		// is stored. The next call reads 2, gives flag2 = 0, requests the ads and stores 3.
		int flag2 = adCounter%adDelitel;
		Debug.Log("flag2: "+flag2);
		if (enabled_admob_interstitial && interstitial != null && flag2 == 0) {
		   // This only loads the AdMob ad. It is shown later, when HandleInterstitialLoaded sees
		   // showAdmobInterstitialOnLoad set.
		   interstitial.LoadAd(createAdRequest("interstitial"));
		}
		
		if (flag2 == 0) {
			// The integer overload of Random.Range excludes the upper bound, so rnd is either 0 or
			// 1.
			int rnd = Random.Range(0, 2);
			if (enabled_appodeal_interstitial) {
				// Without mixing, both the interstitial and the video (below) are shown when both
				// are enabled. With mixing, rnd 0 picks the interstitial and rnd 1 picks the
				// video.
				if (mixAppodealFullAds == false || (mixAppodealFullAds && rnd == 0)) {
					Appodeal.show(1);
				}
			}
			if (enabled_appodeal_video) {
				if (mixAppodealFullAds == false || (mixAppodealFullAds && rnd == 1)) {
					Appodeal.show(128);
				}
			}
		}
		// The counter goes up on every call, whether or not an ad was due.
		PlayerPrefs.SetInt("adCounter", adCounter+1);
	}	
	//-------------------------------------------------------------
	private void LoadExtConfig() {
		Debug.Log("call LoadExtConfig");
		// The remote config URL comes from the "cfgUrl" key of the bundled config.
		string url = Config.get("cfgUrl");
		Debug.Log("Load external config from: "+url);
		WWW www = new WWW(url);
		StartCoroutine(WaitForRequest(www, ParseAnswer));		
	}
	//-------------------------------------------------------------
	 IEnumerator WaitForRequest(WWW www, System.Action<string> callback)
	{
		Debug.Log("call WaitForRequest");
		yield return www;
		// check for errors
		if (www.error == null && www.text != string.Empty)
		{
			callback(www.text);
		} 
		else {
			Debug.Log("Error: "+www.error);
		}    
	}
	//-------------------------------------------------------------
	private void ParseAnswer(string s) {		
		Debug.Log("call ParseAnswer");
		Debug.Log("Server config: "+s);
		JSONObject cfg = new JSONObject(s);
		// A top-level "enabled": false stops here, before any network is turned on. A missing
		// "enabled" key does not stop parsing.
		if (cfg.GetField("enabled") != null && cfg.GetField("enabled").b == false) {
            return;
		}	
		if (cfg.GetField("testDeviceID") != null) {
			testDeviceID = cfg.GetField("testDeviceID").str;
		}
		// Only positive values are accepted, so the server can never set the divisor used in
		// showInterstitial's modulo to zero.
		if (cfg.GetField("adCounter") != null && cfg.GetField("adCounter").i > 0) {
			adDelitel = (int)cfg.GetField("adCounter").i;
		}
		
		if (enable_admob_banner && cfg.GetField("banner").GetField("enabled").b) {  // Banner ADS				
			Debug.Log("adMob banner ads enabled!");	
			enabled_admob_banner = true;			
			// The server's ad unit ID replaces the bundled one before RequestBanner reads
			// adMobID1.
			adMobID1 = cfg.GetField("banner").GetField("adMobId").str;
			RequestBanner();
		}
		
		// Clears any show request that showInterstitial recorded before this config arrived.
		showAdmobInterstitialOnLoad = false;
		if (enable_admob_interstitial && cfg.GetField("interstitial").GetField("enabled").b) {  // Interstitial ADS	
			Debug.Log("adMob interstitial ads enabled!");
			enabled_admob_interstitial = true;			
			adMobID2 = cfg.GetField("interstitial").GetField("adMobId").str;
			RequestInterstitial();
		}
		 
		// Each Appodeal ad type below is initialized separately with the same appKey and registers
		// this object for its callbacks.
		if (cfg.GetField("appodeal").GetField("enabled").b) {  // Appodeal ADS
			Debug.Log("Appodeal ads enabled!");
			appKey = cfg.GetField("appodeal").GetField("appKey").str;
			Appodeal.setLogging(true);
			// "mixFullAds" is optional. When it is absent, mixAppodealFullAds keeps its current
			// value, which starts as false.
			if (cfg.GetField("appodeal").GetField("mixFullAds") != null) {
				mixAppodealFullAds = cfg.GetField("appodeal").GetField("mixFullAds").b;
			}
			if (enable_appodeal_banner && cfg.GetField("appodeal").GetField("banner").b) {
				Debug.Log("Show appodeal banner");
				enabled_appodeal_banner = true;
				Appodeal.initialize(appKey, 8);
				Appodeal.setBannerCallbacks(this);
			}
			if (enable_appodeal_interstitial && cfg.GetField("appodeal").GetField("interstitial").b) {
				Debug.Log("Show appodeal interstitial");
				enabled_appodeal_interstitial = true;
				Appodeal.initialize(appKey, 1);
				Appodeal.setInterstitialCallbacks(this);
			}
			if (enable_appodeal_video && cfg.GetField("appodeal").GetField("video").b) {
				Debug.Log("Show appodeal video");
				enabled_appodeal_video = true;
				Appodeal.initialize(appKey, 128);
				Appodeal.setSkippableVideoCallbacks(this);
			}
		}		
	}
	//============================================================================================================
	private void RequestBanner() {
		Debug.Log("call RequestBanner");
		string adUnitId = adMobID1;
		Debug.Log("adUnitId: "+adUnitId);
		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		// Register for ad events.
		bannerView.OnAdLoaded += HandleAdLoaded;
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerView.OnAdOpening += HandleAdOpened;
		bannerView.OnAdClosed += HandleAdClosed;
		bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
		// Load a banner ad.
		bannerView.LoadAd(createAdRequest("banner"));
	}
	//-------------------------------------------------------------
	private  void RequestInterstitial() {
		Debug.Log("call RequestInterstitial");
		string adUnitId = adMobID2;
		Debug.Log("adUnitId:"+adUnitId);
		interstitial = new InterstitialAd(adUnitId);
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
	}
	//-------------------------------------------------------------
	private AdRequest createAdRequest(string type) {
		Debug.Log("call createAdRequest: "+type);
		AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
		if (testDeviceID != string.Empty) {
			builder.AddTestDevice(testDeviceID);
		}
		builder.TagForChildDirectedTreatment(true);
		return builder.Build();		
	}
	//-------------------------------------------------------------
	private void  ShowInterstitialIfLoaded() {
		Debug.Log("call ShowInterstitial");
		// Checks readiness first, so nothing is shown if the ad has not finished loading.
		if (interstitial.IsLoaded()) {
			print("Show Interstitial");
			interstitial.Show();
		} else {
			print("Interstitial is not ready yet.");
		}		
	}
	//-------------------------------------------------------------
	private void  ShowInterstitial() {
		Debug.Log("call ShowInterstitial");
		StartCoroutine(GoogleShowAdWhenReady());
	}
	//-------------------------------------------------------------
	private IEnumerator GoogleShowAdWhenReady() {
		Debug.Log("call GoogleShowAdWhenReady");
		while(!interstitial.IsLoaded()) {
			yield return null;
		}
		Debug.Log("Show admob interstitial");
		interstitial.Show();
	}

	// Appodeal
    // Called when Banner is loaded
    public void onBannerLoaded() { print("Banner loaded"); }
    // Called when Banner failed to load
    public void onBannerFailedToLoad() { print("Banner failed"); fail_banner = true; }
    // Called when Banner is show
    public void onBannerShown() { print("Banner opened"); }
    // Called when Banner is clicked
    public void onBannerClicked() { print("banner clicked"); }
	// Called when Interstitial is loaded
    public void onInterstitialLoaded() { print("Interstitial loaded"); }
    // Called when Interstitial failed to load
    public void onInterstitialFailedToLoad() { print("Interstitial failed"); fail_interstitial = true; }
    // Called when Interstitial is show
    public void onInterstitialShown() { print("Interstitial opened"); }
    // Called when Interstitial is closed
    public void onInterstitialClosed() { print("Interstitial closed"); }
    // Called when Interstitial is clicked
    public void onInterstitialClicked() { print("Interstitial clicked"); }
	// Called when Skippable Video is loaded
    public void onSkippableVideoLoaded() { print("Video loaded");}
    // Callled when Skippable Video faile to load
    public void onSkippableVideoFailedToLoad() { print("Skippable Video failed"); fail_video = true; }
    // Called when Skippable Video is show
    public void onSkippableVideoShown() { print("Skippable Video opened"); }
    // Called when Skippable Video is closed
    public void onSkippableVideoClosed() { print("Skippable Video closed"); }
	// Called when Skippable Video is finished
	public void onSkippableVideoFinished(){ print("Skippable Video finished"); }
     // Called when Non-Skippable Video is loaded
    public void onNonSkippableVideoLoaded() { print("NonSkippable Video loaded"); }
    // Called when Non-Skippable Video failed to load
    public void onNonSkippableVideoFailedToLoad() { print("NonSkippable Video failed"); fail_video = true; }
    // Called when Non-Skippable Video is show
    public void onNonSkippableVideoShown() { print("NonSkippable Video opened"); }
    // Called when Non-Skippable Video is closed
    public void onNonSkippableVideoClosed() { print("NonSkippable Video closed"); }
    // Called when Non-Skippable Video is finished
	public void onNonSkippableVideoFinished(){ print("NonSkippable Video finished"); }

	//Admob
	public void HandleAdLoaded(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleAdLoaded event received."); 		
		// Records that the AdMob banner loaded successfully.
		loaded_admob_banner = true;
	}
	//-------------------------------------------------------------
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args) { 
		MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
		// Records a failed AdMob banner load by clearing the loaded flag and setting the failure
		// flag.
		loaded_admob_banner = false;
		fail_banner = true;
	}
	//-------------------------------------------------------------
	public void HandleAdOpened(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleAdOpened event received");
	}
	//-------------------------------------------------------------
	void HandleAdClosing(object sender, System.EventArgs args)  {
		MonoBehaviour.print("HandleAdClosing event received");
	}
	//-------------------------------------------------------------
	public void HandleAdClosed(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleAdClosed event received");
	}	
	//-------------------------------------------------------------
	public void HandleAdLeftApplication(object sender, System.EventArgs args)  {		
		MonoBehaviour.print("HandleAdLeftApplication event received");
	}
	//-------------------------------------------------------------
	public void HandleInterstitialLoaded(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleInterstitialLoaded event received."); 
		loaded_admob_interstitial = true;
		// The ad is shown only if showInterstitial asked for it. Otherwise it is only marked as
		// loaded.
		if (showAdmobInterstitialOnLoad) {
			ShowInterstitialIfLoaded();
		}
	}
	//-------------------------------------------------------------
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args) { 
		MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
		// A failed load clears the loaded flag and sets the failure flag. No retry happens here.
		loaded_admob_interstitial = false;
		fail_interstitial = true;
	}
	//-------------------------------------------------------------
	public void HandleInterstitialOpened(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleInterstitialOpened event received");
	}
	//-------------------------------------------------------------
	void HandleInterstitialClosing(object sender, System.EventArgs args)  {
		MonoBehaviour.print("HandleInterstitialClosing event received");
	}
	//-------------------------------------------------------------
	public void HandleInterstitialClosed(object sender, System.EventArgs args)  { 
		MonoBehaviour.print("HandleInterstitialClosed event received");
	}
	//-------------------------------------------------------------
	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)  {
		MonoBehaviour.print("HandleInterstitialLeftApplication event received");
	}
	//-------------------------------------------------------------
	//END		
}
