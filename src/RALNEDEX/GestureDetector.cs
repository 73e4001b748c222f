/*
 * Turns mouse and touch input into drag, release and pinch callbacks, optionally limited to the
 * screen rectangle of touchOverlay. While a press is held, onMove gets the movement since the
 * previous frame, and releasing the button sends onSwipe. With exactly two touches, onZoom
 * receives the change in finger spacing instead of a move. The static Instance points to the
 * detector that most recently woke or was enabled, and disabling that detector clears it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RALNEDEX {
	public class GestureDetector : MonoBehaviour {
		public delegate void MoveDelegate(Vector2 swipeVector);

		public delegate void SwipeDelegate(Vector2 swipeVector);

		public delegate void ZoomDelegate(float zoomDelta);

		private static GestureDetector instance;

		public SwipeDelegate onSwipe;
		public MoveDelegate onMove;
		public ZoomDelegate onZoom;
		public Graphic touchOverlay;

		private Vector3 prevTouchPosition;
		private bool isPressed;
		private Canvas canvas;

		public static GestureDetector Instance {
			get {
				return instance;
			}
		}

		void Awake() {
			instance = this;
			canvas = GetComponent<Canvas>();
			// Limiting input to an area needs the Canvas scale factor, so without a Canvas the
			// overlay is ignored and the whole screen is used.
			if (canvas == null && touchOverlay != null) {
				Debug.Log("GestureDetector have to be a child of Canvas for access to extended touch functionality.");
			}
		}

		void Update() {
			//if only specific area in canvas recieves touch
			if (touchOverlay != null && canvas != null) {
				var pos = touchOverlay.gameObject.transform.position;
				var rect = touchOverlay.rectTransform.rect;
				var touchPos = Input.mousePosition;

				//if touch position is outside this area then ignore
				if (touchPos.x < pos.x || touchPos.x > pos.x + rect.width * canvas.scaleFactor || touchPos.y > pos.y || touchPos.y < pos.y - rect.height * canvas.scaleFactor) {
					isPressed = false;
					return;
				}

			}

			if (Input.GetMouseButtonDown(0) && !isPressed) {
				isPressed = true;
				prevTouchPosition = Input.mousePosition;
			}

			if (Input.GetMouseButtonUp(0)) {
				if (onSwipe != null)
					onSwipe(Input.mousePosition - prevTouchPosition);
				isPressed = false;
			}


			if (isPressed) {
				//check for multi touch
				if (Input.touchCount == 2 && onZoom != null) {
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne = Input.GetTouch(1);

					Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
					Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

					float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
					float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

					// Positive when the fingers move together: a spacing that shrinks from 100 to
					// 80 pixels gives 20.
					float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

					onZoom(deltaMagnitudeDiff);

				} else if (onMove != null) {
					onMove(Input.mousePosition - prevTouchPosition);
				}

				prevTouchPosition = Input.mousePosition;
			}
		}

		void OnEnable() {
			instance = this;
		}

		void OnDisable() {
			instance = null;
		}
	}
}
