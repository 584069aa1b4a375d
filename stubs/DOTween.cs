// Stand-in for DOTween (DG.Tweening): a sequence of scale tweens, played one after another over the frames (linear only).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

public enum Ease { Linear }
//----------------------------------------
public class Tweener {
	public Transform target;
	public float endValue, duration;
	/// <summary>
	/// The ease is ignored and every tween is linear here, whereas DOTween applies the given ease.
	/// </summary>
	public Tweener SetEase(Ease ease) { return this; }
}
//----------------------------------------
public static class ShortcutExtensions {
	public static Tweener DOScale(this Transform target, float endValue, float duration) {
		return new Tweener { target = target, endValue = endValue, duration = duration };
	}
}
//----------------------------------------
public class Sequence {
	List<Tweener> tweens = new List<Tweener>();
	public Sequence Append(Tweener t) { tweens.Add(t); return this; }
	//----------------------------------------
	internal IEnumerator Play() {
		double start = Player.time;
		yield return null;
		foreach (Tweener t in tweens) {
			Vector3 from = t.target.localScale;
			float p = 0;
			while (p < 1) {
				p = (float)Math.Min(1, (Player.time - start) / t.duration);
				t.target.localScale = new Vector3(from.x + (t.endValue - from.x) * p, from.y + (t.endValue - from.y) * p, from.z + (t.endValue - from.z) * p);
				if (p < 1) yield return null;
			}
			start += t.duration;
		}
	}
}
//----------------------------------------
public static class DOTween {
	public static Sequence Sequence() {
		Sequence s = new Sequence();
		Player.Run(s.Play(), null);
		return s;
	}
}

}
