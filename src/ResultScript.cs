/*
 * Keeps the five best scores in PlayerPrefs and fills the result screen with five ranked rows and
 * a sixth text for the latest score, laid out by screen width. It also draws title and retry
 * buttons that load scenes. When a game ends, the model calls RecordScore, which merges the new
 * score into the saved list and marks its row, and then UpdateScoresGui, which writes all six
 * texts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultScript : MonoBehaviour {
	public ModelScript model;
	
	public GUIStyle titleButtonStyle;
	public GUIStyle retryButtonStyle;
	
	public GUIText[] scoreText;

	public GUITexture[] meterGui;

	public GUITexture[] rankGui;

	public Texture2D meterTexture;

	public Texture2D[] rankTexture;

	public Font[] sizeBlue;

	public Font[] sizeGold;

	public Font[] sizeLargeBlue;

	private float RecentlyRecordedScore;
	
	private bool PushButton;
	
	private byte FontNum;
	
	private Rect TitleRect;
	
	private Rect RetryRect;
	
	private float GuiSize = 1.0f;
	
	/// <summary>
	/// Key order is rank order, with index 0 holding the best score.
	/// </summary>
	private string[] ScoreName = { "HighScore_1", "HighScore_2", "HighScore_3", "HighScore_4", "HighScore_5" };
	
	void Start() {
		PushButton = false;
		
		int i = 0;

		// GUIScale
		float WindowWidth = Screen.width;
		float WindowHeight = Screen.height;
		// Same width steps as the game GUI; below 480 pixels the font index stays 0 and the scale
		// stays 1.
		if (WindowWidth >= 640) {
			FontNum = 2;
			GuiSize = 2.0f;
		}
		else if (WindowWidth >= 480) {
			FontNum = 1;
			GuiSize = 1.5f;
		}
		
		// Score
		for (i = 0; i < ScoreName.Length; i++) {
			// Each row is 45 * GuiSize lower than the previous one, which is 90 pixels at scale 2.
			scoreText[i].guiText.pixelOffset = new Vector2((WindowWidth - 50f * GuiSize) / 2.0f, (WindowHeight + 90f * GuiSize) / 2.0f - i * 45 * GuiSize);
			meterGui[i].guiTexture.pixelInset = new Rect((WindowWidth + 60f * GuiSize) / 2.0f, (WindowHeight + 10f * GuiSize) / 2.0f - i * 45 * GuiSize, 64f * GuiSize, 64f * GuiSize);
			rankGui[i].guiTexture.pixelInset = new Rect((WindowWidth - 180f * GuiSize) / 2.0f, (WindowHeight + 62f * GuiSize) / 2.0f - i * 45 * GuiSize, 32f * GuiSize, 14f * GuiSize);
		}
		// After the loop i is 5, so scoreText needs a sixth entry, which shows the latest score.
		scoreText[i].font = sizeLargeBlue[FontNum];
		scoreText[i].guiText.pixelOffset = new Vector2((WindowWidth + 160f * GuiSize) / 2.0f, (WindowHeight + 290f * GuiSize) / 2.0f);
		
		// Both buttons share a row nine-tenths of the way down the screen and are shifted left and
		// right of center by half a button plus 10 pixels.
		TitleRect = new Rect((WindowWidth - 146f * GuiSize) / 2.0f - (73f * GuiSize + 10f), (WindowHeight / 10f) * 9f, 146f * GuiSize, 45f * GuiSize);
		RetryRect = new Rect((WindowWidth - 146f * GuiSize) / 2.0f + (73f * GuiSize + 10f), (WindowHeight / 10f) * 9f, 146f * GuiSize, 45f * GuiSize);
	}

	// Create Button
	void OnGUI() {
		// No buttons are drawn after one is pressed, so a second press cannot load another scene.
		if (PushButton == false) {
			if (GUI.Button(TitleRect, "" , titleButtonStyle)) {
				MoveScene("title");
			}
			if (GUI.Button(RetryRect, "" , retryButtonStyle)) {
				MoveScene("game");
			}
		}
	}


	/// <summary>
	/// The model also calls this on Escape; it stops the model's audio and hides this object before
	/// loading the named scene.
	/// </summary>
	public void MoveScene(string Scene) {
		PushButton = true;
		model.audio.Stop();
		gameObject.SetActiveRecursively(false);
		Application.LoadLevel(Scene);
	}

	public void SetupScoreSystem() {
		// If the first key exists the table counts as set up; otherwise all five scores are set to
		// zero.
		if (PlayerPrefs.HasKey(ScoreName[0]))
			return;

		// reset all saved scores
		ResetScores();
	}

	public void ResetScores() {
		for (int i = 0; i < ScoreName.Length; i++) {
			PlayerPrefs.SetFloat(ScoreName[i], 0);
		}
	}

	public List<float> GetScores() {
		List<float> scores = new List<float>();

		for (int i = 0; i < ScoreName.Length; i++) {
	 		// PlayerPrefs.GetFloat returns 0 for a missing key, so the list always holds five
	 		// values.
	 		scores.Add(PlayerPrefs.GetFloat(ScoreName[i]));
		}

		return scores;
	}

	public void RecordScore(float score) {
		// GUIScale
		if	(Screen.width >= 640) {
			FontNum = 2;
			GuiSize = 2.0f;
		}
		else if (Screen.width >= 480) {
			FontNum = 1;
			GuiSize = 1.5f;
		}
		
		RecentlyRecordedScore= score;
		List<float> scores = GetScores();

		// The six values are sorted high to low and only the top five are saved, so the lowest is
		// dropped; a saved 500, 400, 300, 200, 100 with a new 350 becomes 500, 400, 350, 300, 200.
		scores.Add(score);
		scores.Sort();
		scores.Reverse();
		
		for (int i = 0; i < ScoreName.Length; i++) {
			PlayerPrefs.SetFloat(ScoreName[i], scores[i]);
			scoreText[i].font = sizeBlue[FontNum];
			// Every row equal to the new score turns gold and gets that rank's texture, row 2 in
			// the example; a score below all five marks no row.
			if (Mathf.Approximately(scores[i], score)) {
				scoreText[i].font = sizeGold[FontNum];
				rankGui[i].texture = rankTexture[i];
				meterGui[i].texture = meterTexture;
			}
		}
	}

	public void UpdateScoresGui() {
		int i = 0;
		for (i = 0; i < ScoreName.Length; i++) {
			// The format pads to at least four integer digits with one decimal, so 350 shows as
			// 0350.0.
			scoreText[i].text = PlayerPrefs.GetFloat(ScoreName[i]).ToString("#0000.0");
		}

		scoreText[i].text = RecentlyRecordedScore.ToString("#0000.0");
	}
}
