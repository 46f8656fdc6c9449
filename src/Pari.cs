/*
 * Runs one matching round after another: a card image is shown in the goal field, and four answer
 * slots are filled with images from other tasks, except one random slot that gets the partner
 * image of the shown card. Start loads the config, starts a looping blink on the goal field and
 * calls CreateTask, which builds the round and starts the title audio as a coroutine. The shared
 * flag blocked gates answer and help clicks. It is set by a correct answer and cleared only when
 * PlayTitle finishes. After a correct answer, RestartBy clears the goal field and calls CreateTask
 * again.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;

public class Pari : MySceneScript {

	public GameObject goHome;
	public GameObject goHelp;
	public ParticleSystem ps;
	
	private bool blocked = false;
	/// <summary>
	/// Loops forever, fading the goal field out and in; it is paused on a correct answer and
	/// resumed in RestartBy.
	/// </summary>
	private Sequence GoalSeq;
	private Sequence HelpSeq;
	private int title_num;
	/// <summary>
	/// These fields remember the last random pick so the next pick differs. They start at 0, so the
	/// first round never picks 0. prev_n also tells onHelpClick which helper slot to flash.
	/// </summary>
	private int prev_task_num;
	private int prev_n;
	private int bad_num;
	
	/// <summary>
	/// Holds the running audio coroutine so the answer handlers can stop it before playing other
	/// audio.
	/// </summary>
	private IEnumerator playcoroutine;
	
//-----------------------------------------------	
	
	private void Start () {

		cfgName = "JSON/pari";
		
		base.Start ();
		
		GameObject fl = GameObject.Find("field2");
		GoalSeq = DOTween.Sequence().SetLoops(-1);
		GoalSeq.Append(fl.GetComponent<Image>().DOFade(0f, 0.5f));
		GoalSeq.Append(fl.GetComponent<Image>().DOFade(1f, 0.5f));
		
		CreateTask();
	}

	
//-----------------------------------------------
	
	VariantData GenerateRndItem() {
		return GenerateRndItem(-1, -1);
	}
	
	VariantData GenerateRndItem(int tsk_num) {
		return GenerateRndItem(tsk_num, -1);
	}
	
	VariantData GenerateRndItem(int tsk_num, int idx) {
		VariantData data = new VariantData();
		// A negative argument means pick at random. The index is 0 or 1 because Range's int upper
		// bound is exclusive, so each task entry must hold at least two images.
		data.task_num = (tsk_num < 0) ? UnityEngine.Random.Range(0, cfg.GetField("tasks").Count) : tsk_num;
		data.index = (idx < 0) ? UnityEngine.Random.Range(0, 2) : idx;
		data.image = cfg.GetField("tasks")[data.task_num].list[data.index].str;
		return data;
	}
	
	/// <summary>
	/// Finds the slot named name+pos2 (for example "afield3"), replaces its content with a new
	/// Image child, and stores the json on both the icon and the slot's UserData, where
	/// onAnswerClick reads it.
	/// </summary>
	GameObject addTaskImageToCard(JSONObject json) {
		
		
		Debug.Log("call addTaskImageToCard: " + json);
		
		string filepath = cfg.GetField("path").str;
		float scale = json.GetField("scale").f;
		int pos = (int)json.GetField("pos").i;
		int pos2 = (int)json.GetField("pos2").i;
		
		string imgname = json.GetField("image").str;
		
		GameObject o = GameObject.Find(json.GetField("name").str + pos2);
		foreach (Transform child in o.transform) {
			GameObject.Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame, so detaching removes the old icons
		// from the hierarchy right away.
		o.transform.DetachChildren();
		
		GameObject icon = new GameObject();
		UserData ud = icon.AddComponent<UserData>();
		Texture2D icon_skin = Resources.Load<Texture2D> (filepath+imgname);
		
		Image iconImage = icon.AddComponent<Image>();
		iconImage.sprite = Sprite.Create (icon_skin, new Rect (0, 0, icon_skin.width, icon_skin.height), new Vector2 (0.5f, 0.5f));
		RectTransform recTrans = icon.GetComponent<RectTransform>();
		
		recTrans.sizeDelta = new Vector2 (icon_skin.width, icon_skin.height);
		recTrans.localScale = new Vector2 (scale, scale);
		icon.transform.SetParent (o.transform, false);
		
		ud.json = json;
		o.GetComponent<UserData>().json = json;
		
		return icon;
	}	
	
	IEnumerator PlayTitle () {
		Debug.Log ("call PlayTitle");
		float dur = 0;
		if (title_num > cfg.GetField("titles").list.Count-1) {
			title_num = 0;
		}
		dur = PlayAudioFile(cfg.GetField("titles").list[title_num].str);
		// Waits for the clip length plus half a second; only then are answers accepted again after
		// a correct answer.
		yield return new WaitForSeconds(dur+0.5f);
		title_num++;
		blocked = false;		
	}	
	
	void CreateTask() {
		Debug.Log ("call CreateTask");
		
		GameObject o = GameObject.Find("help");
		UserData ud = o.GetComponent<UserData>();
		// onHelpClick refuses to act while this string is set.
		ud.data = "disabled";
		
		// The help button stays disabled for about 10.5 seconds. When it fades back in, a "no
		// answer" prompt plays, unless the round is already won. The previous round's timer is
		// killed first, so it cannot enable help early in this round.
		HelpSeq.Kill();
		Sequence sd = DOTween.Sequence().OnComplete(()=> { ud.data = null; if (!blocked) PlayAudioFile("net_otveta" + UnityEngine.Random.Range(0,2)); });
		HelpSeq = sd;
		sd.Append(o.GetComponent<Image>().DOFade(0f, 0f));
		sd.AppendInterval(10f);
		sd.Append(o.GetComponent<Image>().DOFade(1f, 0.5f));
		
		int tn = 0;
		// Rerolls until the task differs from the last round's task, so this loop can only finish
		// when there are at least two tasks.
		do {
			tn = UnityEngine.Random.Range(0, cfg.GetField("tasks").Count);
		} while (tn == prev_task_num);
		prev_task_num = tn;		

		int idx = UnityEngine.Random.Range(0, 2);
		VariantData data = GenerateRndItem(tn, idx);
		
		JSONObject tags = new JSONObject ();
		tags.AddField("name", "field");
		tags.AddField("task", tn);
		tags.AddField("index", idx);
		tags.AddField("scale", 1.2f);
		tags.AddField("pos", 1);
		tags.AddField("pos2", 1);
		tags.AddField("image", data.image);
		tags.AddField("flag", 1);
		
		o = addTaskImageToCard(tags);
		
		int sel=0;
		//переключим картинку
		data.index = (data.index > 0) ? 0 : 1;
		data = GenerateRndItem(tn, data.index);
		
		JSONObject real_tags = tags.Copy();
		real_tags.SetField("image", data.image);
		real_tags.SetField("index", data.index);
		
		// sel is the 0-based slot that will hold the correct image, never the same slot as the
		// previous round.
		do {
			sel = UnityEngine.Random.Range(0, 4);
		} while (sel == prev_n);
		prev_n = sel;
		
		// Holds every task index except the current one. Each slot draws one index and removes it,
		// so the four distractors come from distinct tasks and at least five tasks are needed.
		// Example: 6 tasks and tn=2 give [0,1,3,4,5], and one index is left after the four draws.
		ArrayList taskList = new ArrayList();
		for(int i = 0; i < cfg.GetField("tasks").Count; i++) {
			taskList.Add(i);
		}
		taskList.RemoveAt(tn);		
		
		for (int i=0; i < 4; i++) {
			// tn is reused here as a position in taskList, not as a task number.
			tn = UnityEngine.Random.Range(0, taskList.Count);
			data = GenerateRndItem((int)taskList[tn]);
			tags = new JSONObject ();
			tags.AddField("name", "afield");
			tags.AddField("task", data.task_num);
			tags.AddField("index", data.index);
			tags.AddField("scale", 1.0f);
			tags.AddField("pos", i+1);
			tags.AddField("pos2", i+1);
			tags.AddField("image", data.image);
			tags.AddField("flag", 0);
			
			// The correct slot overwrites its drawn distractor, but that task index is still
			// removed below.
			if (i == sel) {
				tags.SetField("image", real_tags.GetField("image").str);
				tags.SetField("task", real_tags.GetField("task").i);
				tags.SetField("index", real_tags.GetField("index").i);
				tags.SetField("flag", 1);
			}			
			
			o = addTaskImageToCard(tags);
			
			taskList.RemoveAt(tn);			
		}	
		
		playcoroutine = this.PlayTitle();
		StartCoroutine(playcoroutine);
	}
	
	//------------------------------------
	


	
	void OnGUI () {
		
	}
	
	void Update () {

	}
	
	// воспроизведение трека из ресурсов
	float PlayAudioFile (string filename) {
		Debug.Log("call PlayAudioFile:"+filename);
		AudioClip clip = Resources.Load ("Sounds/"+filename, typeof(AudioClip)) as AudioClip;
		audio.clip = clip;
		audio.Play ();
		Debug.Log("CLIP NAME:"+audio.clip.name+" LENGTH:"+audio.clip.length);
		return audio.clip.length;		
	}	
	

//-----------------------------------------------
// обработчики
	

	public void onHomeClick () {
		Debug.Log("call onHomeClick");
		
		goHome.transform.GetComponent<Animation> ().Play ("ButtonClick");
		Initiate.Fade("Menu", Color.black, 6f);
	}
	
	// по хелпу
	public void onHelpClick () {
		Debug.Log ("call onHelpClick");
		
		// The bounce plays even when help is unavailable, because the check comes after it.
		Sequence sd = DOTween.Sequence();
		sd.Append(goHelp.transform.DOScale(1.1f, 0.2f).SetEase(Ease.InOutBounce));
		sd.Append(goHelp.transform.DOScale(1f, 0.2f).SetEase(Ease.InOutBounce));
		
		if (blocked || goHelp.GetComponent<UserData>().data == "disabled")
			return;
		
		// Helper names are 1-based while prev_n is 0-based: sel 2 flashes "helper3".
		GameObject o = GameObject.Find("helper"+(prev_n+1));
		
		// Two loops of fade in and out give two flashes over 2 seconds.
		Sequence Help = DOTween.Sequence().SetLoops(2);
		Help.Append(o.GetComponent<Image>().DOFade(1f, 0.5f));
		Help.Append (o.GetComponent<Image>().DOFade(0f, 0.5f));
		
		PlayAudioFile("vot_otvet" + UnityEngine.Random.Range(0,2));
	}
	
	public void onAnswerClick(GameObject o) {

		Debug.Log ("call onAnswerClick "+o.name);		

		// Runs before the blocked check, so every click is animated.
		PlayButtonEffect(o);
		
		if (blocked)
			return;
		
		UserData ud = o.GetComponent<UserData>();
		// flag 1 is set only on the correct slot in CreateTask.
		if (ud.json.GetField("flag").i == 1) {
			Debug.Log("Valid variant!");
			
			// параметры партикал
			ps.transform.position = o.transform.position;
			ps.enableEmission = true;
			ps.Play();
			
			GoalSeq.Pause();
			
			GameObject o1 = GameObject.Find("field2");
			Sequence s = DOTween.Sequence();
			s.Append(o1.GetComponent<Image>().DOFade(0f, 0.2f));
			
			// Retargets the clicked slot's own json to the slot "field2", so addTaskImageToCard
			// puts the image into the goal field.
			ud.json.SetField("name", "field");
			ud.json.SetField("pos", 2);
			ud.json.SetField("pos2", 2);
			o1 = addTaskImageToCard(ud.json);
			
			Sequence sc = DOTween.Sequence();
			sc.Append(o1.GetComponent<Image>().DOFade(0f, 0.1f));
			sc.Append(o1.GetComponent<Image>().DOFade(1f, 0.8f));
			
			Sequence sz = DOTween.Sequence();
			sz.Append(o1.transform.DOScale(0f, 0f));
			sz.Append(o1.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InOutBack));
			
			blocked = true;
			
			// Drops the first two characters of the image name to build the praise clip name under
			// Pari/.
			string good = "good_"+ud.json.GetField("image").str.Substring(2);
			
			// Stops the title coroutine; if it finished now, it would clear blocked during the
			// celebration.
			StopCoroutine(playcoroutine);
			
			ArrayList al = new ArrayList(2);
			al.Add("crystal");
			al.Add("Pari/"+good);
			// Calling RestartBy only creates the enumerator; none of its code runs until it is
			// started or iterated.
			playcoroutine = this.PlaySoundList(al, 0.5f, RestartBy(1f));
			StartCoroutine(playcoroutine);

		} else {
			int n = 0;
			StopCoroutine(playcoroutine);
			// Picks a "bad" clip different from the last one, so this loop needs at least two
			// entries.
			do {
				n = UnityEngine.Random.Range(0, cfg.GetField("bad").list.Count);
			} while(n == bad_num);
			PlayAudioFile(cfg.GetField("bad").list[n].str);
			bad_num = n;
		}
	}
	
	/// <summary>
	/// Waits, clears the goal field's image, resumes the blink and builds the next round.
	/// </summary>
	IEnumerator RestartBy (float sec) {
		Debug.Log ("call RestartBy: "+sec);
		yield return new WaitForSeconds(sec);
		
		GameObject o = GameObject.Find("field2");
		foreach (Transform child in o.transform) {
			GameObject.Destroy(child.gameObject);
		}
		o.transform.DetachChildren();		
		
		GoalSeq.Play();
		CreateTask();
	}
	
	// анимируем клик по кнопке
	void PlayButtonEffect (GameObject o) {
		Debug.Log ("call PlayButtonEffect: "+o.name);
		UserData ud = o.GetComponent<UserData>();
		ud.data = "blocked";
		
		float scale = 0.45f;
		
		Sequence s = DOTween.Sequence();
		// Pulses the scale to 0.55 and back to 0.45 over 0.3 seconds, leaving the object at an
		// absolute scale of 0.45.
		s.Append(o.transform.DOScale(scale + 0.1f, 0.15f).SetEase(Ease.Linear));
		s.Append(o.transform.DOScale(scale, 0.15f).SetEase(Ease.Linear));				
	}
}
