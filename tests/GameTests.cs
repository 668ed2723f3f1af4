// One test for each job of shared/JOBS.md, played through the example's scenes with the stand-in's
// input and frames as a player would, then the rules that those jobs rest on.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test gets a new instance whose constructor resets the shared static state and reloads the
/// title scene. The engine, input and console are process-wide, which is why parallel runs are
/// turned off above.
/// </summary>
public class GameTests : IDisposable {
	readonly StringWriter output = new StringWriter();

	public GameTests() {
		// A fresh prefs file for each test keeps scores and the chosen model from leaking between
		// tests, and Dispose deletes it.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		// Engine.Log writes to the console, so the captured text is what the Log assertions
		// search.
		Console.SetOut(output);
		Time.timeScale = 1f;
		Input.acceleration = Vector3.zero;
		Engine.quit = false;
		Program.Setup();
	}

	public void Dispose() {
		File.Delete(PlayerPrefs.path);
	}

	string Log => output.ToString();

	static void Play(params string[] commands) {
		foreach (string command in commands)
			Program.Command(command);
	}

	static void Frame() {
		Engine.Frame(Program.FrameTime);
	}

	void Load(string scene) {
		Application.LoadLevel(scene);
		Frame();
		// The frame loads the scene at its end, and the output is cleared after it, so later
		// assertions see only what happens in the new scene. Start has not yet run at this point.
		output.GetStringBuilder().Clear();
	}

