// A stand-in for the Unity engine: sound, animation, GUI and asset placeholders. Nothing is drawn or
// heard; what a player would notice is printed, and assets hold what they are given.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioClip : Object {
	}

	public class Font : Object {
	}

	public class GUIStyle : Object {
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		readonly Color[] pixels;
		readonly int width;

		public Texture2D(int width, int height) {
			this.width = width;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) {
			pixels[y * width + x] = color;
		}

		public void Apply(bool updateMipmaps) {
		}
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;

		public void Play() {
			Engine.Log("sound " + clip.name);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			Engine.Log("sound " + clip.name);
		}

		public void Stop() {
			Engine.Log("stop " + name);
		}
	}

	public enum WrapMode { Default, Loop }

	public enum QueueMode { CompleteOthers, PlayNow }

	public class AnimationState {
		internal string name;
		public WrapMode wrapMode;
		public float time;
	}

	/// <summary>
	/// Plays one clip at a time. A clip that doesn't loop lasts one second, then the queued one plays.
	/// </summary>
	public class Animation : Behaviour {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;
		string queued;

		public AnimationState this[string name] {
			get {
				if (!states.ContainsKey(name))
					states[name] = new AnimationState { name = name };
				return states[name];
			}
		}

		public bool isPlaying => playing != null;

		public bool IsPlaying(string name) {
			return playing != null && playing.name == name;
		}

		public void Play(string animation) {
			playing = this[animation];
			playing.time = 0f;
			queued = null;
			Engine.Log("anim " + animation);
		}

		public void Stop() {
			playing = null;
			queued = null;
		}

		public void CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers) {
			if (queue == QueueMode.PlayNow || playing == null)
				Play(animation);
			else
				queued = animation;
		}

		internal void Advance() {
			if (playing == null)
				return;
			playing.time += Time.deltaTime;
			if (playing.wrapMode != WrapMode.Loop && playing.time >= 1f) {
				playing = null;
				if (queued != null)
					Play(queued);
			}
		}
	}

	public class GUIText : Behaviour {
		public Font font;
		public string text;
		public Vector2 pixelOffset;
	}

	public class GUITexture : Behaviour {
		public Texture texture;
		public Rect pixelInset;
	}

	public enum EventType { MouseDown, Repaint, Layout }

	/// <summary>
	/// The GUI event that OnGUI is handling.
	/// </summary>
	public class Event {
		public static Event current;
		public EventType type;
	}

	public static class GUI {
		public static Color color = Color.white;

		/// <summary>
		/// Pressed by the click event inside the rect, which is measured from the top-left.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) {
			return Event.current.type == EventType.MouseDown && position.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		public static void DrawTexture(Rect position, Texture image) {
		}
	}
}
