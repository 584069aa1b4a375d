// Stand-in for the Unity engine (UnityEngine): only the members that the scripts call, plus Player,
// the player loop that the example drives (scenes built in code, frames, coroutines, Awake/Start).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

public static class Player {
	public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	public static string scene, next;
	public static double time;
	public static List<GameObject> objects = new List<GameObject>();
	static List<Component> awakes = new List<Component>(), starts = new List<Component>();
	static List<(MonoBehaviour owner, IEnumerator it, object wait)> routines = new List<(MonoBehaviour, IEnumerator, object)>();
	static bool loading;
	//----------------------------------------
	public static void LoadScene(string name) { next = name; }
	//----------------------------------------
	public static void Frame(float dt) {
		time += dt;
		if (next != null) {
			Debug.Log("load scene: "+next);
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			scene = next; next = null;
			loading = true;
			scenes[scene]();
			loading = false;
			foreach (Component c in awakes) Call(c, "Awake");
			awakes.Clear();
		}
		while (starts.Count > 0) {
			Component c = starts[0];
			starts.RemoveAt(0);
			if (!c.gameObject.destroyed) Call(c, "Start");
		}
		var running = routines;
		routines = new List<(MonoBehaviour, IEnumerator, object)>();
		foreach (var r in running) {
			if (r.owner != null && r.owner.gameObject.destroyed) continue;
			if (r.wait is double until ? time + 1e-6 < until : r.wait is WWW w && !w.isDone) routines.Add(r);
			else Run(r.it, r.owner);
		}
	}
	//----------------------------------------
	public static void Run(IEnumerator it, MonoBehaviour owner) {
		if (!it.MoveNext()) return;
		object wait = it.Current is WaitForSeconds s ? time + s.seconds : it.Current;
		routines.Add((owner, it, wait));
	}
	//----------------------------------------
	internal static void Added(Component c) {
		if (!(c is MonoBehaviour)) return;
		if (loading) awakes.Add(c); else Call(c, "Awake");
		starts.Add(c);
	}
	//----------------------------------------
	// Unity calls the most derived declaration, of any visibility
	static void Call(Component c, string method) {
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) { m.Invoke(c, null); return; }
		}
	}
}
//============================================================================================================
public class Object {
	public string name;
	public override string ToString() { return name+" ("+GetType().FullName+")"; }
	public static void Destroy(Object o) {
		// Only a GameObject is handled, and it goes at once: Unity delays destruction to the end
		// of the frame and also removes a component passed to Destroy.
		if (o is GameObject g) {
			g.destroyed = true;
			Player.objects.Remove(g);
			foreach (Transform c in g.transform) Destroy(c.gameObject);
		}
	}
}
//----------------------------------------
public class Component : Object {
	public GameObject gameObject;
	public Transform transform { get { return gameObject.transform; } }
	public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
}
//----------------------------------------
public class MonoBehaviour : Component {
	public void StartCoroutine(IEnumerator routine) { Player.Run(routine, this); }
	public static void print(object message) { Debug.Log(message); }
}
//----------------------------------------
public class GameObject : Object {
	public bool destroyed;
	public Transform transform;
	List<Component> components = new List<Component>();
	public GameObject() : this("New Game Object") {}
	public GameObject(string name) {
		this.name = name;
		Player.objects.Add(this);
		transform = AddComponent<RectTransform>(); // every object is laid out as a UI object
	}
	public T AddComponent<T>() where T : Component, new() {
		T c = new T();
		c.gameObject = this;
		c.name = name;
		components.Add(c);
		Player.Added(c);
		return c;
	}
	public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
	public static GameObject Find(string name) { return Player.objects.FirstOrDefault(g => g.name == name); }
}
//----------------------------------------
public class Transform : Component, IEnumerable {
	public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
	Transform parent;
	List<Transform> children = new List<Transform>();
	public void SetParent(Transform p, bool worldPositionStays) {
		parent?.children.Remove(this);
		parent = p;
		// A null parent throws here and worldPositionStays is ignored; Unity accepts null and
		// moves the object to the scene root.
		p.children.Add(this);
	}
	public void DetachChildren() {
		foreach (Transform c in children) c.parent = null;
		children.Clear();
	}
	public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
}
//----------------------------------------
public class RectTransform : Transform {
	public Vector2 sizeDelta;
}
//----------------------------------------
public class AudioSource : Component {
	public AudioClip clip;
	public float volume = 1;
	/// <summary>
	/// Only prints; a null clip throws here.
	/// </summary>
	public void Play() { Debug.Log("play audio: "+clip.name+" volume:"+volume); }
}
//----------------------------------------
public class AudioClip : Object {
	public float length;
}
//----------------------------------------
public class TextAsset : Object {
	public string text;
}
//----------------------------------------
public class Texture2D : Object {
	public int width, height;
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
}
public enum TextureFormat { DXT1 }
//----------------------------------------
public class Sprite : Object {
	public Texture2D texture;
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
}
//============================================================================================================
public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
}
//----------------------------------------
public static class PlayerPrefs {
	static Dictionary<string, string> prefs;
	static string loadedFrom;
	static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
	static Dictionary<string, string> Prefs() {
		if (loadedFrom != file) {
			loadedFrom = file;
			prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}
		return prefs;
	}
	public static string GetString(string key, string defaultValue = "") { return Prefs().TryGetValue(key, out string v) ? v : defaultValue; }
	public static int GetInt(string key, int defaultValue) { return Prefs().ContainsKey(key) ? int.Parse(prefs[key]) : defaultValue; }
	public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
	public static void SetString(string key, string value) {
		Prefs()[key] = value;
		Directory.CreateDirectory(Application.persistentDataPath);
		// Writes the file on every set, whereas Unity keeps changes in memory until
		// PlayerPrefs.Save or quit.
		File.WriteAllText(file, JsonSerializer.Serialize(prefs));
	}
}
//----------------------------------------
public static class Resources {
	public static Object Load(string path, Type type) {
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		string name = Path.GetFileName(path);
		if (type == typeof(AudioClip)) {
			if (!File.Exists(file+".wav")) return null;
			byte[] wav = File.ReadAllBytes(file+".wav");
			int byteRate = 0, pos = 12;
			while (pos + 8 <= wav.Length) { // RIFF chunks: "fmt " holds the byte rate, "data" the samples
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				int size = BitConverter.ToInt32(wav, pos + 4);
				if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, pos + 16);
				// Unity takes the length from the imported clip; this stub takes the data chunk's
				// size over the fmt chunk's byte rate, e.g. 4000 / 8000 = 0.5 s.
				if (id == "data") return new AudioClip { name = name, length = (float)size / byteRate };
				pos += 8 + size;
			}
			return null;
		}
		foreach (string ext in new[] { ".json", ".txt" }) {
			if (File.Exists(file+ext)) return new TextAsset { name = name, text = File.ReadAllText(file+ext) };
		}
		return null;
	}
}
//----------------------------------------
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
public enum RuntimePlatform { Android }
public static class Application {
	public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
	public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	/// <summary>
	/// Fixed to Android here, whereas Unity reports the platform actually running.
	/// </summary>
	public static RuntimePlatform platform = RuntimePlatform.Android;
	public static void OpenURL(string url) { Debug.Log("OpenURL: "+url); }
}
//----------------------------------------
public class WWW {
	static HttpClient http = new HttpClient();
	System.Threading.Tasks.Task<byte[]> task;
	public WWW(string url) {
		if (url.StartsWith("file://")) task = File.ReadAllBytesAsync(url.Substring(7));
		else if (Application.internetReachability == NetworkReachability.NotReachable) task = System.Threading.Tasks.Task.FromException<byte[]>(new HttpRequestException("no network"));
		else task = http.GetByteArrayAsync(url);
	}
	public bool isDone { get { return task.IsCompleted; } }
	public string error { get { return task.IsFaulted ? task.Exception.InnerException.Message : null; } }
	public byte[] bytes { get { return task.Result; } }
	public string text { get { return Encoding.UTF8.GetString(bytes); } }
	public Texture2D texture { get { Texture2D t = new Texture2D(0, 0, TextureFormat.DXT1, false); LoadImageIntoTexture(t); return t; } }
	// the size from the PNG header (IHDR: width and height, big-endian, at bytes 16 and 20)
	public void LoadImageIntoTexture(Texture2D tex) {
		// Only the size is set; Unity also decodes the pixels.
		tex.width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
		tex.height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
	}
}
//----------------------------------------
public class WaitForSeconds {
	public float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
//----------------------------------------
public static class Random {
	static System.Random random = new System.Random();
	public static int Range(int min, int max) { return random.Next(min, max); }
}
//----------------------------------------
public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
}
public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}
public struct Rect {
	/// <summary>
	/// Keeps none of its arguments, whereas Unity's Rect stores them.
	/// </summary>
	public Rect(float x, float y, float width, float height) {}
}
public struct Color {
	public float r, g, b, a;
	public static Color black = new Color { a = 1 }, white = new Color { r = 1, g = 1, b = 1, a = 1 };
}
//============================================================================================================
// the stand-in device: a launch intent only for the installed packages
public class AndroidJavaObject {
	public static HashSet<string> installed = new HashSet<string>();
	protected string what;
	public AndroidJavaObject(string what) { this.what = what; }
	public T GetStatic<T>(string field) { return (T)(object)new AndroidJavaObject(field); }
	public T Call<T>(string method, params object[] args) {
		if (method == "getLaunchIntentForPackage" && !installed.Contains((string)args[0])) return default;
		return (T)(object)new AndroidJavaObject(method == "getLaunchIntentForPackage" ? (string)args[0] : method);
	}
	public void Call(string method, params object[] args) { Debug.Log(method+": "+((AndroidJavaObject)args[0]).what); }
	public void Dispose() {}
}
public class AndroidJavaClass : AndroidJavaObject {
	public AndroidJavaClass(string className) : base(className) {}
}

}
