// A stand-in for the Unity engine: scenes, objects, components and the frame loop, written from what
// the scripts call. It knows nothing of the game; the host builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// The host's side: the scenes it can build, the objects of the scene in play and the frame loop.
	/// </summary>
	public static class Engine {
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static bool quit;
		internal static string pendingScene;

		class Routine {
			public IEnumerator body;
			public int frame;
			public float until;
		}

		static readonly List<Routine> routines = new List<Routine>();
		static int frameCount;

		/// <summary>
		/// What a player would see or hear, led by the game time.
		/// </summary>
		internal static void Log(string what) {
			Console.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + what);
		}

		internal static List<T> Active<T>() {
			return objects.Where(o => o.active).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		/// <summary>
		/// One frame in Unity's order: Start, physics, Update, coroutines, animations, OnGUI once for
		/// each GUI event (layout, a click, repaint), then a scene load that was asked for.
		/// </summary>
		public static void Frame(float seconds) {
			frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Active<MonoBehaviour>()) {
				if (!b.started && b.gameObject.active) {
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (Rigidbody body in Active<Rigidbody>())
				body.Step();
			Call("Update");
			foreach (Routine r in routines.ToList()) {
				if (r.frame < frameCount && Time.time >= r.until && !Resume(r))
					routines.Remove(r);
			}
			foreach (Animation a in Active<Animation>())
				a.Advance();
			foreach (EventType type in new[] { EventType.Layout, EventType.MouseDown, EventType.Repaint }) {
				Event.current = new Event { type = type };
				if (type != EventType.MouseDown || Input.mouseDown)
					Call("OnGUI");
			}
			Input.Clear();
			if (pendingScene != null)
				Load();
		}

		static void Call(string method) {
			foreach (MonoBehaviour b in Active<MonoBehaviour>()) {
				if (b.started && b.gameObject.active)
					b.Call(method);
			}
		}

		static void Load() {
			string scene = pendingScene;
			pendingScene = null;
			objects.Clear();
			routines.Clear();
			Log("scene " + scene);
			scenes[scene]();
			foreach (MonoBehaviour b in Active<MonoBehaviour>())
				b.Call("Awake");
		}

		internal static void StartCoroutine(IEnumerator body) {
			Routine r = new Routine { body = body };
			if (Resume(r))
				routines.Add(r);
		}

		/// <summary>
		/// Runs a routine to its next yield; false once it has ended.
		/// </summary>
		static bool Resume(Routine r) {
			if (!r.body.MoveNext())
				return false;
			r.frame = frameCount;
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.until = Time.time + (wait == null ? 0f : wait.seconds);
			return true;
		}
	}

	public class Object {
		public string name;
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public bool active = true;
		public readonly Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { name = name, gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public Animation animation => GetComponent<Animation>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		public void SetActiveRecursively(bool state) {
			if (state)
				Engine.Log("on " + name);
			Activate(state);
		}

		void Activate(bool state) {
			active = state;
			foreach (GameObject child in Engine.objects) {
				if (child.transform.parent == transform)
					child.Activate(state);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.GetComponent<Rigidbody>();
		public AudioSource audio => gameObject.GetComponent<AudioSource>();
		public Animation animation => gameObject.GetComponent<Animation>();
		public GUIText guiText => gameObject.GetComponent<GUIText>();
		public GUITexture guiTexture => gameObject.GetComponent<GUITexture>();
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		internal void Call(string method, params object[] args) {
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		public void StartCoroutine(IEnumerator routine) {
			Engine.StartCoroutine(routine);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A child's position follows its parent's; rotation turns only its own directions.
	/// </summary>
	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation = new Quaternion(0f, 0f, 0f, 1f);

		public Vector3 position {
			// Only the parent's position is added here, unlike Unity, which also applies the
			// parent's rotation and scale to a child's position.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) {
			rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public Vector3 TransformDirection(Vector3 direction) {
			return rotation * direction;
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
	}

	public static class Screen {
		public static int width;
		public static int height;
	}

	public enum SystemLanguage { English, Japanese, Unknown }

	public static class Application {
		public static SystemLanguage systemLanguage {
			get {
				string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				// Only Japanese and English are recognised here, and any other language gives
				// Unknown, unlike Unity, whose SystemLanguage names many more languages.
				return language == "ja" ? SystemLanguage.Japanese : language == "en" ? SystemLanguage.English : SystemLanguage.Unknown;
			}
		}

		public static void LoadLevel(string name) {
			Engine.pendingScene = name;
		}

		public static void OpenURL(string url) {
			Engine.Log("url " + url);
		}

		public static void Quit() {
			Engine.Log("quit");
			Engine.quit = true;
		}
	}

	/// <summary>
	/// Values kept as key=value lines in a plain text file, written on every change.
	/// </summary>
	public static class PlayerPrefs {
		public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static string loadedPath;
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values() {
			if (loadedPath != path) {
				loadedPath = path;
				values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
			}
			return values;
		}

		static void Set(string key, string value) {
			Values()[key] = value;
			// This stub rewrites the whole file on each Set, unlike Unity, which keeps changes in
			// memory until PlayerPrefs.Save or a normal quit.
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}

		public static bool HasKey(string key) {
			return Values().ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0) {
			int value;
			return Values().ContainsKey(key) && int.TryParse(values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f) {
			float value;
			return Values().ContainsKey(key) && float.TryParse(values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value) {
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public enum KeyCode { Escape }

	public enum TouchPhase { Moved }

	public struct Touch {
		public TouchPhase phase;
		public Vector2 deltaPosition;
	}

	/// <summary>
	/// Set by the host: keys, clicks and touches for one frame, the accelerometer until changed.
	/// </summary>
	public static class Input {
		public static Vector3 acceleration;
		public static Vector3 mousePosition;
		public static KeyCode? keyDown;
		public static bool mouseDown;
		public static readonly List<Touch> touches = new List<Touch>();

		public static int touchCount => touches.Count;

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static bool GetKeyDown(KeyCode key) {
			return keyDown == key;
		}

		public static bool GetMouseButtonDown(int button) {
			// Only button 0 can report a press in this stub, unlike Unity, which tracks each mouse
			// button.
			return button == 0 && mouseDown;
		}

		internal static void Clear() {
			keyDown = null;
			mouseDown = false;
			touches.Clear();
		}
	}
}
