/*
 * Runs a sequence puzzle in which six cards show two three-picture runs sized by a scheme from the
 * loaded config. One card is hidden and blinks, and three answer cards offer the hidden picture
 * plus two wrong patches. CreateTask builds each round and draws every card through
 * addTaskImageToCard, which also stores the card's data on its slot so onAnswerClick can compare
 * the clicked answer with the hidden slot. A spoken title plays through PlayTitle, held in
 * playcoroutine so answer clicks can stop it. The blocked flag stops further clicks after a
 * correct answer until RestartBy loads a new scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Cepochki : MySceneScript {
	/// <summary>
	/// Index 0 holds the correct patch, copied from the hidden card before it was blanked; 1 and 2
	/// hold the wrong patches.
	/// </summary>
	private JSONObject[] variants = new JSONObject[3];
	/// <summary>
	/// Index 0 to 5 of the hidden card; its slot object is named field plus goal + 1.
	/// </summary>
	private int goal = -1;
	/// <summary>
	/// Index of the last wrong-answer sound, so the next one differs; since it starts at 0, the
	/// first wrong answer never plays entry 0.
	/// </summary>
	private int bad_num;
	private int title_num;
	/// <summary>
	/// Set after a correct answer so later answer and help clicks do nothing; cleared when a task
	/// is built.
	/// </summary>
	private bool blocked;
	private IEnumerator playcoroutine;
	public GameObject goHome;
	public GameObject goHelp;
	public ParticleSystem ps;

	// Use this for initialization
	void Start () {
		cfgName = "JSON/cepochki";
		base.Start();

		title_num = Random.Range(0, cfg.GetField("titles").list.Count);

		CreateTask();
	}

	/*
	 * Draws pictures into cards
	 */
	GameObject addTaskImageToCard(JSONObject json) {
		Debug.Log("call addTaskImageToCard");
		// The json gives the card number, the picture index (negative means the question-mark
		// image), the scale index into the size list, and the name prefix of the slot.
		int card = (int)json.GetField ("card").i;
		int image = (int)json.GetField ("image").i;
		string path = cfg.GetField ("path").str;
		string image_name = (image < 0 ? "vopros" : cfg.GetField ("items").list [image].str);
		float scale = cfg.GetField ("size").list [(int)json.GetField ("scale").i].f;

		var parent = GameObject.Find (json.GetField ("name").str + card);

		// Clears the slot's previous picture so a redraw replaces it instead of stacking on it.
		foreach (Transform child in parent.transform) {
			Destroy(child.gameObject);
		}
		parent.transform.DetachChildren();


		var obj = new GameObject();
		var userdata = obj.AddComponent<UserData>();
		var texture = Resources.Load<Texture2D>(path + image_name);
		var img = obj.AddComponent<Image>();
		img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		var rect = obj.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(texture.width, texture.height);
		rect.localScale = new Vector2(scale, scale);
		obj.transform.SetParent(parent.transform, false);
		// Image and scale are overwritten by image2 and scale2, so a hidden card drawn with image
		// -1 and scale 0 ends up storing its real picture and size; onAnswerClick relies on this
		// when it reads the goal slot.
		json.SetField("image", (float)json.GetField("image2").i);
		json.SetField("scale", (float)json.GetField("scale2").i);
		userdata.json = json;
		parent.GetComponent<UserData>().json = json;
		return obj;
	}

	IEnumerator PlayTitle() {
		Debug.Log("call PlayTitle");
		float dur = 0;
		// Wraps to the first title once the index passes the end, so repeated calls cycle through
		// the list.
		if (title_num > cfg.GetField("titles").list.Count - 1) {
			title_num = 0;
		}
		dur = PlayAudioFile(cfg.GetField("titles").list[title_num].str);
		// Waits for the returned clip length plus half a second before advancing to the next
		// title.
		yield return new WaitForSeconds(dur + 0.5f);
		title_num ++;
	}

	void CreateTask() {
		Debug.Log("call CreateTask");
		goal = Random.Range(0,6);
		int template = Random.Range(0, cfg.GetField("schemes").Count);
		int[] elems = {Random.Range(0, cfg.GetField("items").Count), Random.Range(0, cfg.GetField("items").Count)}; // 2 выбор из [элементы]
		// Redraws the second picture until it differs from the first, so the items list needs at
		// least two entries.
		do {
			elems[1] = Random.Range(0, cfg.GetField("items").Count);
		} while (elems[0] == elems[1]);
		
		GameObject ha = GameObject.Find("help"); // почему-то в таком порядке быстрее работает чем в завершающем.
		UserData haud = ha.GetComponent<UserData>();
		haud.data = "disabled"; // запрещаем нажимать кнопку избушки в течении 10 сек
		// When the ten-second wait ends, the help button is enabled again and a hint sound plays
		// unless the round is already solved.
		Sequence hS = DOTween.Sequence().OnComplete(() => {
			haud.data = null;
			if (!blocked) PlayAudioFile("net_otveta" + Random.Range(0,2));
		});
		hS.Append(ha.GetComponent<Image>().DOFade(0,0));
		hS.AppendInterval(10f);
		hS.Append(ha.GetComponent<Image>().DOFade(1,.5f));

		int scale = 0;
		int img = 0;
		for (int i = 0; i < 6; i ++) { // расставляем картинки цепочки
			// Cards 1-3 use the first picture and cards 4-6 the second; for example, i = 4 reads
			// scheme entry 1.
			img = i < 3 ? elems[0] : elems[1];
			scale = (int)cfg.GetField("schemes").list[template].list[(i < 3 ? i : i-3)].i;
			JSONObject temp = new JSONObject();
			temp.AddField("card", i+1);
			temp.AddField("name", "field");
			temp.AddField("image", img);
			temp.AddField("image2", img);
			temp.AddField("scale", scale);
			temp.AddField("scale2", scale);
			if (goal == i) { // прячем одну картинку, участвующую в цепочке
				// The copy keeps the real picture and size from before the card is blanked to the
				// question mark.
				variants[0] = temp.Copy();
				temp.SetField("image", -1);
				temp.SetField("scale", 0);
			}

			var card = addTaskImageToCard(temp);

			if (goal == i) { // мигаем картинкой, которую нужно отгадать
				// Loops without end, fading the hidden card out and back in every second.
				Sequence s = DOTween.Sequence().SetLoops(-1);
				s.Append (card.GetComponent<Image>().DOFade(0,.5f));
				s.Append (card.GetComponent<Image>().DOFade(1,.5f));
			}
		}

		// 3 варианта заплатки
		variants[1] = variants[0].Copy();
		variants[2] = variants[0].Copy();
		// Wrong patches keep the picture and take the other two sizes, wrapping within 0 to 2: a
		// correct size 0 gives 2 and 1, and size 2 gives 1 and 0.
		if (Random.Range(0, 2) == 0) { // режим для размеров - большая заплатка (верный вариант) и маленькие
			int trueWay = (int)variants[0].GetField("scale").i;
			variants[1].SetField("card", 1);
			int t = (trueWay - 1 < 0 ? 2 : trueWay - 1);
			variants[1].SetField("scale", t);
			variants[1].SetField("scale2", t);

			variants[2].SetField("card", 2);
			t = (trueWay + 1 > 2 ? 0 : trueWay + 1);
			variants[2].SetField("scale", t);
			variants[2].SetField("scale2", t);
		} else { // режим для разных картинок + варианты по размерам и проч
			int newPic = 0;
			do {
				newPic = Random.Range(0, cfg.GetField("items").Count);
			} while (newPic == (int)variants[0].GetField("image").i); // выбираем картинку из списка других картинок
			variants[1].SetField("image", newPic);
			variants[1].SetField("image2", (float)variants[1].GetField("image").i);
			// The size may equal the correct one, since a different picture already makes the
			// patch wrong.
			variants[1].SetField("scale", Random.Range(0, 3));// выбираем размер из списка других размеров
			variants[1].SetField("scale2", (float)variants[1].GetField("scale").i);

			// Needs at least three items, because the second wrong picture must differ from both
			// the correct one and the first wrong one.
			do {
				newPic = Random.Range(0, cfg.GetField("items").Count);
			} while (newPic == (int)variants[0].GetField("image").i || newPic == (int)variants[1].GetField("image").i); // выбираем картинку из списка других картинок
			variants[2].SetField("image", newPic);
			variants[2].SetField("image2", (float)variants[2].GetField("image").i);
			variants[2].SetField("scale", Random.Range(0, 3));// выбираем размер из списка других размеров
			variants[2].SetField("scale2", (float)variants[2].GetField("scale").i);

		}

		//enable correct answer
		int from = 0;
		int index = 0;
		// Shuffles the three patches onto the answer slots; for example, picks 2, 0, 1 put
		// variants[2] on afield1, variants[0] on afield2 and variants[1] on afield3.
		ArrayList al = new ArrayList(3) {0, 1, 2};
		for (int i = 0; i < variants.Length; i ++) {
			from = Random.Range(0, al.Count);
			index = (int)al[from];
			if (variants [index] != null) {
				variants[index].SetField("card", i+1);
				variants[index].SetField("name", "afield");
				addTaskImageToCard(variants[index]);
			}
			al.RemoveAt(from);
		}

		blocked = false;
		playcoroutine = PlayTitle();
		StartCoroutine(playcoroutine);
	}

	void OnGUI () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void onHomeClick() {
		Debug.Log ("call onHomeClick");
		goHome.transform.GetComponent<Animation>().Play("ButtonClick");
		Initiate.Fade("Menu", Color.black, 6f);
	}

	public void onHelpClick() {
		Debug.Log ("call onHelpClick");
		Sequence seq = DOTween.Sequence();
		seq.Append(goHelp.transform.DOScale(1.1f, 0.2f).SetEase(Ease.InOutBounce));
		seq.Append(goHelp.transform.DOScale(1, 0.2f).SetEase(Ease.InOutBounce));

		// The button bounces on every press, but the hint runs only while the round is open and
		// the ten-second lockout has ended.
		if (blocked || goHelp.GetComponent<UserData>().data == "disabled") {
			return;
		}
		// variants[0] received its answer slot number during the shuffle, so this finds the
		// correct patch and pulses it three times.
		GameObject fl = GameObject.Find("afield" + variants[0].GetField("card").i);
		
		Sequence fld = DOTween.Sequence().SetLoops(3);
		fld.Append(fl.transform.DOScale(1.3f, 0.3f));
		fld.Append(fl.transform.DOScale(1f, 0.3f));

		PlayAudioFile("vot_otvet" + Random.Range(0,2));
	}
	public void onAnswerClick(GameObject o) {
		Debug.Log ("call onAnswerClick " + o.name);
		if (blocked == true) { 
			return;
		}
		JSONObject objJson = o.GetComponent<UserData>().json;
		JSONObject goalJson = GameObject.Find("field" + (goal+1)).GetComponent<UserData>().json; // goal 0 = card1
		Debug.Log ("Objc json: " + objJson);
		Debug.Log ("Goal json: " + goalJson);
		// Correct only when both picture and size match the goal slot's data, which
		// addTaskImageToCard restored to the real values.
		if (objJson.GetField("image").f == goalJson.GetField("image").f
		    &&
		    objJson.GetField("scale").f == goalJson.GetField("scale").f) // valid answer
		{
			Debug.Log ("Valid answer!");
			ps.transform.position = o.transform.position;
			ps.enableEmission = true;
			ps.Play();
			blocked = true; // kill all active clicks and prepare for next level
			// The goal slot takes the clicked patch's values and is redrawn, fading in and growing
			// from zero to its configured size.
			goalJson.SetField("image", (int)objJson.GetField("image").n);
			goalJson.SetField("image2", (int)objJson.GetField("image").n);
			goalJson.SetField("scale", (int)objJson.GetField("scale").n);
			var card = addTaskImageToCard(goalJson);
			Sequence img = DOTween.Sequence();
			img.Append(card.GetComponent<Image>().DOFade(0, 0.1f));
			img.Append(card.GetComponent<Image>().DOFade(1, 0.8f));
			float scale = cfg.GetField("size").list[(int)objJson.GetField("scale").n].f;
			Sequence crd = DOTween.Sequence();
			crd.Append(card.transform.DOScale(0,0.1f));
			crd.Append(card.transform.DOScale(scale, 0.3f).SetEase(Ease.InOutBack));
			// The spoken word joins the size label and the item name with its first two characters
			// removed.
			string word = cfg.GetField("size_str").list[(int)objJson.GetField("scale").n].str + "_" + cfg.GetField("items").list[(int)objJson.GetField("image").n].str.Substring(2);
			StopCoroutine(playcoroutine);
			ArrayList sounds = new ArrayList(2) {"crystal", "Cepochki/good1", "Cepochki/" + word};
			// Praise sounds are queued with RestartBy(1.0f) passed along as the follow-up routine.
			playcoroutine = PlaySoundList(sounds, 0.5f, RestartBy(1.0f));
			StartCoroutine(playcoroutine);
		} else { // bad answer
			int mode = 0;
			StopCoroutine(playcoroutine);
			// Redraws until the sound differs from the previous wrong answer, so the bad list
			// needs at least two entries.
			do {
				mode = Random.Range(0, cfg.GetField("bad").list.Count);
			} while(mode == bad_num);
			PlayAudioFile(cfg.GetField("bad").list[mode].str);
			bad_num = mode;
		}

		// The click animation plays for both right and wrong answers.
		o.transform.GetComponent<Animation>().Play("ButtonClick");
	}

	IEnumerator RestartBy(float sec) {
		Debug.Log ("call RestartBy: " + sec);
		yield return new WaitForSeconds(sec);
		// Integer Random.Range excludes its upper bound, so mode is 1 or 2 and one of the two
		// scene variants is loaded at random.
		int mode = Random.Range(1, 3);
		switch (mode) {
		case 0:
			CreateTask();
			break;
		case 1:
			Application.LoadLevel("Cepochki1");
			break;
		case 2:
			Application.LoadLevel("Cepochki2");
			break;
		}
	}
}
