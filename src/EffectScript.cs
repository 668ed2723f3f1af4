/*
 * Shows a smoke effect just below the camera and plays its clip, and a coroutine stops the clip
 * after 1.2 seconds of playback. Each call hides the effect first, so any name other than
 * SmokeEffect just leaves it hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectScript : MonoBehaviour {
	public CameraScript cameraScript;

	public GameObject smokeEffect;

	public float smokeDistance = 0.08f;

	void Update() {
	}

	public void SetActiveEffect(string effect) {
		smokeEffect.SetActiveRecursively(false);
		if (effect == "SmokeEffect") {
			Vector3 CameraPosition = cameraScript.transform.position;
			CameraPosition.y -= smokeDistance;
			transform.position = CameraPosition;
			smokeEffect.SetActiveRecursively(true);
			smokeEffect.animation.Play("Take 001");
			StartCoroutine(SmokeEffect());
		}
	}

	IEnumerator SmokeEffect() {
		if ( smokeEffect.animation.isPlaying == false)
			yield break;
		while ( true ){
			// Checked once per frame, so the stop happens on the first frame at or past 1.2 s.
			if ( smokeEffect.animation["Take 001"].time >= 1.2f) {
				smokeEffect.animation.Stop();
				yield break;
			}
			yield return null ;// 次のフレームまで待機
		}
	}
}
