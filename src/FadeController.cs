/*
 * Draws a full-screen white texture whose alpha moves between 0 and 1 over timeNeedToFade seconds.
 * FadeOut and FadeIn start a fade only when none is running and return whether they did; OnGUI
 * advances the alpha.
 */
using UnityEngine;

public class FadeController : MonoBehaviour {
	public float timeNeedToFade = 2.0f;

	private Texture2D TexFader;
	private Color FadeColor = new Color(1f, 1f, 1f, 0f);
	private float ColorAlpha;
	private float ColorDelta;
	private bool FadingFlag;
	private Rect FadeRect;

	public float GetColorAlpha {
		get { return ColorAlpha; }
	}

	void Awake() {
		TexFader = new Texture2D(1, 1);
		TexFader.SetPixel(0, 0, Color.white);
		TexFader.Apply(false);

		FadeRect = new Rect(0, 0, Screen.width, Screen.height);

		ColorAlpha = 0f;
		ColorDelta = 0f;
	}
	
	void OnGUI() {
		// OnGUI runs for several events a frame, so alpha moves on the repaint event alone.
		if (FadingFlag && Event.current.type == EventType.Repaint) {
			ColorAlpha += ColorDelta * Time.deltaTime;
			float a = Mathf.Clamp01(ColorAlpha);
			// The value differs from its clamp only after crossing 0 or 1, which ends the fade.
			if (a != ColorAlpha) {
				FadingFlag = false;
				ColorAlpha = a;
			}
		}

		FadeColor.a = ColorAlpha;

		GUI.color = FadeColor;
		GUI.DrawTexture(FadeRect, TexFader);
	}

	public bool FadeOut() {
		if (FadingFlag)
			return false;
		
		ColorAlpha = 0f;
		// With the default 2 seconds, alpha rises 0.5 per second.
		ColorDelta = 1f / timeNeedToFade;
		FadingFlag = true;

		return true;
	}
	
	public bool FadeIn() {
		if (FadingFlag)
			return false;
		
		ColorAlpha = 1f;
		ColorDelta = -1f / timeNeedToFade;
		FadingFlag = true;

		return true;
	}
}
