using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A run of the player: its scenes, clicks and waits, with the scripts' log.
public class Session {
	StringWriter log = new StringWriter();

	public Session() {
		Console.SetOut(log);
		Player.Start();
	}

	// The log of these commands.
	protected string Do(params string[] commands) {
		int from = log.ToString().Length;
		foreach (string command in commands) {
			Player.Command(command);
		}
		return log.ToString().Substring(from);
	}

	protected static T Get<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	// The picture that a card shows.
	protected static Transform Picture(string card) {
		return GameObject.Find(card).transform.GetChild(0);
	}

	protected static string Name(Transform picture) {
		return picture.GetComponent<Image>().sprite.name;
	}
}
