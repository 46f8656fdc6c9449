// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): the object tree, components,
// Start, coroutines, game time, end-of-frame Destroy and scene switch, Resources and the few
// services the scripts call. Only the members the scripts use; Engine is the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine.SceneManagement { }
namespace UnityEngine.Assertions { }

namespace UnityEngine {

	// The player loop: what the Unity player does between the scripts' calls.
	public static class Engine {
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string scene;
		internal static double time;
		internal static int frame;
		internal static List<Transform> roots = new List<Transform>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<GameObject> destroyed = new List<GameObject>();
		internal static string level;

		public static void Load(string name) {
			roots.Clear();
			behaviours.Clear();
			routines.Clear();
			destroyed.Clear();
			DG.Tweening.DOTween.KillAll();
			scene = name;
			scenes[name]();
			StartNew();
		}

		// One frame of dt seconds: Start for new scripts, due coroutines, tweens, then the
		// end-of-frame Destroy and scene switch, which builds and starts the new scene.
		public static void Frame(float dt) {
			frame++;
			time += dt;
			StartNew();
			foreach (Routine r in routines.ToArray()) {
				if (routines.Contains(r) && r.frame < frame && r.until <= time) {
					r.Step();
				}
			}
			DG.Tweening.DOTween.Advance(dt);
			// Destroyed objects only leave the tree; their scripts and coroutines keep running,
			// unlike Unity, which stops them with the object.
			foreach (GameObject o in destroyed) {
				(o.transform.parent == null ? roots : o.transform.parent.children).Remove(o.transform);
			}
			destroyed.Clear();
			if (level != null) {
				string name = level;
				level = null;
				Load(name);
			}
		}

		static void StartNew() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started) {
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		public static void Quit() {
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				Send(b, "OnApplicationQuit");
			}
		}

