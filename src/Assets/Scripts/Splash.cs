/*
 * Runs the splash scene. Awake stores this instance in the static Instance property, which later
 * scenes such as OtherApps use to reach the AdsManager. Start loads the "Splash" config, resets
 * the stored ad counter to 1, creates and initializes an AdsManager on a new GameObject, and after
 * 2 seconds fades to the "OtherApps" scene.
 */
using UnityEngine;
using System.Collections;

public class Splash : MySceneScript {
		
			
	    public AdsManager adm;
	    public static Splash Instance { get; private set;  }
	
	    //============================================================================================================
	    public void Awake() {
	    	Debug.Log("call Awake");
	    	Instance = this;
	    }
	    //--------------------------------------
	    /**
	     * Запускается один раз при загрузке сцены
	     * */
	    void Start () {		
		   // Has to be set before base.Start, which loads the config under this name.
		   cfgName = "Splash";
		   base.Start();
		   
		   Debug.Log("show ads (Splash.Instance:"+Instance+")"); 
		    //Next game will show ad
		    PlayerPrefs.SetInt("adCounter", 1);
		    //Init ADS		    
		    GameObject go = new GameObject("AdsManager");
		    // Init runs right after AddComponent. Its ads become usable only once the remote
		    // config has arrived.
		    adm = go.AddComponent<AdsManager>();
		    adm.Init();
			
			StartCoroutine(WaitASec(2.0f));
		}
		//-----------------------------
		IEnumerator WaitASec(float waitTime) {
				Debug.Log("call WaitASec");
				yield return new WaitForSeconds(waitTime);
				// Runs after waitTime seconds, 2 as called from Start.
				Initiate.Fade("OtherApps", Color.black, 10.0f);
		}
		//-----------------------------
}
