/*
 * Runs a picture-sequence puzzle: six "field" cards follow a random scheme built from three
 * distinct pictures, one card is hidden behind a question mark, and the player picks the missing
 * picture from three shuffled "afield" answer cards. CreateTask builds the board through
 * addTaskImageToCard, which also stores each card's JSON on its UserData so onAnswerClick can
 * compare the clicked answer with the goal card. A correct answer sets blocked, swaps in the real
 * picture, plays sounds and then RestartBy loads another scene; a wrong one plays a different
 * scolding clip each time. The help button stays disabled for ten seconds after each task is
 * built.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class Cepochki1 : MySceneScript {
	// ---------------------------------------------
	public GameObject goHome;
	public GameObject goHelp;
	public ParticleSystem ps;
	// ---------------------------------------------
	private int bad_num = 0;
	private int title_num = 0;
	/// <summary>
	/// Index 0..5 of the hidden card, so the goal object is named "field" + (goal+1).
	/// </summary>
	private int goal = -1;
	/// <summary>
	/// Set by a correct answer and cleared by CreateTask; while set, answer clicks, hints and the
	/// no-answer prompt are ignored.
	/// </summary>
	private bool blocked = false;
	private IEnumerator playcoroutine;
	/// <summary>
	/// Slot 0 holds the correct answer and slots 1 and 2 the wrong ones; after drawing, each slot's
	/// "card" field is the answer card it was placed on.
	/// </summary>
	private JSONObject[] variants = new JSONObject[3];
	// ---------------------------------------------
	

	/*******************************************************
	 *  Инициализация игры
	 */
	void Start () {
		// cfgName is assigned before base.Start() is called, and cfg is read right after it.
		cfgName = "JSON/cepochki1";
		base.Start();
		
		title_num = Random.Range(0, cfg["titles"].list.Count);

		// add task
		CreateTask();
	}
	// ---------------------------------------------


	private GameObject addTaskImageToCard(JSONObject json) {
		Debug.Log ("call addTaskImageToCard: " + json);

		int card = (int)json ["card"].i;
		int image = (int)json ["image"].i;
		string path = cfg ["path"].str;
		// A negative image index shows the question-mark picture "vopros" instead of an item.
		string img = image < 0 ? "vopros" : cfg ["items"].list [image].str;
		float scale = json.HasField ("scale") ? json ["scale"].f : 1f;

		GameObject oGo = GameObject.Find(json["name"].str + card);

		foreach(Transform t in oGo.transform) {
			Destroy(t.gameObject);
		}
		
		// Destroy only takes effect at the end of the frame, so detaching the old children removes
		// them from the card at once and leaves the new image as the only child.
		oGo.transform.DetachChildren ();

		GameObject go = new GameObject();
		UserData u = go.AddComponent<UserData>();
		Texture2D texture = Resources.Load<Texture2D>(path+img);
		Image im = go.AddComponent<Image>();
		im.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(texture.width, texture.height);
		go.transform.localScale = new Vector2 (scale, scale);
		go.transform.SetParent(oGo.transform, false);

		// The stored JSON gets the real picture index from image2, so a goal card drawn as a
		// question mark still records its answer; for example image -1 and image2 4 show "vopros"
		// but store image 4.
		json.SetField ("image", (float)json ["image2"].i);
		u.json = json;
		oGo.GetComponent<UserData> ().json = json;

		return go;
	}
	// ---------------------------------------------



	private IEnumerator PlayTitle() {
		Debug.Log ("call PlayTitle");
		float dur = 0;
		// Wraps the title index so the clips are played in turn and start again from the first.
		if (title_num > cfg ["titles"].list.Count-1) {
			title_num = 0;
		}

		dur = PlayAudioFile (cfg ["titles"].list[title_num].str);
		yield return new WaitForSeconds (dur+0.5f);

		title_num++;
	}
	// ---------------------------------------------



	private void CreateTask() {
		Debug.Log ("call CreateTask");
		float scale = 0.7f;

		// create goal
		goal = Random.Range (0, 6);

		// create scheme
		int scheme_num = Random.Range(0, cfg["schemes"].Count);

		// create sequence images
		int[] img = new int[] {
			Random.Range(0, cfg["items"].Count),
			0, 0
		};
		// The two loops redraw until all three pictures differ, which needs at least three items
		// in the config.
		do {
			img[1] = Random.Range(0, cfg["items"].Count);
		} while (img[0] == img[1]);

		do {
			img[2] = Random.Range(0, cfg["items"].Count);
		} while (img[0] == img[2] || img[1] == img[2]);

		// block help button
		GameObject go = GameObject.Find("help");
		UserData ud = go.GetComponent<UserData>();
		ud.data = "disabled";

		Sequence seq = DOTween.Sequence();
		// Runs after the 10-second hold: the help button is enabled again and, if the task is
		// still unsolved, one of two prompt clips is played.
		seq.OnComplete(() => {
			ud.data = null;

			if (!blocked) {
				PlayAudioFile("net_otveta" + Random.Range(0,2));
			}
		});
		
		seq.Append(go.GetComponent<Image>().DOFade(0f, 0f));
		seq.AppendInterval(10f);
		seq.Append(go.GetComponent<Image>().DOFade(1f, 0.5f));


		//create images
		int currImg = 0;		
		for (int i = 0; i < 6; i++)	{
			// Each scheme entry is an index 0..2 into img, giving the picture for card i+1.
			currImg = img[(int)cfg["schemes"][scheme_num].list[i].i];
			
			// setup json for task
			JSONObject j = new JSONObject();
			j.AddField("card", i+1);
			j.AddField("name", "field");
			j.AddField("image", currImg);
			j.AddField("image2", currImg);
			
			// background image of task
			if (goal == i) {
				// The copy is taken before image is set to -1, so variants[0] keeps the real
				// picture and becomes the correct answer, drawn at 0.7 scale.
				variants[0] = j.Copy();
				
				j.SetField("image", -1);
				variants[0].AddField("scale", scale);
			}
			
			// create task image and add to card
			go = addTaskImageToCard(j);
			
			// set blinking for goal
			if (goal == i) {
				seq = DOTween.Sequence();
				// Loops with no end, so the question mark keeps blinking until a correct answer
				// replaces the card's image.
				seq.SetLoops(-1);
				seq.Append(go.GetComponent<Image>().DOFade(0f, 0.5f));
				seq.Append(go.GetComponent<Image>().DOFade(1f, 0.5f));
			}
		}		

		// add variants
		variants[1] = variants[0].Copy ();
		variants[2] = variants[0].Copy();

		// seting images for variants
		for (int i = 0; i < 2; i++) {
			// Each wrong answer takes the first picture that is neither the goal's nor already
			// used, marking used ones -1; with img {3,7,5} and goal picture 7, variant 1 gets 3
			// and variant 2 gets 5.
			for (int j = 0; j < img.Length; j++) {
				if (img[j] == variants[0]["image"].i) {
					img[j] = -1;
				}
				
				if (img[j] >= 0) {
					variants[i+1].SetField("image", img[j]);
					variants[i+1].SetField("image2", img[j]);
					img[j] = -1;
					break;
				}
			}
		}


		// draw variants
		int idx = 0;
		int card = 0;
		ArrayList pos = new ArrayList(3){0, 1, 2};
		
		// Shuffles the answers: each pass takes a random remaining slot index from pos, so the
		// three variants land on answer cards 1 to 3 in random order.
		for (int i = 0; i < variants.Length; i++) {
			idx = Random.Range(0, pos.Count);
			card = (int)pos[idx];
			
			if (variants[card] != null) {
				variants[card].SetField("card", i+1);
				variants[card].SetField("name", "afield");
				
				addTaskImageToCard(variants[card]);
			}
			
			pos.RemoveAt(idx);
		}

		// start intro for new scene
		blocked = false;
		playcoroutine = PlayTitle ();
		StartCoroutine (playcoroutine);
	}
	// ---------------------------------------------



	void OnGUI() {
	}



	void Update() {
	}


	/*****************************************************
	 * Home button event handler
	 */
	public void onHomeClick() {
		Debug.Log ("call onHomeClick");
		goHome.transform.GetComponent<Animation> ().Play ("ButtonClick");
		// change scene
		Initiate.Fade ("Menu", Color.black, 6.0f);
	}
	// ---------------------------------------------


	/*****************************************************
	 * Help button event handler
	 */
	public void onHelpClick() {
		Debug.Log ("call onHelpClick");
		// add click animation
		Sequence seq = DOTween.Sequence ();
		seq.Append (goHelp.transform.DOScale (1.1f, 0.2f).SetEase (Ease.InOutBounce));
		seq.Append (goHelp.transform.DOScale (1f, 0.2f).SetEase (Ease.InOutBounce));
		// look click status
		if(blocked || goHelp.GetComponent<UserData>().data == "disabled") return;
		
		// get goal
		GameObject go = GameObject.Find("helper"+variants[0]["card"].i);
		
		// add animation
		seq = DOTween.Sequence();
		seq.SetLoops(2);
		seq.Append(go.GetComponent<Image>().DOFade(1f, 0.5f));
		seq.Append(go.GetComponent<Image>().DOFade(0.0f, 0.5f));

		PlayAudioFile("vot_otvet" + Random.Range(0,2));
	}

	/*****************************************************
	 * Change image at goal
	 */
	public void changeGoalImage(JSONObject ojson) {
		Debug.Log ("call changeGoalImage: " + ojson);
		addTaskImageToCard (ojson);
	}
	// --------------------------------------------


	/*****************************************************
	 * Answer clicked handle
	 */
	public void onAnswerClick(GameObject o) {
		Debug.Log ("call onAnswerClick " + o.name);
		
		// block
		if (blocked)
			return;
		
		// get answer
		JSONObject sjson = o.GetComponent<UserData>().json;
		
		// get goal
		JSONObject gjson = GameObject.Find("field"+(goal+1)).GetComponent<UserData>().json;


		Debug.Log ("Objc json: " + sjson);
		Debug.Log ("Goal json: " + gjson);
		
		// The goal card's stored image is its real picture (set through image2), so equality means
		// the right answer was clicked.
		if (sjson["image"].n == gjson["image"].n) {
			Debug.Log ("!!!!!");
			// show success
			ps.transform.position = o.transform.position;
			ps.enableEmission = true;
			ps.Play();
			blocked = true;
			
			gjson.SetField("image", (int)sjson["image"].n);
			gjson.SetField("image2", (int)sjson["image"].n);

			GameObject go = addTaskImageToCard(gjson);
			
			Sequence seq = DOTween.Sequence();
			seq.Append(go.GetComponent<Image>().DOFade(0f, 0.1f));
			seq.Append(go.GetComponent<Image>().DOFade(1f, 0.8f));
			
			seq = DOTween.Sequence();
			seq.Append(go.transform.DOScale(0f, 0.1f));
			seq.Append(go.transform.DOScale(1f, 0.3f).SetEase(Ease.InOutBack));

			// The clip name is "good_" plus the item name without its first two characters.
			string file = "good_" + cfg["items"].list[(int)sjson["image"].n].str.Substring(2); //hardcode
			StopCoroutine(playcoroutine);
			// RestartBy(1f) is passed to PlaySoundList along with the two clips and the 0.5 value.
			playcoroutine = PlaySoundList(new ArrayList(2){"crystal", "Cepochki1/" + file}, 0.5f, RestartBy(1f));
			StartCoroutine(playcoroutine);

		} else {
			int random_num = 0;
			StopCoroutine(playcoroutine);
			// Redraws until the clip differs from the one played last; this needs at least two
			// "bad" entries, and since bad_num starts at 0, index 0 is never picked first.
			do {
				random_num = Random.Range(0, cfg["bad"].list.Count);
			} while (random_num == bad_num);	
			
			PlayAudioFile (cfg["bad"].list[random_num].str);
			bad_num = random_num;
		}
		
		o.transform.GetComponent<Animation> ().Play ("ButtonClick");
	}
	// ----------------------------------------------------



	IEnumerator RestartBy(float sec) {
		Debug.Log ("call RestartBy: " + sec);
		yield return new WaitForSeconds (sec);
		
		// Random.Range(1,3) yields 1 or 2, so one of the two listed scenes is loaded, each with
		// equal chance.
		int mode = Random.Range(1,3);
		
		switch (mode) {
		case 0:	
			CreateTask();
			break;
		case 1:
			Application.LoadLevel("Cepochki"); //Называть сверху в Build Setting
			break;
		case 2:
			Application.LoadLevel("Cepochki2"); //Называть сверху в Build Setting
			break;
		}
	}
}
