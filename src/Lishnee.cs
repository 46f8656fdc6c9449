/*
 * Runs rounds of a four-card pick from the JSON config that the base class loads. CreateTask
 * shuffles the four entries of tasks[task_num] onto cards field1 to field4, gives each card a
 * random image from its entry's list, and records the card of the flag-0 entry in goal.
 * PlayObjectsName then voices a title and each card in turn. Clicking the flag-0 card sets
 * blocked, plays crystal and a good_ clip, and then RestartBy moves to the next task and calls
 * CreateTask again; clicking any other card plays a clip from bad. Help stays withheld until hseq,
 * which is restarted each round, completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

using UnityEngine.UI;

public class Lishnee : MySceneScript {

	public GameObject goHome;
	public GameObject goHelp;
	public ParticleSystem ps;

	int task_num;
	int title_num;
	int bad_num;
	bool blocked;
	int goal;
	IEnumerator playcoroutine;
	Sequence hseq;

	void Start () {
		cfgName = "JSON/lishnee";
		base.Start();
		CreateTask();
	}


	void CreateTask() {	
		Debug.Log("call CreateTask task_num:" + task_num);
		GameObject o = GameObject.Find("help");
		UserData ud = o.GetComponent<UserData>();
		ud.data = "disabled";

		// Killing the previous round's sequence stops its OnComplete from clearing the marker or
		// playing a clip during the new round.
		hseq.Kill();
		hseq = DOTween.Sequence().OnComplete(()=> {
			ud.data = null; 
			if(!blocked) {
				PlayAudioFile("net_otveta" + UnityEngine.Random.Range(0,2));
			}
		});
		// The help image is hidden at once, then waits 10 s, then fades in over 0.5 s. At about
		// 10.5 s OnComplete clears the marker and, unless the round is already solved, plays one
		// of two net_otveta clips (Range(0,2) yields 0 or 1).
		hseq.Append(o.GetComponent<Image>().DOFade(0,0));
		hseq.AppendInterval(10f);
		hseq.Append(o.GetComponent<Image>().DOFade(1,0.5f));
		

		int rnd = 0;
		int rnd2 = 0;
		int i = 0;
		string img = string.Empty;
		List<JSONObject> li ;
		JSONObject json;
		// Each pass takes a random remaining index and removes it, so the cards get a permutation.
		// With arr {0,1,2,3} and rnd 2, entry 2 goes to field1 and arr becomes {0,1,3}.
		ArrayList arr = new ArrayList(4) { 0, 1, 2, 3}; 
		while(arr.Count>0) {
			rnd = UnityEngine.Random.Range(0,arr.Count);
			json = cfg.GetField("tasks").list[task_num].list[(int)arr[rnd]];
			// n and m are written back into the config entry itself. onNaviClick later reads m to
			// name the good_ clip for the image that was shown.
			json.SetField("n", (int)arr[rnd]);
			li = json.GetField("list").list;
			arr.RemoveAt(rnd);

			rnd2 = UnityEngine.Random.Range(0,li.Count);
			img = li[rnd2].str;
			json.SetField("m", rnd2);

			addTaskImageToCard("field" + (i+1), img, json.GetField("n").i);
			// goal holds the 0-based card position, not the entry index. onHelpClick turns it into
			// the helper1 to helper4 object name.
			if(json.GetField("flag").i == 0) {
				o = GameObject.Find("field" + (i+1));
				goal = i;
			}
			i++;
		}
		blocked = false;

		playcoroutine = PlayObjectsName();
		StartCoroutine(playcoroutine);
	}

	/// <summary>
	/// title_num wraps to 0 once it passes the last title. The method waits for the title clip plus
	/// 0.5 s, then bounces each card to 1.1 scale and back (0.4 s). While each card bounces, it
	/// plays the Lishnee clip named after the card's image with the first two characters dropped,
	/// and waits for that clip's length.
	/// </summary>
	IEnumerator PlayObjectsName() {
		Debug.Log("call PlayObjectsName");
		float dur = 0f;
		if(title_num > cfg.GetField("titles").list.Count-1) {
			title_num = 0;
		}
		dur = PlayAudioFile(cfg.GetField("titles").list[title_num].str);
		yield return new WaitForSeconds(dur + 0.5f);
		title_num ++;
		for(int i=0; i<4; i++) {
			GameObject o = GameObject.Find("field" + (i+1));
			Sequence seq = DOTween.Sequence();
			seq.Append(o.transform.DOScale(1.1f, 0.2f).SetEase(Ease.InOutBounce));
			seq.Append(o.transform.DOScale(1, 0.2f).SetEase(Ease.InOutBounce));

			UserData ud = o.GetComponent<UserData>();
			dur = PlayAudioFile("Lishnee/" + ud.json.GetField("image").str.Substring(2));
			yield return new WaitForSeconds(dur);
		}

	}


	void OnGUI () {
	}
	
	// Update is called once per frame
	void Update () {
	}




	/// <summary>
	/// Gives the card a single Image child with the texture at cfg path plus img, at native pixel
	/// size. It stores num in UserData.data and stores num and image in UserData.json, which
	/// PlayObjectsName reads.
	/// </summary>
	GameObject addTaskImageToCard(string cardName, string img, long num ) {
		Debug.Log("call addTaskImageToCard cardName:" + cardName + " img:" + img + " num:" + num);
		string path = cfg.GetField("path").str;
		GameObject goCard =  GameObject.Find(cardName);
		foreach(Transform child in goCard.transform) {
			Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so detaching takes the old children
		// out of the hierarchy right away.
		goCard.transform.DetachChildren();
		goCard.GetComponent<UserData>().data = num.ToString ();
		GameObject img1 = new GameObject ();
		img1.transform.SetParent (goCard.transform, false);
		Texture2D tex = Resources.Load<Texture2D>(path + img);
		Image i1 = img1.AddComponent<Image>();
		i1.sprite = Sprite.Create(tex, new Rect (0,0,tex.width, tex.height), new Vector2(0.5f,0.5f));
		RectTransform rt1 = img1.GetComponent<RectTransform> ();
		rt1.localScale = new Vector2 (1, 1);
		rt1.sizeDelta = new Vector2 (tex.width, tex.height);
		JSONObject json = new JSONObject ();
		json.AddField("num", num);
		json.AddField("image", img);
		goCard.GetComponent<UserData>().json = json;
		return img1;
	}



	public void onHomeClick() {
		Debug.Log("call onHomeClick");
		goHome.transform.GetComponent<Animation>().Play("ButtonClick");
		Initiate.Fade("Menu", Color.black, 6.0f);
	}

	public void onHelpClick() {
		Debug.Log("call onHelpClick");
		goHelp.transform.GetComponent<Animation>().Play("ButtonClick");
		if(blocked || goHelp.GetComponent<UserData>().data == "disabled") {
			return;
		}
		GameObject o = GameObject.Find("helper" + (goal+1));
		Sequence seq = DOTween.Sequence().SetLoops(2);
		seq.Append(o.GetComponent<Image>().DOFade(1,0.5f));
		seq.Append(o.GetComponent<Image>().DOFade(0,0.5f));
		PlayAudioFile("vot_otvet" + UnityEngine.Random.Range(0,2));
	}


	public void onNaviClick(GameObject o) {
		Debug.Log("call onNaviClick " + o.name + " userData:" + o.GetComponent<UserData>().data);
		if(blocked) {
			return;
		}
		GameObject go = GameObject.Find(o.name);
		go.transform.GetComponent<Animation>().Play("ButtonClick");
		// The entry index is read from the clicked object's second child (index 1), so the card
		// carrying that UserData must sit there.
		GameObject img = o.transform.GetChild(1).gameObject;
		int num = int.Parse(img.GetComponent<UserData> ().data);
		JSONObject json = cfg.GetField ("tasks").list [task_num].list [num];
		Debug.Log ("Flag: " + json.GetField ("flag").i);
		if (json.GetField ("flag").i == 0) {
			ps.transform.position = o.transform.position;
			ps.enableEmission = true;
			ps.Play ();
			blocked = true;

			// With m = 1, the clip is good_ plus list[1] with its first two characters dropped,
			// which is the same naming the card's voice clip uses.
			string aud = "good_" + json.GetField ("list").list [(int)json.GetField ("m").n].str.Substring(2);
			StopCoroutine(playcoroutine);
			ArrayList arr = new ArrayList (2) { "crystal", "Lishnee/" + aud };
			playcoroutine = PlaySoundList (arr, 0.5f, RestartBy(1f));
			StartCoroutine (playcoroutine);
		} else {
			StopCoroutine(playcoroutine);
			// Redraws until the index differs from the one played last, so the same bad clip is
			// never heard twice in a row. bad_num starts at 0.
			do {
				num = UnityEngine.Random.Range(0,cfg.GetField("bad").list.Count);
			} while(num==bad_num);
			PlayAudioFile(cfg.GetField("bad").list[num].str);
			bad_num = num;
		}
	}


	IEnumerator RestartBy(float sec) {
		Debug.Log("call RestartBy: " + sec);
		yield return new WaitForSeconds(sec);
		// Post-increment compares the old index, so after the last task (index Count-1) the first
		// one comes again.
		if(task_num++ > cfg.GetField("tasks").Count-2) {
			task_num = 0;
		}
		CreateTask();
		
	}

}
