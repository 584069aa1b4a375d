// Stand-in for Unity's UI (UnityEngine.UI): Image and Button, with only the members that the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {

public class Image : Component {
	public Color color = Color.white;
	public Sprite sprite;
}
//----------------------------------------
public class Button : Component {
	/// <summary>
	/// Defaults to false here; Unity's Button starts interactable.
	/// </summary>
	public bool interactable;
	public ButtonClickedEvent onClick = new ButtonClickedEvent();
	public class ButtonClickedEvent {
		List<Action> listeners = new List<Action>();
		public void AddListener(Action call) { listeners.Add(call); }
		public void Invoke() { foreach (Action call in listeners) call(); }
	}
}

}
