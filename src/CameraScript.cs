/*
 * Places the camera above the model each frame, using a vertical offset worked out in meters and
 * then converted to world units through the model. Start copies the model's height limit and its
 * two jump-state codes. Update reads the model's current height, position and state, builds the
 * offset from a base zoom plus jump and peak adjustments, and writes the camera's local position
 * and the arrow's scale. The predicted arrival height is cached between frames and refreshed only
 * while the model is below 100 m.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour {
	public GameObject arrow;

	public ModelScript zoomObject;

	public float modelZoom = 0.5f;

	public float maximumDistanceFromSubject = 0.8f;

	public float zoomOutPercentMin = 0.6f;

	public float zoomInPoint = 143.0f;

	public float zoomInPercent = 0.45f;

	public float poseZoomStart = 1000.0f;

	public float poseZoomAreaRatio = 0.3f;

	public float poseZoomMax = 3.5f;

	public float poseZoomPercent = 0.45f;

	public float jumpZoomPercent = 0.35f;

	public float jumpZoomAreaRatio = 0.5f;

	public float jumpZoomMax = 2.5f;

	public float arrowScaleMin = 0.1f;

	public float arrowScaleMax = 0.5f;

	private float HeightForMaxZoom = 9999.9f;

	private float ArrivalHeight;

	private short JumpStateUp;

	private short JumpStateDown;

	void Start() {
		HeightForMaxZoom = zoomObject.maximumHeight;
		JumpStateUp = zoomObject.GetJumpStateUp;
		JumpStateDown = zoomObject.GetJumpStateDown;
	}

	void Update() {
		float CurrentHeight = zoomObject.GetCurrentHeight();

		if (CurrentHeight > HeightForMaxZoom)
			CurrentHeight = HeightForMaxZoom;

		// Arrival height is sampled only near the ground, so the peak predicted early in the climb
		// is kept for the rest of the jump.
		if (CurrentHeight < 100.0f) {
			ArrivalHeight = zoomObject.GetArrivalHeight();
			if (ArrivalHeight > HeightForMaxZoom)
				ArrivalHeight = HeightForMaxZoom;
		}

		Vector3 ModelPosition = zoomObject.GetModelPosition();

		// With a limit of 9999.9, a height of 3000 m gives 0.7, which is capped to 0.6 for a zoom
		// of 0.48 m; 5000 m gives 0.5 for 0.4 m.
		float ZoomPercent = 1.0f - (CurrentHeight / HeightForMaxZoom);
		if (ZoomPercent > zoomOutPercentMin)
			ZoomPercent = zoomOutPercentMin;
		else if (ZoomPercent < 0.0f)
			ZoomPercent = 0.0f;

		float CameraZoom = maximumDistanceFromSubject * ZoomPercent;

		if (zoomObject.GetJumpState == JumpStateDown) {
			// Falling below zoomInPoint after a peak above it pulls the camera in; at 43 m the
			// defaults subtract 100 / 64.35 ≈ 1.55.
			if (CurrentHeight < zoomInPoint && CurrentHeight > 0.0f && ArrivalHeight > zoomInPoint)
				CameraZoom -= (zoomInPoint - CurrentHeight) / (zoomInPoint * zoomInPercent);
		} else if (zoomObject.GetJumpState == JumpStateUp) {
			// Rising through the lower part of the predicted arc pulls the camera in; a 2000 m
			// peak at 500 m subtracts 500 / 350 ≈ 1.43, capped at jumpZoomMax.
			float JumpZoom = ArrivalHeight * jumpZoomAreaRatio;
			if (JumpZoom > CurrentHeight) {
				float ZoomOut = (JumpZoom - CurrentHeight) / (JumpZoom * jumpZoomPercent);
				if (ZoomOut > jumpZoomMax)
					ZoomOut = jumpZoomMax;
				CameraZoom -= ZoomOut;
			}
		}

		float PoseZoom = ArrivalHeight * poseZoomAreaRatio;
		// With the defaults only peaks above about 1429 m pass, e.g. 2000 > 1000 + 600; for that
		// peak, 1800 m subtracts 400 / 270 ≈ 1.48.
		if (ArrivalHeight > poseZoomStart + PoseZoom && CurrentHeight > ArrivalHeight - PoseZoom) {
			float ZoomOut = (CurrentHeight - (ArrivalHeight - PoseZoom)) / (PoseZoom * poseZoomPercent);
			if (ZoomOut > poseZoomMax)
				ZoomOut = poseZoomMax;
			CameraZoom -= ZoomOut;
		}

		CameraZoom = zoomObject.ConvertMetersToPoints(CameraZoom);

		// Above the height limit the camera is pinned to the limit plus the offsets instead of
		// following the model.
		if (ModelPosition.y > zoomObject.ConvertMetersToPoints(HeightForMaxZoom))
			ModelPosition.y = zoomObject.ConvertMetersToPoints(HeightForMaxZoom) + modelZoom + CameraZoom;
		else
			ModelPosition.y += CameraZoom + modelZoom;

		transform.localPosition = ModelPosition;

		if (CurrentHeight > 0.0f) {
			// Scale grows linearly with height, e.g. 0.3 at half the limit with the default 0.1 to
			// 0.5 range.
			float ArrowScale = arrowScaleMin + (arrowScaleMax - arrowScaleMin) * (CurrentHeight / HeightForMaxZoom);
			arrow.transform.localScale = new Vector3(ArrowScale, ArrowScale, ArrowScale);
		}
	}
}
