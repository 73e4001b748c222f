/*
 * Orbits the main camera around a target from drag gestures. Vertical drag changes pitch, kept
 * between minAngle and maxAngle, and horizontal drag changes yaw. The camera stays at a fixed
 * offset from the target and looks along the orbit rotation. MoveCameraToStartPosition tweens the
 * camera to an angle relative to the target's own rotation. Each handled drag is passed on to
 * OnCameraMoveEvent listeners.
 */
using UnityEngine;
using DG.Tweening;

namespace RALNEDEX {
	public class OrbitCamera : MonoBehaviour {
		
		public Camera mainCamera;

		[Space]
		public Vector2 orbitAngle = Vector2.zero;
		[Space]
		public float distance = 5f;
		public float minDistance = 2f;
		public float maxDistance = 8f;
		public float height = 2.5f;
		public float minHeight = 1f;
		public float minAngle = 10f;
		public float maxAngle = 90f;
		[Space]
		public float cameraSpeed = 1;

		public Transform orbitTarget;

		private float m_orbitX;
		private float m_orbitY;
		private float m_orbitDistance;
		private Vector3 negDistance;

		public event GestureDetector.MoveDelegate OnCameraMoveEvent;

		void Start () 
		{
			// The offset behind the target is taken from distance once, here, and reused by both
			// positioning methods.
			negDistance = new Vector3(0.0f, 0.0f, -distance);
			
			GestureDetector detector= GestureDetector.Instance;
			// Without a GestureDetector instance the camera never reacts to drags.
			if(detector == null)
			{
				Debug.Log("OrbitCamera : Missing instance of GestureDetector");
				return;
			}
			
			detector.onMove += OnCameraMove;
		}
		
		void Update () 
		{
		}
		
		void OnCameraMove(Vector2 moveVector) {
			// The subscription stays while the component is disabled, so the handler checks
			// enabled itself.
			if (!enabled) {
				return;
			}

			// For example, dragging up by 2 with speed 1 lowers pitch by 2 degrees before
			// clamping.
			m_orbitX -= moveVector.y * cameraSpeed;
			m_orbitY += moveVector.x * cameraSpeed;

			m_orbitX = ClampAngle(m_orbitX, minAngle, maxAngle);
			var rotation = Quaternion.Euler(m_orbitX, m_orbitY, 0f);

			m_orbitDistance = Mathf.Clamp(m_orbitDistance, minDistance, maxDistance);

			// Rotating the backward offset by the orbit rotation and adding the target position
			// puts the camera behind the target, facing it.
			Vector3 position = rotation * negDistance + orbitTarget.position;
			mainCamera.transform.rotation = rotation;
			mainCamera.transform.position = position;

			if (OnCameraMoveEvent != null) {
				OnCameraMoveEvent(moveVector);
			}
		}

		void OnCameraZoom(float zoomDelta) {
			m_orbitDistance = Mathf.Clamp(m_orbitDistance + zoomDelta * cameraSpeed, minDistance, maxDistance);
		}
		
		public void MoveCameraToStartPosition(float durationSeconds) {
			// Start angles are relative to the target's current rotation, so the same orbitAngle
			// frames any heading the same way.
			m_orbitX = orbitAngle.x + orbitTarget.rotation.eulerAngles.x;

			m_orbitY = orbitAngle.y + orbitTarget.rotation.eulerAngles.y;
			m_orbitX = ClampAngle(m_orbitX, minAngle, maxAngle);
			var rotation = Quaternion.Euler(m_orbitX, m_orbitY, 0f);
			m_orbitDistance = Mathf.Clamp(m_orbitDistance, minDistance, maxDistance);

			Vector3 position = rotation * negDistance + orbitTarget.position;

			// DOTween animates position and rotation over durationSeconds instead of snapping.
			mainCamera.transform.DOMove (position, durationSeconds);
			mainCamera.transform.DORotate (rotation.eulerAngles, durationSeconds);
		}

		/// <summary>
		/// Wraps the angle by 360 at most once, then clamps it. For example, 370 with limits 10 and
		/// 90 becomes 10, and -370 becomes -10, then 10.
		/// </summary>
		public static float ClampAngle(float angle, float min, float max)
		{
			if (angle < -360f)
				angle += 360f;
			if (angle > 360f)
				angle -= 360f;
			return Mathf.Clamp (angle, min, max);
		}
	}
}
