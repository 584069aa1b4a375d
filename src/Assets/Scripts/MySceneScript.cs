/*
 * Base scene script. Start puts the stored language code into the config file name and loads that
 * JSON file from Resources. The sound helpers play clips from Resources/Sounds through this
 * object's AudioSource, taking volume from a "name:vol" suffix or from the config's "sounds_vol"
 * section. PlaySoundList plays a list of sounds one after another and can then start another
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MySceneScript : MonoBehaviour {
	//components
	public AudioSource audio;
	public JSONObject cfg;
	public string cfgName;
	public float delay;
	/// <summary>
	/// This "ru" default is always replaced in Start by the stored "lang" preference, which itself
	/// defaults to "en".
	/// </summary>
	public string lang = "ru";
	
	//============================================================================================================
	public void Start () {				
		Debug.Log("call Start");
		lang = PlayerPrefs.GetString("lang", "en");
		// For example, "Menu_{%LANG%}" with lang "en" becomes "Menu_en".
		cfgName = cfgName.Replace("{%LANG%}", lang);
		audio = GetComponent<AudioSource>();
		cfg = loadCfgFile(cfgName);
	}
	//-----------------------------
	public JSONObject loadCfgFile(string cfgName) {
		Debug.Log("call loadCfgFile: "+cfgName);
		JSONObject json = null;
		// Returns null when the name is null or no text asset with that name exists.
		if (cfgName != null) {
			TextAsset txt = (TextAsset)Resources.Load(cfgName, typeof(TextAsset));
			if (txt != null) {
			    json = new JSONObject(txt.text);
			}
		}
		return json;
	}
	//-----------------------------
	public void PlayButtonEffect(GameObject o) {
		Debug.Log("call PlayButtonEffect: "+o.name);
		float duration = 0.2f;
		// Two linear 0.2 s steps, 0.4 s in all: the object grows to 1.1 scale and then returns to
		// 1.0.
		var sequence = DOTween.Sequence();
         sequence.Append(o.transform.DOScale(1.1f, duration).SetEase(Ease.Linear));
         sequence.Append(o.transform.DOScale(1.0f, duration).SetEase(Ease.Linear));
	}
	//-----------------------------
	public float PlayAudioFile(string filename) {
		Debug.Log("call PlayAudioFile:"+filename);
		return PlayAudioFile(filename, 1.0f);
	}
	//-----------------------------
	public float PlayAudioFile(string filename, float vol) {
		Debug.Log("call PlayAudioFile:"+filename+ " vol:"+vol);
		if (filename == string.Empty)
			return 0.0f;
		// A "name:vol" suffix overrides the vol argument. For example, "click:0.5" plays "click"
		// at 0.5. The invariant culture means a dot is always read as the decimal separator.
		string[] s = filename.Split(':');
		if (s.Length > 1) {	
			filename = s[0];
			vol = float.Parse(s[1], System.Globalization.CultureInfo.InvariantCulture);
		}	
		AudioClip clip = (AudioClip)Resources.Load("Sounds/"+filename, typeof(AudioClip));
		if (clip != null) {
			// A "sounds_vol" entry for this file takes precedence over both the argument and the
			// suffix.
			JSONObject snd_cfg = cfg.GetField("sounds_vol");
			if (snd_cfg != null && snd_cfg.GetField(filename) != null) {
				vol = snd_cfg.GetField(filename).f;
				Debug.Log("corrected vol:"+vol);
			}			
			audio.clip = clip;
			audio.volume = vol;
			// With volume 0 the clip is still assigned and its length returned, but it is not
			// played.
			if (vol > 0.0f) {
			  audio.Play();
			}
			Debug.Log("CLIP NAME:"+audio.clip.name+" LENGTH:"+audio.clip.length);
		}
        // When no clip is found, this returns the length of whatever clip the AudioSource already
        // held.
        return audio.clip.length;
    }
	//-----------------------------
	 public IEnumerator PlaySoundList(ArrayList arr, float interval, IEnumerator coroutine) {
		Debug.Log("call PlaySoundList cnt:"+arr.Count+" interval:"+interval+" coroutine:"+coroutine);
		float dur = 0.0f;
		float vol = 1.0f;
		for(int i=0; i<arr.Count; i++) {
			dur = 0.0f;
			vol = 1.0f;
			// Entries use the same "name:vol" form. The volume is parsed here and passed
			// explicitly to PlayAudioFile.
			string[] tmp = (arr[i].ToString()).Split(':');
			if (tmp.Length > 1) {
				   vol = float.Parse(tmp[1], System.Globalization.CultureInfo.InvariantCulture);
			}
			if (tmp[0] != string.Empty) {
			  dur = PlayAudioFile(tmp[0], vol);
			}
			// delay keeps growing across all calls and is not reset here.
			delay += dur + interval;
			// For example, a 1.5 s clip with a 0.5 s interval waits 2 s. An empty name waits only
			// the interval.
			yield return new WaitForSeconds(dur + interval);
		}
		if (coroutine != null) {
			StartCoroutine(coroutine);
		}
    }
	//---------------------------------
	public string getConnectionType() {
		// Stays empty when the device has no network.
		string cType = string.Empty;
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			cType = "cdn";
		}
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			cType = "wifi";
		}
		return cType;
	}
	//---------------------------------
	public Vector2 parseStringToVector2(string s) {
		// For example, "(1.5, -2)" becomes "1.5,-2" and then the vector (1.5, -2).
		s = s.Replace("(", string.Empty).Replace(")", string.Empty).Replace(" ", string.Empty);
		string[] arr = s.Split(','); 
		Vector2 v = new Vector2(float.Parse(arr[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(arr[1], System.Globalization.CultureInfo.InvariantCulture));
		return v;
	}
	//---------------------------------
}
