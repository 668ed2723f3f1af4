/*
 * Runs the title screen. Start scales the quads to the screen's aspect ratio, picks textures by
 * the saved model number and the system language, and lays out the buttons. Scene 0 is the main
 * menu, where the model bobs up and down. Its buttons either start the game or switch Scene to 1
 * (info) or 2 (how-to). Those panels scroll by touch drag, open links when an icon is tapped and
 * close on Escape. Starting the game calls fade.FadeOut and loads the "game" level 2.5 seconds
 * later from a coroutine.
 */
using UnityEngine;
using System.Collections;

public class TitleMenuController : MonoBehaviour
{
	// 各種フェード用変数
	public FadeController fade;
	
	/* ----- GameObject関係 ----- */
	
	// Quad
	public GameObject bg;
	public GameObject title;
	public GameObject model;
	public GameObject info;
	public GameObject howTo;
	
	/* ----- Texture 関係 ----- */
	
	// 2D
	public Texture2D[] titleTexture;
	public Texture2D[] modelTexture;
	public Texture2D[] infoTexture;
	public Texture2D[] howToTexture;
	
	// Material
	public Material titleMaterial;
	public Material modelMaterial;
	public Material infoMaterial;
	public Material howToMaterial;

	/* ----- GUI関係 ----- */
	
	public GUIStyle gameButtonStyle;
	public GUIStyle infoButtonStyle;
	public GUIStyle howToButtonStyle;
	public GUIStyle backButtonStyle;
	
	/* ----- Sound関係 ----- */
	
	// 再生オーディオ
	public AudioSource backgroundMusic;
	public AudioClip selectSfx;
	public AudioClip backSfx;
	
	// モデルの描画確認
	public int modelNum;

	// 現在のシーン
	private byte Scene = 0;
	/// <summary>
	/// Used as an array index: titleTexture holds four entries per language, read at modelNum +
	/// Language * 4, so English with modelNum 2 reads entry 6.
	/// </summary>
	private byte Language = 0; // 0: Japanese 1: English
	
	// 色
	private Color GUIColor;
	
	// ボタンのRect
	private Rect GameButtonRect;
	private Rect InfoButtonRect;
	private Rect HowToButtonRect;
	private Rect BackButtonRect;
	
	// ModelのY軸移動量
	private float UpDown = 0.02f;
	/// <summary>
	/// The model bounces between -ModelMove and +ModelMove, moving UpDown units each frame.
	/// </summary>
	private float ModelMove = 1.75f;
	
	// ScrollingのVector Numberは0が情報用で1が遊び方用
	private Vector3[] ScrollInit = new Vector3[2];
	
	// スクロールバーのリミットが上下で違うんや
	private float[] ScrollLimit = new float[2];

	// Use this for initialization
	void Start ()
	{
		// スクリーンサイズによってMaterialを調整する
		float w = Screen.width;
		float h = Screen.height;

		// 言語判定のために
		if (Application.systemLanguage.ToString() == "English")
		{
			this.Language = 1;
		}

		// For a 480x800 screen, ratio is 0.6, so info is 1.2 deep and howTo 1.5. Their start y
		// values are -1 and -2.5, and their scroll limits are 1 and 2.5, so each panel starts at
		// the low end of its range.
		float ratio = w / h;
		
		// 解像度確認
		float guiImageRatio = 1f;
		// Both checks run, so an 800-wide screen ends at 2 rather than 1.5.
		if(w >= 480) guiImageRatio = 1.5f; // 320x480
		if(w >= 800) guiImageRatio = 2f; // 480x800
		
		// Y軸回転はモデル以外非表示
		info.SetActiveRecursively(false);
		howTo.SetActiveRecursively(false);
		
		// 画面サイズによってScaling
		bg.transform.localScale = new Vector3(ratio, 1, ratio * 2);
		title.transform.localScale = new Vector3(ratio, 1, ratio / 3f);
		model.transform.localScale = new Vector3(ratio, 1, ratio * 1.2f);
		info.transform.localScale = new Vector3(ratio, 1, ratio * 2); // 8 : 5
		howTo.transform.localScale = new Vector3(ratio, 1, ratio * 5f / 2f); // 8 : 3
		
		// お知らせ遊び方のスクローリングの初期値を設定する
		this.ScrollInit[0] = new Vector3(0f, -(ratio * 2 - 1) * 5f, -3f);
		this.ScrollInit[1] = new Vector3(0f, -(ratio * 5f / 2f - 1) * 5f, -3f);

		// お知らせ遊び方の移動をセットする
		info.transform.position = this.ScrollInit[0];
		howTo.transform.position = this.ScrollInit[1];
		
		// スクロールバーのリミットを設定
		this.ScrollLimit[0] = (ratio * 2f - 1) * 5f;
		this.ScrollLimit[1] = (ratio * 5f / 2f - 1) * 5f;

		
		this.GUIColor = new Color(1f, 1f, 1f, 0f);
		// Buttons are right-aligned at 96% of the width and stacked around 90% of the height, with
		// sizes scaled by guiImageRatio.
		this.GameButtonRect = new Rect(w*48f/50f - 146f * guiImageRatio, h/10f*9f - 100f * guiImageRatio, 146f * guiImageRatio, 45f * guiImageRatio);
		this.InfoButtonRect = new Rect(w*48f/50f - 167f * guiImageRatio, h/10f*9f - 50f * guiImageRatio, 167f * guiImageRatio, 38f * guiImageRatio);
		this.HowToButtonRect = new Rect(w*48f/50f - 183f * guiImageRatio, h/10f*9f, 183f * guiImageRatio, 38f * guiImageRatio);
		this.BackButtonRect = new Rect(w*48f/50f - 146f * guiImageRatio, h - 46f * guiImageRatio, 146f * guiImageRatio, 45f * guiImageRatio);

		// BGM再生
		backgroundMusic.Play();
		
		// モデルの画像用
		if (!PlayerPrefs.HasKey("ModelNum") || PlayerPrefs.GetInt("ModelNum", -1) != modelNum)
		{
				PlayerPrefs.SetInt("ModelNum", modelNum);
		}
		
		this.modelNum = PlayerPrefs.GetInt("ModelNum");

		this.titleMaterial.mainTexture = this.titleTexture[this.modelNum + this.Language * 4];
		this.infoMaterial.mainTexture = this.infoTexture[this.Language];
		this.howToMaterial.mainTexture = this.howToTexture[this.Language];
		this.modelMaterial.mainTexture = this.modelTexture[this.modelNum];
	}
	
