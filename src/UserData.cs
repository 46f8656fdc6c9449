/*
 * A component holding a text value and a JSON value.
 */
using UnityEngine;
using System.Collections;

public class UserData : MonoBehaviour {

	public string data;
	public JSONObject json;

}
