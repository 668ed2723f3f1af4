// The engine player's part: builds the scenes "title" and "game" in code, with every field the
// editor would have set, and plays them at 60 frames a second from commands read one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
	/// <summary>
	/// One frame of game time. Every command that advances the game runs whole frames of this
	/// length, so "wait 0.1" becomes Math.Round(0.1 / (1/60)) = 6 frames.
	/// </summary>
	public const float FrameTime = 1f / 60f;

	// How many assets each array holds, by field name; fonts come in three sizes.
	static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int> {
		{ "titleTexture", 8 }, { "modelTexture", 4 }, { "infoTexture", 2 }, { "howToTexture", 2 },
		{ "faceMaterial", 4 }, { "faceTextures", 6 }, { "voicesJP", 21 }, { "voicesEN", 21 }, { "rankTexture", 5 }
	};

	/// <summary>
	/// Commands are read until input ends or a quit in the game sets Engine.quit. The flag is
	/// checked before each read.
	/// </summary>
	static void Main() {
		Setup();
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Command(line);
	}

	/// <summary>
	/// The screen size is set first because click commands and the camera's rays both measure
	/// against Screen.height. LoadLevel only records the scene. The frame that follows builds
	/// "title" at its end and calls Awake, so Start first runs on the next frame.
	/// </summary>
	public static void Setup() {
		Screen.width = 480;
		Screen.height = 800;
		Engine.scenes["title"] = BuildTitle;
		Engine.scenes["game"] = BuildGame;
		Application.LoadLevel("title");
		Engine.Frame(FrameTime);
	}

	/// <summary>
	/// Blank lines and lines starting with "#" do nothing. "tilt" and "show" change or print state
	/// without running a frame. "key", "click" and "swipe" set input that lasts one frame, so they
	/// break out to the single frame at the end, after which Input.Clear drops that input.
	/// </summary>
	public static void Command(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return;
		// Numbers use the invariant culture, so "0.5" parses the same whatever the machine's
		// locale.
		Func<int, float> number = i => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w[0]) {
		case "wait":
			// The loop also stops as soon as a frame sets Engine.quit, leaving the rest of the
			// wait unplayed.
			for (int i = (int)Math.Round(number(1) / FrameTime); i > 0 && !Engine.quit; i--)
				Engine.Frame(FrameTime);
			return;
		case "tilt":
			Input.acceleration = new Vector3(number(1), number(2), number(3));
			return;
		case "show":
			foreach (GameObject o in Engine.objects.Where(o => o.active)) {
				GUIText text = o.GetComponent<GUIText>();
				Console.WriteLine(o.name + " " + Show(o.transform.position) + " " + Show(o.transform.localScale) + (text == null ? "" : " " + text.text));
			}
			return;
		case "key":
			// The word must match a KeyCode member exactly. Any other word makes Enum.Parse throw.
			Input.keyDown = Enum.Parse<KeyCode>(w[1]);
			break;
		case "click":
			Input.mouseDown = true;
			// Click coordinates are given from the top-left, as GUI rects are, while the mouse
			// position counts from the bottom. So "click 351 604" stores y = 800 - 604 = 196, and
			// GUI.Button turns it back.
			Input.mousePosition = new Vector3(number(1), Screen.height - number(2), 0f);
			break;
		case "swipe":
			Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(number(1), number(2)) });
			break;
		default:
			Console.WriteLine("unknown command: " + line);
			return;
		}
		Engine.Frame(FrameTime);
	}

	/// <summary>
	/// Two decimals keep "show" output steady against float noise.
	/// </summary>
	static string Show(Vector3 v) {
		return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);
	}

	public static void BuildTitle() {
		Add<Camera>("Main Camera").transform.position = new Vector3(0f, 0f, -5f);
		TitleMenuController menu = Add<TitleMenuController>("TitleMenu");
		menu.gameObject.AddComponent<AudioSource>();
		menu.fade = Add<FadeController>("Fade");
		menu.bg = new GameObject("bg");
		menu.title = new GameObject("title");
		menu.model = new GameObject("model");
		menu.info = new GameObject("info");
		menu.howTo = new GameObject("howTo");
		string[] icons = { "Icon-Pocket", "Icon-Norrerex", "Icon-Fenvozo", "Icon-Mission" };
		for (int i = 0; i < icons.Length; i++) {
			// Four icon boxes 1.5 apart are centred on the info panel, at x = -2.25, -0.75, 0.75
			// and 2.25. As its children they follow its position and are hidden and shown with it.
			Transform icon = Add<BoxCollider>(icons[i], menu.info.transform).transform;
			icon.localPosition = new Vector3(1.5f * i - 2.25f, 0f, 0f);
			icon.localScale = new Vector3(1f, 1f, 0.2f);
		}
		menu.backgroundMusic = Music();
		// Assets runs last, so it only fills the asset fields that are still null.
		Assets(menu);
	}

	public static void BuildGame() {
		ModelScript model = Add<ModelScript>("model");
		model.gameObject.AddComponent<Rigidbody>();
		model.gameObject.AddComponent<AudioSource>();
		model.transform.position = model.startPosition;
		model.modelAnimation = Children<Animation>("modelObject", 4, model.transform);
		model.modelObject = model.modelAnimation.Select(a => a.gameObject).ToArray();
		model.backgroundMusic = Music();
		Assets(model);

		CameraScript camera = Add<CameraScript>("Main Camera");
		camera.gameObject.AddComponent<Camera>();
		camera.zoomObject = model;
		camera.arrow = new GameObject("arrow");
		// Parented so that the arrow's position follows the camera.
		camera.arrow.transform.parent = camera.transform;

		EffectScript effect = model.effect = Add<EffectScript>("effect");
		effect.cameraScript = camera;
		Animation smoke = Add<Animation>("smoke", effect.transform);
		// The smoke's clip runs on past the 1.2 s at which EffectScript stops it.
		smoke["Take 001"].wrapMode = WrapMode.Loop;
		effect.smokeEffect = smoke.gameObject;

		GUIController gui = model.gui = Add<GUIController>("gui");
		// Every public GameObject field of GUIController gets its own GUITexture object, named
		// after the field with its first letter raised, so scoreGui becomes "ScoreGui". This must
		// come before the score texts are parented under gui.scoreGui.
		foreach (FieldInfo f in typeof(GUIController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			f.SetValue(gui, Add<GUITexture>(char.ToUpper(f.Name[0]) + f.Name.Substring(1)).gameObject);

		ScoreScript score = model.score = Add<ScoreScript>("score");
		score.model = model;
		score.currentScoreText = Add<GUIText>("currentScoreText", gui.scoreGui.transform);
		score.hiScoreText = Add<GUIText>("hiScoreText", gui.scoreGui.transform);
		Assets(score);

		// The result script sits on the resultGui object itself, and its texts and textures are
		// children of that object, so switching it switches them all.
		ResultScript result = model.result = gui.resultGui.AddComponent<ResultScript>();
		result.model = model;
		result.scoreText = Children<GUIText>("scoreText", 6, result.transform);
		result.meterGui = Children<GUITexture>("meterGui", 5, result.transform);
		result.rankGui = Children<GUITexture>("rankGui", 5, result.transform);
		Assets(result);

		model.fade = Add<FadeController>("Fade");

		// The trampoline: its top at y = 0.
		Transform trampoline = Add<BoxCollider>("trampoline").transform;
		// Centred 0.5 below the origin with a height of 1, and 6 across in x and z, the landing
		// area spans x and z from -3 to 3.
		trampoline.position = new Vector3(0f, -0.5f, 0f);
		trampoline.localScale = new Vector3(6f, 1f, 6f);
	}

	static T Add<T>(string name, Transform parent = null) where T : Component, new() {
		GameObject o = new GameObject(name);
		// A null parent leaves the object at the root, where its position is its local position.
		o.transform.parent = parent;
		return o.AddComponent<T>();
	}

	static T[] Children<T>(string name, int count, Transform parent) where T : Component, new() {
		T[] items = new T[count];
		for (int i = 0; i < count; i++)
			items[i] = Add<T>(name + "[" + i + "]", parent);
		return items;
	}

	static AudioSource Music() {
		AudioSource music = Add<AudioSource>("backgroundMusic");
		// The clip's name is what AudioSource.Play logs, giving "sound backgroundMusic".
		music.clip = new AudioClip { name = "backgroundMusic" };
		return music;
	}

	/// <summary>
	/// Blank placeholders for a script's unset assets, each named after the field it fills.
	/// </summary>
	static void Assets(MonoBehaviour script) {
		// Only public fields are looked at. A field is skipped if it already holds a value, or if
		// its type (for an array, its element type) is not an engine asset, or is a Component or
		// GameObject.
		foreach (FieldInfo f in script.GetType().GetFields()) {
			Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || f.GetValue(script) != null)
				continue;
			if (!f.FieldType.IsArray) {
				f.SetValue(script, Blank(type, f.Name));
				continue;
			}
			int length;
			// An array's length comes from ArrayLengths by field name, or 3 if the name is absent.
			// So voicesJP gets 21 clips named "voicesJP[0]" to "voicesJP[20]", and a font array
			// missing from the table gets three.
			Array items = Array.CreateInstance(type, ArrayLengths.TryGetValue(f.Name, out length) ? length : 3);
			for (int i = 0; i < items.Length; i++)
				items.SetValue(Blank(type, f.Name + "[" + i + "]"), i);
			f.SetValue(script, items);
		}
	}

	static object Blank(Type type, string name) {
		// Texture2D has only a width-and-height constructor, so it is made 1 by 1. Other asset
		// types are made through their parameterless constructor.
		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, type == typeof(Texture2D) ? new object[] { 1, 1 } : null);
		asset.name = name;
		return asset;
	}
}
