/*
 * Holds the bundled JSON config, read from the "mainConfig" text asset in Resources, in a static
 * field. load must run before get or getJSON, because cfg stays null until then.
 */
using UnityEngine;

public class Config {
	public static string cfgName = "mainConfig";
    public static JSONObject cfg;
	//============================================================================================================
	public static void load() {
		Debug.Log("call load: "+cfgName);
		TextAsset txt = (TextAsset)Resources.Load(cfgName, typeof(TextAsset));
		cfg = new JSONObject(txt.text);
	}
    //----------------------------------------
    public static JSONObject getJSON(string key) {
		return cfg.GetField(key);
    }
	//----------------------------------------
	public static string get(string key) {
		// Returns the string value of a top-level key.
		return cfg.GetField(key).str;
    }
}
