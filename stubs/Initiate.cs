// Stand-in for the scene-fade asset: there is no screen to fade, so it switches to the scene.
using UnityEngine;

public class Initiate {
	public static void Fade(string scene, Color color, float damp) {
		Application.LoadLevel(scene);
	}
}
