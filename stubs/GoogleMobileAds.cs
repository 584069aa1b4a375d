// Stand-in for the Google Mobile Ads (AdMob) plug-in: an ad loads at once, or fails when its ad unit id is empty; Show/Hide print.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api {

public class AdRequest {
	public List<string> testDevices = new List<string>();
	public class Builder {
		AdRequest request = new AdRequest();
		public Builder AddTestDevice(string deviceId) { request.testDevices.Add(deviceId); return this; }
		public Builder TagForChildDirectedTreatment(bool flag) { return this; }
		public AdRequest Build() { return request; }
	}
}
//----------------------------------------
public class AdFailedToLoadEventArgs : EventArgs {
	public string Message;
}
public class AdSize {
	public static AdSize SmartBanner = new AdSize();
}
public enum AdPosition { Bottom }
//----------------------------------------
public class AdView {
	public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
	public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
	protected string adUnitId;
	protected bool loaded;
	public void LoadAd(AdRequest request) {
		Debug.Log("AdMob load: "+GetType().Name+" "+adUnitId+" test devices:"+string.Join(",", request.testDevices));
		loaded = adUnitId != string.Empty;
		// The load event is raised before LoadAd returns, whereas the AdMob plug-in loads over the
		// network and raises its events later.
		if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
		else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
	}
	public void Show() { Debug.Log("AdMob shown: "+GetType().Name+" "+adUnitId); }
}
//----------------------------------------
public class BannerView : AdView {
	public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
	public void Hide() { Debug.Log("AdMob hidden: BannerView "+adUnitId); }
}
//----------------------------------------
public class InterstitialAd : AdView {
	public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
	public bool IsLoaded() { return loaded; }
}

}
