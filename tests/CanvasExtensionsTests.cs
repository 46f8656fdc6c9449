/*
 * Checks that WorldToCanvas places a world point on the canvas through a camera's viewport, with
 * the viewport centre at canvas zero.
 */
using UnityEngine;
using Xunit;

public class CanvasExtensionsTests {
	[Fact]
	public void WorldToCanvasCentresTheViewportOnTheCanvas() {
		Engine.scenes["Empty"] = () => { };
		Engine.Load("Empty");
		// Made first, so Camera.main, the first camera in tree order, is this one.
		GameObject main = new GameObject();
		main.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
		Camera other = new GameObject().AddComponent<Camera>();
		other.transform.position = new Vector3(2.5f, 0, -10);
		Canvas canvas = new GameObject().AddComponent<Canvas>();
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 600);

		// With size 5 and aspect 1, the main camera sees (2.5, -1) at viewport (0.75, 0.4), which
		// is (0.25·800, -0.1·600) = (200, -60). The other camera, at x 2.5, sees x 0.5, which
		// gives 0.
		Vector2 byMain = canvas.WorldToCanvas(new Vector3(2.5f, -1, 0));
		Vector2 byOther = canvas.WorldToCanvas(new Vector3(2.5f, -1, 0), other);

		Assert.Equal(200, byMain.x, 3);
		Assert.Equal(-60, byMain.y, 3);
		Assert.Equal(0, byOther.x, 3);
		Assert.Equal(-60, byOther.y, 3);
	}
}
