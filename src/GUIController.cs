/*
 * Sizes and shows the game's screen-space textures: four full screens and four rating banners,
 * each group shown one at a time. Start scales every texture by a factor taken from the screen
 * width and centers it horizontally. SetActiveGui and SetActiveMessage hide their whole group
 * before showing the named entry. Update counts a displayed banner down and hides it after
 * messageDisplayTime seconds.
 */
using UnityEngine;

public class GUIController : MonoBehaviour {
	public GameObject startGui;
	public GameObject scoreGui;
	public GameObject gameOverGui;
	public GameObject resultGui;
	public GameObject excellentGui;
	public GameObject niceGui;
	public GameObject okGui;
	public GameObject missGui;

	private bool visibleMessage = false;
	private float messageTimer;
	public float messageDisplayTime = 1.5f;
	
	void Start() {
		float WindowWidth = Screen.width;
		float WindowHeight = Screen.height;
		
		// Scale is 1 below 480 pixels wide, 1.5 from 480 and 2 from 640; at 640 the 256-wide start
		// texture becomes 512 wide and sits at x = (640 - 512) / 2 = 64.
		float GuiSize = 1.0f;
		if (WindowWidth >= 480)
			GuiSize = 1.5f;
		if (WindowWidth >= 640)
			GuiSize = 2.0f;
		
		// start gui
		startGui.guiTexture.pixelInset = new Rect((WindowWidth - 256.0f * GuiSize) / 2.0f, (WindowHeight - 256.0f * GuiSize) / 2.0f, 256.0f * GuiSize, 256.0f * GuiSize);
		
		// score gui
		scoreGui.guiTexture.pixelInset = new Rect((WindowWidth - 512.0f * GuiSize) / 2.0f, WindowHeight - 300.0f * GuiSize, 512.0f * GuiSize, 512.0f * GuiSize);
		
		// game over gui
		gameOverGui.guiTexture.pixelInset = new Rect((WindowWidth - 256.0f * GuiSize) / 2.0f, (WindowHeight - 256.0f * GuiSize) / 2.0f, 256.0f * GuiSize, 256.0f * GuiSize);
		
		// result gui
		resultGui.guiTexture.pixelInset = new Rect((WindowWidth - 512.0f * GuiSize) / 2.0f, (WindowHeight - 512.0f * GuiSize) / 2.0f, 512.0f * GuiSize, 512.0f * GuiSize);
		
		// message gui
		excellentGui.guiTexture.pixelInset = new Rect((WindowWidth - 512.0f * GuiSize) / 2.0f, (WindowHeight - 64.0f * GuiSize) / 2.0f - 150.0f * GuiSize, 512.0f * GuiSize, 64.0f * GuiSize);
		// All rating banners are 64 high and shifted 150 * GuiSize from the vertical center; only
		// their widths differ, so x is recomputed for each width to keep every banner centered.
		niceGui.guiTexture.pixelInset = new Rect((WindowWidth - 256.0f * GuiSize) / 2.0f, (WindowHeight - 64.0f * GuiSize) / 2.0f - 150.0f * GuiSize, 256.0f * GuiSize, 64.0f * GuiSize);
		okGui.guiTexture.pixelInset = new Rect((WindowWidth - 128.0f * GuiSize) / 2.0f, (WindowHeight - 64.0f * GuiSize) / 2.0f - 150.0f * GuiSize, 128.0f * GuiSize, 64.0f * GuiSize);
		missGui.guiTexture.pixelInset = new Rect((WindowWidth - 256.0f * GuiSize) / 2.0f, (WindowHeight - 64.0f * GuiSize) / 2.0f - 150.0f * GuiSize, 256.0f * GuiSize, 64.0f * GuiSize);
	}

	void Update() {
		// The timer runs only while a banner is shown; once it drops below zero, the empty name
		// hides all banners and clears the flag, which stops the count.
		if (visibleMessage) {
			messageTimer -= Time.deltaTime;
			if (messageTimer < 0)
				SetActiveMessage("");
		}
	}
	
	public void SetActiveGui(string gui) {
		gameOverGui.SetActiveRecursively(false);
		resultGui.SetActiveRecursively(false);
		scoreGui.SetActiveRecursively(false);
		startGui.SetActiveRecursively(false);
		// Names not listed, including the empty string, leave all four screens hidden.
		if (gui == "GameOverGui")
			gameOverGui.SetActiveRecursively(true);
		else if (gui == "ResultGui")
			resultGui.SetActiveRecursively(true);
		else if (gui == "ScoreGui")
			scoreGui.SetActiveRecursively(true);
		else if (gui == "StartGui")
			startGui.SetActiveRecursively(true);
	}

	public void SetActiveMessage(string msg) {
		excellentGui.SetActiveRecursively(false);
		niceGui.SetActiveRecursively(false);
		okGui.SetActiveRecursively(false);
		missGui.SetActiveRecursively(false);
		// Flag and timer are set before the name is matched and the flag is cleared in the last
		// branch, so each valid call restarts the full display time.
		visibleMessage = true;
		messageTimer = messageDisplayTime;
		if (msg == "ExcellentGui")
			excellentGui.SetActiveRecursively(true);
		else if (msg == "NiceGui")
			niceGui.SetActiveRecursively(true);
		else if (msg == "OkGui")
			okGui.SetActiveRecursively(true);
		else if (msg == "MissGui")
			missGui.SetActiveRecursively(true);
		else
			visibleMessage = false;
	}
}
