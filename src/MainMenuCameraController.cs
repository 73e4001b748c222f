/*
 * Cycles the main-menu background through a set of moving cameras, using a full-screen image to
 * fade between them. Each camera is started with two callbacks: one that fades to opaque near the
 * end of its path and one that moves on to the next camera, which fades back in.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuCameraController : MonoBehaviour {
	
	public AnimationConfig animationConfig;
	public Image fadeSprite;
	
	public Camera mainCamera;
	public MovingCameraController[] movingCameras;

	private int currentIndex = 0;

	private bool fadeStarted;

	void Start () {
		if (movingCameras != null && movingCameras.Length > 0) {
			// Starts fully opaque with a zero-length tween, so the first camera fades in from
			// black.
			fadeSprite.DOFade(1f, 0);
			ActivateCamera();
		}
	}

	private void OnCameraMovingFinished (Camera camera) {
		// Wraps to the first camera after the last: with 3 cameras, index 2 becomes 0.
		currentIndex = ++currentIndex % movingCameras.Length;
		if (currentIndex >= 0 && currentIndex < movingCameras.Length) {
			ActivateCamera();
		}
	}

	private void OnCameraPositionChange (float currentDistance, float maxDistance) {
		// Fades out once the camera is within startFadeOnPathDistance of its path end, for example
		// past 9 of 10 units. fadeStarted ensures this starts only one tween for each path.
		if (currentDistance > (maxDistance - animationConfig.startFadeOnPathDistance) && !fadeStarted) 
		{
			fadeStarted = true;
			fadeSprite.DOFade(1f, animationConfig.fadeAnimationDurationSeconds);
		}
	}

	private void ActivateCamera() {
		fadeSprite.DOFade(0f, animationConfig.fadeAnimationDurationSeconds);
		fadeStarted = false;
		movingCameras[currentIndex].ActivateCamera(OnCameraMovingFinished, OnCameraPositionChange);
	}

	void Update () {
		
	}

	[System.Serializable]
	public class AnimationConfig {
		public float startFadeOnPathDistance = 1f;
		public float fadeAnimationDurationSeconds = 1f;
	}
}
