// What the shell does, run through its scripts as the example joins them (scenes from Program.RegisterScenes).
// Needs the stand-in server on localhost:8701 (README.md).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShellTests {
	/// <summary>
	/// This is the folder that Resources.Load reads from; the tests write config and sound files
	/// into it, and nothing here deletes them afterwards.
	/// </summary>
	string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
	//----------------------------------------
	public ShellTests() {
		System.Threading.ThreadPool.SetMinThreads(8, 8); // the test host and the paced frames block pool threads that the downloads need
		// xUnit builds a new instance for each test, so each test gets its own folder. PlayerPrefs
		// reloads whenever this path changes, so stored prefs and downloaded files never carry
		// over from one test to the next.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "shell-tests", Guid.NewGuid().ToString());
		// Some tests leave this shared static at NotReachable, so it is reset for every test.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Registering again replaces the same three dictionary entries by name.
		Program.RegisterScenes();
	}
	//----------------------------------------
	static string Output(Action a) {
		StringWriter w = new StringWriter();
		TextWriter old = Console.Out;
		// Everything Debug.Log prints goes to the StringWriter while a runs; the finally block
		// puts the old writer back even when a throws.
		Console.SetOut(w);
		try { a(); } finally { Console.SetOut(old); }
		return w.ToString();
	}
	//----------------------------------------
	static void Frames(double seconds) { // paced to the clock, as the example runs them
		// Runs whole 0.05 s frames until Player.time has moved on by seconds; for example,
		// Frames(0.5) runs 10 frames.
		for (double end = Player.time + seconds - 1e-6; Player.time < end; System.Threading.Thread.Sleep(50)) Player.Frame(0.05f);
	}
	//----------------------------------------
	AdsManager Ads(string cfgUrl) {
		// Every id and key in this file is empty, so any ad unit id or Appodeal key that the tests
		// find in the log has to come from the config at cfgUrl.
		File.WriteAllText(Path.Combine(resources, "testAds.json"), "{\"adMobID1\":\"\",\"adMobID2\":\"\",\"AppodealAppKey\":\"\",\"testDeviceID\":\"\",\"cfgUrl\":\""+cfgUrl+"\"}");
		// cfgName points at the file just written only while Init runs, then goes back to
		// mainConfig for later scenes; keep these three lines in this order.
		Config.cfgName = "testAds";
		AdsManager adm = new GameObject("AdsManager").AddComponent<AdsManager>();
		adm.Init();
		Config.cfgName = "mainConfig";
		// Half a second of frames runs the pending Start calls and gives the cfgUrl download time
		// to finish before callers look at the log or call show methods.
		Frames(0.5);
		return adm;
	}
	//============================================================================================================
	[Fact]
	public void Splash_starts_the_ads_and_fades_to_OtherApps() {
		Player.LoadScene("Splash");
		Frames(0.05);
		// The prefs file is new for this test, so a 1 here was written during this first frame.
		Assert.Equal(1, PlayerPrefs.GetInt("adCounter", 0));
		Assert.NotNull(GameObject.Find("AdsManager"));
		// Initiate.Fade only sets Player.next, so the new scene appears in Player.scene one frame
		// after the fade is asked for.
		Frames(2.5);
		Assert.Equal("OtherApps", Player.scene);
	}
	//----------------------------------------
	[Fact]
	public void Ads_config_from_the_server_is_applied() {
		string log = Output(() => Ads(Program.server+"ads.json"));
		Assert.Contains("AdMob load: BannerView ca-app-pub-0000000000000000/3333333333 test devices:SIMULATOR,stand-in-device", log);
		Assert.Contains("HandleAdLoaded event received.", log);
		Assert.Contains("Appodeal initialize: appodeal-key-server 128", log);
		Assert.Contains("Video loaded", log);
	}
	//----------------------------------------
	[Fact]
	public void Ads_config_disabled_or_not_downloaded_applies_nothing() {
		string off = Path.Combine(Application.persistentDataPath, "off.json");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(off, "{\"enabled\": false, \"banner\": {\"enabled\": true, \"adMobId\": \"x\"}}");
		AdsManager adm = null;
		string log = Output(() => { adm = Ads("file://"+off); adm.showBanner(true); });
		Assert.DoesNotContain("enabled!", log);
		Assert.DoesNotContain("shown", log);
		Assert.Contains("Error: ", Output(() => Ads(Program.server+"missing.json")));
	}
	//----------------------------------------
	[Fact]
	public void Banner_is_shown_then_hidden() {
		AdsManager adm = Ads(Program.server+"ads.json");
		string log = Output(() => adm.showBanner(true));
		Assert.Contains("AdMob shown: BannerView", log);
		Assert.Contains("Appodeal show: 8", log);
		log = Output(() => adm.showBanner(false));
		Assert.Contains("AdMob hidden: BannerView", log);
		Assert.Contains("Appodeal hide: 8", log);
	}
	//----------------------------------------
	[Fact]
	public void Interstitial_is_skipped_at_adCounter_1_and_shown_at_2() {
		AdsManager adm = Ads(Program.server+"ads.json");
		// The counter is set directly in this test's prefs. A call at 1 only moves it on, while a
		// call at 2 shows the interstitials.
		PlayerPrefs.SetInt("adCounter", 1);
		string log = Output(adm.showInterstitial);
		Assert.DoesNotContain("shown", log);
		Assert.DoesNotContain("Appodeal show", log);
		Assert.Equal(2, PlayerPrefs.GetInt("adCounter", 0));
		log = Output(adm.showInterstitial);
		Assert.Contains("AdMob shown: InterstitialAd", log);
		Assert.Contains("Appodeal show: 1", log);
		Assert.Contains("Appodeal show: 128", log);
		Assert.Equal(3, PlayerPrefs.GetInt("adCounter", 0));

		string video = Path.Combine(Application.persistentDataPath, "video.json"); // Appodeal video on, its interstitial off
		File.WriteAllText(video, "{\"banner\": {\"enabled\": false}, \"interstitial\": {\"enabled\": false}, \"appodeal\": {\"enabled\": true, \"appKey\": \"k\", \"banner\": false, \"interstitial\": false, \"video\": true}}");
		adm = Ads("file://"+video);
		// The counter is 2 again, the value at which the earlier call showed ads.
		PlayerPrefs.SetInt("adCounter", 2);
		Assert.Contains("Appodeal show: 128", Output(adm.showInterstitial));
	}
	//----------------------------------------
	[Fact]
	public void OtherApps_lists_the_apps_online_then_offline_from_the_stored_config() {
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma-decimal device: the config's positions are written with dots
		Player.LoadScene("Splash");
		// Splash fades after about 2.5 s; the remaining second lets OtherApps download its config
		// and images. The banner check looks only at the log after that scene was loaded.
		string log = Output(() => Frames(3.5));
		Assert.Contains("AdMob shown: BannerView", log.Substring(log.IndexOf("load scene: OtherApps")));
		Assert.Contains("\"items\"", PlayerPrefs.GetString("OtherAppsCfg"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "racing.png")));
		// The first loop pass checks the scene that was built online. The second pass rebuilds it
		// with no network, so the same names, data, positions and sizes must come from the stored
		// OtherAppsCfg and the saved images.
		Application.internetReachability = NetworkReachability.NotReachable;
		foreach (bool offline in new[] { false, true }) {
			if (offline) { Player.LoadScene("OtherApps"); Frames(0.5); }
			Transform[] apps = GameObject.Find("Apps").transform.Cast<Transform>().ToArray();
			// Transform enumerates its children in SetParent order, so this is the order in which
			// the apps were attached.
			Assert.Equal(new[] { "puzzle.png", "racing.png", "soon.png" }, apps.Select(t => t.gameObject.name));
			Assert.Equal("com.example.racing", apps[1].GetComponent<UserData>().data);
			// 150.5 and 100 are exact in float, so an exact comparison is valid.
			Assert.Equal((150.5f, 100f), (apps[1].localPosition.x, apps[1].localPosition.y));
			Assert.Equal((100f, 80f), (((RectTransform)apps[1]).sizeDelta.x, ((RectTransform)apps[1]).sizeDelta.y));
		}
	}
	//----------------------------------------
	[Fact]
	public void Tapping_an_app_launches_it_opens_its_store_page_or_does_nothing() {
		// installed is static and never cleared, so puzzle stays installed for any later test in
		// this process.
		AndroidJavaObject.installed.Add("com.example.puzzle");
		Player.LoadScene("OtherApps");
		Frames(0.5);
		Assert.Contains("startActivity: com.example.puzzle", Output(() => Program.Tap("puzzle.png")));
		// racing is not in installed, so the device gives no launch intent for it; the store page
		// is expected instead.
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.racing", Output(() => Program.Tap("racing.png")));
		Assert.DoesNotContain("runOtherApp", Output(() => Program.Tap("soon.png")));
	}
	//----------------------------------------
	[Fact]
	public void Start_button_loads_the_game_scene() {
		Player.LoadScene("OtherApps");
		Frames(0.1);
		Program.Tap("Start");
		// A single frame is enough, which fits a scene load that goes through Player.next.
		Frames(0.05);
		Assert.Equal("MyScene", Player.scene);
	}
	//----------------------------------------
	[Fact]
	public void Scene_script_config_audio_sound_list_effect_connection_and_vector() {
		// beep gets a volume of 0.5 in this config; boop has none.
		File.WriteAllText(Path.Combine(resources, "MyScene_de.json"), "{\"sounds_vol\": {\"beep\": 0.5}}");
		Directory.CreateDirectory(Path.Combine(resources, "Sounds"));
		foreach (string name in new[] { "beep", "boop" }) { // 8000 bytes a second, 4000 of data: 0.5 s
			BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(resources, "Sounds", name+".wav")));
			// The RIFF size is 4036: 4 for WAVE, plus 24 for the fmt chunk, plus 8 + 4000 for
			// data. The fmt chunk declares PCM, one channel, 8000 Hz, a byte rate of 8000, a block
			// align of 1 and 8 bits.
			w.Write("RIFF"u8); w.Write(4036); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(4000); w.Write(new byte[4000]);
			w.Close();
		}
		PlayerPrefs.SetString("lang", "de");
		CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma-decimal device: volumes and vectors are written with dots
		Player.LoadScene("MyScene");
		Frames(0.05);
		MySceneScript s = GameObject.Find("MyScene").GetComponent<MySceneScript>();
		Assert.Equal("MyScene_de", s.cfgName);
		// Both clips last 0.5 s. beep's configured 0.5 wins over the 0.9 in the string, boop takes
		// its 0.3 from the string, and an empty name gives 0.
		Assert.Equal(0.5f, s.PlayAudioFile("beep:0.9"));
		Assert.Equal(0.5f, s.audio.volume);
		Assert.Equal(0.5f, s.PlayAudioFile("boop:0.3"));
		Assert.Equal(0.3f, s.audio.volume);
		Assert.Equal(0f, s.PlayAudioFile(""));

		bool next = false;
		// Two 0.5 s clips with a 0.1 s gap. The callback has not run at 1.1 s but has run at 1.2
		// s, which fits the 1.2 s delay = 2 × (0.5 + 0.1).
		s.StartCoroutine(s.PlaySoundList(new ArrayList { "beep", "boop:0.3" }, 0.1f, Next(() => next = true)));
		Frames(1.1);
		Assert.False(next);
		Frames(0.1);
		Assert.True(next);
		Assert.Equal(0.3f, s.audio.volume);
		Assert.Equal(1.2f, s.delay, 4);

		s.PlayButtonEffect(s.gameObject);
		Frames(0.2);
		// Scales are compared to four decimals because frame times are floats; the effect peaks at
		// 1.1 after 0.2 s and is back to 1.0 after 0.4 s.
		Assert.Equal(1.1f, s.transform.localScale.x, 4);
		Frames(0.2);
		Assert.Equal(1.0f, s.transform.localScale.x, 4);

		// The loop ends at NotReachable, and the constructor resets that for the next test.
		foreach ((NetworkReachability r, string type) in new[] { (NetworkReachability.ReachableViaLocalAreaNetwork, "wifi"), (NetworkReachability.ReachableViaCarrierDataNetwork, "cdn"), (NetworkReachability.NotReachable, "") }) {
			Application.internetReachability = r;
			Assert.Equal(type, s.getConnectionType());
		}
		// The vector string uses dots even though the culture is de-DE.
		Assert.Equal((1.5f, -2f), (s.parseStringToVector2("(1.5, -2)").x, s.parseStringToVector2("(1.5, -2)").y));
	}
	/// <summary>
	/// Runs a when first advanced and then ends, so it works as a done-callback that PlaySoundList
	/// can start.
	/// </summary>
	static IEnumerator Next(Action a) { a(); yield break; }
}
