// The start: does the Unity player's part and no more. It builds each scene's objects as its scene file would
// hold them, loads "Splash", runs frames paced to the clock and, after each 3 s, taps the Button of the object
// named on the next line of standard input; end of input ends it.
// Options, for what a phone would decide: --offline, --installed PACKAGE,PACKAGE (the stand-in device's apps).
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static string server = "http://localhost:8701/";
	//----------------------------------------
	public static void RegisterScenes() {
		Player.scenes["Splash"] = () => {
			GameObject go = new GameObject("Splash");
			go.AddComponent<AudioSource>();
			go.AddComponent<Splash>();
		};
		Player.scenes["OtherApps"] = () => {
			// Holder whose children Main logs as the screen.
			new GameObject("Apps");
			OtherApps apps = new GameObject("OtherApps").AddComponent<OtherApps>();
			apps.cfgUrl = server+"allapps/config.json";
			new GameObject("Start").AddComponent<Button>().onClick.AddListener(apps.onStartClick);
		};
		Player.scenes["MyScene"] = () => {
			GameObject go = new GameObject("MyScene");
			go.AddComponent<AudioSource>();
			// The script fills {%LANG%} with the stored language: with lang "de" the name becomes
			// MyScene_de.
			go.AddComponent<MySceneScript>().cfgName = "MyScene_{%LANG%}";
		};
	}
	//----------------------------------------
	public static void Main(string[] args) {
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--offline") Application.internetReachability = NetworkReachability.NotReachable;
			// The package list is the next argument, so --installed given last throws.
			if (args[i] == "--installed") AndroidJavaObject.installed.UnionWith(args[++i].Split(','));
		}
		RegisterScenes();
		Player.LoadScene("Splash");
		string line = null;
		do {
			// Null only on the first pass, which lets Splash run before any tap.
			if (line != null) Tap(line);
			// Each frame adds 0.05 s and sleeps 50 ms, keeping game time on the clock: 60 frames
			// make the 3 s.
			for (int f = 0; f < 60; f++) { Player.Frame(0.05f); Thread.Sleep(50); }
			GameObject apps = GameObject.Find("Apps"); // what the screen shows of the apps
			if (apps != null) foreach (Transform t in apps.transform) {
				RectTransform r = (RectTransform)t;
				Debug.Log("screen: "+r.gameObject.name+" at ("+r.localPosition.x+", "+r.localPosition.y+") size "+r.sizeDelta.x+"x"+r.sizeDelta.y+" image:"+(t.GetComponent<Image>().sprite != null));
			}
		} while ((line = Console.ReadLine()) != null);
	}
	//----------------------------------------
	public static void Tap(string name) {
		Debug.Log("tap: "+name);
		GameObject o = GameObject.Find(name);
		if (o == null || o.GetComponent<Button>() == null) Debug.Log("no button: "+name);
		else o.GetComponent<Button>().onClick.Invoke();
	}
}