	static T Find<T>() where T : Component {
		// Searches all objects, active or not, and throws when none has the component.
		return Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);
	}

	static GameObject Named(string name) {
		return Engine.objects.First(o => o.name == name);
	}

	static ModelScript Model => Find<ModelScript>();

	/// <summary>
	/// Lets the model fall, shakes once below the height given, and returns its speed off the
	/// trampoline.
	/// </summary>
	static float Bounce(float shakeMeters) {
		// Frames run until the model is falling and at or below the height given. The shake is a z
		// tilt of 2 held for "wait 0.02", which rounds to one frame. The loop after it ends on the
		// frame the trampoline turns the speed upward.
		while (Model.rigidbody.velocity.y >= 0f || Model.GetCurrentHeight() > shakeMeters)
			Frame();
		Play("tilt 0 0 2", "wait 0.02", "tilt 0 0 0");
		while (Model.rigidbody.velocity.y < 0f)
			Frame();
		return Model.rigidbody.velocity.y;
	}

	// 1. Title opens
	[Fact]
	public void TitleOpens() {
		// CurrentUICulture drives Application.systemLanguage, so ja-JP selects the Japanese
		// textures.
		CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
		TitleMenuController menu = Find<TitleMenuController>();
		// Set before the first Start, which runs during the wait below.
		menu.modelNum = 2;
		Play("wait 0.1");
		Assert.Equal(new Vector3(0.6f, 1f, 1.2f), menu.bg.transform.localScale);
		Assert.Same(menu.titleTexture[2], menu.titleMaterial.mainTexture);
		Assert.Same(menu.infoTexture[0], menu.infoMaterial.mainTexture);
		Assert.Same(menu.modelTexture[2], menu.modelMaterial.mainTexture);
		Assert.Equal(2, PlayerPrefs.GetInt("ModelNum"));
		Assert.Contains("sound backgroundMusic", Log);
		float low = 0f, high = 0f;
		// Over 400 frames, about 6.7 s, the title model's bob is expected to reach about 1.76
		// above and below the centre.
		for (int i = 0; i < 400; i++) {
			Frame();
			low = Math.Min(low, menu.model.transform.position.y);
			high = Math.Max(high, menu.model.transform.position.y);
		}
		Assert.InRange(high, 1.75f, 1.78f);
		Assert.InRange(low, -1.78f, -1.75f);

		// The culture changes before the reload, so the new title scene starts in English.
		CultureInfo.CurrentUICulture = new CultureInfo("en-US");
		Load("title");
		Play("wait 0.1");
		menu = Find<TitleMenuController>();
		Assert.Same(menu.titleTexture[4], menu.titleMaterial.mainTexture);
		Assert.Same(menu.howToTexture[1], menu.howToMaterial.mainTexture);
	}

	// 2. Start
	[Fact]
	public void StartFadesAndLoadsGame() {
		// A second after the click the fade is expected to be about half done.
		Play("click 351 604", "wait 1");
		Assert.InRange(Find<FadeController>().GetColorAlpha, 0.45f, 0.55f);
		// At 2.4 s after the click the game scene has not loaded yet; by 2.6 s it has.
		Play("wait 1.4");
		Assert.DoesNotContain("scene game", Log);
		Play("wait 0.2");
		Assert.Contains("scene game", Log);
	}

	/// <summary>
	/// Opens a panel with its button, swipes it and closes it with Escape.
	/// </summary>
	void Panel(string button, string panel) {
		GameObject shown = Named(panel);
		Play(button);
		Vector3 start = shown.transform.position;
		Assert.True(shown.active);
		Assert.Contains("sound selectSfx", Log);
		Play("swipe 0 25");
		// A 25 pixel swipe is expected to move the open panel 0.5 up.
		Assert.Equal(start.y + 0.5f, shown.transform.position.y, 4);
		Play("key Escape");
		Assert.False(shown.active);
		Assert.Contains("sound backSfx", Log);
		// Escape closes the open panel, returns it to where it opened and does not quit, unlike
		// Escape with no panel open.
		Assert.Equal(start, shown.transform.position);
		Assert.False(Engine.quit);
	}

	// 3. News panel
	[Fact]
	public void NewsPanel() {
		Panel("click 335 673", "info");
	}

	// 4. How-to panel
	[Fact]
	public void HowToPanel() {
		Panel("click 330 748", "howTo");
	}

	// 5. Partner links
	[Fact]
	public void PartnerLinks() {
		// Four clicks are made, some before and some with the news panel open, and exactly one of
		// them may open a link.
		Play("click 300 480", "click 335 673", "click 300 480", "click 240 300");
		Assert.Single(Log.Split('\n'), line => line.Contains(" url "));
		Assert.Contains("url http://partner-c.example/", Log);
	}

	// 6. Quit
	[Fact]
	public void EscapeQuitsTitle() {
		Play("key Escape");
		Assert.True(Engine.quit);
		Assert.Contains("quit", Log);
	}

	// 7. Start sequence
	[Fact]
	public void GameStartSequence() {
		// ModelNum is written after the scene is built but before its first frame, so the model
		// chosen here is the one shown.
		Load("game");
		PlayerPrefs.SetInt("ModelNum", 2);
		Frame();
		// Only the third of the four model objects is expected to be active.
		Assert.Equal(new[] { false, false, true, false }, Model.modelObject.Select(o => o.active));
		Assert.Contains("anim A_jump_down", Log);
		Assert.InRange(Find<FadeController>().GetColorAlpha, 0.9f, 1f);
		// By 1.1 s the start banner is up with gravity still off. By 2.1 s the score shows and
		// gravity is on.
		Play("wait 1.1");
		Assert.True(Named("StartGui").active);
		Assert.Contains("sound gameStartSfx", Log);
		Assert.False(Model.rigidbody.useGravity);
		Play("wait 1");
		Assert.True(Named("ScoreGui").active);
		Assert.False(Named("StartGui").active);
		Assert.True(Model.rigidbody.useGravity);
		Assert.Contains("sound backgroundMusic", Log);
	}

	// 8. Bounce rating
	[Fact]
	public void BounceRating() {
		Load("game");
		// A shake at 16 m rates Excellent and one at 90 m rates Miss. The excellent bounce is
		// expected to leave more than 6 m/s faster, and its message is gone 1.6 s later.
		float excellent = Bounce(16f);
		Assert.True(Named("ExcellentGui").active);
		Assert.Contains("anim jump_up3", Log);
		Assert.Contains("sound successSfx", Log);
		Play("wait 1.6");
		Assert.False(Named("ExcellentGui").active);

		Load("game");
		float miss = Bounce(90f);
		Assert.True(Named("MissGui").active);
		Assert.Contains("sound missSfx", Log);
		Assert.True(excellent > miss + 6f);
	}

	// 9. Tilt steering
	[Fact]
	public void TiltSteering() {
		Load("game");
		// Gravity is on after 2.1 s. Tilting in x then sends the model toward -z without moving x,
		// and tilting in y sends it toward +x.
		Play("wait 2.1", "tilt 0.5 0 0", "wait 0.5");
		Assert.InRange(Model.transform.position.z, -2f, -0.5f);
		Assert.Equal(0f, Model.transform.position.x);
		Play("tilt 0 0.5 0", "wait 0.5");
		Assert.InRange(Model.transform.position.x, 0.5f, 2f);
	}

	// 10. Peak pose
	[Fact]
	public void PeakPose() {
		CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
		Load("game");
		Bounce(16f);
		Bounce(16f);
		// The first peak, about 280 m, strikes the lowest pose without a voice.
		Assert.Contains("anim 00_jump_pose", Log);
		Assert.DoesNotContain("voices", Log);
		// After the second bounce, frames run to the top of the climb. The frame after it strikes
		// pose 03, with voice clip 3 and the third face texture.
		while (Model.rigidbody.velocity.y > 0f)
			Frame();
		Frame();
		Assert.Contains("anim 03_jump_pose", Log);
		Assert.Contains("sound voicesJP[3]", Log);
		Assert.Same(Model.faceTextures[2], Model.faceMaterial[0].mainTexture);
		Play("wait 1.2");
		// Only the log after the pose is searched, so the A_jump_down found is the return from the
		// pose, not the one at the start.
		Assert.Contains("anim A_jump_down", Log.Substring(Log.IndexOf("03_jump_pose")));
		Assert.Same(Model.faceTextures[0], Model.faceMaterial[0].mainTexture);
	}

	// 11. High speed
	[Fact]
	public void HighSpeed() {
		Load("game");
		Bounce(16f);
		Bounce(16f);
		// Two bounces leave the time scale at 1. The third is expected to aim above 1500 m,
		// running time at 1.65 until 1000 m and back at 1 by 1400 m.
		Assert.Equal(1f, Time.timeScale);
		Bounce(16f);
		Frame();
		Assert.True(Model.GetArrivalHeight() > 1500f);
		while (Model.GetCurrentHeight() < 1000f) {
			Assert.Equal(1.65f, Time.timeScale);
			Frame();
		}
		while (Model.GetCurrentHeight() < 1400f)
			Frame();
		Assert.Equal(1f, Time.timeScale);
	}

	// 12. Camera
	[Fact]
	public void CameraFollowsModel() {
		Load("game");
		Play("wait 2.5");
		Transform camera = Named("Main Camera").transform;
		Transform arrow = Named("arrow").transform;
		// At 2.5 s the camera is expected to sit 0.548 above the model.
		Assert.Equal(Model.transform.position.y + 0.548f, camera.position.y, 4);
		Bounce(16f);
		Play("wait 1.5");
		// The arrow's width grows with height, from 0.1 at 0 m to 0.5 at 9999.9 m. Here it shows
		// the model above 100 m.
		Assert.Equal(0.1f + 0.4f * Model.GetCurrentHeight() / 9999.9f, arrow.localScale.x, 5);
		Assert.True(arrow.localScale.x > 0.1f + 0.4f * 100f / 9999.9f);
	}

	// 13. Height HUD
	[Fact]
	public void HeightHud() {
		Load("game");
		Play("wait 2.5");
		ScoreScript score = Find<ScoreScript>();
		Assert.Equal(Model.GetCurrentHeight().ToString("0000.0"), score.currentScoreText.text);
		// With no stored scores the high score is expected to read 0100.0.
		Assert.Equal("0100.0", score.hiScoreText.text);
	}

	// 14. Fall and results
	[Fact]
	public void FallAndResults() {
		// Stored before the load so the game reads them, as the first and second places.
		PlayerPrefs.SetFloat("HighScore_1", 300f);
		PlayerPrefs.SetFloat("HighScore_2", 50f);
		Load("game");
		// A full x tilt steers the model off the trampoline, which starts the smoke. This run's
		// 100 m is expected to slot in between the stored scores.
		Play("wait 2", "tilt 1 0 0", "wait 2");
		Assert.True(Named("smoke").active);
		Assert.Contains("anim Take 001", Log);
		ResultScript result = Find<ResultScript>();
		Assert.Equal(new[] { 300f, 100f, 50f, 0f, 0f }, result.GetScores());
		Play("wait 2");
		Assert.True(Named("GameOverGui").active);
		Play("wait 4");
		Assert.True(Named("ResultGui").active);
		// Text 1 shows the new second place and text 5 this run's score. The new entry uses the
		// gold font and the others the blue one.
		Assert.Equal("0100.0", result.scoreText[1].text);
		Assert.Equal("0100.0", result.scoreText[5].text);
		Assert.Same(result.sizeGold[1], result.scoreText[1].font);
		Assert.Same(result.sizeBlue[1], result.scoreText[0].font);
	}

	// 15. Results buttons
	[Fact]
	public void ResultsButtons() {
		Load("game");
		Play("tilt 1 0 0", "wait 10");
		ResultScript result = Find<ResultScript>();
		// The bottom-right click is expected to hide the results and reload the game. The
		// bottom-left one later returns to the title.
		Play("click 360 754");
		Assert.False(result.gameObject.active);
		Assert.Contains("scene game", Log);
		Play("wait 10", "click 120 754");
		Assert.Contains("scene title", Log);
	}

	// 16. Escape in the game
	[Fact]
	public void EscapeInGame() {
		Load("game");
		Play("wait 1");
		// The time scale is raised here to check that Escape resets it before going back to the
		// title.
		Time.timeScale = 1.65f;
		Play("key Escape");
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("scene title", Log);
	}

	// 17. Fade
	[Fact]
	public void FadeRampsAndRefuses() {
		FadeController fade = Find<FadeController>();
		// FadeOut returns true when it starts a fade. While that fade runs, both calls refuse with
		// false.
		Assert.True(fade.FadeOut());
		Play("wait 1");
		Assert.InRange(fade.GetColorAlpha, 0.45f, 0.55f);
		Assert.False(fade.FadeIn());
		Assert.False(fade.FadeOut());
	}

	static void Place(float y, float speed) {
		Model.transform.position = new Vector3(0f, y, 0f);
		Model.rigidbody.velocity = new Vector3(0f, speed, 0f);
	}

	/// <summary>
	/// Shakes the falling model at a height with the strength given (in g), lets it land and returns
	/// the boost level of the bounce.
	/// </summary>
	static int Land(float shakeMeters, float strength) {
		// A second of falling from 500 m settles the filters and turns the jump state down.
		Place(50f, 0f);
		Play("wait 1");
		// Height is ten times y, hence the division. The speed is exactly what one frame of
		// gravity takes away, so after the shake frame the model falls at 0.01 m/s.
		Place(shakeMeters / 10f, 9.81f * Program.FrameTime - 0.01f);
		Input.acceleration = new Vector3(0f, 0f, strength);
		Frame();
		Input.acceleration = Vector3.zero;
		// Just above the top at y = 0, the next step lands the model. Gravity makes the speed -5 -
		// 9.81/60, the box reflects it, and the collision adds the boost.
		Place(0.001f, -5f);
		Frame();
		// The reflected 5 + 9.81/60 and a base of 3.2 are taken off, and the rest is counted in
		// steps of 0.21. So an upward speed of 5.16 + 3.2 + 13 × 0.21 ≈ 11.09 gives level 13.
		return (int)Math.Round((Model.rigidbody.velocity.y - (5f + 9.81f * Program.FrameTime) - 3.2f) / 0.21f);
	}

	[Fact]
	public void RatingBandsAndBoosts() {
		Load("game");
		// Waits until gravity is on before any landing.
		Play("wait 2.1");
		(float meters, float strength, int boost, string message)[] bounces = {
			(17.6f, 2f, 13, "NiceGui"), (37f, 2f, 26, "NiceGui"), (17.6f, 2f, 39, "NiceGui"), (37f, 2f, 52, "NiceGui"),
			(66f, 2f, 1, "MissGui"), (17.5f, 2f, 31, "ExcellentGui"), (37.1f, 2f, 36, "OkGui"), (64.9f, 2f, 41, "OkGui"),
			(10f, 1.19f, 1, "MissGui"), (10f, 1.2f, 31, "ExcellentGui")
		};
		// The bounces run in order on one model, so each expected level depends on those before
		// it. Levels climb by 13 through four Nice ratings and drop to 1 on a Miss. A shake of
		// 1.19 g rates Miss where 1.2 g rates Excellent.
		foreach (var b in bounces) {
			Assert.Equal(b.boost, Land(b.meters, b.strength));
			Assert.True(Named(b.message).active, b.message + " at " + b.meters);
		}
	}

	[Fact]
	public void ScoreTable() {
		Load("game");
		ResultScript result = Find<ResultScript>();
		foreach (float score in new[] { 500f, 150f, 400f, 200f, 300f })
			result.RecordScore(score);
		// 100 is below all five scores, so the table is unchanged and no place turns gold.
		result.RecordScore(100f);
		Assert.Equal(new[] { 500f, 400f, 300f, 200f, 150f }, result.GetScores());
		Assert.All(result.scoreText.Take(5), t => Assert.Same(result.sizeBlue[1], t.font));
		// A second 300 ties third place and takes fourth. Both 300 places use the gold font, and
		// the fourth rank shows the fourth rank texture.
		result.RecordScore(300f);
		Assert.Equal(new[] { 500f, 400f, 300f, 300f, 200f }, result.GetScores());
		Assert.Equal(new[] { false, false, true, true, false }, result.scoreText.Take(5).Select(t => t.font == result.sizeGold[1]));
		Assert.Same(result.rankTexture[3], result.rankGui[3].texture);
		result.UpdateScoresGui();
		// After a redraw, the last text shows the last recorded score.
		Assert.Equal("0300.0", result.scoreText[5].text);
	}

	[Fact]
	public void MessageTimerAndUnknownNames() {
		Load("game");
		GUIController gui = Find<GUIController>();
		Frame();
		gui.SetActiveMessage("NiceGui");
		// A new message replaces the old one and restarts the timer. NiceGui is gone once OkGui
		// shows, and OkGui lasts between 1.4 and 1.6 s.
		Play("wait 1.4");
		gui.SetActiveMessage("OkGui");
		Play("wait 1.4");
		Assert.True(Named("OkGui").active);
		Assert.False(Named("NiceGui").active);
		Play("wait 0.2");
		Assert.False(Named("OkGui").active);
		gui.SetActiveMessage("NiceGui");
		// An unknown name hides the current message and switches no object on.
		gui.SetActiveMessage("Unknown");
		gui.SetActiveGui("Unknown");
		Assert.DoesNotContain(Engine.objects, o => o.active && o.name.EndsWith("Gui"));
	}

	[Fact]
	public void FadeStopsAtEnds() {
		FadeController fade = Find<FadeController>();
		fade.FadeOut();
		// Fades stop at 1 and at 0, and a finished fade can be followed by the opposite one.
		Play("wait 2.5");
		Assert.Equal(1f, fade.GetColorAlpha);
		Assert.True(fade.FadeIn());
		Play("wait 2.5");
		Assert.Equal(0f, fade.GetColorAlpha);
		Assert.True(fade.FadeOut());
	}

	[Fact]
	public void ScrollLimits() {
		// The news panel scrolls only between y = -1 and 1, while the how-to panel reaches 2.5.
		Play("click 335 673", "swipe 0 -500");
		Assert.Equal(-1f, Named("info").transform.position.y, 4);
		Play("swipe 0 500");
		Assert.Equal(1f, Named("info").transform.position.y, 4);
		Play("key Escape", "click 330 748", "swipe 0 500");
		Assert.Equal(2.5f, Named("howTo").transform.position.y, 4);
	}

	[Fact]
	public void CameraZoomCaps() {
		Load("game");
		Bounce(16f);
		Frame();
		Transform camera = Named("Main Camera").transform;
		// Just off the trampoline the climb's pull-in is capped at 2.5 m.
		Assert.Equal(Model.transform.position.y + 0.5f + (0.48f - 2.5f) / 10f, camera.position.y, 4);
	}

	[Fact]
	public void ScoreClampsAndFormat() {
		Load("game");
		ScoreScript score = Find<ScoreScript>();
		Frame();
		// Height is ten times y, so y = 2000 caps the display at 9999.9. y = -1 shows 0000.0 while
		// the high score keeps 9999.9. y = 1.234 gives 12.34, shown as 0012.3.
		Model.transform.position = new Vector3(0f, 2000f, 0f);
		Frame();
		Assert.Equal("9999.9", score.currentScoreText.text);
		Model.transform.position = new Vector3(0f, -1f, 0f);
		Frame();
		Assert.Equal("0000.0", score.currentScoreText.text);
		Assert.Equal("9999.9", score.hiScoreText.text);
		Model.transform.position = new Vector3(0f, 1.234f, 0f);
		Frame();
		Assert.Equal("0012.3", score.currentScoreText.text);
	}
}
