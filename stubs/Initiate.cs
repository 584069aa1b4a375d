// Stand-in for the Initiate scene fader asset: prints the fade, then the scene is loaded on the next frame.
using UnityEngine;

public static class Initiate {
	public static void Fade(string scene, Color color, float damp) {
		Debug.Log("fade to scene: "+scene+" damp:"+damp);
		// The color is not used.
		Player.LoadScene(scene);
	}
}
