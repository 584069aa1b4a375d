// Stand-in for the JSONObject asset: the members that the scripts use, over System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject {
	public string str;
	public bool b;
	public long i;
	public float f;
	public List<JSONObject> list = new List<JSONObject>();
	JsonElement json;
	//----------------------------------------
	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) {}
	JSONObject(JsonElement json) {
		this.json = json;
		switch (json.ValueKind) {
			case JsonValueKind.String: str = json.GetString(); break;
			case JsonValueKind.Number: f = json.GetSingle(); i = (long)json.GetDouble(); break;
			case JsonValueKind.True: b = true; break;
			case JsonValueKind.Array: list = json.EnumerateArray().Select(e => new JSONObject(e)).ToList(); break;
			case JsonValueKind.Object: list = json.EnumerateObject().Select(p => new JSONObject(p.Value)).ToList(); break;
		}
	}
	//----------------------------------------
	public JSONObject GetField(string key) {
		return json.ValueKind == JsonValueKind.Object && json.TryGetProperty(key, out JsonElement v) ? new JSONObject(v) : null;
	}
}