	void OnGUI()
	{
		if(Scene == 0)
		{
			// The buttons become opaque as fade.GetColorAlpha drops toward 0.
			GUIColor.a = 1f - fade.GetColorAlpha;
			GUI.color = GUIColor;
			
			// Buttons are drawn only in Scene 0, so inside a panel the way back is Escape.
			if(GUI.Button(this.GameButtonRect, string.Empty, this.gameButtonStyle))
			{
				this.TitleExit();
			}
			if(GUI.Button(this.InfoButtonRect, string.Empty, this.infoButtonStyle))
			{
				audio.PlayOneShot(selectSfx, 1f);
				Scene = 1;
				info.SetActiveRecursively(true);
			}
			if(GUI.Button(this.HowToButtonRect, string.Empty, this.howToButtonStyle))
			{
				audio.PlayOneShot(selectSfx, 1f);
				Scene = 2;
				howTo.SetActiveRecursively(true);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// 戻るボタンが押されたら……
		if(Scene != 0)
		{
			// 改良版
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				BackMainMenu();
			}
			
			if(Input.touchCount > 0)
			{
				Touch t = Input.GetTouch(0);
				if(t.phase == TouchPhase.Moved) 
				{ 
 				
					// Drag deltas are scaled down: a 100-pixel drag moves the panel 2 units.
					Vector2 diff = t.deltaPosition / 50f;

					Vector3 pos;
					if(Scene == 1) pos = info.transform.position;
					else pos = howTo.transform.position;

					// スクロールの制限 Clampは上下限を設定することができる
					pos.y = Mathf.Clamp(pos.y + diff.y, -this.ScrollLimit[Scene-1], this.ScrollLimit[Scene-1]);
				
					// Both panels get the same position. BackMainMenu later resets each one to its
					// own start.
					howTo.transform.position = info.transform.position = pos;
				}
			}
			
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;
				// Only hits within 5 units count, and the hit object's name picks which link
				// opens.
				if (Physics.Raycast (ray, out hit, 5)) 
				{
					if(hit.transform.name == "Icon-Pocket") Application.OpenURL("http://partner-a.example/game/");
					else if(hit.transform.name == "Icon-Norrerex") Application.OpenURL("http://partner-b.example/");
					else if(hit.transform.name == "Icon-Fenvozo") Application.OpenURL("http://partner-c.example/");
					else if(hit.transform.name == "Icon-Mission") Application.OpenURL("http://partner-d.example/");
				}
			}
		}
		else
		{
			// 改良版
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				Application.Quit();
			}

			// 回転以外モデルを上下に移動させるようにする！
			Vector3 pos = model.transform.position;
			pos.y += this.UpDown;
			// The direction flips once y passes ±1.75, so the model overshoots by at most one
			// step.
			if(pos.y < -this.ModelMove || pos.y > this.ModelMove) 
			{
				UpDown *= -1f;
			}
			model.transform.position = pos;
			
		}
	}
	
	// BackMainMenu
	private void BackMainMenu()
	{
		audio.PlayOneShot(backSfx, 1f);
		Scene = 0;

		info.SetActiveRecursively(false);
		howTo.SetActiveRecursively(false);

		// Resetting the positions makes the next opening of a panel start at its initial scroll.
		info.transform.position = ScrollInit[0];
		howTo.transform.position = ScrollInit[1];

	}
	
	// Titleからゲームにいく処理
	private void TitleExit()
	{
		fade.FadeOut();
		StartCoroutine(ExitThread());
	}
	
	// タイトル終了
	IEnumerator ExitThread()
	{
		// The wait covers the fade before the music stops and the level changes.
		yield return new WaitForSeconds(2.5f);
		
		backgroundMusic.Stop();
		Application.LoadLevel("game");
	}
}
