/*
 * Serves as a base for scene scripts. Start grabs the AudioSource and, when cfgName names a
 * Resources text asset, parses it into cfg, so subclasses must set cfgName before calling
 * base.Start. PlayAudioFile plays a clip from Sounds and returns its length, and PlaySoundList
 * waits on that length to play clips in order before starting a follow-up coroutine.
 */
using UnityEngine;
using System.Collections;

public class MySceneScript : MonoBehaviour {

	public AudioSource audio;
	public JSONObject cfg;
	public string cfgName;
	public float delay;


	public void Start() {
		Debug.Log("call Start");
		audio = GetComponent<AudioSource> ();
		if(cfgName != null) {
			TextAsset textAsset = Resources.Load(cfgName, typeof(TextAsset)) as TextAsset;
			if(textAsset != null) {
				cfg = new JSONObject (textAsset.text);
			}
		}
	}




	public float PlayAudioFile(string filename) {
		Debug.Log("call PlayAudioFile:" + filename);
		return PlayAudioFile(filename, 1f);
	}


	
	public float PlayAudioFile(string filename, float vol) {
		Debug.Log("call PlayAudioFile:" + filename + " vol:" + vol);
		AudioClip clip = Resources.Load("Sounds/"+filename, typeof(AudioClip)) as AudioClip;
		if(clip != null) {
			JSONObject json = cfg.GetField("sounds_vol");
			// A sounds_vol entry keyed by the same filename overrides vol; for example,
			// PlayAudioFile("crystal") uses sounds_vol.crystal when it is present.
			if(json != null && json.GetField(filename) != null) {
				vol = json.GetField(filename).f;
				Debug.Log("corrected vol:" + vol);
			}
			audio.clip = clip;
			audio.volume = vol;
			audio.Play();
			Debug.Log("CLIP NAME:" + audio.clip.name + " LENGTH:" + audio.clip.length);
		}
		// If the clip is not found, the length of whatever clip was already assigned to the
		// AudioSource is returned.
		return audio.clip.length;
	}

	// interval - pause between 2 sounds
	// coroutine - callback after finish all
	public IEnumerator PlaySoundList(ArrayList arr, float interval, IEnumerator coroutine) {
		Debug.Log("call PlaySoundList");
		float dur = 0;
		for(int i =0; i<arr.Count; i++) {
			dur = PlayAudioFile(arr[i].ToString());
			delay += dur + interval;
			yield return new WaitForSeconds(dur + interval);
		}
		if(coroutine!=null) {
			StartCoroutine(coroutine);
		}
	}




}