		// Calls the most-derived method of that name, public or not, as Unity's messages do.
		static void Send(object o, string method) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null) {
					m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null);
					return;
				}
			}
		}

		public static IEnumerable<Transform> All() {
			return roots.ToArray().SelectMany(Tree);
		}

		static IEnumerable<Transform> Tree(Transform t) {
			return new[] { t }.Concat(t.children.ToArray().SelectMany(Tree));
		}
	}

	class Routine {
		internal IEnumerator e;
		internal int frame;
		internal double until;

		// Runs to the next yield; null and other values wait a frame, WaitForSeconds its time.
		internal void Step() {
			if (!e.MoveNext()) {
				Engine.routines.Remove(this);
				return;
			}
			frame = Engine.frame;
			until = Engine.time + ((e.Current as WaitForSeconds)?.seconds ?? 0);
		}
	}

	public class Object {
		public string name;

		public static void Destroy(Object obj) {
			// Only a GameObject can be destroyed here: a component fails the cast, unlike Unity,
			// which removes just that component.
			Engine.destroyed.Add((GameObject)obj);
		}
	}

	public class GameObject : Object {
		public Transform transform;
		List<Component> components = new List<Component>();

		public GameObject() {
			name = "New Game Object";
			// Every object gets a RectTransform here, so GetComponent<RectTransform> finds one on
			// any object; Unity gives non-UI objects a plain Transform.
			transform = AddComponent<RectTransform>();
			Engine.roots.Add(transform);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) {
				Engine.behaviours.Add(b);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Takes the first object of that name in tree order, with no active flag to skip, unlike
		/// Unity, which passes over inactive objects.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.All().FirstOrDefault(t => t.gameObject.name == name)?.gameObject;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// Returns nothing, unlike Unity, which returns a Coroutine.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Routine r = new Routine { e = routine };
			Engine.routines.Add(r);
			r.Step();
		}

		public void StopCoroutine(IEnumerator routine) {
			Engine.routines.RemoveAll(r => r.e == routine);
		}

		public static void print(object message) {
			Debug.Log(message);
		}
	}

	public class Transform : Component, IEnumerable {
		/// <summary>
		/// position does not follow the parent, and SetParent ignores worldPositionStays, unlike
		/// Unity, where position is the world position worked out through the parents.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;
		internal List<Transform> children = new List<Transform>();

		public void SetParent(Transform p, bool worldPositionStays) {
			(parent == null ? Engine.roots : parent.children).Remove(this);
			parent = p;
			(p == null ? Engine.roots : p.children).Add(this);
		}

		public void DetachChildren() {
			foreach (Transform child in children.ToArray()) {
				child.SetParent(null, true);
			}
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) {
			return new Vector3(v.x, v.y, 0);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color black {
			get { return new Color(0, 0, 0, 1); }
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int Range(int min, int max) {
			return max > min ? random.Next(min, max) : min;
		}
	}

	public static class Resources {
		// A file under Resources/ beside the program, by its path without the extension.
		public static Object Load(string path, Type type) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (type == typeof(TextAsset) && File.Exists(file + ".json")) {
				return new TextAsset { name = name, text = File.ReadAllText(file + ".json") };
			}
			if (type == typeof(Texture2D) && File.Exists(file + ".png")) {
				byte[] png = File.ReadAllBytes(file + ".png");
				return new Texture2D { name = name, width = BigEndian(png, 16), height = BigEndian(png, 20) };
			}
			if (type == typeof(AudioClip) && File.Exists(file + ".wav")) {
				byte[] wav = File.ReadAllBytes(file + ".wav");
				int byteRate = 0, at = 12;
				while (wav[at] != 'd') {
					if (wav[at] == 'f') {
						byteRate = BitConverter.ToInt32(wav, at + 16);
					}
					at += 8 + BitConverter.ToInt32(wav, at + 4);
				}
				return new AudioClip { name = name, length = (float)BitConverter.ToInt32(wav, at + 4) / byteRate };
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path, typeof(T)) as T;
		}

		static int BigEndian(byte[] b, int at) {
			return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
		}
	}

	public class TextAsset : Object {
		public string text;
	}

	public class Texture2D : Object {
		public int width, height;
	}

	public class Sprite : Object {
		public Texture2D texture;

		/// <summary>
		/// rect and pivot are ignored and the sprite takes the texture's name, unlike Unity, which
		/// cuts the sprite to rect around pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { name = texture.name, texture = texture };
		}
	}

	public class AudioClip : Object {
		public float length;
	}

	// Plays nothing: there is no sound device.
	public class AudioSource : Component {
		public AudioClip clip;
		public float volume;

		public void Play() {
		}
	}

	// Records what was played; there is no renderer.
	public class Animation : Component {
		public List<string> played = new List<string>();

		public void Play(string animation) {
			played.Add(animation);
		}
	}

	public class ParticleSystem : Component {
		public bool enableEmission;
		public int plays;

		public void Play() {
			plays++;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public static class Application {
		public static void LoadLevel(string name) {
			if (Engine.scenes.ContainsKey(name)) {
				Engine.level = name;
			} else {
				Debug.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			}
		}

		public static void OpenURL(string url) {
			Debug.Log("OpenURL: " + url);
		}
	}

	// Kept in memory for the run.
	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue) {
			return ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			ints[key] = value;
		}
	}

	// A real HTTP GET; it ends before the constructor returns.
	public class WWW : IDisposable {
		static HttpClient client = new HttpClient();
		public string text = string.Empty;
		public string error;

		public WWW(string url) {
			try {
				HttpResponseMessage response = client.GetAsync(url).Result;
				text = response.Content.ReadAsStringAsync().Result;
				error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		// The answer is read whole in the constructor: nothing is left open.
		public void Dispose() {
		}
	}

	// A plain orthographic camera: orthographicSize is half the view's height.
	public class Camera : Component {
		public float orthographicSize = 5;
		public float aspect = 1;

		/// <summary>
		/// The first camera in tree order, unlike Unity, which gives the enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main {
			get { return Engine.All().Select(t => t.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}
	}

	public class Canvas : Component {
	}
}

namespace UnityEngine.UI {
	public class Image : Component {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}
}
