/*
 * Shows the player's current height and the best height reached so far as on-screen score texts.
 * Start picks a font set and text positions from the screen width. Update then reads the model's
 * height each frame and clamps it to the range 0 to model.maximumHeight. It raises MaxScore
 * whenever that height is higher, and GetMaxScore returns the result.
 */
using UnityEngine;

public class ScoreScript : MonoBehaviour
{
	public ModelScript model;
	public GUIText currentScoreText;
	public GUIText hiScoreText;
	public Font[] sizeScore;
	public Font[] sizeHiScore;
	
	private float MaxScore = 0f;
	
	// Use this for initialization
	void Start ()
	{
		float w = Screen.width;
		float h = Screen.height;

		// size indexes the font arrays as 0, 1 or 2, so sizeScore and sizeHiScore each need at
		// least three fonts.
		byte size = 0;
		float sizeW = 1f;

		// 解像度のチェック
		if (w >= 640) // 480x800
		{
			size = 2;
			sizeW = 2;
		}
		else if (w >= 480) // 320x480
		{
			size = 1;
			sizeW = 1.5f;
		}

		currentScoreText.font = this.sizeScore[size];
		hiScoreText.font = this.sizeHiScore[size];

		// Offsets grow with sizeW: at width 640, sizeW is 2, so the current score sits at x = (640
		// - 50) / 2 = 295.
		this.currentScoreText.guiText.pixelOffset = new Vector2((w - 25f * sizeW) / 2f, h - 50f * sizeW);
		this.hiScoreText.guiText.pixelOffset = new Vector2((w + 85f * sizeW) / 2f, h - 2f * sizeW);
	}

	// Update is called once per frame
	void Update ()
	{
		float h = model.GetCurrentHeight();
		if(h < 0f) h = 0f;
		// 越えてたら
		if(h > model.maximumHeight) h = model.maximumHeight;
		
		if(h > this.MaxScore) this.MaxScore = h;
		// The format pads to four integer digits and one decimal, so 12.34 prints as 0012.3.
		currentScoreText.text = h.ToString("#0000.0");
		hiScoreText.text = this.MaxScore.ToString("#0000.0");
	}
	public float GetMaxScore()
	{
		return this.MaxScore;
	}
}
