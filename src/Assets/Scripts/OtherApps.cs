/*
 * Builds a panel of buttons for other apps under the scene object named by container. Awake
 * downloads the app list when online and caches it in PlayerPrefs, or rebuilds from the cached
 * copy when offline. ParseAppsConfig clears the old buttons and creates one Image and Button per
 * item, loading each image from a file cache in persistentDataPath or from the network. A click
 * launches the installed Android app, or opens its store page otherwise. Start also shows ads
 * through the AdsManager that Splash created.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using DG.Tweening;

public class OtherApps : MonoBehaviour {
	  public string cfgUrl = "http://iapps.example/allapps/config.json";
	  /// <summary>
	  /// Name of the scene object that holds the app buttons, looked up with GameObject.Find.
	  /// </summary>
	  public string container = "Apps";
        
	  //============================================================================================================
	  public void Awake () {		
	    Debug.Log("call Awake");			
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			StartCoroutine(LoadMoreAppsConfig(cfgUrl));
		}
		else { // Load old if offline
			// Without a cached copy nothing is built.
			string txt = PlayerPrefs.GetString("OtherAppsCfg");
			if (	txt != null && txt != string.Empty) {
			  ParseAppsConfig(txt);
			}
		}
	  }
	  //--------------------------------------
      void Start () { 
		// Any exception is caught and logged, including the case where Splash.Instance was never
		// set.
		try {
          Splash.Instance.adm.showBanner(true);
          Splash.Instance.adm.showInterstitial();
		  
		} catch(System.Exception ex) {
			Debug.Log("Exception: "+ex.Message);
		}
	  }
	  //--------------------------------------
	  void HideAllApps(float alpha) {
		Debug.Log("call HideAllApps: "+alpha);
		// Sets the alpha of the Image on each direct child of the container. This assumes every
		// child has an Image.
		GameObject o = GameObject.Find(container);
		if (o != null) {
			foreach (Transform c in o.transform) {
				 Color col = c.gameObject.GetComponent<Image>().color;
				 col.a = alpha;
				 c.gameObject.GetComponent<Image>().color = col;
			}
		}
	  }
	  //--------------------------------------
	  void ClearOldApps() {
		Debug.Log("call ClearOldApps");		
		GameObject o =  GameObject.Find(container);
		if ( o != null) {
			foreach (Transform c in o.transform) {
				// Destroy takes effect only at the end of the frame. DetachChildren removes the
				// old items from the container at once, so the new ones do not sit alongside them.
				Destroy(c.gameObject);
			}
			o.transform.DetachChildren();
		}
	  }
	  //--------------------------------------
		IEnumerator LoadMoreAppsConfig(string url) {
			Debug.Log("call LoadMoreAppsConfig url:"+url);
			WWW www = new WWW(url);
			yield return www;
			// On a download error, neither the buttons nor the cached copy change.
			if (www.error == null)
			{
				ParseAppsConfig(www.text);
			    // The text is cached only after it has been parsed.
			    PlayerPrefs.SetString("OtherAppsCfg", www.text);
			}
		}
		//--------------------------------------
	    void ParseAppsConfig(string txt) {
			Debug.Log("call ParseAppsConfig:"+txt);
			HideAllApps(0);
			ClearOldApps();
			JSONObject cfg = new JSONObject(txt);
			string imgBase = cfg.GetField("imgBase").str;
			GameObject parent = GameObject.Find(container);
			foreach(JSONObject i in cfg.GetField("items").list) {
				// Each item becomes a child object named after its "img" value, with an Image, a
				// Button and a UserData holding its "package" value.
				GameObject newObject = new GameObject();				
				newObject.name = i.GetField("img").str;
				newObject.AddComponent<Image>();
				 Button btn = newObject.AddComponent<Button>();
				btn.interactable = true;
				AddListener(btn, newObject);
				UserData userData = newObject.AddComponent<UserData>();
				userData.data = i.GetField("package").str;
				StartCoroutine(GetMyTexture(newObject, imgBase+i.GetField("img").str));
				// Passing false keeps local values as they are, so the "pos" string sets the
				// item's position relative to the container.
				newObject.transform.SetParent(parent.transform, false);
			    RectTransform trans = newObject.GetComponent<RectTransform>();
			    trans.localPosition = strToVector2(i.GetField("pos").str);
			}	
			//UPDATE alpha
			HideAllApps(255);
		}
		//--------------------------------------
		void AddListener(Button b, GameObject o) {
			b.onClick.AddListener(() => {onButtonClick(o);});
		} //AddListener
	   //------------------------------------------------
		IEnumerator GetMyTexture (GameObject go, string url) {
			Debug.Log("call GetMyTexture go:"+go.name+" url:"+url);
			// The cache key is the file name only, so two URLs ending in the same file name share
			// one cached file.
			string justFilename = Path.GetFileName(url);
			Debug.Log("justFilename "+justFilename);
			string localName = Application.persistentDataPath + "/" + justFilename;
			Debug.Log("localName "+localName);
			bool isLocal = false;
			string url2 = string.Empty;
			if ( File.Exists(localName) ){ 
				url2 = "file://" + localName;
				isLocal = true;
			}
			else {
				url2 = url;
				isLocal = false;
			}    
			WWW www = new WWW(url2);
			yield return www;
			if (www.error == null)
			{
			 // The texture takes the downloaded image's size, and the RectTransform below is sized
			 // to match it in pixels.
			 Texture2D tex = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
			 www.LoadImageIntoTexture(tex);
			 Image image = go.GetComponent<Image>();
			 image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); 
			 RectTransform trans = image.GetComponent<RectTransform>();
			 trans.sizeDelta = new Vector2(tex.width, tex.height);
			 
			 // Only images downloaded from the network are written to the cache. Images read from
			 // the cache are not written again.
			 if ( ! isLocal ) { // Save file locally (PersistentAssets)
				File.WriteAllBytes (localName, www.bytes);
			 }
			}
		}
		//--------------------------------------
		void runOtherApp(string bundleId) {
			Debug.Log("call runOtherApp: "+bundleId);
			// Does nothing on any platform other than Android.
			if (Application.platform != RuntimePlatform.Android) return;
		    bool _isError = false;
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject launchIntent = null;
			try {
				launchIntent  = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
			} catch(System.Exception ex) {
				Debug.Log(ex.Message);
				_isError = true;
			}
			// Opens the store page when the package is not installed or the lookup threw.
			if (_isError || launchIntent == null) {
				Application.OpenURL ("https://play.google.com/store/apps/details?id="+bundleId);
			} else {
			 ca.Call("startActivity",launchIntent);
			}
			// Releases the Java-side references created above.
			up.Dispose();
			ca.Dispose();
			packageManager.Dispose();
			if (launchIntent != null) launchIntent.Dispose();
			
		} //runOtherApp
		//--------------------------------------
		public void onButtonClick(GameObject o) {
			Debug.Log("call onButtonClick: "+o.name);
			UserData userData = o.GetComponent<UserData>();
			// A package value of "empty" makes the button do nothing.
			if (userData.data != "empty")	runOtherApp(userData.data);
		}
		//--------------------------------------
		public void onStartClick() {
			Debug.Log("call onStartClick");
			Initiate.Fade("MyScene", Color.black, 6.0f);		
		}
		//--------------------------------------
		public Vector2 strToVector2(string s) {
			s = s.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
			string[] arr = s.Split(','); 
			Vector2 v = new Vector2(float.Parse(arr[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arr[1], System.Globalization.CultureInfo.InvariantCulture));
			return v;
		}
		//--------------------------------------
}
