using UnityEngine;
using System.Collections;

public class Config {

	private static JSONObject json;


	// Reads the settings from Resources/config.
	public static void load() {
		TextAsset textAsset = Resources.Load("config", typeof(TextAsset)) as TextAsset;
		json = new JSONObject (textAsset.text);
	}


	// A key that is not set gives string.Empty.
	public static string get(string key) {
		JSONObject field = json.GetField(key);
		return field != null ? field.str : string.Empty;
	}

}
