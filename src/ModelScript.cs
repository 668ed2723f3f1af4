/*
 * Runs the jumping character: a rigidbody falls and bounces, device tilt steers it sideways, and
 * shaking the device just before a landing is graded into a bigger bounce. Start picks the model
 * from saved preferences, and StartThread turns on gravity two seconds later. From then on Update
 * steers, caps speed, tracks the predicted peak, records the strongest shake while falling low,
 * and triggers a pose after the top. OnCollisionEnter grades that shake and pushes the body up;
 * dropping below zero starts FallThread, which stores the score and shows the end screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ModelScript : MonoBehaviour {
	public GameObject[] modelObject;

	public Animation[] modelAnimation;

	public Material[] faceMaterial;

	public Texture[] faceTextures;

	public int textureNum = 6;

	public GUIController gui;

	public FadeController fade;

	public EffectScript effect;

	public ResultScript result;

	public ScoreScript score;

	public AudioSource backgroundMusic;

	public AudioClip successSfx;

	public AudioClip okSfx;

	public AudioClip missSfx;

	public AudioClip gameOverSfx;

	public AudioClip gameStartSfx;

	public AudioClip fallSfx;

	public AudioClip resultDisplaySfx;

	public AudioClip blastx1Sfx;

	public AudioClip itatataSfx;

	public AudioClip[] voicesJP;

	public AudioClip[] voicesEN;

	public Vector3 startPosition = new Vector3(0f, 10f, 0f);

	/// <summary>
	/// Added on every landing, with jumpBoost multiplied by the accumulated BoostLevel on top of
	/// it.
	/// </summary>
	public Vector3 baseBoost = new Vector3(0f, 160.0f, 0f);

	public Vector3 jumpBoost = new Vector3(0f, 10.5f, 0f);

	public float maximumHeight = 9999.9f;

	public float maxGravity = -43f;

	public float driftSpeedPercent = 5.9f;

	public float driftSet = 0.01f;

	public float driftMax = 3.3f;

	public float maxMove = 1000.0f;

	/// <summary>
	/// This and the other heights here are in meters; positions are compared after
	/// ConvertMetersToPoints.
	/// </summary>
	public float jumpCheckPosition = 65.0f;

	public float jumpRotationRange = 5f;

	public float jumpRotationReduse = 0.5f;

	/// <summary>
	/// Minimum squared shake magnitude for a landing to count as anything but a miss.
	/// </summary>
	public float jumpCheckPower = 1.15f;

	public float excellentPercent = 0.27f;

	public float nicePercent = 0.3f;

	public int excellentBoost = 30;

	public int niceBoost = 13;

	public int okBoost = 5;

	public int missBoost = -52;

	public float highSpeedPosition = 1500f;

	public float highSpeedAreaRatio = 0.65f;

	public float highSpeedPercent = 1.65f;

	private int ModelNum;

	private bool GameStart;

	private bool Fall;

	private float JumpPower;

	/// <summary>
	/// Accumulates over the whole game from each landing's grade; a miss can lower it but not below
	/// 1.
	/// </summary>
	private int BoostLevel;

	private float JumpRotation;

	/// <summary>
	/// JumpState starts at -1, matching neither code, until StartThread sets it to down; up is 0.
	/// </summary>
	private short JumpStateDown = 1;

	private short JumpStateUp;

	private short JumpState = -1;

	private bool PlayedFallingSound;

	private float ArrivalHeight;

	/// <summary>
	/// Smoothed accelerometer reading used for steering; subtracting it from the raw reading leaves
	/// the shake.
	/// </summary>
	private Vector3 LowPassValue = Vector3.zero;

	private Vector3 HighPassValue = Vector3.zero;

	private float LowPassFilterFactor = 0.1f;

	private bool SetPose = true;

	/// <summary>
	/// Meter height where the strongest shake was recorded; a smaller value means the shake came
	/// closer to the ground.
	/// </summary>
	private float PowerPosition = 9999.0f;

	/// <summary>
	/// One world unit is 10 m, so a body at y = 6.5 reports 65 m.
	/// </summary>
	private float MetersPerPoint = 10.0f;

	private bool HighSpeed = false;

	public short GetJumpStateUp {
		get { return JumpStateUp; }
	}

	public short GetJumpStateDown {
		get { return JumpStateDown; }
	}

	public short GetJumpState {
		get { return JumpState; }
	}

	void Start() {
		// Loading ModelNum
		ModelNum = PlayerPrefs.GetInt("ModelNum");

		// gui
		effect.SetActiveEffect("");
		gui.SetActiveGui("");
		gui.SetActiveMessage("");

		// position
		transform.position = startPosition;

		// gravity
		transform.rigidbody.useGravity = false;

		// Wrap Mode
		string[] AnimationColection = {
			"jump_up",
			"jump_up2",
			"jump_up3",
			"A_jump_down",
			"A_jump_down2",
			"B_jump_down",
			"B_jump_down2",
			"C_jump_down",
			"C_jump_down2"
		};

		// Looping lets each of these clips repeat until another clip replaces it.
		for (int i = 0; i < AnimationColection.Length; i++) {
			modelAnimation[ModelNum][AnimationColection[i]].wrapMode = WrapMode.Loop;
		}

		// The first four models are hidden, and the one at ModelNum is shown again below;
		// PlayerPrefs.GetInt gives 0 when nothing was saved.
		for (int i = 0; i < 4; i++) {
			modelObject[i].SetActiveRecursively(false);
		}
		faceMaterial[ModelNum].mainTexture = faceTextures[0];

		modelObject[ModelNum].SetActiveRecursively(true);

		// Fade
		fade.FadeIn();

		// Gravity stays off until StartThread finishes its two one-second waits, and Update does
		// nothing before GameStart is set.
		StartCoroutine(StartThread());
	}
	
	void Update() {
		// Pushed ESCAPE key
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// The high-speed phase may still have raised the time scale, so it is reset before
			// leaving the scene.
			Time.timeScale = 1.0f;
			result.MoveScene("title");
		}

		// Game
		if (Fall == false && GameStart == true) {
			LowPassFilterAccelerometer();
			Drift();
			ModelSpin();

			Vector3 ObjPosition = transform.position;
			// This clamps a local copy, which takes effect only when it is written back to the
			// transform further down.
			if (ObjPosition.y > ConvertMetersToPoints(maximumHeight - 1.0f))
				ObjPosition.y = ConvertMetersToPoints(maximumHeight);
			// Caps downward speed at maxGravity and leaves upward speed untouched.
			if (rigidbody.velocity.y < maxGravity) {
				Vector3 velocity = rigidbody.velocity;
				velocity.y = maxGravity;
				rigidbody.velocity = velocity;
			}

			// Below 100 m the predicted peak is resampled every frame, and a peak past
			// highSpeedPosition arms the fast phase.
			if (ObjPosition.y < ConvertMetersToPoints(100.0f)) {
				ArrivalHeight = GetArrivalHeight();
				if (ArrivalHeight > highSpeedPosition)
					HighSpeed = true;
			}
			if (HighSpeed) {
				// Game time runs 1.65 times faster below 65% of the peak, e.g. below 1300 m for a
				// 2000 m peak; passing that height restores normal speed and disarms the phase.
				if (ObjPosition.y < ConvertMetersToPoints(ArrivalHeight * highSpeedAreaRatio))
					Time.timeScale = highSpeedPercent;
				else {
					Time.timeScale = 1.0f;
					HighSpeed = false;
				}
			}

			// Fall
			if (ObjPosition.y < 0.0f) {
				// Setting Fall stops further game updates and landings; the GUI is cleared before
				// the smoke and the end sequence start.
				Fall = true;
				gui.SetActiveGui("");
				gui.SetActiveMessage("");
				effect.SetActiveEffect("SmokeEffect");
				StartCoroutine(FallThread());
			}

			// While falling below jumpCheckPosition, the largest squared shake and the meter
			// height where it happened are kept until the next landing reads them.
			if ( Fall == false && ObjPosition.y < ConvertMetersToPoints(jumpCheckPosition) && JumpState == JumpStateDown) {
				HighPassFilterAccelerometer();
				float CheckPower = HighPassValue.sqrMagnitude;
				if (CheckPower > JumpPower) {
					JumpPower = CheckPower;
					PowerPosition = ObjPosition.y * MetersPerPoint;
				}
			}

			transform.position = ObjPosition;

			// The first frame with downward velocity turns an up state into down; the fall sound
			// plays once per jump and only if that happens at 200 m or higher.
			if (rigidbody.velocity.y < 0.0f) {
				if (JumpState == JumpStateUp)
					JumpState = JumpStateDown;
				if (PlayedFallingSound == false && JumpState == JumpStateDown) {
					PlayedFallingSound = true;
					if (GetCurrentHeight() >= 200.0f)
						audio.PlayOneShot(fallSfx, 1.0f);
				}
			}

			// Runs after the state switch above, so a pose can start on the same frame the descent
			// begins.
			ModelPose();
		}
	}

	// Jump
	void OnCollisionEnter(Collision collision) {
		if (Fall)
			return;

		// A strong enough shake is graded by its height: with the defaults, below 17.55 m is
		// excellent (+30), below 37.05 m is nice (+13) and anything higher is ok (+5); a weak or
		// absent shake is a miss (-52).
		if (jumpCheckPower <= JumpPower) {
			if (PowerPosition < excellentPercent * jumpCheckPosition) {
				BoostLevel += excellentBoost;
				gui.SetActiveMessage("ExcellentGui");
				modelAnimation[ModelNum].CrossFadeQueued("jump_up3", 0.3f, QueueMode.PlayNow);
				faceMaterial[ModelNum].mainTexture = faceTextures[3];
				audio.PlayOneShot(successSfx, 1.0f);
			}
			else if (PowerPosition < (excellentPercent + nicePercent) * jumpCheckPosition) {
				BoostLevel += niceBoost;
				gui.SetActiveMessage("NiceGui");
				modelAnimation[ModelNum].CrossFadeQueued("jump_up2", 0.3f, QueueMode.PlayNow);
				faceMaterial[ModelNum].mainTexture = faceTextures[3];
				audio.PlayOneShot(successSfx, 1.0f);
			}
			else {
				BoostLevel += okBoost;
				gui.SetActiveMessage("OkGui");
				modelAnimation[ModelNum].CrossFadeQueued("jump_up", 0.3f, QueueMode.PlayNow);
				faceMaterial[ModelNum].mainTexture = faceTextures[0];
				audio.PlayOneShot(okSfx, 1.0f);
			}
		}
		else {
			BoostLevel += missBoost;
			// Starting from 0, an opening miss gives -52 and is raised to 1, so at least one
			// jumpBoost is always added.
			if (BoostLevel < 1)
				BoostLevel = 1;
			
			gui.SetActiveMessage("MissGui");
			modelAnimation[ModelNum].CrossFadeQueued("jump_up", 0.3f, QueueMode.PlayNow);
			faceMaterial[ModelNum].mainTexture = faceTextures[0];
			audio.PlayOneShot(missSfx, 1.0f);
		}
		
		// After this reset, a landing with no shake recorded during its fall counts as a miss.
		JumpPower = 0.0f;
		PowerPosition = jumpCheckPosition * 2.0f;
		
		// With BoostLevel 30 the upward force totals 160 + 10.5 * 30 = 475, applied on contact.
		rigidbody.AddForce(baseBoost);
		rigidbody.AddForce(jumpBoost * BoostLevel);

		// The spin is in degrees per frame and decays in ModelSpin; clearing SetPose arms
		// ModelPose for this jump.
		JumpRotation = Random.Range(-jumpRotationRange, jumpRotationRange);
		JumpState = JumpStateUp;
		SetPose = false;

		PlayedFallingSound = false;
	}

	// adjust
	void Drift() {
		Vector3 move = Vector3.zero;
		
		if ( driftSet < LowPassValue.x ) {
			// The clamp writes back into the filter state, so the smoothed value itself stays
			// within ±driftMax.
			if ( driftMax < LowPassValue.x )
				LowPassValue.x = driftMax;
			move.x -= LowPassValue.x * driftSpeedPercent;
		}
		else if ( LowPassValue.x < -driftSet ) {
			if (driftMax < -LowPassValue.x )
				LowPassValue.x = -driftMax;
			move.x -= LowPassValue.x * driftSpeedPercent;
		}
		else {
			move.x = 0f;
		}
		
		if ( driftSet < LowPassValue.y ) {
			if ( driftMax < LowPassValue.y )
				LowPassValue.y = driftMax;
			move.z -= LowPassValue.y * driftSpeedPercent;
		}
		else if ( LowPassValue.y < -driftSet ) {
			if (driftMax < -LowPassValue.y )
				LowPassValue.y = -driftMax;
			move.z -= LowPassValue.y * driftSpeedPercent;
		}
		else {
			move.z = 0f;
		}
		
		// The move is rotated into the body's facing, then its x and z are swapped into the
		// velocity, replacing horizontal speed every frame while vertical speed is kept.
		move = transform.TransformDirection(move);
		Vector3 velocity = rigidbody.velocity;
		velocity.x = -move.z;
		velocity.z = move.x;
		rigidbody.velocity = velocity;

		Vector3 position = transform.position;
		// Keeps the body inside a square of ±maxMove on x and z.
		position.x = Mathf.Clamp(position.x, -maxMove, maxMove);
		position.z = Mathf.Clamp(position.z, -maxMove, maxMove);
		transform.position = position;
	}
	
	/// <summary>
	/// Moves each axis 10% of the way toward the raw reading per frame; from 0 with a steady
	/// reading of 1 it goes 0.1, 0.19, 0.271.
	/// </summary>
	void LowPassFilterAccelerometer() {
		LowPassValue.x = Mathf.Lerp( LowPassValue.x, Input.acceleration.x, LowPassFilterFactor );
		LowPassValue.y = Mathf.Lerp( LowPassValue.y, Input.acceleration.y, LowPassFilterFactor );
		LowPassValue.z = Mathf.Lerp( LowPassValue.z, Input.acceleration.z, LowPassFilterFactor );
	}

	/// <summary>
	/// Raw reading minus its smoothed value leaves only fast changes, which the shake check
	/// measures.
	/// </summary>
	void HighPassFilterAccelerometer() {
		HighPassValue.x = Input.acceleration.x - LowPassValue.x;
		HighPassValue.y = Input.acceleration.y - LowPassValue.y;
		HighPassValue.z = Input.acceleration.z - LowPassValue.z;
	}

	/// <summary>
	/// Turns by JumpRotation degrees and halves it each frame, so a 4-degree start adds up to about
	/// 8 degrees.
	/// </summary>
	void ModelSpin() {
		if (Fall)
			return;

		transform.Rotate(0f, JumpRotation, 0f);
		JumpRotation *= jumpRotationReduse;
	}

	/// <summary>
	/// Plays one pose per jump once the body stops rising, picking the pose, face, voice and
	/// follow-up clip from the predicted peak in meters.
	/// </summary>
	void ModelPose() {
		if (Fall)
			return;

		if (JumpState == JumpStateUp)
			return;

		if (SetPose)
			return;

		// Seconds until upward speed reaches zero; gravity is negative, so a falling body gives a
		// negative value and passes the check.
		float TimeToPeak = -( rigidbody.velocity.y / Physics.gravity.y);
		if (TimeToPeak > 1.0f)
			return;
		
		string PoseAnimation = "00_jump_pose";
		int FaceTextureIndex = 0;
		int VoiceIndex = -1;
		string[] PoseCollection = { "09_jump_pose",
			"08_jump_pose",
			"07_jump_pose",
			"18_jump_pose",
			"17_jump_pose",
			"06_jump_pose",
			"16_jump_pose",
			"14_jump_pose",
			"19_jump_pose",
			"20_jump_pose",
			"05_jump_pose",
			"15_jump_pose",
			"04_jump_pose",
			"13_jump_pose",
			"11_jump_pose",
			"12_jump_pose",
			"10_jump_pose",
			"03_jump_pose",
			"02_jump_pose",
			"01_jump_pose",
			"00_jump_pose" };
		int[] FaceTextureCollection = { 5, 5, 5, 4, 4, 4, 4, 3, 2, 3, 2, 3, 2, 3, 2, 1, 3, 2, 2, 1, 0 };
		int[] VoiceCollection = { 20, 19, 18, 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1, 0, -1 };
		int[] HeightCollection = { 9500, 9000, 8500, 8000, 7500, 7000, 6000, 5500, 5000, 4500, 4000, 3500, 3000, 2500, 2000, 1500, 1000, 650, 300 };
		// Thresholds descend, so the first one below the peak wins: a 5200 m peak stops at 5000
		// and picks 19_jump_pose, face 2 and voice 12, while a peak of 300 m or less keeps
		// 00_jump_pose with no voice.
		for (int i = 0; i < HeightCollection.Length; i++) {
			if (HeightCollection[i] < ArrivalHeight) {
				PoseAnimation = PoseCollection[i];
				FaceTextureIndex = FaceTextureCollection[i];
				VoiceIndex = VoiceCollection[i];
				break;
			}
		}

		string RecoveryAnimation = "A_jump_down";
		int RecoveryIndex = 0;
		string[] RecoveryCollection = { "C_jump_down2", "C_jump_down", "B_jump_down2", "B_jump_down", "A_jump_down2", "A_jump_down" };
		int[] RecoveryFaceCollection = { 5, 4, 3, 0, 0, 0 };
		int[] RecoveryHeightCollection = { 8500, 6500, 5000, 2500, 1000 };
		// Same search for the clip queued after the pose: 5200 m picks B_jump_down2 with face 3,
		// and 1000 m or less keeps A_jump_down with face 0.
		for (int i = 0; i < RecoveryHeightCollection.Length; i++) {
			if (RecoveryHeightCollection[i] < ArrivalHeight) {
				RecoveryAnimation = RecoveryCollection[i];
				RecoveryIndex = RecoveryFaceCollection[i];
				break;
			}
		}

		// Pose Animation
		if (modelAnimation[ModelNum].IsPlaying("jump_up3"))
			modelObject[ModelNum].transform.rotation = Quaternion.identity;
		// The pose plays at once and the recovery clip is queued after it; ObserveAnimation
		// applies the recovery face later.
		modelAnimation[ModelNum].Play(PoseAnimation);
		modelAnimation[ModelNum].CrossFadeQueued(RecoveryAnimation);

		// Faceset
		faceMaterial[ModelNum].mainTexture = faceTextures[FaceTextureIndex];
		
		// Voice Playback
		if (VoiceIndex != -1) {
			// Voice indexes reach 20, so both voice arrays need at least 21 clips; only a system
			// language of Japanese selects the Japanese set.
			if (Application.systemLanguage.ToString() == "Japanese")
				audio.PlayOneShot(voicesJP[VoiceIndex], 1f);
			else
				audio.PlayOneShot(voicesEN[VoiceIndex], 1f);
		}
		
		StartCoroutine(ObserveAnimation(RecoveryAnimation, RecoveryIndex));

		// The next landing clears this again, so the pose runs once per jump.
		SetPose = true;
	}

	// all scenes start
	IEnumerator StartThread() {
		// The opening drop is marked as a fall, so the shake check in Update applies to the first
		// landing.
		JumpState = JumpStateDown;
		modelAnimation[ModelNum].Play("A_jump_down");
		yield return new WaitForSeconds(1.0f);

		modelAnimation[ModelNum].Stop();
		gui.SetActiveGui("StartGui");
		audio.PlayOneShot(gameStartSfx, 1.0f);

		yield return new WaitForSeconds(1.0f);
		GameStart = true;
		gui.SetActiveGui("ScoreGui");
		transform.rigidbody.useGravity = true;
		backgroundMusic.Play();
		modelAnimation[ModelNum].CrossFadeQueued("A_jump_down");
	}

	IEnumerator FallThread() {
		// Making the body kinematic stops physics from moving it during the end sequence.
		transform.rigidbody.useGravity = false;
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
		
		audio.PlayOneShot(blastx1Sfx, 1f);
		// The score is stored and the result texts are filled at once, but the result screen
		// appears only six seconds later.
		result.RecordScore(score.GetMaxScore());
		result.UpdateScoresGui();

		yield return new WaitForSeconds(2.0f);
		gui.SetActiveGui("GameOverGui");
		audio.PlayOneShot(gameOverSfx, 1f);
		backgroundMusic.Stop();

		yield return new WaitForSeconds(2.0f);
		audio.PlayOneShot(itatataSfx, 1f);
	
		yield return new WaitForSeconds(2.0f);
		gui.SetActiveGui("ResultGui");
	 	audio.PlayOneShot(resultDisplaySfx, 1f);
	}

	IEnumerator ObserveAnimation(string trigger, int faceTextureIndex) {
		// Polls every 0.1 s until the queued recovery clip starts, then switches the face; it
		// keeps waiting if that clip never plays.
		while (modelAnimation[ModelNum].IsPlaying(trigger) == false)
			yield return new WaitForSeconds(0.1f);
		faceMaterial[ModelNum].mainTexture = faceTextures[faceTextureIndex];
	}

	public Vector3 GetModelPosition() {
		return transform.position;
	}

	public float GetCurrentHeight() {
		return transform.position.y * MetersPerPoint;
	}

	public float GetArrivalHeight() {
		// Adds v² / (2|g|) to the current height and converts to meters; at y = 5 with speed 9.81
		// and g = -9.81 this gives (5 + 4.905) * 10 ≈ 99 m. Because speed is squared, a falling
		// body gets the same addition.
		float height = transform.position.y + Mathf.Pow(rigidbody.velocity.y, 2f) / Physics.gravity.y * (-0.5f);

		return height * MetersPerPoint;
	}

	public float ConvertMetersToPoints(float meters) {
		// Divides by 10, so 100 m becomes 10 units; results above maximumHeight are capped at that
		// value.
		float point = meters / MetersPerPoint;
		if (point > maximumHeight)
			return maximumHeight;
		
		return point;
	}
}
