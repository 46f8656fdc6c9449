// Stand-in for the JSONObject asset: a JSON value that the scripts read, edit, copy and print.
// Parsing is handed to System.Text.Json. A number keeps its integer (i) and float (n, f) values.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

public class JSONObject {
	enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	/// <summary>
	/// A new JSONObject() is an empty object here and prints {}, unlike the asset, where it starts
	/// as null and turns into an object at its first AddField.
	/// </summary>
	Type type = Type.OBJECT;
	public List<JSONObject> list = new List<JSONObject>();
	/// <summary>
	/// Private here, while the asset exposes keys.
	/// </summary>
	List<string> keys = new List<string>();
	public string str;
	public long i;
	public float n;
	public bool b;
	bool useInt;

	public JSONObject() {
	}

	public JSONObject(string text) : this(JsonDocument.Parse(text).RootElement) {
	}

	JSONObject(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			foreach (JsonProperty p in e.EnumerateObject()) {
				AddField(p.Name, new JSONObject(p.Value));
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			list = e.EnumerateArray().Select(v => new JSONObject(v)).ToList();
			break;
		case JsonValueKind.String:
			type = Type.STRING;
			str = e.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			n = e.GetSingle();
			useInt = e.TryGetInt64(out i);
			i = useInt ? i : (long)n;
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = e.GetBoolean();
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	public float f {
		get { return n; }
	}

	public int Count {
		get { return list.Count; }
	}

	public JSONObject this[int index] {
		get { return list[index]; }
	}

	public JSONObject this[string name] {
		get { return GetField(name); }
	}

	public bool HasField(string name) {
		return keys.Contains(name);
	}

	public JSONObject GetField(string name) {
		int k = keys.IndexOf(name);
		return k < 0 ? null : list[k];
	}

	void AddField(string name, JSONObject obj) {
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, long val) {
		AddField(name, Of(val));
	}

	public void AddField(string name, float val) {
		AddField(name, Of(val));
	}

	public void AddField(string name, string val) {
		AddField(name, Of(val));
	}

	void SetField(string name, JSONObject obj) {
		int k = keys.IndexOf(name);
		if (k < 0) {
			AddField(name, obj);
		} else {
			list[k] = obj;
		}
	}

	public void SetField(string name, long val) {
		SetField(name, Of(val));
	}

	public void SetField(string name, float val) {
		SetField(name, Of(val));
	}

	public void SetField(string name, string val) {
		SetField(name, Of(val));
	}

	static JSONObject Of(long val) {
		return new JSONObject { type = Type.NUMBER, i = val, n = val, useInt = true };
	}

	static JSONObject Of(float val) {
		return new JSONObject { type = Type.NUMBER, i = (long)val, n = val };
	}

	static JSONObject Of(string val) {
		return new JSONObject { type = Type.STRING, str = val };
	}

	public JSONObject Copy() {
		JSONObject copy = (JSONObject)MemberwiseClone();
		copy.keys = new List<string>(keys);
		copy.list = list.Select(v => v.Copy()).ToList();
		return copy;
	}

	public override string ToString() {
		switch (type) {
		case Type.OBJECT:
			return "{" + string.Join(",", keys.Select((k, x) => JsonSerializer.Serialize(k) + ":" + list[x])) + "}";
		case Type.ARRAY:
			return "[" + string.Join(",", list) + "]";
		case Type.STRING:
			return JsonSerializer.Serialize(str);
		case Type.NUMBER:
			return useInt ? i.ToString() : n.ToString(CultureInfo.InvariantCulture);
		case Type.BOOL:
			return b ? "true" : "false";
		default:
			return "null";
		}
	}
}
