/*
 * Holds a single string per object. OtherApps stores an app package ID here.
 */
using UnityEngine;

public class UserData : MonoBehaviour {
	
	public string data;
	
}
