// The console host: it does the Unity player's part. It builds each scene as its scene file would,
// with the objects and clicks that the scripts look for, loads the Menu and reads commands from
// standard input: click NAME, wait SECONDS, look. The end of input quits the game.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the game from the console: each command line becomes a click or a run of fixed frames.
/// Every handler that a click name can reach is rebuilt whenever a scene is built.
/// </summary>
public static class Player {

	/// <summary>
	/// Seconds per frame. wait 1 runs 50 frames, and every click adds one more.
	/// </summary>
	public const float frame = 0.02f;
	/// <summary>
	/// Maps a click name to its handler. BuildMenu and Game empty it before they add a new scene's
	/// buttons, so only the current scene's names answer.
	/// </summary>
	static Dictionary<string, Action> clicks = new Dictionary<string, Action>();

	/// <summary>
	/// Reads commands until end of input, then Engine.Quit sends OnApplicationQuit to each
	/// registered script.
	/// </summary>
	public static void Main() {
		Start();
		string line;
		while ((line = Console.ReadLine()) != null) {
			Command(line);
		}
		Engine.Quit();
	}

	public static void Start() {
		// Each builder lays out one scene. Engine.Load calls it after clearing the old objects,
		// both at start and on an end-of-frame scene switch.
		Engine.scenes = new Dictionary<string, Action> {
			{ "Menu", BuildMenu },
			{ "Lishnee", BuildLishnee },
			{ "Cepochki", () => BuildChain<Cepochki>(false) },
			{ "Cepochki1", () => BuildChain<Cepochki1>(true) },
			{ "Pari", BuildPari },
		};
		Engine.Load("Menu");
	}

	// A click is handled within a frame, as the engine's input is.
	public static void Command(string line) {
		// An unknown first word does nothing, not even run a frame.
		string[] words = line.Trim().Split(' ');
		switch (words[0]) {
		case "click":
			if (clicks.TryGetValue(words[1], out Action click)) {
				click();
			} else {
				Debug.Log("Nothing to click: " + words[1]);
			}
			// The frame runs even when nothing matched, so a coroutine or scene switch started by
			// the handler moves on.
			Engine.Frame(frame);
			break;
		case "wait":
			for (int i = (int)Math.Round(double.Parse(words[1]) / frame); i > 0; i--) {
				Engine.Frame(frame);
			}
			break;
		case "look":
			// An image without a sprite is reported under its own name. One with a sprite is
			// reported under its parent's name, with the sprite name, x scale and alpha rounded to
			// two places.
			foreach (Transform t in Engine.All()) {
				Image image = t.GetComponent<Image>();
				if (image != null) {
					Debug.Log(image.sprite == null ? t.gameObject.name + ": alpha " + image.color.a
						: t.parent.gameObject.name + ": " + image.sprite.name + " scale " + t.localScale.x + " alpha " + Math.Round(image.color.a, 2));
				}
			}
			break;
		}
	}

	static void BuildMenu() {
		clicks.Clear();
		Menu menu = Script<Menu>();
		foreach (string name in new[] { "logo", "lishniy", "cepochki", "pari" }) {
			GameObject button = Make(name, null);
			button.AddComponent<Animation>();
			// button is a fresh variable on each pass, so each handler keeps its own button.
			clicks[name] = name == "logo" ? () => menu.onLogoClick(button) : () => menu.onNaviClick(button);
		}
	}

	static void BuildLishnee() {
		// dynamic lets the builder set goHome, goHelp and ps and call the handlers on whatever
		// script type is built.
		dynamic game = Game<Lishnee>();
		for (int i = 1; i <= 4; i++) {
			// Each card has a hidden helper child and a field child; the click name is the card's
			// own name, card1 to card4.
			GameObject card = Make("card" + i, null);
			card.AddComponent<Animation>();
			card.AddComponent<UserData>();
			Helper("helper" + i, card);
			Make("field" + i, card).AddComponent<UserData>();
			clicks[card.name] = () => game.onNaviClick(card);
		}
	}

	/// <summary>
	/// Six plain fields and three answers; only Cepochki1 gets helper images for them.
	/// </summary>
	static void BuildChain<T>(bool helpers) where T : MySceneScript, new() {
		dynamic game = Game<T>();
		for (int i = 1; i <= 6; i++) {
			Make("field" + i, null).AddComponent<UserData>();
		}
		Answers(game, 3, helpers);
	}

	/// <summary>
	/// field1 is plain, field2 also has an Image; four answers, each with a helper.
	/// </summary>
	static void BuildPari() {
		dynamic game = Game<Pari>();
		Make("field1", null).AddComponent<UserData>();
		GameObject field2 = Make("field2", null);
		field2.AddComponent<Image>();
		field2.AddComponent<UserData>();
		Answers(game, 4, true);
	}

	// The game's script with the home button, the particles and the help button of every game.
	static dynamic Game<T>() where T : MySceneScript, new() {
		// Clears the old scene's clicks, then adds what every game shares: the script, home, help
		// with its Image, and the particle system in ps.
		clicks.Clear();
		dynamic game = Script<T>();
		GameObject home = Make("home", null);
		home.AddComponent<Animation>();
		GameObject help = Make("help", null);
		help.AddComponent<Image>();
		help.AddComponent<UserData>();
		help.AddComponent<Animation>();
		game.goHome = home;
		game.goHelp = help;
		game.ps = Make("ps", null).AddComponent<ParticleSystem>();
		clicks["home"] = () => game.onHomeClick();
		clicks["help"] = () => game.onHelpClick();
		return game;
	}

	static void Answers(dynamic game, int count, bool helpers) {
		for (int i = 1; i <= count; i++) {
			GameObject answer = Make("afield" + i, null);
			answer.AddComponent<UserData>();
			answer.AddComponent<Animation>();
			clicks[answer.name] = () => game.onAnswerClick(answer);
			if (helpers) {
				// Answer helpers sit at the root, numbered like their answer, as helper2 for
				// afield2.
				Helper("helper" + i, null);
			}
		}
	}

	/// <summary>
	/// The object is named after the scene, which Engine.Load sets before calling the builder, so
	/// the script can be found by that name; its AudioSource is added before the script.
	/// </summary>
	static T Script<T>() where T : MonoBehaviour, new() {
		GameObject o = Make(Engine.scene, null);
		o.AddComponent<AudioSource>();
		return o.AddComponent<T>();
	}

	static void Helper(string name, GameObject parent) {
		// White at alpha 0, so the helper stays unseen until its alpha is raised.
		Make(name, parent).AddComponent<Image>().color = new Color(1, 1, 1, 0);
	}

	/// <summary>
	/// A new GameObject starts as a root; SetParent moves it under parent when one is given.
	/// </summary>
	static GameObject Make(string name, GameObject parent) {
		GameObject o = new GameObject();
		o.name = name;
		if (parent != null) {
			o.transform.SetParent(parent.transform, false);
		}
		return o;
	}
}
